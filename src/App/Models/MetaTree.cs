/*
 * Layered graph of nodes for the meta game. Rows holds the nodes row by row, and RootNode with
 * RootNodeLineIndex marks the current root. Side lists track nodes reachable from the root, those
 * next to it and those just removed, with the last distribution and limits. Changing RootNode
 * raises nothing; only FireRootUpdated raises OnRootUpdated.
 */
using System.Collections.Generic;
using App.Data;
using Unity.Components.Events;
using UnityEngine;

namespace App.Models
{
	public class MetaTree
	{
		public  Node                        RootNode;
		public  int                         RootNodeLineIndex;
		public  List<List<int>>             LastDistribution;
		public  List<BranchLimit>           LastLimits;
		
		public  WeakEvent                   OnRootUpdated = new WeakEvent();
		
		public  List<List<Node>>            Rows = new List<List<Node>>();
		public  List<Node>                  AccessibleFromRoot = new List<Node>();
		public  List<Node>                  NextFromRootNodes = new List<Node>();
		public  List<Node>                  RecentlyRemoved = new List<Node>();
		
		public  MetaTreeData                Data = new MetaTreeData();
		
		//
		// Public API
		//
		
		public void                         FireRootUpdated()
		{
			OnRootUpdated.Invoke();
		}
	}
	
	public class MetaTreeData
	{
		public  int                         TotalRows;
		public  List<int>                   RowsWithDoubleFog = new List<int>();
		public  List<int>                   RowsWithDoubleVirus = new List<int>();
		
		/// <summary>
		/// Maps a row index to the special object type placed on that row; hidden in the inspector,
		/// and Unity does not serialize dictionaries.
		/// </summary>
		[HideInInspector]
		[Tooltip("Индекс этапа(строки) на котором будут выставлены спец. объекты.")]
		public  Dictionary<int, MetaObjectType>     SpecialObjects = new Dictionary<int, MetaObjectType>();
	}
}
