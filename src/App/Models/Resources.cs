/*
 * Player points and time. Every write through a property calls Update, which raises Changed. Add
 * clamps both totals at zero and logs the old and new values with a reason.
 */
using Unity.Components.Logs;
using UnityEngine;

namespace App.Models
{
	public class Resources : Changable
	{
		private float _points;
		public float Points
		{
			get
			{
				return _points;
			}
			set
			{
				_points = value;
				Update();
			}
		}
		
		private float _time;
		public float Time
		{
			get
			{
				return _time;
			}
			set
			{
				_time = value;
				Update();
			}
		}
		
		//
		// Public API
		//
		
		public  void       Clear()
		{
			// Writes the fields directly, so Clear raises Changed once instead of once per setter.
			_points = 0f;
			_time = 0f;
			Update();
		}
		
		public  void       Add(Resources other, string reason) 
		{
			Add(other.Points, other.Time, reason);
		}

		/// <summary>
		/// Because each setter calls Update, one Add raises Changed three times: once per setter
		/// and once at the end.
		/// </summary>
		public  void       Add(float points, float time, string reason) 
		{
			var        p = Points;
			var        t = Time;
			// Example: 3 points plus -5 gives max(-2, 0) = 0; time is clamped the same way.
			Points = Mathf.Max(Points + points, 0f);
			Time = Mathf.Max(Time + time, 0f);
			
			Log.Debug("resources change: Points={0}->{1} Time={2}->{3} reason='{4}'", p, Points, t, Time, reason);
			Update();
		}
		
		//
		// Overrides
		//
		
		public override string ToString()
		{
			return string.Format("points={0} time={1}", Points, Time);
		}
	}
}
