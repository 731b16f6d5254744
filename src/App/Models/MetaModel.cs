/*
 * State of the meta game: the tree, a candidate branch and root, an object pool and the available
 * items. Besides the inherited Changed event, it has RootCandidateUpdated, which only
 * FireRootCandidateUpdate raises; assigning RootCandidate raises nothing.
 */
using System.Collections.Generic;
using App.Data;
using Unity.Components.Events;

namespace App.Models
{
	public class MetaModel : Changable
	{
		public  MetaTree                        Tree;
		public  Branch                          BranchToCandidate;
		public  Node                            RootCandidate { get; set; }
		
		public  List<MetaObjectPoolItem>        MetaObjectsRollPoolIndecies = new List<MetaObjectPoolItem>();
		public  List<Item>                      AvailableItems = new List<Item>();
		
		public  WeakEvent                       RootCandidateUpdated = new WeakEvent();
		
		//
		// Public API
		//
		
		public void                             FireRootCandidateUpdate()
		{
			RootCandidateUpdated.Invoke();
		}
	}
}
