/*
 * Drives online rounds against a local Net server, with this phone owning the bull and every
 * player. Round joins a room through the menus, waits for the arena and spawns the bull and the
 * requested players. Each test then places players with Put, calls the characters' methods
 * directly, advances frames with Play.More and asserts on HP, score, text, prefs and printed
 * output. The using declaration disposes the Net when the test ends.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The rules of an online round on one phone in this process: alone in a room, it spawns a bull and
/// players of its own, so every hit, grab and score runs through the scripts as the owner's phone runs it.
/// </summary>
public class RoundRuleTests
{
	static readonly Vector3 bullSpot = new Vector3(-8.32f, 0.5f, 28.6f);

	/// <summary>
	/// Points the new character's input field at the game manager's myIMS, so every character reads
	/// the one input manager that a test can later retarget through myIMS.myPM.
	/// </summary>
	static myPlayerManager Spawn(string prefab, Vector3 at, float turn)
	{
		var character = PhotonNetwork.Instantiate(prefab, at, Quaternion.Euler(0, turn, 0), 0).GetComponent<myPlayerManager>();
		character.myIM = myGameManager.Instance.myIMS;
		return character;
	}

	/// <summary>
	/// Fresh must come first so prefs start empty and the seed is 1, and the server address must be
	/// set before LetsPlay so the lobby connects to this Net. Players spawn 20, 25, 30… units along
	/// +x, far from the bull until Put moves them. The bull becomes gm.myPlayerObject before
	/// canPlayerMove is set and a frame is run.
	/// </summary>
	static (Net net, myPlayerManager bull, myPlayerManager[] players) Round(int players)
	{
		var net = new Net();
		Play.Fresh();
		PhotonNetwork.serverAddress = net.Address;
		Play.Run("tap MainUIManager.LetsPlay\nwait 0.2\ntype nameField Alice\ntap LobbyStart.PlayPressed");
		Assert.True(Play.Until(() => EngineLoop.activeScene == "OnlineArena" && myGameManager.Instance != null, 15));
		Play.More("wait 0.1");
		var gm = myGameManager.Instance;
		var bull = Spawn("BullPrefab", bullSpot, 180);
		gm.myPlayerObject = bull.gameObject;
		var list = Enumerable.Range(0, players).Select(i => Spawn("PlayerPrefab", bullSpot + new Vector3(20 + 5 * i, 0, 0), 0)).ToArray();
		gm.canPlayerMove = true;
		Play.More("wait 0.1");
		return (net, bull, list);
	}

	/// <summary>
	/// The offset is in the bull's frame: with the bull turned 180°, (0,0,2) is two units in front
	/// of it and (-1.2,0,0) and (1.2,0,0) are its left and right flanks.
	/// </summary>
	static void Put(myPlayerManager player, myPlayerManager bull, Vector3 local) =>
		player.transform.position = bull.transform.position + bull.transform.rotation * local;

	[Fact]
	public void HitsTakeHeartsButNotFromAPlayerStillSafe()
	{
		var (net, bull, players) = Round(1);
		using var _ = net;
		var player = players[0];
		// A hit from two units in front downs the player, leaves HP 2 and scores 10.
		Put(player, bull, new Vector3(0, 0, 2));
		bull.BullAttackNow();
		Play.More("wait 0.1");
		Assert.Equal(2, player.myHP);
		Assert.True(player.isPlayerDown);
		Assert.Equal("Alice attacked Alice !", myGameManager.Instance.statusText.text);
		Assert.Equal("10", myGameManager.Instance.scoreText.text);

		// After 2.5 s the player is still safe, so the same hit leaves HP at 2.
		Play.More("wait 2.5");
		Put(player, bull, new Vector3(0, 0, 2));
		bull.BullAttackNow();
		Play.More("wait 0.1");
		Assert.Equal(2, player.myHP);

		// Only after another 2.5 s and ending the bull's attack with FinishAttacking2 does a hit
		// land: HP 1, heart index 1 off.
		Play.More("wait 2.5");
		bull.FinishAttacking2();
		Play.More("wait 0.1");
		bull.BullAttackNow();
		Play.More("wait 0.1");
		Assert.Equal(1, player.myHP);
		Assert.False(player.myHPHearts[1].enabled);
	}

	[Fact]
	public void BackHitsAddTheDashBonusAndEachSweepDoublesItsBonus()
	{
		var (net, bull, _) = Round(0);
		using var __ = net;
		var gm = myGameManager.Instance;
		// Worked score: four positions at 10 each plus a 20 sweep bonus is 60; a dashing sweep
		// adds 4×15 plus 40, giving 160; one lone hit then adds only 15, for 175.
		for (int pos = 1; pos <= 4; pos++) bull.BackAttackBull(pos);
		Assert.Equal(4 * 10 + 20, gm.myScore);
		bull.isDashNow = true;
		for (int pos = 1; pos <= 4; pos++) bull.BackAttackBull(pos);
		Assert.Equal(60 + 4 * 15 + 40, gm.myScore);
		bull.BackAttackBull(1);
		Assert.Equal(160 + 15, gm.myScore);
	}

	[Fact]
	public void GrabsComeFromAFreeSideAndACounterGrabTakesThePointAway()
	{
		var (net, bull, players) = Round(2);
		using var _ = net;
		var (first, second) = (players[0], players[1]);
		Put(first, bull, new Vector3(-1.2f, 0, 0));
		Play.More("wait 0.1");
		first.GrabBull();
		Assert.True(Play.Until(() => bull.bullHoldingPlayerLeft, 2));
		Assert.True(bull.myPlayerAttachingLeft.activeSelf);

		// The left flank is taken, so a second grab from it is refused.
		Put(second, bull, new Vector3(-1.2f, 0, 0));
		Play.More("wait 0.1");
		second.GrabBull();
		Assert.False(second.isCatching);

		// From the free right flank the grab is a counter grab, which drops the first rider and
		// hides the left attachment.
		Put(second, bull, new Vector3(1.2f, 0, 0));
		Play.More("wait 0.1");
		second.GrabBull();
		Assert.StartsWith("commentary_two_player_catch", AudioManagerScript.Instance.commentarySource.clip.name);
		Assert.Equal("counter_grab", second.myAudioSource.clip.name);
		Assert.True(Play.Until(() => bull.bullHoldingPlayerRight, 2));
		Assert.False(first.isCatching);
		Assert.False(bull.myPlayerAttachingLeft.activeSelf);

		// A bull with a rider turns in place (the first rider steps away, out of the back zone's kick).
		first.transform.position += new Vector3(20, 0, 0);
		// Retargeting the input manager lets stick commands steer the bull, which starts at yaw
		// 180.
		myGameManager.Instance.myIMS.myPM = bull;
		Vector3 at = bull.transform.position;
		Play.More("stick 1 0\nwait 0.3\nstick 0 0");
		Assert.Equal(at, bull.transform.position);
		Assert.NotInRange(bull.transform.eulerAngles.y, 179.5f, 180.5f);

		// Once the hold completes, the catch point is second's, not first's.
		Play.More("wait 2.9");
		Assert.Equal(0, first.myBullHP);
		Assert.Equal(1, second.myBullHP);
	}

	[Fact]
	public void TheCatchCountWinsTheRound()
	{
		var (net, bull, players) = Round(1);
		using var _ = net;
		var player = players[0];
		var gm = myGameManager.Instance;
		gm.myChoice = 2;
		gm.currentRoundtime = gm.roundTime;
		gm.StartTheTimer();
		// One catch short, a 3.1 s hold raises myBullHP to 3, which wins the round and saves one
		// player_wins.
		player.myBullHP = 2;
		Put(player, bull, new Vector3(1.2f, 0, 0));
		Play.More("wait 0.1");
		player.GrabBull();
		Play.More("wait 3.1");
		Assert.Equal(3, player.myBullHP);
		Assert.Equal("Alice caught by Alice !", myGameManager.Instance.statusText.text);
		Assert.True(player.isGodMode);
		Play.Until(() => Play.Shown("endGamePanel"), 3);
		Assert.Equal("Alice", myGameManager.Instance.myLobbyManager.endGameWinnerName.text);
		Assert.Equal(1, PlayerPrefs.GetInt("player_wins"));

		// The win stands past the round clock's end on the bull's phone.
		Assert.DoesNotContain("GameBullWin", Play.More("wait 300"));
		Assert.Equal(0, PlayerPrefs.GetInt("bull_wins"));
	}

	[Fact]
	public void PlayersLeavingAfterTheOthersAreOutGiveTheBullTheWin()
	{
		var (net, bull, _) = Round(0);
		using var __ = net;
		var gm = myGameManager.Instance;
		var lobby = gm.myLobbyManager;
		// Two remote players are added to the list by hand, and the game is marked as no longer
		// waiting.
		var bob = new PhotonPlayer { ID = 7, NickName = "Bob" };
		var carol = new PhotonPlayer { ID = 8, NickName = "Carol" };
		PhotonNetwork.playerList = new[] { PhotonNetwork.player, bob, carol };
		gm.myChoice = 2;
		gm.myGameIsWaiting = false;
		lobby.totalIndex = 2;

		// With slot 1 out and Bob gone, Carol still plays, so the game goes on.
		lobby.RemovePlayerFromGame(1);
		gm.OnPhotonPlayerDisconnected(bob);
		Play.More("wait 0.1");
		Assert.False(gm.isGameEnd);

		// When Carol leaves too, the game ends as the bull's win.
		PhotonNetwork.playerList = new[] { PhotonNetwork.player, carol };
		gm.OnPhotonPlayerDisconnected(carol);
		Play.More("wait 0.1");
		Assert.True(gm.isGameEnd);
		Assert.Equal(1, PlayerPrefs.GetInt("bull_wins"));
	}

	[Fact]
	public void TheEntryKeyReplaysTheBullsEntryOnceInTheWaitingRoom()
	{
		var (net, bull, _) = Round(1);
		using var __ = net;
		Play.More("key E\nwait 2.6");
		Assert.Equal("3", myGameManager.Instance.countDownGameText.text);
	}

	[Fact]
	public void TheRoundClockShowsMinutesAndSecondsOnEveryPhone()
	{
		var (net, bull, _) = Round(0);
		using var __ = net;
		var gm = myGameManager.Instance;
		// The text is one second less than currentRoundtime: 300 gives 4:59, 126 gives 2:05, 10
		// gives 0:09.
		foreach (var (left, shown) in new[] { (300, "4:59"), (126, "2:05"), (10, "0:09") })
		{
			gm.currentRoundtime = left;
			gm.ReduceTime();
			Assert.Equal(shown, gm.myLobbyManager.ingameTimer.text);
		}
	}
}
