/*
 * Graph node with its meta object, outgoing branches in Next and incoming ones in FromOthers.
 */
using System.Collections.Generic;

namespace App.Models
{
	public class Node
	{
		public static int       GlobalID = 1;
		
		//
		
		public  MetaObject      MetaObject;
		public  int             Id;
		public  List<Branch>    Next = new List<Branch>();
		public  List<Branch>    FromOthers = new List<Branch>();
		
		/// <summary>
		/// Ids come from a static counter shared by all nodes, so the first node built gets 1.
		/// </summary>
		public Node()
		{
			Id = GlobalID;
			GlobalID++;
		}
	}
}
