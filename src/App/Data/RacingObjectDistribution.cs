using System.Collections.Generic;

namespace App.Data
{
    /// <summary>
    /// Share of the track slots per racing object type. Fill builds Values in a fixed order; earlier
    /// entries win when the slots run out, so gates and speed pads come first.
    /// </summary>
    [System.Serializable]
    public class RacingObjectDistribution
    {
        /// <summary>
        /// Same as the name of the racing params it belongs to.
        /// </summary>
        public string Name;
        public float VirusGates;
        public float SpeedBonus;
        public float LinearBonus;
        public float RadialBonus;
        public float EmptySpace;

        public List<KeyValuePair<RacingObjectType, float>> Values { get; private set; }

        public void Fill()
        {
            Values = new List<KeyValuePair<RacingObjectType, float>>
            {
                new KeyValuePair<RacingObjectType, float>(RacingObjectType.VirusGates, VirusGates),
                new KeyValuePair<RacingObjectType, float>(RacingObjectType.SpeedBonus, SpeedBonus),
                new KeyValuePair<RacingObjectType, float>(RacingObjectType.LinearBonus, LinearBonus),
                new KeyValuePair<RacingObjectType, float>(RacingObjectType.RadialBonus, RadialBonus),
                new KeyValuePair<RacingObjectType, float>(RacingObjectType.EmptySpace, EmptySpace)
            };
        }
    }
}
