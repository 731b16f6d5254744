using UnityEngine;

/// <summary>
/// Аттрибуты уже не нужно что-то объяснять
/// </summary>
public class InspectorTooltipAttribute : PropertyAttribute
{
    /// <summary>
    /// Set once from the attribute declaration and never changed.
    /// </summary>
    public readonly string Text;

    public InspectorTooltipAttribute(string text)
    {
        Text = text;
    }
}
