using UnityEngine;

/// <summary>
/// Уничтоженец
/// </summary>
public class Destroyer : MonoBehaviour
{
    /// <summary>
    /// Цель для уничтожения
    /// </summary>
    public GameObject Target;

    /// <summary>
    /// Метод для уничтожения
    /// </summary>
    public void DestroyTarget()
    {
        // Destroy takes effect at the end of the current frame, not immediately.
        Destroy(Target);
    }
}
