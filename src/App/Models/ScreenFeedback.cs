namespace App.Models
{
	/// <summary>
	/// Screen flashes asked of the view; Good and Bad are the Positive and Negative ones.
	/// </summary>
	public enum ScreenFeedback
	{
		Positive,
		Negative,
		Neutral,
		Good = Positive,
		Bad = Negative
	}
}
