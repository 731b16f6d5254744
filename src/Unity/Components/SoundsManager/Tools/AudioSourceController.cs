using System.Collections;
using UnityEngine;

namespace Unity.Components.SoundsManager.Tools
{
	/// <summary>
	/// Controls one AudioSource made by Sound. The source volume is the channel volume times the
	/// fade level, so volume changes in Sound reach sources that are already playing. Fades run as
	/// coroutines on the sound host; a new fade, Stop or release cancels the running one.
	/// </summary>
	public class AudioSourceController : IAudioSourceController
	{
		private readonly AudioSource _source;
		private readonly SourceType _type;
		private readonly MonoBehaviour _runner;
		private readonly bool _ownsObject;

		private float _fade = 1f;
		private int _fadeId;
		private bool _isFading;
		private bool _isPaused;
		private bool _isReleased;

		/// <param name="ownsObject">The source sits on an object made for it alone, which goes
		/// with the source on release.</param>
		public AudioSourceController(AudioSource source, SourceType type, MonoBehaviour runner, bool ownsObject)
		{
			_source = source;
			_type = type;
			_runner = runner;
			_ownsObject = ownsObject;
			ApplyVolume();
		}

		public AudioSource Player
		{
			get { return _source; }
		}

		internal bool IsReleased
		{
			get { return _isReleased; }
		}

		/// <summary>
		/// A one-shot that has played to its end: not looping, not paused here, not fading.
		/// </summary>
		internal bool IsFinished
		{
			get
			{
				return !_isReleased && _source != null && !_source.loop && !_isPaused && !_isFading
					&& !_source.isPlaying;
			}
		}

		public void Pause()
		{
			if (_source == null)
				return;

			_isPaused = true;
			_source.Pause();
		}

		public void UnPause()
		{
			if (_source == null)
				return;

			_isPaused = false;
			_source.UnPause();
		}

		public void Stop()
		{
			if (_source != null)
				_source.Stop();

			Release();
		}

		public void Stop(bool unscaledTime, float fadeSeconds)
		{
			StartFade(0f, fadeSeconds, unscaledTime, true);
		}

		public void FadeOut(float seconds)
		{
			Stop(false, seconds);
		}

		public void FadeOut(float seconds, float volume)
		{
			StartFade(volume, seconds, false, false);
		}

		public void FadeIn(float seconds)
		{
			StartFade(1f, seconds, false, false);
		}

		internal void ApplyVolume()
		{
			if (_source != null)
				_source.volume = Sound.GetVolume(_type) * _fade;
		}

		/// <summary>
		/// Destroys the source (or its own object); the handle stays safe to call afterwards.
		/// </summary>
		internal void Release()
		{
			if (_isReleased)
				return;

			_isReleased = true;
			_isFading = false;
			_fadeId++;

			if (_source == null)
				return;

			if (_ownsObject)
				Object.Destroy(_source.gameObject);
			else
				Object.Destroy(_source);
		}

		private void StartFade(float target, float seconds, bool unscaledTime, bool stopAtEnd)
		{
			if (_isReleased || _source == null)
				return;

			_fadeId++;
			if (seconds <= 0f || _runner == null)
			{
				_isFading = false;
				_fade = target;
				ApplyVolume();
				if (stopAtEnd)
					Stop();
				return;
			}

			_isFading = true;
			_runner.StartCoroutine(FadeTo(target, seconds, unscaledTime, stopAtEnd, _fadeId));
		}

		private IEnumerator FadeTo(float target, float seconds, bool unscaledTime, bool stopAtEnd, int id)
		{
			float from = _fade;
			float time = 0f;
			while (time < seconds)
			{
				yield return null;
				if (id != _fadeId || _source == null)
					yield break;

				time += unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
				_fade = Mathf.Lerp(from, target, time / seconds);
				ApplyVolume();
			}

			_isFading = false;
			if (stopAtEnd)
				Stop();
		}
	}
}
