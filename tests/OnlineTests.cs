/*
 * Runs sign-in, online saving and loading, social reports, purchase records and the
 * cross-promotion ad against GameServer, which each test starts on TestSettings.Server with empty
 * account and purchase tables. Assertions read the server's stored Account for "local_player"
 * alongside the menu's labels and statics. ServerSaveFromAnotherDevice plants a save that claims
 * device 2 of 2, so the client must decide between its own save and the server's.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json;
using Prime31;
using UnityEngine;
using Xunit;

/// <summary>Sign-in, online save and load, reports and the cross-promotion ad, against the stand-in server.</summary>
public class OnlineTests : GameTest
{
	readonly WebApplication server;

	public OnlineTests()
	{
		GameServer.Accounts.Clear();
		GameServer.Purchases.Clear();
		server = GameServer.Start(TestSettings.Server);
	}

	/// <summary>
	/// The server is stopped before the base class deletes the prefs file, so a test's last
	/// requests finish first.
	/// </summary>
	public override void Dispose()
	{
		server.StopAsync().Wait();
		base.Dispose();
	}

	Account Stored => GameServer.Accounts["local_player"];

	void ServerSaveFromAnotherDevice(int lv)
	{
		var other = Scenes.Data["player_data"]["player_data_hand"].ToObject<player_data_c>();
		other.lv = lv;
		// The planted save is the data file's default with only lv changed. device_id 2 and
		// total_device 2 mark it as coming from another device.
		GameServer.Accounts["local_player"] = new Account { account_id = "local_player", name = "Other", data = JsonConvert.SerializeObject(other), device_id = 2, total_device = 2 };
	}

	[Fact]
	public void signing_in_and_out_switches_the_account_labels_and_buttons()
	{
		Menu();
		Run("send UI ui_login_account", "wait 0.1");
		Assert.Equal("Local Player", Label("info_account_uilabel"));
		Assert.True(Shown("info_logout_button") && Shown("server_button_collect"));
		Assert.False(Shown("info_login_button"));
		Run("send UI ui_logout_account");
		Assert.Equal("", Label("info_account_uilabel"));
		Assert.True(Shown("info_login_button"));
		Assert.False(Shown("login_online_button_collect"));
	}

	[Fact]
	public void with_no_save_on_the_server_this_device_owns_it_and_buying_and_renaming_save_again()
	{
		save.coin = 5000;
		save.unlocked_tank = new[] { 0, 1 };
		Menu();
		Run("send UI ui_login_account", "wait 0.1");
		// With nothing stored on the server, this device takes id 1 and uploads its save as the
		// owner.
		Assert.Equal(1, PlayerPrefs.GetInt("device_id"));
		Assert.Equal(1, Stored.device_id);
		Assert.Contains("\"coin\":5000", Stored.data);
		Run("send UI ui_next_tank", "send UI ui_buy_tank", "wait 0.1");
		Assert.Contains("\"player_bought_tank\":[0,1]", Stored.data);
		Run("type input_name_uilabel Ace", "send UI ui_set_name", "wait 0.1");
		Assert.Equal("Ace", Stored.name);
	}

	[Fact]
	public void a_save_from_another_device_asks_and_keeping_the_local_one_writes_it_to_the_server()
	{
		ServerSaveFromAnotherDevice(7);
		PlayerPrefs.SetInt("device_id", 1);
		Menu();
		Run("send UI ui_login_account", "wait 0.1");
		Assert.True(Shown("new_data_bar"));
		// The dialog compares the server's level 7 and name with the local level 0.
		Assert.Equal(("7", "0", "Other"), (Label("data_server_lv_label"), Label("data_local_lv_label"), Label("data_server_name_label")));
		Run("send UI ui_confirm_save", "wait 0.1");
		Assert.False(Shown("new_data_bar"));
		Assert.Equal(1, Stored.device_id);
		Assert.Contains("\"lv\":0", Stored.data);
	}

	[Fact]
	public void taking_the_server_save_rebuilds_the_menu_and_writes_it_back_and_a_check_loads_again()
	{
		ServerSaveFromAnotherDevice(7);
		PlayerPrefs.SetInt("device_id", 1);
		Menu();
		Run("send UI ui_login_account", "wait 0.1", "send UI ui_confirm_load", "wait 0.1");
		Assert.Equal(7, player_data.hd.lv);
		Assert.Equal("Other", player_data.player_name);
		Assert.Equal("7", Label("info_player_lv_uilabel"));
		// Taking the server save writes it back under this device's id 1.
		Assert.Equal(1, Stored.device_id);

		ServerSaveFromAnotherDevice(9);
		Run("send UI ui_check_data_online", "wait 0.1");
		// The check button hides for about 10 s after a check and returns after the wait.
		Assert.False(Shown("check_data_button"));
		Assert.Equal("9", Label("data_server_lv_label"));
		Run("wait 10");
		Assert.True(Shown("check_data_button"));
	}

	[Fact]
	public void device_ids_decide_between_owning_the_save_and_asking()
	{
		ServerSaveFromAnotherDevice(7);
		Menu();
		var data = Get<player_data>("UI");
		string answer = JsonConvert.SerializeObject(Stored);
		player_data.account = "local_player";

		data.net_data_back(answer);
		// With no local id, the device takes total_device + 1 = 3 and asks which save to keep.
		Assert.Equal(3, PlayerPrefs.GetInt("device_id"));
		Assert.True(account_con.indecide && Shown("new_data_bar"));

		account_con.indecide = false;
		PlayerPrefs.SetInt("device_id", 2);
		// A local id equal to the server's device_id 2 makes this device the owner without asking.
		data.net_data_back(answer);
		Assert.True(account_con.issetdataowner);
		Assert.False(account_con.indecide);

		player_data.account = "someone_else";
		account_con.issetdataowner = false;
		data.net_data_back(answer);
		Assert.False(account_con.issetdataowner || account_con.indecide);
		// An account with no stored progress may answer with no data at all.
		data.net_data_back("{\"account_id\":\"someone_else\",\"data\":null}");
		Assert.False(account_con.issetdataowner || account_con.indecide);
	}

	[Fact]
	public void scores_and_achievements_are_reported_at_menu_start_while_signed_in()
	{
		save.all_killed_tank = 60;
		save.mission = 12;
		Menu();
		Run("send UI ui_login_account", "wait 0.1");
		Assert.DoesNotContain(reports, r => r.StartsWith("[social]"));
		// Scores go out on a menu start while signed in, not at sign-in, so the test returns from
		// a mission to trigger them.
		Run("send UI go_mission", "wait 1.1", "send HUD ui_quit", "wait 2.2", "wait 3");
		Assert.Equal("main", Engine.CurrentScene);
		Assert.Contains("[social] score 60 to leaderboard_0", reports);
		Assert.Contains("[social] score 12 to leaderboard_3", reports);
		Assert.Contains("[social] achievement achievement_1 100", reports);
		Assert.Contains("[social] achievement achievement_8 100", reports);
		Assert.DoesNotContain("[social] achievement achievement_2 100", reports);
	}

	[Fact]
	public void a_paid_purchase_is_recorded_on_the_server()
	{
		Menu();
		Run("send UI ui_login_account", "wait 0.1");
		GoogleIABManager.raisePurchaseSucceeded(new GooglePurchase { productId = "gold_pack_01" });
		Run("wait 0.1");
		var record = Assert.Single(GameServer.Purchases);
		// The record holds strings: the product, the charged amount and the gold before the
		// credit, both 10, and the account.
		Assert.Equal(("gold_pack_01", "10", "10", "local_player"), (record["product_id"], record["charged"], record["gold_before"], record["account"]));
	}

	[Fact]
	public void the_cross_promotion_ad_shows_early_blocks_the_menu_and_opens_or_closes_on_a_click()
	{
		PlayerPrefs.SetInt("help", 1);
		Run("wait 4.5");
		Assert.True(Shown("ad_plane"));
		// While the ad shows, the UI camera is disabled, so the login click does nothing.
		Assert.False(Get<UICamera>("Main_Camera").enabled);
		Assert.Equal(800, Get<Renderer>("ad_plane").material.mainTexture.width);
		Run("click info_login_button");
		Assert.False(account_con.islogin);

		// The close button sits at the plane's top right corner.
		Run("mousepos 983 551", "mouse 0 up", "wait 0.1");
		Assert.False(Shown("ad_plane"));
		Assert.True(Get<UICamera>("Main_Camera").enabled);
		Assert.DoesNotContain(reports, r => r.StartsWith("[open]"));

		var ad = Get<meldano>("Main_Camera");
		Assert.Contains(ad.cur_ad_id, meldano.showed_ad_id);
		// show_ad runs again, and a click at the plane's centre opens the ad's url.
		ad.show_ad();
		Run("mousepos 640 360", "mouse 0 up", "wait 0.1");
		Assert.Contains("[open] " + meldano.ad_info_cache.ad_info[ad.cur_ad_id].url, reports);
	}
}
