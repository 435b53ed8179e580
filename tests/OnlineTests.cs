/*
 * RandomRoomRun is a class fixture that plays all of its phones as separate processes and keeps
 * their output. Alice and Bob share a random room, and Dave joins after the round is drawn and
 * finds a room of his own. Facts read that output split at each "> show". The remaining facts
 * build their own Net and play one phone in this process to check failure, created rooms and
 * leaving.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>Two phones play a random room and a third comes once it has closed; run once for the tests that read it.</summary>
public sealed class RandomRoomRun : System.IDisposable
{
	readonly Net net = new Net();
	public readonly string Alice, Bob, Dave;

	public RandomRoomRun()
	{
		// {0} takes the name through string.Format. The "\\n" stays escaped until Net.Phone turns
		// it into newlines.
		const string play = "tap MainUIManager.LetsPlay\\nwait 0.2\\ntype nameField {0}\\ntap LobbyStart.PlayPressed\\n";
		string shows = string.Concat(Enumerable.Repeat("wait 1\\nshow\\n", 40));
		// Alice's prefs file starts with ctr_type 2, in the "key\tvalue" form.
		int a = net.Phone(string.Format(play, "Alice") + shows, "ctr_type\t2");
		Assert.True(net.WaitFor(a, "[scene] OnlineArena"));
		int b = net.Phone(string.Format(play, "Bob") + shows);
		// Dave is started only once Alice's log shows roundBullName, so the first room has already
		// been drawn.
		Assert.True(net.WaitFor(a, "roundBullName", 30));
		int d = net.Phone(string.Format(play, "Dave") + "wait 2\\nshow");
		Dave = net.Output(d);
		// Waits for a 4:5x clock reading, then 2.5 s more, before both phones are stopped.
		Assert.True(net.WaitFor(a, "ingameTimer text \"4:5", 40));
		Thread.Sleep(2500);
		Alice = net.Output(a, true);
		Bob = net.Output(b, true);
	}

	public void Dispose() => net.Dispose();

	/// <summary>
	/// Drops the text before the first "&gt; show", leaving one entry per show dump.
	/// </summary>
	public static string[] Shows(string output) => output.Split("> show").Skip(1).ToArray();
}

public class OnlineTests : IClassFixture<RandomRoomRun>
{
	readonly RandomRoomRun run;
	public OnlineTests(RandomRoomRun run) { this.run = run; }

	[Fact]
	public void WithoutTheServiceThePhoneIsBackAtTheMenu()
	{
		// Binding to port 0 gets a free loopback port, which is released at once so nothing
		// listens there when the phone connects.
		var port = new TcpListener(IPAddress.Loopback, 0);
		port.Start();
		PhotonNetwork.serverAddress = "127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port;
		port.Stop();
		Play.Fresh();
		// The failed connect opens newCS2 and ends back in baseScene with noInternetPanel shown.
		string output = Play.Run("tap MainUIManager.LetsPlay\nwait 0.2\ntap LobbyStart.PlayPressed\nwait 0.2");
		Assert.Contains("[scene] newCS2", output);
		Assert.Equal("baseScene", EngineLoop.activeScene);
		Assert.True(Play.Shown("noInternetPanel"));
		// The game scene opened with room type 2 and no saved player count still goes back to the lobby.
		PlayerPrefs.SetInt("room_type", 2);
		output = Play.Run("wait 0.2", "OnlineArena");
		Assert.DoesNotContain("[error]", output);
		Assert.Contains("[scene] newCS2", output);
	}

	[Fact]
	public void PhonesThatPlayShareARoomThatCountsDownAndCloses()
	{
		// "\n    " matches the indentation of consecutive lines in the show dump.
		Assert.Contains("PlayerName1 text \"Alice\"\n    PlayerName2 text \"Bob\"\n    PlayerName3 text \" Waiting...\"", run.Alice);
		Assert.Contains("PlayerName1 text \"Alice\"\n    PlayerName2 text \"Bob\"", run.Bob);
		foreach (int n in new[] { 9, 5, 1 })
			Assert.Contains($"gameStatus text \"Ready in {n}\"", run.Bob);
		Assert.Contains("PlayerName1 text \"Dave\"\n    PlayerName2 text \" Waiting...\"", run.Dave);
		var round = RandomRoomRun.Shows(run.Alice).First(s => s.Contains("roundPanel"));
		Assert.Matches("roundBullName text \"(Alice|Bob)\"", round);
		Assert.Contains("roundRow1", round);
		// Two phones give only one round row.
		Assert.DoesNotContain("roundRow2", round);
	}

	[Fact]
	public void TheRoundStartsOnEveryPhone()
	{
		var round = RandomRoomRun.Shows(run.Alice).First(s => s.Contains("roundPanel"));
		// The bull is read from Alice's round panel, and the other phone is the player.
		string bull = round.Contains("roundBullName text \"Alice\"") ? "Alice" : "Bob";
		string player = bull == "Alice" ? "Bob" : "Alice";
		Assert.Contains("roundHumanName text \"" + player + "\"", round);
		Assert.Matches($"PlayerPrefab\\(Clone\\).* \"{player}\" colour 1,0,0 shirt shirt1 at \\(-4.5, 30.0\\)", run.Alice);
		foreach (var log in new[] { run.Alice, run.Bob })
		{
			var last = RandomRoomRun.Shows(log).Last();
			Assert.Matches("ingameTimer text \"4:[45][0-9]\"", last);
			Assert.Contains("MenuMusic audio volume 0", last);
			Assert.Contains("timerPanel", last);
			Assert.Contains($"\"{bull}\" colour 1,1,1", last);
			Assert.Contains("ingameTimer text \"5:00\"", log);
			Assert.Contains("countDownGameText text \"2\"", log);
		}
		// Alice's button names end in 2, matching her ctr_type 2 prefs, while Bob's have no
		// suffix. Which set a phone shows depends on whether it is the bull.
		Assert.Contains(bull == "Alice" ? "deerButtons2" : "chickenButtons2", RandomRoomRun.Shows(run.Alice).Last());
		Assert.Contains(bull == "Bob" ? "deerButtons" : "chickenButtons", RandomRoomRun.Shows(run.Bob).Last());
	}

	/// <summary>
	/// {0} is the player name and {1} the room name.
	/// </summary>
	const string Lobby = "tap MainUIManager.LetsPlay\\nwait 0.2\\ntype nameField {0}\\ntype roomNameField {1}\\n";

	[Fact]
	public void CreatedRoomsStartByTheButtonOrWhenFull()
	{
		using var net = new Net();
		string shows = string.Concat(Enumerable.Repeat("wait 1\\nshow\\n", 25));
		// Carol's "duo" room holds 2, so Dave's join fills it and its countdown runs without the
		// button; Carol's log shows "Ready in 4".
		int carol = net.Phone(string.Format(Lobby, "Carol", "duo") + "slide maxPlayersSlider 2\\ntap LobbyStart.CreatePressed\\n" + shows);
		Assert.True(net.WaitFor(carol, "[scene] OnlineArena"));
		int dave = net.Phone(string.Format(Lobby, "Dave", "duo") + "tap LobbyStart.JoinPressed\\n" + shows);

		Play.Fresh();
		PhotonNetwork.serverAddress = net.Address;
		// Lobby keeps "\\n" for Net.Phone, so it is replaced with real newlines for Play.Run here.
		Play.Run(string.Format(Lobby, "Alice", "arena").Replace("\\n", "\n") + "slide maxPlayersSlider 3\ntap LobbyStart.CreatePressed");
		System.Func<string, string> text = name => Play.Find(name).GetComponent<UnityEngine.UI.Text>().text;
		Assert.True(Play.Until(() => EngineLoop.activeScene == "OnlineArena" && text("PlayerName1") == "Alice", 15));
		// With 3 places and one phone in, there is no fourth name slot, and the manual start
		// button appears only once Bob has joined.
		Assert.False(Play.Shown("PlayerName4") || Play.Shown("myGameManager.StartGameForCreateRoomManually"));
		int bob = net.Phone(string.Format(Lobby, "Bob", "arena") + "tap LobbyStart.JoinPressed\\n" + shows);
		Assert.True(Play.Until(() => text("PlayerName2") == "Bob", 10));
		Assert.True(Play.Shown("myGameManager.StartGameForCreateRoomManually"));
		Play.More("tap myGameManager.StartGameForCreateRoomManually");
		// The start button begins the countdown, which reads 9 within 2 s.
		Assert.True(Play.Until(() => text("gameStatus") == "Ready in 9", 2));
		Assert.True(Play.Until(() => Play.Shown("roundPanel"), 11));
		Assert.False(Play.Shown("roundRow2"));
		Assert.True(net.WaitFor(bob, "roundPanel"));

		string c = net.Output(carol, true);
		Assert.Contains("gameStatus text \"Ready in 4\"", c);
		Assert.Contains("roundPanel", c);
		Assert.Contains("roundPanel", net.Output(dave, true));
		net.Output(bob, true);
	}

	[Fact]
	public void LeavingTheWaitingRoomMovesTheOthersUpAndADroppedFirstPhoneEndsIt()
	{
		using var net = new Net();
		const string play = "tap MainUIManager.LetsPlay\\nwait 0.2\\ntype nameField {0}\\ntap LobbyStart.PlayPressed\\n";
		// Alice leaves 9 s in, inside the 10 s countdown that Carol's join starts over.
		int alice = net.Phone(string.Format(play, "Alice") + "wait 9\\ntap myGameManager.LeaveRoom\\nwait 1\\nshow");
		// Bob starts 1.5 s after Alice, so he joins second.
		int bob = net.Phone("wait 1.5\\n" + string.Format(play, "Bob") + "wait 60");
		Assert.True(net.WaitFor(bob, "[scene] OnlineArena"));
		Assert.True(net.WaitFor(alice, "OnPhotonPlayerConnected() Bob"));

		Play.Fresh();
		PhotonNetwork.serverAddress = net.Address;
		Play.Run(string.Format(play, "Carol").Replace("\\n", "\n"));
		System.Func<string, string> text = name => Play.Find(name).GetComponent<UnityEngine.UI.Text>().text;
		Assert.True(Play.Until(() => EngineLoop.activeScene == "OnlineArena" && text("PlayerName3") == "Carol", 15));
		Assert.Equal(2, myGameManager.Instance.myPosition);

		// Once Alice leaves, Bob moves to the first slot and Carol from position 2 to 1.
		Assert.True(Play.Until(() => text("PlayerName1") == "Bob", 15));
		Assert.Equal("Carol", text("PlayerName2"));
		Assert.Equal(" Waiting...", text("PlayerName3"));
		Assert.Equal(1, myGameManager.Instance.myPosition);
		// Bob, now first, starts the countdown over.
		Assert.True(Play.Until(() => text("gameStatus") == "Ready in 10", 3));
		Assert.True(Play.Until(() => text("gameStatus") == "Ready in 9", 3));
		Assert.Contains("[scene] newCS2", net.Output(alice));
		Assert.Contains("rateus\t1", net.Prefs(alice));

		net.Output(bob, true);
		// Stopping Bob, the first phone, brings up bullLeftPanel within 6 s.
		Assert.True(Play.Until(() => Play.Shown("bullLeftPanel"), 6));
	}
}
