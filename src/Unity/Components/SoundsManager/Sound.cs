using System.Collections.Generic;
using Unity.Components.Logs;
using Unity.Components.SoundsManager.Tools;
using UnityEngine;

namespace Unity.Components.SoundsManager
{
	/// <summary>
	/// Plays clips loaded from Resources ("UI/…", "Dialogs/{id}", music tracks under "Music/").
	/// 2D sounds are AudioSources on one persistent host object, 3D sounds get an object of their
	/// own at their position. Each sound follows the volume of its channel, also after a volume
	/// change. A missing clip still gives a usable controller (a silent source), except for
	/// PlayVoice, which returns null so the caller can treat the line as silent.
	/// </summary>
	public static class Sound
	{
		private const string MUSIC_FOLDER = "Music/";

		private static float _musicVolume = 1f;
		private static float _voiceVolume = 1f;
		private static float _uiVolume = 1f;

		private static GameObject _3dPrototype;
		private static SoundsHost _host;
		private static readonly Dictionary<int, IAudioSourceController> _channels = new Dictionary<int, IAudioSourceController>();

		public static float MusicVolume
		{
			set
			{
				_musicVolume = value;
				ApplyVolumes();
			}
		}

		public static float VoiceVolume
		{
			set
			{
				_voiceVolume = value;
				ApplyVolumes();
			}
		}

		public static float UIVolume
		{
			set
			{
				_uiVolume = value;
				ApplyVolumes();
			}
		}

		/// <summary>
		/// Nothing in the game pauses the sound system as a whole, so this stays false.
		/// </summary>
		public static bool IsPaused { get; private set; }

		public static IAudioSourceController PlayUI(string path)
		{
			return Play(LoadClip(path), SourceType.UI, false, null);
		}

		public static IAudioSourceController PlayUI(AudioClip clip)
		{
			return Play(clip, SourceType.UI, false, null);
		}

		public static IAudioSourceController PlayUIRandom(string[] paths)
		{
			return PlayUI(PickRandom(paths));
		}

		public static IAudioSourceController PlayUILoop(string path)
		{
			return Play(LoadClip(path), SourceType.UI, true, null);
		}

		public static IAudioSourceController PlayMusic(string track)
		{
			return Play(LoadClip(MUSIC_FOLDER + track), SourceType.Music, false, null);
		}

		public static IAudioSourceController PlayMusicLoop(string track)
		{
			return Play(LoadClip(MUSIC_FOLDER + track), SourceType.Music, true, null);
		}

		/// <summary>
		/// Null when the clip does not exist.
		/// </summary>
		public static IAudioSourceController PlayVoice(string path)
		{
			var clip = LoadClip(path);
			if (clip == null)
				return null;

			return Play(clip, SourceType.Voice, false, null);
		}

		/// <summary>
		/// Plays one of the clips at a world position, on a copy of the 3D prototype when one is
		/// set, else on a bare object.
		/// </summary>
		public static IAudioSourceController Play3DUISoundRandom(string[] paths, Vector3 position)
		{
			GameObject obj;
			if (_3dPrototype != null)
				obj = Object.Instantiate(_3dPrototype, position, Quaternion.identity);
			else
				obj = new GameObject("Sound3D");
			obj.transform.position = position;

			return Play(LoadClip(PickRandom(paths)), SourceType.UI, false, obj);
		}

		/// <summary>
		/// Plays the clip on a channel of the given type: the sound still playing on that channel
		/// is stopped first. With a parent the source sits on a new child object of it.
		/// </summary>
		public static IAudioSourceController PlaySoundAtChannel(AudioClip clip, Transform parent, int channel, SourceType type)
		{
			var key = (int)type * 1000 + channel;
			IAudioSourceController previous;
			if (_channels.TryGetValue(key, out previous))
				previous.Stop();

			GameObject obj = null;
			if (parent != null)
			{
				obj = new GameObject("Sound");
				obj.transform.parent = parent;
				obj.transform.localPosition = Vector3.zero;
			}

			var controller = Play(clip, type, false, obj);
			_channels[key] = controller;
			return controller;
		}

		/// <summary>
		/// The object copied for every 3D sound; null means a bare object with an AudioSource.
		/// </summary>
		public static void Set3DPrototype(GameObject prototype)
		{
			_3dPrototype = prototype;
		}

		public static bool IsNull(IAudioSourceController controller)
		{
			return controller == null || controller.Player == null;
		}

		internal static float GetVolume(SourceType type)
		{
			switch (type)
			{
				case SourceType.Music:
					return _musicVolume;
				case SourceType.Voice:
					return _voiceVolume;
				default:
					return _uiVolume;
			}
		}

		private static SoundsHost Host
		{
			get
			{
				if (_host == null)
				{
					var obj = new GameObject("Sounds");
					Object.DontDestroyOnLoad(obj);
					_host = obj.AddComponent<SoundsHost>();
					Log.Debug("sound: host created");
				}
				return _host;
			}
		}

		private static AudioClip LoadClip(string path)
		{
			if (string.IsNullOrEmpty(path))
				return null;

			var clip = UnityEngine.Resources.Load<AudioClip>(path);
			if (clip == null)
				Log.Debug("sound: clip '{0}' not found", path);
			return clip;
		}

		private static string PickRandom(string[] paths)
		{
			if (paths == null || paths.Length == 0)
				return null;

			return paths[Random.Range(0, paths.Length)];
		}

		/// <param name="obj">An object made for this sound alone, or null for the host.</param>
		private static IAudioSourceController Play(AudioClip clip, SourceType type, bool loop, GameObject obj)
		{
			var host = Host;
			AudioSource source;
			if (obj != null)
			{
				source = obj.GetComponent<AudioSource>();
				if (source == null)
					source = obj.AddComponent<AudioSource>();
			}
			else
			{
				source = host.gameObject.AddComponent<AudioSource>();
			}

			source.clip = clip;
			source.loop = loop;
			var controller = new AudioSourceController(source, type, host, obj != null);
			host.Add(controller);
			source.Play();

			Log.Debug("sound: play {0} '{1}'{2}", type, clip != null ? clip.name : "<none>", loop ? " loop" : "");
			return controller;
		}

		private static void ApplyVolumes()
		{
			if (_host != null)
				_host.ApplyVolumes();
		}
	}

	/// <summary>
	/// The persistent object of Sound: holds the 2D sources, runs the fades and releases one-shots
	/// that have ended.
	/// </summary>
	public class SoundsHost : MonoBehaviour
	{
		private readonly List<AudioSourceController> _controllers = new List<AudioSourceController>();

		internal void Add(AudioSourceController controller)
		{
			_controllers.Add(controller);
		}

		internal void ApplyVolumes()
		{
			foreach (var controller in _controllers)
				controller.ApplyVolume();
		}

		private void Update()
		{
			for (int i = _controllers.Count - 1; i >= 0; i--)
			{
				var controller = _controllers[i];
				if (controller.IsFinished)
					controller.Release();

				if (controller.IsReleased || controller.Player == null)
					_controllers.RemoveAt(i);
			}
		}
	}
}
