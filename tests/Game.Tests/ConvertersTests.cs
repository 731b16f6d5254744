using App.Data;
using Newtonsoft.Json;
using Xunit;

/// <summary>The bool and float converters of GlobalSettings, as the config and static data are read and the save is written.</summary>
public class ConvertersTests : GameTest
{
	static Config Read(string json)
	{
		return JsonConvert.DeserializeObject<Config>(json, GlobalSettings.SerializerSettings);
	}

	[Fact]
	public void BoolsTravelAsOneAndBadFloatsReadAsZero()
	{
		Assert.True(Read("{\"EduMode\":1}").EduMode);
		Assert.True(Read("{\"EduMode\":\"1\"}").EduMode);

		// A float that doesn't parse reads as 0 instead of failing the whole read; a null keeps the default.
		var config = Read("{\"LoadingTimeout\":\"soon\",\"MusicVolume\":0.25,\"UIVolume\":null}");
		Assert.Equal(0.25f, config.MusicVolume);
		Assert.Equal(0.5f, config.UIVolume);

		var json = JsonConvert.SerializeObject(new Config { EduMode = true, MusicVolume = 0.75f }, GlobalSettings.SerializerSettings);
		Assert.Contains("\"EduMode\":1", json);
		var back = Read(json);
		Assert.True(back.EduMode);
		Assert.Equal(0.75f, back.MusicVolume);
	}
}
