namespace App.Data
{
    /// <summary>
    /// Whether a run of dialogs plays in full or one random dialog of it.
    /// </summary>
    public enum DialogSequenceType
    {
        PlayFull,
        PlayRandomOne
    }
}
