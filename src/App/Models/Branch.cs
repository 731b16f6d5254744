/*
 * A directed edge from a start node to a destination node; each branch gets its own new
 * BranchData.
 */
namespace App.Models
{
	public class Branch
	{
		public  Node            Start;
		public  Node            Destination;
		public  BranchData      Data = new BranchData();
		
		public Branch(Node start, Node dest)
		{
			Start = start;
			Destination = dest;
		}
	}
	
	public class BranchData
	{
		public  int             P1;
	}
}
