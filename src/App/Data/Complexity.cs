namespace App.Data
{
    /// <summary>
    /// Difficulty levels; the names also build the text keys "&lt;name&gt;_complexity".
    /// </summary>
    public enum Complexity
    {
        Easy,
        Medium,
        Hard,
        Extreme
    }
}
