/*
 * Per-session data: a launch number and the list of finished game results.
 */
using System.Collections.Generic;
using App.Data;
using UnityEngine;

namespace App.Models
{
	public class InstanceModel
	{
		public int                          LaunchNumber;
		
		//
		
		public List<GameResults>            Results = new List<GameResults>();
	}
	
	/// <summary>
	/// One game's outcome, pairing a complexity with a win flag and a score.
	/// </summary>
	[System.Serializable]
	public class GameResults
	{
		public Complexity       Complexity;
		public bool             IsWin;
		public int              Score;
	}
}
