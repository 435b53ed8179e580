/*
 * Plays single-player rounds against four computer players, all driven by typed commands. Each
 * test resets with Play.Fresh, taps the single-player button and moves time on with Play.More
 * while pressing inputs. Checks read the printed output (show dumps and [sound], [event] and [ad]
 * lines), which objects are shown, prefs, and fields of the bull and players, which are looked up
 * by name. The local Until runs frames until any player reaches a given state.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SinglePlayerTests
{
	/// <summary>
	/// 10.1 s takes the round past its entry countdown, which shows GET READY at 6 s, then 3, 2 and
	/// 1 at 7–9 s, and GO at 10 s.
	/// </summary>
	const string StartRound = "tap MainUIManager.single_player_btn_click\nwait 10.1";

	static AIPlayerManager Bull => Play.Find("BULL").GetComponent<AIPlayerManager>();
	/// <summary>
	/// Looked up anew on every use, always as PLAYER1 to PLAYER4 in that order; First throws if any
	/// one is missing.
	/// </summary>
	static AIPlayerManager[] Players => Enumerable.Range(1, 4).Select(i => Play.Find("PLAYER" + i).GetComponent<AIPlayerManager>()).ToArray();
	static string Text(string name) => Play.Find(name).GetComponent<Text>().text;

	/// <summary>Runs the round on until a player is in that state, a frame at a time; false when time ran out.</summary>
	static bool Until(System.Func<AIPlayerManager, bool> state, float seconds, string each = "")
	{
		// Each 0.1 s frame is prefixed with the commands in each; unlike Play.Until there is no
		// final check after the last frame and no sleep.
		for (float t = 0; t < seconds; t += 0.1f)
		{
			if (Players.Any(state)) return true;
			Play.More(each + "wait 0.1");
		}
		return false;
	}

	[Fact]
	public void RoundStartsWithEntryCountdownAndTheSavedControls()
	{
		Play.Fresh();
		PlayerPrefs.SetInt("ctr_type", 2);
		// Room type 2 left with no saved player count: every name slot is hidden and the round is still set up.
		PlayerPrefs.SetInt("room_type", 2);
		// Shows run at 6 to 11 s; distances taken at 9 s are compared with those after 11 s to
		// prove each player closes in by more than 3 units.
		string output = Play.Run("tap MainUIManager.single_player_btn_click\nwait 6\nshow\nwait 1\nshow\nwait 1\nshow\nwait 1\nshow");
		var waiting = Players.Select(p => Vector3.Distance(p.transform.position, Bull.transform.position)).ToArray();
		output += Play.More("wait 1\nshow\nwait 1\nshow");
		// Splitting on the echoed command and dropping the text before the first show leaves one
		// chunk per show, in order.
		var shows = output.Split("> show").Skip(1).ToArray();
		string[] expected = { "GET READY!!", "3", "2", "1", "GO!!" };
		for (int i = 0; i < 5; i++)
			Assert.Contains("countDownGameText text \"" + expected[i] + "\"", shows[i]);
		Assert.Contains("start_anim=", shows[0]);
		Assert.Contains("timerText text \"1:59\"", shows[5]);
		// With ctr_type 2, deerButtons2 and Joystick2 are shown and the other control sets stay
		// hidden.
		Assert.True(Play.Shown("deerButtons2") && Play.Shown("Joystick2"));
		Assert.False(Play.Shown("deerButtons") || Play.Shown("Joystick") || Play.Shown("chickenButtons2"));
		Assert.Contains("MenuMusic audio volume 0", shows[5]);
		Assert.DoesNotContain("[error]", output);
		Assert.False(Play.Shown("PlayerName2"));
		Assert.All(Players, p => Assert.True(Vector3.Distance(p.transform.position, Bull.transform.position) < waiting[System.Array.IndexOf(Players, p)] - 3));
	}

	[Fact]
	public void StickTurnsAndMovesTheBullWhoseBackKicksAndDashCharges()
	{
		Play.Fresh();
		Play.Run(StartRound);
		Vector3 start = Bull.transform.position;
		// Half a second of full right stick turns the bull to about 90° and moves it over 2 units
		// along +x.
		Play.More("stick 1 0\nwait 0.5\nstick 0 0");
		Assert.InRange(Bull.transform.eulerAngles.y, 85, 100);
		Assert.True(Bull.transform.position.x > start.x + 2);

		// The computer players run into the bull's back zone and are kicked.
		Assert.True(Until(p => p.isPlayerDown, 3));
		// A kick costs one heart: HP 2, heart index 2 off and a hit_back trigger.
		var kicked = Players.First(p => p.isPlayerDown);
		Assert.Equal(2, kicked.myHP);
		Assert.False(kicked.myHPHearts[2].enabled);
		Assert.Contains(kicked.myAnimator.triggers, t => t == "hit_back");

		Vector3 before = Bull.transform.position;
		string output = Play.More("tap InputManagerScript.DashPressed\nwait 0.5");
		Assert.Contains("[sound] BULL: dash", output);
		Assert.True(Vector3.Distance(before, Bull.transform.position) > 5);
	}

	[Fact]
	public void AttacksKnockPlayersDownAndFourOutIsTheBullsWin()
	{
		Play.Fresh();
		Play.Run(StartRound + "\nwait 2");
		// Distances taken before the attack show the hit player thrown more than 3 units farther
		// away.
		var before = Players.Select(p => Vector3.Distance(p.transform.position, Bull.transform.position)).ToArray();
		string output = Play.More("tap InputManagerScript.AttackPressed\nwait 0.6");
		int i = System.Array.FindIndex(Players, p => p.isPlayerDown);
		var hit = Players[i];
		Assert.Equal(2, hit.myHP);
		Assert.Contains("[sound] PLAYER" + (i + 1) + ": hit", output);
		Assert.Contains("[sound] AudioManager: commentary_bull_hit", output);
		Assert.True(Vector3.Distance(hit.transform.position, Bull.transform.position) > before[i] + 3);
		// At 2.2 s after the hit the player is still down and safe; by 4.2 s it is up again.
		Play.More("wait 1.6");
		Assert.True(hit.isGodMode && hit.isPlayerDown);
		Play.More("wait 2");
		Assert.False(hit.isGodMode || hit.isPlayerDown);

		// Ninety attacks 1.1 s apart take 99 s, ending about 105 s after StartRound and inside the
		// two-minute clock, so the bull wins by players out and not by time.
		output = Play.More(string.Concat(Enumerable.Repeat("tap InputManagerScript.AttackPressed\nwait 1.1\n", 90)));
		Assert.Contains("hit by bull\n", output);
		Assert.Contains("[sound] AudioManager: commentary_eliminate", output);
		Assert.Contains("[event] SinglePlayerWin", output);
		Assert.True(Play.Shown("playerWinPanel") && Play.Shown("BullWinCamera"));
		Assert.False(Play.Shown("gamePanel"));
		Assert.Empty(GameObject.FindGameObjectsWithTag("Player"));
		Assert.Null(GameObject.FindGameObjectWithTag("Bull"));

		// The win stands past the round clock's end.
		output = Play.More("wait 120");
		Assert.DoesNotContain("SinglePlayerWin", output);
		Assert.DoesNotContain("bull_victory", output);
	}

	[Fact]
	public void PlayersCatchTheBullAndEnoughCatchesWinForThem()
	{
		Play.Fresh();
		Play.Run(StartRound);
		// Within 5 s a computer player should ride the bull, shown on one side with its own mesh
		// hidden.
		Assert.True(Until(p => p.isCatching, 5));
		var rider = Players.First(p => p.isCatching);
		Assert.True(Play.Shown("RiderLeft") || Play.Shown("RiderRight"));
		Assert.False(rider.mySkinmeshrenderer.enabled);

		// A bull with a rider turns in place.
		Vector3 at = Bull.transform.position;
		Play.More("stick -1 0\nwait 0.3\nstick 0 0");
		Assert.Equal(at, Bull.transform.position);
		Assert.NotInRange(Bull.transform.eulerAngles.y, 179.5f, 180.5f);

		// One catch short, a 3 s hold makes the count 3 and ends the round as a players' win,
		// logged as SinglePlayerLose; the lose panel follows 2 s later.
		rider.myBullHP = 2;
		string output = Play.More("wait 3");
		Assert.Equal("3", rider.myBullHpText.text);
		Assert.False(rider.isCatching || Play.Shown("RiderLeft") || Play.Shown("RiderRight"));
		Assert.Contains("[event] SinglePlayerLose", output);
		Play.More("wait 2");
		Assert.True(Play.Shown("playerLosePanel"));
		Assert.Null(GameObject.FindGameObjectWithTag("Bull"));

		// The players' win stands past the round clock's end.
		output = Play.More("wait 120");
		Assert.DoesNotContain("SinglePlayerWin", output);
		Assert.DoesNotContain("bull_victory", output);
		Assert.False(Play.Shown("playerWinPanel"));
	}

	[Fact]
	public void TimeUpIsTheBullsWinAndLeavingShowsTheAdOnce()
	{
		Play.Fresh();
		// With the stick held forward and slightly right, the clock reads 0:01 at 119.1 s and one
		// second later the round ends as the bull's win with time=0.
		string output = Play.Run(StartRound + "\nstick 0 1\nwait 0.3\nstick 0.05 1\nwait 119.1\nshow\nwait 1");
		Assert.Contains("timerText text \"0:01\"", output);
		Assert.Contains("[event] SinglePlayerWin time=0", output);
		Assert.True(Play.Shown("playerWinPanel"));
		Assert.Equal(1, PlayerPrefs.GetInt("singleplayer"));

		// The first leave returns to baseScene, shows one interstitial and the rate-us panel and
		// sets rateus to 2; leaving a second round after 4.2 s shows no ad and keeps rateus at 2.
		output = Play.More("tap AIGameManager.LeaveRoom\nwait 0.1");
		Assert.Equal("baseScene", EngineLoop.activeScene);
		Assert.Single(System.Text.RegularExpressions.Regex.Matches(output, @"\[ad\] interstitial shown"));
		Assert.True(Play.Shown("rateusPanel"));
		Assert.Equal(2, PlayerPrefs.GetInt("rateus"));
		Assert.DoesNotContain("[ad]", Play.More("tap MainUIManager.single_player_btn_click\nwait 4.2\ntap AIGameManager.LeaveRoom\nwait 0.1"));
		Assert.Equal(2, PlayerPrefs.GetInt("rateus"));
	}

	[Fact]
	public void PlayersStillSafeFromGettingUpTakeNoHit()
	{
		Play.Fresh();
		Play.Run(StartRound);
		var player = Players[0];
		// With isGodMode set by hand, a player 2.5 units in front takes no damage.
		player.isGodMode = true;
		player.transform.position = Bull.transform.position + Bull.transform.forward * 2.5f;
		Play.More("tap InputManagerScript.AttackPressed\nwait 0.1");
		Assert.Equal(3, player.myHP);

		var other = Players[1];
		// A second later a player without it, in the same spot, loses a heart.
		Play.More("wait 1");
		other.transform.position = Bull.transform.position + Bull.transform.forward * 2.5f;
		Play.More("tap InputManagerScript.AttackPressed\nwait 0.1");
		Assert.Equal(2, other.myHP);
	}

	[Fact]
	public void ClockShowsMinutesAndSeconds()
	{
		Play.Fresh();
		Play.Run(StartRound);
		var gm = AIGameManager.Instance;
		// The text shows one second less than currentRoundtime: 126 gives 2:05, 61 gives 1:00, 10
		// gives 0:09.
		foreach (var (left, shown) in new[] { (126, "2:05"), (61, "1:00"), (10, "0:09") })
		{
			gm.currentRoundtime = left;
			gm.ReduceTime();
			Assert.Equal(shown, gm.timerText.text);
		}
	}
}
