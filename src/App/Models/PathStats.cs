/*
 * A plain set of named numbers for a path; C1 and C2 start at 10, all others at zero.
 */
namespace App.Models
{
	public class PathStats
	{
		public  float       K1_1;
		public  int         K2_1;
		public  int         K3_1;
		public  float       K1_2;
		public  int         K2_2;
		public  int         K3_2;
		public  int         P1;
		public  int         W;
		public  float       Y1;
		public  float       Y2;
		public  float       X;
		public  int         P2;
		public  int         RND;
		public  int         C1 = 10;
		public  int         C2 = 10;
	}
}
