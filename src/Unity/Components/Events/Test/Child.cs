using Unity.Components.Logs;

namespace Unity.Components.Events.Test
{
	/// <summary>
	/// FOR DEBUG PURPOSE ONLY.
	/// Listens to a Father's events and logs them; once collected it is heard no more.
	/// </summary>
	public class Child
	{
		public void Init(Father father)
		{
			father.Event.AddListener(OnEvent);
			father.EventString.AddListener(OnEventString);
		}

		void OnEvent()
		{
			Log.Debug("child #{0}: event", GetHashCode());
		}

		void OnEventString(string s)
		{
			Log.Debug("child #{0}: event '{1}'", GetHashCode(), s);
		}
	}
}
