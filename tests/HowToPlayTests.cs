/*
 * Each test drives the instruction scenes with a script of waits and taps, optionally naming the
 * scene to open. It then checks what was played and shown: the output markers, the UI texts, which
 * objects are shown, and the asset on the Timeline director. Every test calls Play.Fresh first.
 * The page checks assume that each Play.Run starts again from the first page, because the number
 * of arrow taps is counted from there.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using Xunit;

public class HowToPlayTests
{
	/// <summary>
	/// Text reads the UI Text on the named object. Playing gives the name of the asset on the
	/// Timeline director, which the tests compare with "timeline1" to "timeline6".
	/// </summary>
	static string Text(string name) => Play.Find(name).GetComponent<Text>().text;
	static string Playing => Play.Find("Timeline").GetComponent<PlayableDirector>().playableAsset.name;

	[Fact]
	public void TabsShowTheirPagesAndOnlyTapsClick()
	{
		Play.Fresh();
		// The sfx volume is set before the run, so the click later reports "volume 0.4".
		PlayerPrefs.SetFloat("sfx", 0.4f);
		string output = Play.Run("wait 0.1", "Instructions");
		// Opening the scene alone gives no "[sound]" line; only the tab tap below makes one.
		Assert.DoesNotContain("[sound]", output);
		Assert.Equal("1 / 5", Text("gp_num_Txt"));
		Assert.Equal("Game play 1", Text("gp_title"));
		Assert.True(Play.Shown("gp_panel1") && !Play.Shown("gp_panel2") && !Play.Shown("controls_Panel"));
		// The tab state may appear either in the run's own output or in what
		// Host.HostProgram.Show() returns, so the check reads both together.
		Assert.Contains("tap_btns_click game_play button image tab_on", output + Host.HostProgram.Show());

		output = Play.Run("wait 0.1\ntap timeline_control.tap_btns_click controls\nshow", "Instructions");
		Assert.Contains("[sound] HowToPlayCanvas: click at volume 0.4", output);
		Assert.Contains("tap_btns_click controls button image tab_on", output);
		// All(Play.Shown) passes the method itself as the predicate, so every one of the seven
		// names must be shown.
		Assert.True(new[] { "DemoBull", "DemoPlayer01", "btn_attack", "btn_analogue", "btn_charge", "btn_catch", "btn_evade" }.All(Play.Shown));
		Assert.False(Play.Shown("game_play_Panel") || Play.Shown("DemoPlayer02"));
		Assert.Equal("1 / 6", Text("num_Txt"));
		Assert.Equal("timeline1", Playing);
	}

	[Fact]
	public void ControlArrowsStepThroughSixTimelines()
	{
		Play.Fresh();
		// A left tap on the first page stays at "1 / 6", so the pages don't wrap around.
		Play.Run("wait 0.1\ntap timeline_control.left_arrow_btn_click", "Controls");
		Assert.Equal("1 / 6", Text("num_Txt"));
		for (int page = 2; page <= 6; page++)
		{
			// Adds page - 1 right taps after the opening wait. For example, page 4 sends three
			// taps and expects "4 / 6", "Control 4" and "timeline4".
			Play.Run("wait 0.1" + string.Concat(Enumerable.Repeat("\ntap timeline_control.right_arrow_btn_click", page - 1)), "Controls");
			Assert.Equal(page == 6 ? "6 / 6" : page + " / 6", Text("num_Txt"));
			Assert.Equal("Control " + page, Text("Txt"));
			Assert.Equal("timeline" + page, Playing);
			// player_02 is shown on page 5 only.
			Assert.Equal(page == 5, Play.Shown("player_02"));
		}
		// Six right taps stop at 6 / 6 rather than going past it. Two left taps then give 6 → 5 →
		// 4, so the result is "4 / 6".
		Play.Run("wait 0.1\n" + string.Concat(Enumerable.Repeat("tap timeline_control.right_arrow_btn_click\n", 6)) +
			"tap timeline_control.left_arrow_btn_click\ntap timeline_control.left_arrow_btn_click", "Controls");
		Assert.Equal("4 / 6", Text("num_Txt"));
		Assert.Equal("How control 4 works", Text("des_Txt"));
	}

	[Fact]
	public void GamePlayArrowsStepThroughFivePages()
	{
		Play.Fresh();
		// Six taps over five pages clamp at "5 / 5".
		Play.Run("wait 0.1\n" + string.Concat(Enumerable.Repeat("tap timeline_control.right_arrow_btn_click_gp\n", 6)), "Instructions");
		Assert.Equal("5 / 5", Text("gp_num_Txt"));
		Assert.Equal("How game play 5 goes", Text("gp_des"));
		Assert.True(Play.Shown("gp_panel5") && !Play.Shown("gp_panel4"));
		// From page 1, a right tap gives 2, a left tap gives 1, and a second left tap stays at 1.
		Play.Run("wait 0.1\ntap timeline_control.right_arrow_btn_click_gp\ntap timeline_control.left_arrow_btn_click_gp\n" +
			"tap timeline_control.left_arrow_btn_click_gp", "Instructions");
		Assert.Equal("1 / 5", Text("gp_num_Txt"));
		Assert.True(Play.Shown("gp_panel1") && !Play.Shown("gp_panel2"));
	}

	[Fact]
	public void BackReturnsToTheMenuAndInstructionsToItsSettings()
	{
		Play.Fresh();
		// Back from the Controls scene returns to baseScene with basePanel shown, and the menu
		// music playing.
		string output = Play.Run("wait 0.1\ntap MainUIManager.how_to_play_click\nwait 0.1\ntap timeline_control.back_btn_click\nwait 0.1");
		Assert.Contains("[scene] Controls", output);
		Assert.Equal("baseScene", EngineLoop.activeScene);
		Assert.True(Play.Shown("basePanel") && !Play.Shown("settingPanel"));
		// Assert.Single fails unless exactly one MenuMusic object exists, and it returns that
		// object for the isPlaying check.
		Assert.True(Assert.Single(EngineLoop.objects, o => o.name == "MenuMusic").GetComponent<AudioSource>().isPlaying);

		// When How to Play is opened from Settings, back lands on settingPanel instead of
		// basePanel.
		Play.Run("wait 0.1\ntap MainUIManager.SettingsPressed\ntap MainUIManager.HowToPlayPressed\nwait 0.1\n" +
			"tap timeline_control.back_btn_click\nwait 0.1");
		Assert.Equal("baseScene", EngineLoop.activeScene);
		Assert.True(Play.Shown("settingPanel") && !Play.Shown("basePanel"));
	}

	[Fact]
	public void TestScriptsAnimateTheBullAndReportTheTrigger()
	{
		Play.Fresh();
		// The show dumps fall at 0.9, 1.1, 1.6, 10.8 and 11.1 s of cumulative play.
		string output = Play.Run("wait 0.9\nshow\nwait 0.2\nshow\nwait 0.5\nshow\nwait 9.2\nshow\nwait 0.3\nshow", "TestScripts");
		// Drops the text before the first "> show" and cuts each dump at 40 characters past
		// "TestBull", so that the bull's animator state is what gets checked.
		var shows = output.Split("> show").Skip(1).Select(s => s.Substring(0, s.IndexOf("TestBull") + 40)).ToArray();
		Assert.DoesNotContain("start_anim", shows[0]);
		// \b accepts start_anim=1, 2 or 3 but not a longer number.
		Assert.Matches("start_anim=[123]\\b", shows[1]);
		Assert.Contains("start_anim=4", shows[2]);
		Assert.DoesNotContain("idle", shows[3]);
		Assert.Contains("start_anim=4 idle", shows[4]);

		var lines = output.Split('\n').Select(l => l.Trim()).ToList();
		// Lines are trimmed, so the trigger line must come straight after a "Visible" line
		// whatever the indentation.
		int enter = lines.IndexOf("Enter tirgger");
		Assert.True(enter > 0 && lines[enter - 1] == "Visible");
		// "Not visible" must be followed directly by "in RIGHT" on the next line.
		Assert.Contains("Not visible\nin RIGHT", output);
		Assert.DoesNotContain("in LEFT", output);
	}
}
