using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestSettings
{
	/// <summary>The game's fixed server addresses reach the stand-in server through this proxy setting.</summary>
	public const string Server = "http://127.0.0.1:18123";

	[System.Runtime.CompilerServices.ModuleInitializer]
	internal static void PointServersHere() => Environment.SetEnvironmentVariable("http_proxy", Server);
}

/// <summary>Starts the host on its own PlayerPrefs file, with the game's statics as at a first start.</summary>
public abstract class GameTest : IDisposable
{
	protected readonly string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
	/// <summary>What the engine reported: scene loads, sounds, opened addresses.</summary>
	protected readonly List<string> reports = new List<string>();
	/// <summary>What the engine logged of the scripts' exceptions.</summary>
	protected readonly StringWriter errors = new StringWriter();
	/// <summary>The save a test starts from: the data file's default save until the test changes it.</summary>
	protected readonly player_data_c save = Scenes.Data["player_data"]["player_data_hand"].ToObject<player_data_c>();

	protected GameTest() => Restart();

	/// <summary>A start of the game as after a reboot of the device: statics as new, the same PlayerPrefs.</summary>
	protected void Restart()
	{
		player_data.hd = null;
		player_data.not_first_lunch = false;
		player_data.cur_stage = player_data.cur_mission = player_data.mission_type = 0;
		player_data.account = player_data.account_name = null;
		account_con.islogin = account_con.server_ready = account_con.issetdataowner = account_con.indecide = false;
		meldano.ad_info_cache = null;
		meldano.showed_ad_id = null;
		meldano.last_show_time = 0;
		meldano.not_first_lunch = false;
		Engine.Report = reports.Add;
		Console.SetError(errors);
		Application.platform = RuntimePlatform.WindowsPlayer;
		Host.Start(prefs);
		config_ui.config = config_ui.read_config();
	}

	/// <summary>A later start: the tutorial seen and the test's save stored, then up to the start screen.</summary>
	protected void Menu()
	{
		PlayerPrefs.SetInt("help", 1);
		PlayerPrefs.SetString("data", JsonConvert.SerializeObject(save));
		Run("wait 7");
		Assert.Equal("main", Engine.CurrentScene);
	}

	protected static void Run(params string[] commands) { foreach (string c in commands) Host.Execute(c); }
	protected static T Get<T>(string name) => Host.Find(name).GetComponent<T>();
	protected static string Label(string name) => Get<UILabel>(name).text;
	protected static bool Shown(string name) => Host.Find(name).activeInHierarchy;

	public virtual void Dispose() { if (File.Exists(prefs)) File.Delete(prefs); }
}
