using UnityEngine;

/// <summary>
/// Проигрывает анимации по очереди назначения на объекте
/// </summary>
[RequireComponent(typeof(Animation))]
public class AnimationsPlayer : MonoBehaviour
{
    /// <summary>
    /// Массив анимаций
    /// </summary>
    public AnimationClip[] Clips;
    /// <summary>
    /// Счетчик текущей анимаций
    /// </summary>
	int _i;
    /// <summary>
    /// Анимация стартует первой
    /// </summary>
	void Start()
    {
        // Clips must be non-empty. Each clip is added under its own name whenever its turn comes.
        var aAnimation = Clips[_i];
        GetComponent<Animation>().AddClip(aAnimation, aAnimation.name);
        GetComponent<Animation>().clip = aAnimation;
        GetComponent<Animation>().Play();
	}

    /// <summary>
    /// Следующий кадр - следующая анимация. И стартует ее, если предыдущая проиграла.
    /// Анимации циклические.
    /// </summary>
	void Update () 
    {
        if (!GetComponent<Animation>().isPlaying)
        {
            // Advances only after the current clip stops, then wraps; with 3 clips the order is 0,
            // 1, 2, 0.
            _i = (_i + 1) % Clips.Length;
            Start();
        }
	}
}
