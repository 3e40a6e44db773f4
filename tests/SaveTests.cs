/*
 * Stores progress in one start and reads it back in the next, with the static save cleared in
 * between, and checks that exp is turned into levels on load.
 */
using UnityEngine;
using Xunit;

public class SaveTests : GameTest
{
	[Fact]
	public void progress_saved_in_one_start_is_read_back_by_the_next_and_exp_buys_levels()
	{
		Engine.LoadScene("main");
		Engine.Step();
		Assert.Equal(2000, player_data.hd.coin);
		player_data.hd.coin = 1234;
		player_data.hd.exp = 250;
		Get<player_data>("UI").save_data();

		// Clearing hd forces the next main scene to read the stored save.
		player_data.hd = null;
		Engine.LoadScene("main");
		Engine.Step();

		Assert.Equal(1234, player_data.hd.coin);
		// lv_exp starts 100, 220: 250 exp buys level 1 and leaves 150.
		Assert.Equal(1, player_data.hd.lv);
		Assert.Equal(150, player_data.hd.exp);
	}
}
