/*
 * BullRoundRun is a class fixture, so its constructor plays one full three-phone round a single
 * time. Alice is the bull in this process, and Bob and Carol are watching processes. The
 * constructor records the texts, cameras, coins and logs into public fields, which the facts in
 * OnlineRoundTests only read. Join is also used by OnlinePlayerTests to set up its rounds. The
 * bull loop chases the nearest standing player, taps attack when that player is inside a box in
 * front of the bull, and otherwise steers toward them.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// A round with three phones: the bull on this process, steered by the test as a person would steer
/// it from the screen, and two players as separate processes that only watch.
/// </summary>
public sealed class BullRoundRun : IDisposable
{
	readonly Net net = new Net();
	public readonly string Bob, Carol;
	/// <summary>
	/// These are filled by the constructor and stay null if their moment never came.
	/// </summary>
	public string firstHitScore, firstHitStatus, winner, endNames, endScores, goldcoins;
	public bool bullCameraShown;
	public int bullWins;

	/// <summary>
	/// Uses the same escaped "\\n" form as OnlinePlayerTests.Watch, with only a wait and a show in
	/// each cycle.
	/// </summary>
	public static string Watch(string name, int shows) => "tap MainUIManager.LetsPlay\\nwait 0.2\\ntype nameField " + name +
		"\\ntap LobbyStart.PlayPressed\\n" + string.Concat(Enumerable.Repeat("wait 1.5\\nshow\\n", shows));

	static string Text(string name) => Play.Find(name).GetComponent<Text>().text;

	/// <summary>Joins first, as Alice; the phones given join after.</summary>
	public static (myGameManager gm, myPlayerManager character) Join(Net net, int seed, params Func<int>[] phones)
	{
		Play.Fresh(seed);
		PhotonNetwork.serverAddress = net.Address;
		Play.Run("tap MainUIManager.LetsPlay\nwait 0.2\ntype nameField Alice\ntap LobbyStart.PlayPressed");
		Assert.True(Play.Until(() => EngineLoop.activeScene == "OnlineArena" && Text("PlayerName1") == "Alice", 15));
		// Each phone is started only after the previous one has filled its slot. Phone i lands in
		// PlayerName(i + 2), so join order matches slot order.
		for (int i = 0; i < phones.Length; i++)
		{
			phones[i]();
			// slot is a fresh local on each pass, so the lambda checks that pass's slot and not a
			// later one.
			int slot = i + 2;
			Assert.True(Play.Until(() => Text("PlayerName" + slot) != " Waiting...", 10));
		}
		var gm = myGameManager.Instance;
		// Returns only when moving is allowed and this phone's character exists, waiting up to 40
		// s.
		Assert.True(Play.Until(() => gm.canPlayerMove && gm.myPlayerObject != null, 40));
		return (gm, gm.myPlayerObject.GetComponent<myPlayerManager>());
	}

	public BullRoundRun()
	{
		int bob = 0, carol = 0;
		var (gm, bull) = Join(net, Play.SeedDrawing(0, 3), () => bob = net.Phone(Watch("Bob", 100)), () => carol = net.Phone(Watch("Carol", 100)));
		// t counts loop passes, not seconds, since an attack pass spends 1.1 s. There are at most
		// 1500 passes.
		for (float t = 0; t < 150; t += 0.1f)
		{
			var standing = GameObject.FindGameObjectsWithTag("Player").Select(p => p.GetComponent<myPlayerManager>()).Where(p => p.myHP > 0).ToList();
			if (standing.Count == 0) break;
			// Records the score and status text once, the first time any standing player has fewer
			// than 3 HP.
			if (firstHitScore == null && standing.Any(p => p.myHP < 3)) { firstHitScore = gm.scoreText.text; firstHitStatus = gm.statusText.text; }
			var target = standing.OrderBy(p => Vector3.Distance(p.transform.position, bull.transform.position)).First();
			// Puts the target in the bull's frame, with z ahead and x to the side. A target 1.5
			// ahead and 0.5 to the right passes the check (0.3 < z < 2.6, |x| < 1.2) and is
			// attacked.
			Vector3 local = Quaternion.Inverse(bull.transform.rotation) * (target.transform.position - bull.transform.position);
			if (local.z > 0.3f && local.z < 2.6f && Mathf.Abs(local.x) < 1.2f)
			{
				Play.More("stick 0 0\ntap InputManagerScript.AttackPressed");
				Play.Until(() => false, 1.1f);
				// continue skips the steering below, so the next pass picks a target afresh.
				continue;
			}
			Vector3 to = (target.transform.position - bull.transform.position).normalized;
			// The stick takes the world x and z of the direction, formatted with a '.' decimal
			// point.
			Play.More(FormattableString.Invariant($"stick {to.x:0.00} {to.z:0.00}"));
			Play.Until(() => false, 0.1f);
		}
		Play.More("stick 0 0");
		Play.Until(() => Play.Shown("endGamePanel"), 8);
		winner = gm.myLobbyManager.endGameWinnerName.text;
		bullCameraShown = gm.bullWinCamera.activeSelf;
		// CallEndGame is given 3.5 s to fill the end-game name and score lists that are read
		// below.
		Play.More("tap myGameManager.CallEndGame");
		Play.Until(() => false, 3.5f);
		endNames = string.Join(",", gm.myLobbyManager.endGamePlayerNames.Select(t => t.text));
		endScores = string.Join(",", gm.myLobbyManager.endGamePlayerScores.Select(t => t.text));
		goldcoins = PlayerPrefs.GetInt("goldcoins").ToString();
		Bob = net.Output(bob, true);
		Carol = net.Output(carol, true);
		// On past the round clock's end: the win is counted once.
		Play.More("wait 300");
		bullWins = PlayerPrefs.GetInt("bull_wins");
	}

	public void Dispose() => net.Dispose();
}

/// <summary>
/// xUnit builds one BullRoundRun for both facts, so the round is played only once.
/// </summary>
public class OnlineRoundTests : IClassFixture<BullRoundRun>
{
	readonly BullRoundRun run;
	public OnlineRoundTests(BullRoundRun run) { this.run = run; }

	[Fact]
	public void BullAttacksTakeHeartsOnEveryPhoneUntilTheBullWins()
	{
		Assert.Equal("10", run.firstHitScore);
		Assert.Matches("Alice attacked (Bob|Carol) !", run.firstHitStatus);
		Assert.Contains("\"Bob\" colour 1,0,0 shirt shirt1 at", run.Carol);
		Assert.Matches("\"Bob\" colour 1,0,0 shirt shirt1 at \\S+ \\S+ facing \\d+ hearts 2", run.Carol);
		Assert.Matches("statusText text \"Alice (attacked|killed) (Bob|Carol) !\"", run.Bob);
		Assert.Contains("commentary_eliminate", run.Bob);
		Assert.Matches("deadPanel[\\s\\S]*Main Camera camera following BullPrefab", run.Bob + run.Carol);
		Assert.Equal("Alice", run.winner);
		Assert.True(run.bullCameraShown);
		Assert.Equal(1, run.bullWins);
		Assert.Contains("endGameWinnerName text \"Alice\"", run.Bob);
		Assert.Contains("BullWinCamera camera", run.Carol);
	}

	[Fact]
	public void TheEndOfTheGameShowsEveryScoreAndPaysTheCoins()
	{
		Assert.StartsWith("Alice,Bob,Carol", run.endNames);
		Assert.StartsWith(run.goldcoins + ",0,0", run.endScores);
		// The bull's coin score must be at least 60, and Bob's phone shows the same figure.
		Assert.True(int.Parse(run.goldcoins) >= 60);
		Assert.Contains("endGamePlayerScore1 text \"" + run.goldcoins + "\"", run.Bob);
	}
}
