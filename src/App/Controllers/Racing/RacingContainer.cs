using System.Collections.Generic;
using UnityEngine;

namespace App.Controllers.Racing
{
	public class RacingContainer : MonoBehaviour {
		public List<RacingGameObject> Items = new List<RacingGameObject>();
		public List<App.Models.RacingObject> LogicItems = new List<App.Models.RacingObject>();

		public int TotalBonuses;

		/// <summary>
		/// Items and LogicItems are both refilled from the children, so they stay in step on every
		/// call.
		/// </summary>
		public void FillFromChildren() {
			RacingGameObject[] children = GetComponentsInChildren<RacingGameObject>();
			Items.Clear();
			Items.AddRange(children);
			LogicItems.Clear();
			foreach (var child in children) {
				LogicItems.Add(child.RacingObject);
			}
		}
	}
}
