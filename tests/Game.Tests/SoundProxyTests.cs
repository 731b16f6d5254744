using System.Linq;
using App.Controllers;
using App.Data;
using Unity.Components.SoundsManager;
using UnityEngine;
using Xunit;

/// <summary>
/// Job 9: Program's start prepares SoundProxy's ambient loops and menu music paused, then applies the
/// configured volumes; the proxy resumes, pauses and swaps them through Sound, whose sources live on
/// its "Sounds" host.
/// </summary>
public class SoundProxyTests : GameTest
{
	static AudioSource[] Sources()
	{
		return GameObject.Find("Sounds").GetComponents<AudioSource>();
	}

	[Fact]
	public void BootPreparesPausedLoopsAtTheConfiguredVolumesThatTheProxyResumesPausesAndSwaps()
	{
		BootScene.Start();
		EngineLoop.Frame();

		var config = new Config();
		var sources = Sources();
		Assert.Equal(3, sources.Length);
		Assert.All(sources, s => Assert.True(s.loop && !s.isPlaying));
		Assert.Equal(new[] { config.MusicVolume, config.UIVolume, config.UIVolume }, sources.Select(s => s.volume).OrderBy(v => v));
		var music = sources.Single(s => s.volume == config.MusicVolume);

		SoundProxy.StartOrResumeAmbient();
		Assert.Equal(sources, Sources());
		Assert.All(sources, s => Assert.True(s.isPlaying));
		SoundProxy.PauseAmbient();
		Assert.All(sources, s => Assert.False(s.isPlaying));

		// The intro is a loop of its own beside the menu music, faded out and dropped on stop.
		SoundProxy.StartIntro();
		var intro = Sources().Except(sources).Single();
		Assert.True(intro.isPlaying && intro.loop);
		Assert.True(music.isPlaying);
		SoundProxy.StopIntro();
		EngineLoop.RunSeconds(1);
		Assert.Equal(sources, Sources());

		// Volume changes reach playing sources.
		Sound.MusicVolume = 1;
		Assert.Equal(1f, music.volume);

		// A relaunch destroys the host; the next resume plays new sources.
		Object.Destroy(GameObject.Find("Sounds"));
		EngineLoop.Frame();
		SoundProxy.StartOrResumeAmbient();
		Assert.Equal(3, Sources().Length);
		Assert.All(Sources(), s => Assert.True(s.isPlaying));
	}
}
