namespace App.Data
{
    /// <summary>
    /// A row of StaticData.RacingScores, the racing score table; no field of it is read.
    /// </summary>
    public class ScoreItem
    {
    }
}
