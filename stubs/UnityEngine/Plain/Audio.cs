// Engine stand-in: audio (plain: values kept, no sound).
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
	}

	/// <summary>An audio source that keeps its settings and play state; no sound is made and no clock runs.</summary>
	public sealed class AudioSource : Behaviour
	{
		private bool _paused;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public float time { get; set; }
		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = true;
			_paused = false;
		}

		public void Stop()
		{
			isPlaying = false;
			_paused = false;
			time = 0f;
		}

		public void Pause()
		{
			_paused = _paused || isPlaying;
			isPlaying = false;
		}

		/// <summary>Resumes a paused source.</summary>
		public void UnPause()
		{
			isPlaying = isPlaying || _paused;
			_paused = false;
		}
	}

	public sealed class AudioListener : Behaviour
	{
	}
}
