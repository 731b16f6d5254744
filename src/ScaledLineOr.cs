using UnityEngine;

/// <summary>
/// A road between two anchors: every frame it sits between S and E, faces from S to E along its
/// local z, and its z scale is the distance less Offset at each end (roads stop at the dome surface).
/// The mesh is expected to be one unit long along z, centred on its pivot.
/// </summary>
public class ScaledLineOr : Line
{
    private void LateUpdate()
    {
        Refresh();
    }

    /// <summary>
    /// Does nothing until both ends are set, or while they coincide.
    /// </summary>
    public override void Refresh()
    {
        if (S == null || E == null)
            return;

        var start = S.position;
        var delta = E.position - start;
        var distance = delta.magnitude;
        if (distance == 0)
            return;

        var direction = delta / distance;
        transform.position = start + direction * (distance / 2);
        transform.rotation = Quaternion.LookRotation(direction);

        var scale = transform.localScale;
        scale.z = Mathf.Max(0, distance - 2 * Offset);
        transform.localScale = scale;
    }

    public override void SetMaterial(Material m)
    {
        SetMaterial(gameObject, m);
    }
}
