namespace Unity.Components.SoundsManager
{
	/// <summary>
	/// The volume channel of a sound: each one follows its own volume in Sound.
	/// </summary>
	public enum SourceType
	{
		UI,
		Music,
		Voice
	}
}
