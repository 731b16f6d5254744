using App.Data;
using Unity.Components.Events;
using UnityEngine;

namespace App.Models
{
	/// <summary>
	/// Outcome of one racing stage, from start and end outrun time and points to hit counts.
	/// </summary>
	public class RacingResult : Changable
	{
		public bool WasApplied;
		public MetaObject MetaObject;
		public Resources Resources;
		public bool CriticalZoneTouched;
		public float StartOutrunTime;
		public float StartPoints;
		public float EndOutrunTime;
		public float EndPoints;
		public int Score;					// результат студента по таблице
		public int ObstacleHitCount;    // попаданий в препятствия
		public int SpeedMissCount;      // пропусков ускорений
		public int FailsCount;			// неудачные попытки don't use
		public float Realtime;			// количество сффективного реального времени, проведенного в гонке
		public int BonusesGathered;		// бонусов
		public int TotalBonuses;		// бонусов
		public ItemType[] Items;
	}
}
