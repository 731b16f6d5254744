/*
 * Exercises the static-data download. DownloadFrom writes a config naming a sheets service URL and
 * calls Program.DownloadStaticData. It then pumps engine frames, 10 ms apart, until the downloader
 * object is gone or 10 s pass. One test serves CSV sheets from a local SheetsServer and checks
 * that the cached data.json supplies texts and complexity sets. The other test points at a stopped
 * server.
 */
using System;
using System.IO;
using System.Threading;
using App.Data;
using Localization;
using Sheets;
using UnityEngine;
using Xunit;

/// <summary>Job 6: static data downloaded from the sheets service, cached as data.json, then loaded by the game.</summary>
public class SheetsTests : GameTest
{
	const string SHEET_ID = "test-sheet";

	readonly string _configFile = ResourcesManager.Resources.GetNotBakedPath("configs/config", "json");
	readonly string _dataFile = ResourcesManager.Resources.GetNotBakedPath(new Config().StaticDataPath, "json");

	void DownloadFrom(string url)
	{
		// The old cache is deleted first, so finding it afterwards shows this download wrote it.
		File.Delete(_dataFile);
		File.WriteAllText(_configFile, "{\"StaticDataSheetID\": \"" + SHEET_ID + "\", \"SheetsServiceUrl\": \"" + url + "\"}");
		Program.DownloadStaticData();
		var deadline = DateTime.UtcNow.AddSeconds(10);
		// Frames are pumped so the downloader can finish and remove itself; the deadline ends a
		// download that never does.
		while (GameObject.Find("downloader") != null && DateTime.UtcNow < deadline)
		{
			EngineLoop.Frame();
			Thread.Sleep(10);
		}
		Assert.Null(GameObject.Find("downloader"));
	}

	public override void Dispose()
	{
		// Resources.Load prefers a cached data.json: later tests must get the baked data again.
		File.Delete(_configFile);
		File.Delete(_dataFile);
		base.Dispose();
	}

	[Fact]
	public void DownloadedSheetsAreCachedAndLoadedAsTheStaticData()
	{
		var sheet = Path.Combine(TempDir, "sheets", SHEET_ID);
		Directory.CreateDirectory(sheet);
		// The quoted value keeps its comma, which the Easy_complexity assertion checks.
		File.WriteAllText(Path.Combine(sheet, "Texts.csv"), "Key,Value\nEasy_complexity,\"Tutorial, from the sheet\"\n");
		File.WriteAllText(Path.Combine(sheet, "ComplexitySets.csv"),
			"Complexity,TreeParamsName,RacingParamsName,StartPoints,StartTime\nHard,SheetTree,SheetRacing,5,42\n");
		// A quoted, comma-separated cell becomes a list of enum values.
		File.WriteAllText(Path.Combine(sheet, "TreeParams.csv"), "Name,MaxRows,SpecialTypes\nSheetTree,7,\"Centrosome,Golgi\"\n");

		using (var server = new SheetsServer(Path.Combine(TempDir, "sheets"), 0))
		{
			server.Start();
			DownloadFrom(server.Url);
		}

		Assert.True(File.Exists(_dataFile));
		var sd = Program.LoadStaticData();
		Assert.Equal("Tutorial, from the sheet", TextResources.GetString("Easy_complexity"));
		Assert.Null(sd.GetSet(Complexity.Easy)); // the sheets' rows replace the baked data
		var hard = sd.GetSet(Complexity.Hard);
		Assert.Equal(42f, hard.StartTime);
		Assert.Equal(7, hard.TreeParams.MaxRows);
		Assert.Equal(new[] { MetaObjectType.Centrosome, MetaObjectType.Golgi }, hard.TreeParams.SpecialTypes);
	}

	[Fact]
	public void AServiceThatIsDownWritesNoDataAndLogsTheError()
	{
		string url;
		// The server is disposed before the download, which leaves a URL with nothing listening.
		using (var server = new SheetsServer(TempDir, 0))
		{
			server.Start();
			url = server.Url;
		}

		DownloadFrom(url);

		Assert.False(File.Exists(_dataFile));
		Assert.Contains(Logs, l => l.StartsWith("Error: gsloader: cannot list the sheets of '" + SHEET_ID + "'"));
		// The game still loads the baked data.
		Assert.NotNull(Program.LoadStaticData().GetSet(Complexity.Easy));
	}
}
