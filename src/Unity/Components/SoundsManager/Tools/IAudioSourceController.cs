using UnityEngine;

namespace Unity.Components.SoundsManager.Tools
{
	/// <summary>
	/// Handle of one sound started by Sound. Player is the AudioSource playing it; it compares equal
	/// to null once the sound has been stopped or a one-shot has ended.
	/// </summary>
	public interface IAudioSourceController
	{
		AudioSource Player { get; }

		void Pause();
		void UnPause();

		/// <summary>
		/// Stops at once and releases the source.
		/// </summary>
		void Stop();

		/// <summary>
		/// Fades to silence over fadeSeconds, then stops and releases the source. With
		/// unscaledTime the fade runs on unscaled time, so it ends even while the game time is
		/// stopped.
		/// </summary>
		void Stop(bool unscaledTime, float fadeSeconds);

		/// <summary>
		/// Same as Stop(false, seconds).
		/// </summary>
		void FadeOut(float seconds);

		/// <summary>
		/// Fades to the given part (0..1) of the channel volume and keeps playing.
		/// </summary>
		void FadeOut(float seconds, float volume);

		/// <summary>
		/// Fades back to the full channel volume.
		/// </summary>
		void FadeIn(float seconds);
	}
}
