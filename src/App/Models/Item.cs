/*
 * An item with its data and a flag marking whether it has been applied.
 */
using App.Data;

namespace App.Models
{
	public class Item
	{
		public  bool        WasApplied;
		public	ItemData	Data;
	}
}
