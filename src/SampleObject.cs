using Unity.Components.Scene;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plain data holder with string, float, Guid and Vector3 auto-properties and no behaviour.
/// </summary>
public class SampleObject
{
    public string StringProperty { get; set; }
    public float FloatProperty { get; set; }
    public System.Guid GuidProperty { get; set; }
    public Vector3 VectorProperty { get; set; }
}
