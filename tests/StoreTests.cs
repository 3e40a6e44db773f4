/*
 * Drives purchases, free coins, the time-limited sale and event rewards from the menu. Paid sends
 * a successful billing callback directly, while clicks and UI messages alone must credit nothing.
 * Timing rules are set through PlayerPrefs stamps before Menu starts the menu, and the tests check
 * gold, total_charged, stored keys and which buttons show.
 */
using System;
using Prime31;
using UnityEngine;
using Xunit;

/// <summary>Purchases, free coins, the time-limited sale and event rewards.</summary>
public class StoreTests : GameTest
{
	static void Paid(string product) => GoogleIABManager.raisePurchaseSucceeded(new GooglePurchase { productId = product });

	[Fact]
	public void an_unpaid_purchase_credits_nothing_and_a_paid_one_credits_gold_hides_its_pack_and_is_consumed()
	{
		Menu();
		Run("click button_one_999");
		Assert.Contains("[billing] gold_pack_09: not paid", reports);
		// Calling the finish and credit handlers directly, without a paid purchase, leaves gold at
		// 10 and total_charged at 0.
		Run("send UI iap_con_finish_iap gold_pack_09", "send UI ui_add_gold 1700", "send UI SendMessage iap_con_finish_iap");
		Assert.Equal((10, 0), (player_data.hd.gold, player_data.hd.total_charged));
		Assert.DoesNotContain(reports, r => r.StartsWith("[billing] consumed"));
		Assert.False(Shown("button_one_2999"));

		Paid("gold_pack_09");
		Paid("gold_pack_10");
		Paid("gold_pack_11");
		// Packs 09, 10 and 11 add 1700, 4100 and 11500 gold and bring total_charged to 80. Each
		// bought pack's button hides, and pack 11 is consumed.
		Assert.Equal((10 + 1700 + 4100 + 11500, 80), (player_data.hd.gold, player_data.hd.total_charged));
		Assert.False(Shown("button_one_999") || Shown("button_one_1999") || Shown("button_one_4999"));
		Assert.True(Shown("button_one_2999") && Shown("button_one_9999") && Shown("button_one_19999"));
		Assert.Equal(1, player_data.hd.charge_reward_state[2]);
		Assert.Contains("[billing] consumed gold_pack_11", reports);

		Run("click time_limited_button");
		Assert.True(Shown("button_time_799"));
		Paid("gold_pack_06");
		Assert.False(Shown("button_time_799"));
		// Sale pack 06 adds 8 to total_charged (80 to 88) and hides its button.
		Assert.Equal(88, player_data.hd.total_charged);
	}

	[Fact]
	public void free_coins_wait_for_the_time_and_an_ad_pay_65_show_the_ad_and_lengthen_the_next_wait()
	{
		PlayerPrefs.SetString("freetime", DateTime.Now.AddSeconds(-40).ToString());
		Menu();
		Assert.True(Shown("free_coin_button"));
		Run("click free_coin_button", "wait 1");
		// The wait stamp lies 40 s back, so the button shows; a claim pays 65 coins (2000 to
		// 2065), shows an interstitial and raises nextmulti to 1.
		Assert.Equal(2065, player_data.hd.coin);
		Assert.Contains("[ad] interstitial shown", reports);
		Assert.Equal(1, PlayerPrefs.GetInt("nextmulti"));
		Assert.False(Shown("free_coin_button"));
		// The next wait is 35 + 1 x 1 x 15 = 50 s.
		Assert.Matches("FREE COINS IN:(49|50) s", Label("next_time_uilabel"));
	}

	[Fact]
	public void the_wait_multiplier_resets_after_90_minutes_and_a_paying_player_sees_no_ad()
	{
		save.total_charged = 5;
		PlayerPrefs.SetInt("nextmulti", 3);
		PlayerPrefs.SetString("freetime", DateTime.Now.AddSeconds(-60).ToString());
		PlayerPrefs.SetString("setmultitime", DateTime.Now.AddMinutes(-91).ToString());
		Menu();
		// A multiplier stamp 91 minutes old resets nextmulti to 0 at menu start.
		Assert.Equal(0, PlayerPrefs.GetInt("nextmulti"));
		Run("click free_coin_button");
		Assert.DoesNotContain("[ad] interstitial shown", reports);
	}

	[Fact]
	public void the_sale_runs_48_hours_from_its_start_restarts_a_day_after_selling_out_and_soon_when_stale()
	{
		Menu();
		Assert.True(Shown("time_limited_button"));
		Run("click button_time_799");
		Assert.DoesNotContain("[billing] gold_pack_06: not paid", reports);
		// The sale starts at 48 h, shown unpadded as 48:0:0 until the first second passes.
		Assert.Matches("^(47:59:|48:0:0)", Label("button_time_label"));
		Assert.True(Shown("button_time_label") && !Shown("bar_time_label"));
		Run("click time_limited_button");
		Assert.Matches("^END IN (47:59:|48:0:0)", Label("bar_time_label"));

		PlayerPrefs.SetInt("time_799", 1);
		PlayerPrefs.SetInt("time_1899", 1);
		PlayerPrefs.SetInt("time_2999", 1);
		Run("wait 1");
		Assert.False(Shown("time_limited_button"));
		Assert.Equal(0, PlayerPrefs.GetInt("time_799"));
		// Once all three sale keys are set, the sale closes within a second, its keys clear and
		// the next start moves about 24 h ahead.
		Assert.InRange((DateTime.Parse(PlayerPrefs.GetString("tl_start_time")) - DateTime.Now).TotalHours, 23.9, 24);

		PlayerPrefs.SetString("tl_start_time", DateTime.Now.AddHours(-73).ToString());
		Run("wait 1");
		// A start 73 h old is stale, so the next start is placed 5 to 10 s ahead and the button
		// stays hidden until then.
		Assert.InRange((DateTime.Parse(PlayerPrefs.GetString("tl_start_time")) - DateTime.Now).TotalSeconds, 5, 10);
		Assert.False(Shown("time_limited_button"));
	}

	[Fact]
	public void event_tiers_follow_the_total_charged_and_a_collected_tier_is_stored_and_pays_gold()
	{
		save.total_charged = 20;
		Menu();
		Assert.Equal("AVAILABEL", Label("event_collect_state_1"));
		Assert.Equal("NOT AVAILABEL", Label("event_collect_state_2"));
		Run("click event_collect_button_1");
		Assert.Equal("COLLECTED", Label("event_collect_state_1"));
		// A total_charged of 20 makes tier 1 collectible; collecting it adds 250 gold (10 to 260)
		// and stores event_reward1.
		Assert.Equal(260, player_data.hd.gold);
		Assert.Equal(1, PlayerPrefs.GetInt("event_reward1"));
		Assert.False(Shown("event_collect_button_1"));
	}
}
