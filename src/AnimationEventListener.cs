using Unity.Components.SoundsManager;
using UnityEngine;

/// <summary>
/// Провайдер звука из аниматора
/// </summary>
[RequireComponent(typeof(Animation))]
public class AnimationEventListener : MonoBehaviour
{
	/// <summary>
	/// Воспроизвести звук
	/// </summary>
	/// <param name="clip">Звук</param>
	public void PlaySound(AudioClip clip)
	{
		// Passes the clip to Sound.PlayUI; this component keeps no audio source of its own.
		Sound.PlayUI(clip);
	}
}
