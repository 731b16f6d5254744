namespace App.Data
{
    /// <summary>
    /// How often an assistant action may play; _Invalid, the value of a missing entry, plays
    /// always.
    /// </summary>
    public enum DialogSequenceFreq
    {
        _Invalid,
        OncePerSession,
        Cooldown,
        Probably
    }
}
