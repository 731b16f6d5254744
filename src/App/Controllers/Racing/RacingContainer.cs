using System.Collections.Generic;
using UnityEngine;

namespace App.Controllers.Racing
{
	public class RacingContainer : MonoBehaviour {
		public List<RacingGameObject> Items = new List<RacingGameObject>();
		public List<App.Models.RacingObject> LogicItems = new List<App.Models.RacingObject>();

		public int TotalBonuses;

		/// <summary>
		/// LogicItems is appended to without being cleared, so calling this twice duplicates its
		/// entries while Items stays in step with the children.
		/// </summary>
		public void FillFromChildren() {
			RacingGameObject[] children = GetComponentsInChildren<RacingGameObject>();
			Items.Clear();
			Items.AddRange(children);
			foreach (var child in children) {
				LogicItems.Add(child.RacingObject);
			}
		}
	}
}
