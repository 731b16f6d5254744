/*
 * Keeps the menu audio controllers in static fields shared by all instances. Each loop is created
 * lazily, checked with Sound.IsNull, the first time it is needed, and is then paused, resumed or
 * rewound. PrepareCache creates the ambient loops and menu music and pauses them immediately.
 * StopIntro fades the intro out over 0.8 seconds and drops it, so the next StartIntro creates a
 * new one.
 */
using UnityEngine;

using Unity.Components.SoundsManager;
using Unity.Components.SoundsManager.Tools;

namespace App.Controllers
{
	public class SoundProxy : ActiveComponent
	{
		private static IAudioSourceController _ambient1;
		private static IAudioSourceController _ambient2;
		private static IAudioSourceController _music;

		private static IAudioSourceController _intro;

		#region ACTIVE COMPONENT OVERRIDE

		protected override void OnInit() {
			base.OnInit();
			ResetAmbients();
		}

		#endregion

		public static void PrepareCache()
		{
			StartOrResumeAmbient();
			PauseAmbient();
		}

		/// <summary>
		/// Only rewinds; the play or pause state is left as it is, and the intro is not touched.
		/// </summary>
		public static void ResetAmbients() {
			if (!Sound.IsNull(_ambient1))
				_ambient1.Player.time = 0;
			if (!Sound.IsNull(_ambient2))
				_ambient2.Player.time = 0;
			if (!Sound.IsNull(_music))
				_music.Player.time = 0;
		}

		public static void StartOrResumeAmbient() {
			if (Sound.IsNull(_ambient1))
				_ambient1 = Sound.PlayUILoop(SoundConfig.MetaGame1);
			if (Sound.IsNull(_ambient2))
				_ambient2 = Sound.PlayUILoop(SoundConfig.MetaGame2);
			if (Sound.IsNull(_music))
				_music = Sound.PlayMusicLoop("menu");

			_ambient1.Player.UnPause();
			_ambient2.Player.UnPause();
			_music.Player.UnPause();
		}

		public static void PauseAmbient() {
			if (!Sound.IsNull(_ambient1))
				_ambient1.Player.Pause();
			if (!Sound.IsNull(_ambient2))
				_ambient2.Player.Pause();
			if (!Sound.IsNull(_music))
				_music.Player.Pause();
		}

		public static void StartIntro() {
			if (Sound.IsNull(_intro))
				_intro = Sound.PlayUILoop(SoundConfig.StartMenu);
			if (Sound.IsNull(_music))
				_music = Sound.PlayMusicLoop("menu");

			_music.Player.Play();
		}

		public static void StopIntro() {
			if (_intro != null)
			{
				_intro.Stop(false, 0.8f);
				_intro = null;
			}
		}
	}
}
