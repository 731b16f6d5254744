/*
 * Data kept across launches: launch number, played assistant events, a view-control flag that
 * starts true, and stars per complexity.
 */
using System;
using System.Collections.Generic;
using App.Data;

namespace App.Models
{
	[Serializable]
	public class PersistentModel
	{
		public int                                  LaunchNumber;
		public List<AssistantEvent>                 PlayedAssistantEvents = new List<AssistantEvent>();
		public bool                                 IsViewControlEnabled = true;
		public Dictionary<Complexity, int>          StarsHistory = new Dictionary<Complexity, int>();
		
		//
		//
		// Lifecycle
		//
		//
		
		public PersistentModel()
		{
			// Seeds 0 stars for every Complexity value, so lookup by any complexity finds an
			// entry.
			foreach (Complexity item in System.Enum.GetValues(typeof(Complexity)))
			{
				StarsHistory.Add(item, 0);
			}
		}
	}
}
