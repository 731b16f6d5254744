namespace Utils.Splines
{
    /// <summary>
    /// Where a segment lies on the curve; Spline treats the end segments apart from the middle ones.
    /// </summary>
    public enum SplineSegmentType
    {
        First,
        Middle,
        Last
    }
}
