/*
 * Starts the menu scene with chosen PlayerPrefs and then checks three things. It reads the show
 * dump, checks which panels Play.Shown reports, and reads the prefs back afterwards. Buttons are
 * tapped as "Component.Method". Their effects are checked through the "[scene]", "[url]", "[ad]"
 * and "[quit]" lines in the output. Setting PlayerPrefs.path to a temp file lets one run's saved
 * settings be read by the next run.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
	[Fact]
	public void OpeningTheMenuShowsTheSavedSettingsAndOneShotPanels()
	{
		Play.Fresh();
		PlayerPrefs.SetInt("goldcoins", 42);
		PlayerPrefs.SetInt("audio", 0);
		// ctr_type 2 shows as the right control toggle on and the left one off.
		PlayerPrefs.SetInt("ctr_type", 2);
		PlayerPrefs.SetFloat("bgm", 0.3f);
		PlayerPrefs.SetFloat("sfx", 0.6f);
		// Setting these flags to 1 asks the menu to open its one-shot panels on start.
		PlayerPrefs.SetInt("no_internet", 1);
		PlayerPrefs.SetInt("rateus", 1);
		PlayerPrefs.SetInt("instructions", 1);
		PlayerPrefs.SetInt("singleplayer", 1);
		string output = Play.Run("wait 0.1\nshow");

		Assert.Contains("versionText text \"1.0\"", output);
		Assert.Contains("goldCoins text \"42\"", output);
		Assert.Contains("audioToggle toggle off", output);
		Assert.Contains("leftCtrToggle toggle off", output);
		Assert.Contains("rightCtrToggle toggle on", output);
		Assert.Contains("bgmSlider slider 0.3", output);
		Assert.Contains("sfxSlider slider 0.6", output);
		Assert.Contains("MenuMusic audio volume 0.3 playing menu_music", output);
		Assert.Contains("MenuCanvas audio volume 0.6", output);
		Assert.True(Play.Shown("noInternetPanel") && Play.Shown("rateusPanel") && Play.Shown("settingPanel"));
		Assert.False(Play.Shown("basePanel"));
		// Exactly one interstitial ad line must appear.
		Assert.Single(System.Text.RegularExpressions.Regex.Matches(output, @"\[ad\] interstitial shown"));
		// After the start, no_internet, singleplayer and instructions are cleared to 0, and rateus
		// moves from 1 to 2. This is why the second run below opens nothing.
		Assert.Equal(0, PlayerPrefs.GetInt("no_internet"));
		Assert.Equal(2, PlayerPrefs.GetInt("rateus"));
		Assert.Equal(0, PlayerPrefs.GetInt("singleplayer"));
		Assert.Equal(0, PlayerPrefs.GetInt("instructions"));

		// Shown once: a second start with the same prefs opens none of them.
		output = Play.Run("wait 0.1");
		Assert.False(Play.Shown("noInternetPanel") || Play.Shown("rateusPanel") || Play.Shown("settingPanel"));
		Assert.DoesNotContain("[ad]", output);
	}

	[Fact]
	public void SettingsAreSavedAndShownOnTheNextStart()
	{
		string file = Path.GetTempFileName();
		// Both runs below use this file for PlayerPrefs, so the second start reads what the first
		// one saved.
		PlayerPrefs.path = file;
		string output = Play.Run("wait 0.1\ntap MainUIManager.SettingsPressed\ntoggle audioToggle off\ntoggle rightCtrToggle on\n" +
			"slide bgmSlider 0.25\nslide sfxSlider 0.5\nshow\ntap MainUIManager.BackToMainMenu\nwait 0.1");
		Assert.Contains("leftCtrToggle toggle off", output);
		Assert.Contains("MenuMusic audio volume 0.25", output);
		Assert.Contains("MenuCanvas audio volume 0.5", output);
		Assert.True(Play.Shown("basePanel"));
		Assert.False(Play.Shown("settingPanel"));

		PlayerPrefs.path = file;
		// The default is 1 here, so reading 0 proves the audio-off toggle was saved rather than
		// the key being missing.
		Assert.Equal(0, PlayerPrefs.GetInt("audio", 1));
		Assert.Equal(2, PlayerPrefs.GetInt("ctr_type"));
		// Turning the left toggle on changes ctr_type from 2 to 1.
		output = Play.Run("wait 0.1\ntap MainUIManager.SettingsPressed\ntoggle leftCtrToggle on\nshow");
		Assert.Contains("audioToggle toggle off", output);
		Assert.Contains("bgmSlider slider 0.25", output);
		Assert.Contains("sfxSlider slider 0.5", output);
		Assert.Equal(1, PlayerPrefs.GetInt("ctr_type"));
		File.Delete(file);
	}

	[Fact]
	public void PanelsOpenAndClose()
	{
		Play.Fresh();
		PlayerPrefs.SetInt("rateus", 1);
		PlayerPrefs.SetInt("no_internet", 1);
		// Both help panels can be open at the same time.
		string output = Play.Run("wait 0.1\ntap MainUIManager.OpenSinglePlayerHelp\ntap MainUIManager.OpenMultiPlayerHelp\nwait 0.1");
		Assert.True(Play.Shown("singleplayerhelpPanel") && Play.Shown("multiplayerhelpPanel"));

		output = Play.Run("wait 0.1\ntap MainUIManager.CloseNoInternetPanel\ntap MainUIManager.OpenSinglePlayerHelp\n" +
			"tap MainUIManager.CloseSinglePlayerHelp\ntap MainUIManager.OpenVideo\nkey Escape\nwait 0.1");
		Assert.False(Play.Shown("noInternetPanel") || Play.Shown("singleplayerhelpPanel"));
		Assert.True(Play.Shown("quitPanel"));
		Assert.Contains("[url] https://www.youtube.com/watch?v=upaygtaWaNc", output);

		// rateus is set back to 1 so the rate panel opens again. RateUsClicked prints the rating
		// link and leaves the panel closed.
		PlayerPrefs.SetInt("rateus", 1);
		output = Play.Run("wait 0.1\ntap MainUIManager.RateUsClicked\nkey Escape\nwait 0.1\ntap MainUIManager.CloseQuitPanel\nwait 0.1");
		Assert.Contains("[url] http://onelink.to/jallikattugame", output);
		Assert.False(Play.Shown("rateusPanel") || Play.Shown("quitPanel"));

		// After QuitGameNow prints "[quit]", the show 5 s later has no "scene baseScene at"
		// header.
		output = Play.Run("wait 0.1\nkey Escape\nwait 0.1\ntap MainUIManager.QuitGameNow\nwait 5\nshow");
		Assert.Contains("[quit]", output);
		Assert.DoesNotContain("scene baseScene at", output);
	}

	[Fact]
	public void MenuButtonsChangeScenes()
	{
		Play.Fresh();
		Play.Run("tap MainUIManager.single_player_btn_click\nwait 0.65");
		// At 0.65 s the loading panel is up but its text is not yet shown. By 1.25 s the text is
		// shown.
		Assert.False(Play.Shown("loadingText"));
		Assert.True(Play.Shown("loadingPanel"));
		string output = Play.Run("tap MainUIManager.single_player_btn_click\nwait 1.25");
		Assert.True(Play.Shown("loadingText"));
		output = Play.Run("tap MainUIManager.single_player_btn_click\nwait 3.9\nshow\nwait 0.2");
		// Cuts the output at the show header taken at 3.9 s, so JKTAI must load after that point
		// but within the next 0.2 s.
		Assert.DoesNotContain("[scene] JKTAI", output.Substring(0, output.IndexOf("scene baseScene at")));
		Assert.Contains("[scene] JKTAI", output);

		// Each pair is a menu button and the scene that its "[scene]" line must report.
		foreach (var (button, scene) in new[] { ("LetsPlay", "newCS2"), ("how_to_play_click", "Controls"),
			("controls_btn_click", "cs2_duplicate"), ("Decorate", "decorate") })
			Assert.Contains("[scene] " + scene, Play.Run("tap MainUIManager." + button + "\nwait 0.1"));

		Play.Fresh();
		Assert.Contains("[scene] Instructions", Play.Run("tap MainUIManager.SettingsPressed\ntap MainUIManager.HowToPlayPressed\nwait 0.1"));
		// Opening How to Play from Settings sets instructions to 1, the flag that the start
		// cleared in the first test.
		Assert.Equal(1, PlayerPrefs.GetInt("instructions"));
	}
}
