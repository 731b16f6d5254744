using System.Collections.Generic;

namespace Utils.Splines
{
    /// <summary>
    /// A curve that exposes its tessellated points, as drawn by RenderUtility.RenderSpline.
    /// </summary>
    public interface ISpline
    {
        List<SplinePointData> Cache { get; }
    }
}
