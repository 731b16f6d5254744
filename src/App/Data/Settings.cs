namespace App.Data
{
    /// <summary>
    /// General game settings of the static data.
    /// </summary>
    public class Settings
    {
        public float DialogSoundsBreakLength;
        public float PauseBeforeRestart;
        public int TotalShots;
    }
}
