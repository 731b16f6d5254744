using System.Collections.Generic;

namespace App.Data
{
    /// <summary>
    /// Settings of the meta map: row count, where special objects, fog and viruses start, and the
    /// chances (compared with Random.value) of fog and viruses.
    /// </summary>
    [System.Serializable]
    public class TreeGenerationParams
    {
        public string Name;
        /// <summary>
        /// Rows of the map; the last one holds the nucleus.
        /// </summary>
        public int MaxRows;
        public int SpecialObjectsStartIndex;
        public int FogStartIndex;
        public int VirusStartIndex;
        public int RowsWithDoubleFog;
        public int RowsWithDoubleVirus;
        /// <summary>
        /// P1 of every branch into row 2.
        /// </summary>
        public int FirstLineBranches;
        public List<MetaObjectType> SpecialTypes = new List<MetaObjectType>();
        /// <summary>
        /// Type of the objects of row 1.
        /// </summary>
        public MetaObjectType FirstObjectType;
        public float ChanceFor2ndLineMedPaths;
        public float SecondVirusChance;
        public float VirusWithFogChance;
        public float VirusNoFogChance;
        public float SecondFogChance;
        public float FogChanceOnSpecialObject;
        public float FogChanceOnStandardObject;
        /// <summary>
        /// The P1 changes allowed when path values are balanced.
        /// </summary>
        public int[] P2_VALUES = new int[0];
        /// <summary>
        /// Outrun time taken on arriving at a node with a virus.
        /// </summary>
        public float OutrunTimeDecreaseOnVirusObject;
        /// <summary>
        /// P1 of the roads into the nucleus before items: 0 easy, 30 medium, 60 hard.
        /// </summary>
        public int FinalPathValue;
    }
}
