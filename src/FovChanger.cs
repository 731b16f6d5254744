using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Если нужно изменить FO камер на деве - с этим все просто
/// </summary>
public class FovChanger : MonoBehaviour
{
    /// <summary>
    /// Текст для читаможности на интерфейсе текущего FO.
    /// </summary>
	public Text text;
    /// <summary>
    /// Камеры, для которых меняется FO
    /// </summary>
    public Camera[] Cameras;
    /// <summary>
    /// В апдейте проверяем вертикальную ось ввода, для тригера изменений
    /// </summary>
	void Update()
    {
        float v = Input.GetAxis("Vertical");
        float f = 0;
        foreach (var cam in Cameras)
        {
            // GetAxis returns -1..1, so the FOV changes by up to one degree per frame, and the
            // rate depends on frame rate.
            cam.fieldOfView = cam.fieldOfView + v;
            // After the loop, f holds the last camera's value.
            f = cam.fieldOfView;
        }

        text.text = f.ToString("0.00");
    }
}
