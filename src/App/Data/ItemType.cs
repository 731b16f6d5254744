namespace App.Data
{
    /// <summary>
    /// Shop items. Each item's effect size is ItemData.Value; the rules are in Logic.
    /// </summary>
    public enum ItemType
    {
        /// <summary>Adds Value to the racer's average speed in every racing.</summary>
        IncreaseAverageSpeed,
        /// <summary>Absorbs one gate hit on the final racing, then is used up.</summary>
        FinalShield,
        /// <summary>Takes Value off the slowdown of every gate hit.</summary>
        DecreaseObstacleSlowdown,
        /// <summary>Every protein bonus speeds the racer up by Value.</summary>
        IncreaseSpeedOnPoints,
        /// <summary>Clears the fog on the map at once and lets the player see into later fog.</summary>
        RevealFog,
        /// <summary>Adds Value to the path weight K1 of every map object.</summary>
        IncreaseObjectWeight,
        /// <summary>The next racing runs without the chasing virus wave, then is used up.</summary>
        DisableVirusWave,
        /// <summary>Lowers the complexity of the roads into the nucleus by Value.</summary>
        EasyFinalRoads
    }
}
