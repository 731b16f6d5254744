namespace App.Models
{
	/// <summary>
	/// Branching rule of a lower node when a tree row is added.
	/// </summary>
	public enum BranchLimit
	{
		None,
		MoreThanOneRequired
	}
}
