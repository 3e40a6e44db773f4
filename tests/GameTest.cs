using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the host on its own PlayerPrefs file, with the game's statics as at a first start.</summary>
public abstract class GameTest : IDisposable
{
	protected readonly string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");

	protected GameTest()
	{
		player_data.hd = null;
		player_data.not_first_lunch = false;
		player_data.cur_stage = player_data.cur_mission = player_data.mission_type = 0;
		player_data.account = player_data.account_name = null;
		account_con.islogin = account_con.server_ready = account_con.issetdataowner = account_con.indecide = false;
		Host.Start(prefs);
		config_ui.config = config_ui.read_config();
	}

	protected static T Get<T>(string name) => Host.Find(name).GetComponent<T>();

	public void Dispose() { if (File.Exists(prefs)) File.Delete(prefs); }
}
