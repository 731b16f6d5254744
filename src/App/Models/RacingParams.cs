/*
 * Race settings: final flag, whether the last race was critical, the step number and the path
 * complexity.
 */
using App.Data;
using Unity.Components.Events;
using UnityEngine;

namespace App.Models
{
	[System.Serializable]
	public class RacingParams
	{
		public bool IsFinal;
		public bool LastRacingWasCritical;

		public int StepNumber;
		public int PathComplexity;	// сложность пути;
	}
}
