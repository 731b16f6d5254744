/*
 * Record of one gameplay step: the node and branch taken, the racing result and parameters, and
 * fog or virus flags.
 */
using App.Data;
using Unity.Components.Events;
using UnityEngine;

namespace App.Models
{
	public class GameStep
	{
		public  Node        Node;
		public  Branch      Branch;
		public  RacingResult RacingResult;
		public  bool        NodeWithVirus;
		public  bool        NodeWithFog;
		public	RacingParams	RacingParams;
	}
}
