namespace App.Data
{
    /// <summary>
    /// One difficulty level: the names of its tree and racing parameters (the racing distribution
    /// shares the racing params name), resolved by StaticData.UpdateDataFormat, and the resources a
    /// game starts with.
    /// </summary>
    public class ComplexitySet
    {
        public Complexity Complexity;
        public string TreeParamsName;
        public string RacingParamsName;
        /// <summary>
        /// Protein points and outrun time given when the level is chosen.
        /// </summary>
        public float StartPoints;
        public float StartTime;

        public TreeGenerationParams TreeParams;
        public RacingGenerationParams RacingParams;
        public RacingObjectDistribution RacingObjectDistribution;
    }
}
