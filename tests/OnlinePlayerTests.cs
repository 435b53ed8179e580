/*
 * Plays a round in which this process is Alice, joined first through BullRoundRun.Join, while the
 * other phones run as separate processes from Net. The seed passed to Play.SeedDrawing decides
 * Alice's character. In these tests (1, n) gives her a catcher, and (0, 2) gives her the bull that
 * the tests steer with stick commands. Steer and CatchTheBull turn positions into "stick" and
 * "tap" commands. Each step is paced by Play.Until with a condition that is never true, which only
 * lets game time pass. The other phones' logs are read once they are stopped.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Rounds where this process plays one phone and the other phones run as separate processes.</summary>
public class OnlinePlayerTests
{
	/// <summary>
	/// Steers on the ground plane only and stops once within 0.4 units. Invariant formatting keeps
	/// a '.' decimal point. For example, an offset of (3, 0, 4) gives "stick 0.60 0.80".
	/// </summary>
	static void Steer(myPlayerManager me, Vector3 to)
	{
		Vector3 d = to - me.transform.position;
		d.y = 0;
		Play.More(d.magnitude < 0.4f ? "stick 0 0" : System.FormattableString.Invariant($"stick {d.normalized.x:0.00} {d.normalized.z:0.00}"));
		Play.Until(() => false, 0.1f);
	}

	/// <summary>Walks to the bull's left side and taps catch there; true when riding.</summary>
	static bool CatchTheBull(myPlayerManager me, myPlayerManager bull)
	{
		// t counts loop passes, not seconds. A catch attempt waits up to 0.3 s but still adds only
		// 0.1, so the loop ends after 100 passes or once catching.
		for (float t = 0; t < 10 && !me.isCatching; t += 0.1f)
		{
			if (me.isInCatchAreaLeft || me.isInCatchAreaRight)
			{
				Play.More("stick 0 0\ntap InputManagerScript.CatchPressed");
				Play.Until(() => me.isCatching, 0.3f);
			}
			else Steer(me, bull.transform.position + bull.transform.rotation * new Vector3(-1.4f, 0, 0));
		}
		return me.isCatching;
	}

	/// <summary>
	/// Writes "\\n" so that the text stays a single line until Net.Phone turns it into newlines.
	/// Each repeat waits 1.5 s, runs `each`, then dumps a show. For example, 60 shows take about 90
	/// s plus the waits in `each`.
	/// </summary>
	static string Watch(string name, int shows, string each = "") => "tap MainUIManager.LetsPlay\\nwait 0.2\\ntype nameField " + name +
		"\\ntap LobbyStart.PlayPressed\\n" + string.Concat(Enumerable.Repeat("wait 1.5\\n" + each + "show\\n", shows));

	[Fact]
	public void APlayerCatchesRidesAndWinsByCatches()
	{
		using var net = new Net();
		int bob = 0;
		// Bob taps buck twice in every cycle, so the bull bucks while Alice rides.
		var (gm, me) = BullRoundRun.Join(net, Play.SeedDrawing(1, 2), () => bob = net.Phone(Watch("Bob", 60, "tap InputManagerScript.BuckPressed\\nwait 0.2\\ntap InputManagerScript.BuckPressed\\n")));
		var bull = GameObject.FindGameObjectWithTag("Bull").GetComponent<myPlayerManager>();

		// A catch away from the bull plays grab_idle and hides the catch button. The button is
		// back after a second.
		Play.More("tap InputManagerScript.CatchPressed\nwait 0.1");
		Assert.Contains("grab_idle", me.myAnimator.triggers);
		Assert.False(Play.Shown("InputManagerScript.CatchPressed"));
		Play.More("wait 1");
		Assert.True(Play.Shown("InputManagerScript.CatchPressed"));

		Assert.True(CatchTheBull(me, bull));
		// Riding shows one of the bull's attached riders wearing this player's shirt, and hides
		// this player's own mesh.
		Assert.True(Play.Until(() => bull.myPlayerAttachingLeft.activeSelf || bull.myPlayerAttachingRight.activeSelf, 1));
		var rider = bull.myPlayerAttachingLeft.activeSelf ? bull.myPlayerAttachingLeft : bull.myPlayerAttachingRight;
		Assert.Equal("shirt1", rider.GetComponent<SkinnedMeshRenderer>().material.mainTexture.name);
		Assert.False(me.mySkinmeshrenderer.enabled);
		Assert.True(Play.Until(() => me.isPlayerInBullBucking, 3));
		Assert.True(Play.Until(() => !me.isCatching, 3));
		Assert.Equal(1, me.myBullHP);
		Assert.Equal("Bob caught by Alice !", gm.statusText.text);
		Assert.True(me.isGodMode);

		// Three rides in all: the third ends the round with Alice as winner and player_wins saved
		// as 1.
		Assert.True(CatchTheBull(me, bull));
		Assert.True(Play.Until(() => !me.isCatching, 4));
		Assert.True(CatchTheBull(me, bull));
		Assert.True(Play.Until(() => Play.Shown("endGamePanel"), 7));
		Assert.Equal("Alice", gm.myLobbyManager.endGameWinnerName.text);
		Assert.True(gm.playerWinCamera.activeSelf);
		Assert.Equal("shirt1", gm.playerWinCamera.GetComponentInChildren<SkinnedMeshRenderer>().material.mainTexture.name);
		Assert.Equal(1, PlayerPrefs.GetInt("player_wins"));
		// Lets 2 more seconds pass before Bob's phone is stopped, so his log can hold the end of
		// the game.
		Play.Until(() => false, 2);

		string bobLog = net.Output(bob, true);
		Assert.Matches("BullPrefab\\(Clone\\) animator [^\\n]*buck", bobLog);
		Assert.Contains("endGameWinnerName text \"Alice\"", bobLog);
		Assert.Contains("PlayerWinCamera camera", bobLog);
	}

	[Fact]
	public void AtTimeUpTheBullWinsOnEveryPhone()
	{
		using var net = new Net();
		int bob = 0;
		var (gm, bull) = BullRoundRun.Join(net, Play.SeedDrawing(0, 2), () => bob = net.Phone(Watch("Bob", 80)));
		// Up to 310 s covers the whole 5:00 round clock, and the clock reads 0:01 when the end
		// panel shows.
		Assert.True(Play.Until(() => Play.Shown("endGamePanel"), 310, 5));
		Assert.Equal("0:01", gm.myLobbyManager.ingameTimer.text);
		Assert.Equal("Alice", gm.myLobbyManager.endGameWinnerName.text);
		Assert.True(gm.bullWinCamera.activeSelf);
		Assert.Equal(1, PlayerPrefs.GetInt("bull_wins"));
		Play.Until(() => false, 2);
		string bobLog = net.Output(bob, true);
		// Bob's log must hold some clock reading between 0:00 and 4:59.
		Assert.Matches("ingameTimer text \"[0-4]:[0-5][0-9]\"", bobLog);
		Assert.Contains("endGameWinnerName text \"Alice\"", bobLog);
	}

	[Fact]
	public void PhonesLeavingMidRoundAreMarkedGoneAndTheBullsDropEndsTheRound()
	{
		using var net = new Net();
		int bob = 0, carol = 0;
		var (gm, me) = BullRoundRun.Join(net, Play.SeedDrawing(1, 3), () => bob = net.Phone(Watch("Bob", 60)),
			() => carol = net.Phone("tap MainUIManager.LetsPlay\\nwait 0.2\\ntype nameField Carol\\ntap LobbyStart.PlayPressed\\nwait 30\\ntap myGameManager.LeaveRoom\\nwait 1\\nshow"));
		var lobby = gm.myLobbyManager;
		// Index 2 is Carol's slot, as the third phone to join; she leaves 30 s into her script.
		Assert.True(Play.Until(() => lobby.isPlayerDisconnected[2], 20));
		Assert.Contains("[scene] newCS2", net.Output(carol));
		// The prefs file holds one "key\tvalue" pair per line, and Carol's shows rateus set to 1
		// after she left.
		Assert.Contains("rateus\t1", net.Prefs(carol));
		Assert.False(Play.Shown("bullLeftPanel"));

		// Stopping Bob's process brings up bullLeftPanel within 4 s. Leaving from that panel then
		// returns to newCS2 with rateus 1.
		net.Output(bob, true);
		Assert.True(Play.Until(() => Play.Shown("bullLeftPanel"), 4));
		Play.More("tap myGameManager.LeaveRoom");
		Assert.True(Play.Until(() => EngineLoop.activeScene == "newCS2", 3));
		Assert.Equal(1, PlayerPrefs.GetInt("rateus"));
	}

	[Fact]
	public void ArrowsPauseAndDebugKeysOnTheBullsPhone()
	{
		using var net = new Net();
		int bob = 0;
		var (gm, bull) = BullRoundRun.Join(net, Play.SeedDrawing(0, 2), () => bob = net.Phone(Watch("Bob", 60)));
		Assert.False(gm.topArrows[1].gameObject.activeSelf);
		Play.More("stick 0 -1");
		// Holding the stick down makes topArrows[1] show, in red, within 10 s.
		Assert.True(Play.Until(() => gm.topArrows[1].gameObject.activeSelf, 10));
		Assert.Equal(Color.red.ToString(), gm.topArrows[1].color.ToString());
		Play.More("stick 0 0");

		// Pausing shows connectionInterruptedPanel here, and Bob's log shows it too.
		Play.More("pause on");
		Assert.True(gm.connectionInterruptedPanel.activeSelf);
		Play.Until(() => false, 2);
		Play.More("pause off");
		Assert.False(gm.connectionInterruptedPanel.activeSelf);

		// W and Q each bring up a win camera, so both are active afterwards.
		Play.More("key W\nwait 0.1\nkey Q\nwait 0.1");
		Assert.True(gm.bullWinCamera.activeSelf && gm.playerWinCamera.activeSelf);
		// E in a running round restarts no countdown (it replays the entry in the waiting room only).
		Play.More("key E\nwait 2.6");
		Assert.False(gm.countDownGameText.gameObject.activeSelf);
		int characters = GameObject.FindGameObjectsWithTag("Player").Length;
		Play.More("key P\nwait 0.1\nkey B\nwait 0.1");
		// P adds one Player-tagged object and B a second Bull.
		Assert.Equal(characters + 1, GameObject.FindGameObjectsWithTag("Player").Length);
		Assert.Equal(2, GameObject.FindGameObjectsWithTag("Bull").Length);

		string bobLog = net.Output(bob, true);
		Assert.Contains("connectionInterruptedPanel", bobLog);
	}
}
