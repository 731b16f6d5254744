using UnityEngine;

/// <summary>
/// enum для выпадающего списка на видах
/// </summary>
public class EnumFlagsAttribute : PropertyAttribute
{
    /// <summary>
    /// Holds no data; it only marks a field for a matching property drawer.
    /// </summary>
    public EnumFlagsAttribute()
    {        
    }
}
