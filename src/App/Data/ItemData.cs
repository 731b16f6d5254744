namespace App.Data
{
    /// <summary>
    /// A shop item. The price is TimeCost when above 0, else PointsCost; DescriptionGame is a text
    /// key whose text may hold {0} for Value, the size of the item's effect.
    /// </summary>
    public class ItemData
    {
        public string Name;
        public ItemType Type;
        public string DescriptionGame;
        public string DescriptionFiction;
        public int PointsCost;
        public int TimeCost;
        public float Value;
    }
}
