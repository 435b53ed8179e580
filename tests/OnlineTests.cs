using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>Two phones play a random room and a third comes later; run once for the tests that read it.</summary>
public sealed class RandomRoomRun : System.IDisposable
{
	readonly Net net = new Net();
	public readonly string Alice, Bob, Dave;

	public RandomRoomRun()
	{
		const string play = "tap MainUIManager.LetsPlay\\nwait 0.2\\ntype nameField {0}\\ntap LobbyStart.PlayPressed\\n";
		int a = net.Phone(string.Format(play, "Alice") + "wait 3\\nshow\\nwait 1\\nshow\\nwait 9.5\\nshow\\nwait 6\\nshow\\nwait 9\\nshow\\nwait 2\\nshow\\nwait 3", "ctr_type\t2");
		Thread.Sleep(1000);
		int b = net.Phone(string.Format(play, "Bob") + "wait 2\\nshow\\nwait 28.5\\nshow");
		Thread.Sleep(15000);
		int d = net.Phone(string.Format(play, "Dave") + "wait 2\\nshow");
		Alice = net.Output(a);
		Bob = net.Output(b);
		Dave = net.Output(d);
	}

	public void Dispose() => net.Dispose();

	public static string[] Shows(string output) => output.Split("> show").Skip(1).ToArray();
}

public class OnlineTests : IClassFixture<RandomRoomRun>
{
	readonly RandomRoomRun run;
	public OnlineTests(RandomRoomRun run) { this.run = run; }

	[Fact]
	public void WithoutTheServiceThePhoneIsBackAtTheMenu()
	{
		var port = new TcpListener(IPAddress.Loopback, 0);
		port.Start();
		PhotonNetwork.serverAddress = "127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port;
		port.Stop();
		Play.Fresh();
		string output = Play.Run("tap MainUIManager.LetsPlay\nwait 0.2\ntap LobbyStart.PlayPressed\nwait 0.2");
		Assert.Contains("[scene] newCS2", output);
		Assert.Equal("baseScene", EngineLoop.activeScene);
		Assert.True(Play.Shown("noInternetPanel"));
	}

	[Fact]
	public void PhonesThatPlayShareARoomThatCountsDownAndCloses()
	{
		var alice = RandomRoomRun.Shows(run.Alice);
		Assert.Contains("PlayerName1 text \"Alice\"\n    PlayerName2 text \"Bob\"\n    PlayerName3 text \" Waiting...\"", alice[0]);
		Assert.Matches("gameStatus text \"Ready in [1-9]\"", alice[1]);
		Assert.Contains("PlayerName1 text \"Alice\"\n    PlayerName2 text \"Bob\"", RandomRoomRun.Shows(run.Bob)[0]);
		Assert.Contains("PlayerName1 text \"Dave\"\n    PlayerName2 text \" Waiting...\"", run.Dave);
		Assert.Matches("roundBullName text \"(Alice|Bob)\"", alice[2]);
		Assert.Contains("roundRow1", alice[2]);
		Assert.DoesNotContain("roundRow2", alice[2]);
	}

	[Fact]
	public void TheRoundStartsOnEveryPhone()
	{
		var alice = RandomRoomRun.Shows(run.Alice);
		string bull = alice[2].Contains("roundBullName text \"Alice\"") ? "Alice" : "Bob";
		string player = bull == "Alice" ? "Bob" : "Alice";
		Assert.Contains("roundHumanName text \"" + player + "\"", alice[2]);
		Assert.Matches($"PlayerPrefab\\(Clone\\).* \"{player}\" colour 1,0,0 shirt shirt1 at \\(-4.5, 30.0\\)", alice[3]);
		Assert.Contains($"BullPrefab(Clone)", alice[3]);
		foreach (var show in new[] { alice[4], RandomRoomRun.Shows(run.Bob)[1] })
		{
			Assert.Matches("ingameTimer text \"4:[45][0-9]\"", show);
			Assert.Contains("MenuMusic audio volume 0", show);
			Assert.Contains("timerPanel", show);
			Assert.Contains($"\"{bull}\" colour 1,1,1", show);
		}
		Assert.Contains("ingameTimer text \"5:00\"", run.Alice + run.Bob);
		Assert.Contains(bull == "Alice" ? "deerButtons2" : "chickenButtons2", alice[4]);
		Assert.Contains(bull == "Bob" ? "deerButtons" : "chickenButtons", RandomRoomRun.Shows(run.Bob)[1]);
	}

	const string Lobby = "tap MainUIManager.LetsPlay\nwait 0.2\ntype nameField {0}\ntype roomNameField {1}\n";

	[Fact]
	public void CreatedRoomsStartByTheButtonOrWhenFull()
	{
		using var net = new Net();
		int alice = net.Phone(string.Format(Lobby, "Alice", "arena") + "slide maxPlayersSlider 3\ntap LobbyStart.CreatePressed\nwait 0.8\nshow\nwait 2.5\nshow\n" +
			"tap myGameManager.StartGameForCreateRoomManually\nwait 1.5\nshow\nwait 10\nshow\nwait 2");
		int carol = net.Phone(string.Format(Lobby, "Carol", "duo") + "slide maxPlayersSlider 2\ntap LobbyStart.CreatePressed\nwait 4.5\nshow\nwait 6.5\nshow\nwait 2");
		Thread.Sleep(1500);
		int bob = net.Phone(string.Format(Lobby, "Bob", "arena") + "tap LobbyStart.JoinPressed\nwait 13\nshow\nwait 2");
		int dave = net.Phone(string.Format(Lobby, "Dave", "duo") + "tap LobbyStart.JoinPressed\nwait 10\nshow\nwait 2");

		var a = RandomRoomRun.Shows(net.Output(alice));
		Assert.DoesNotContain("StartGameForCreateRoomManually button", a[0]);
		Assert.Contains("PlayerName3 text \" Waiting...\"", a[0]);
		Assert.DoesNotContain("PlayerName4 text", a[0]);
		Assert.Contains("StartGameForCreateRoomManually button", a[1]);
		Assert.Contains("gameStatus text \"Ready in 9\"", a[2]);
		Assert.Contains("roundPanel", a[3]);
		Assert.DoesNotContain("roundRow2", a[3]);
		Assert.Contains("roundPanel", net.Output(bob));

		var c = RandomRoomRun.Shows(net.Output(carol));
		Assert.Matches("gameStatus text \"Ready in [1-4]\"", c[0]);
		Assert.Contains("roundPanel", c[1]);
		Assert.Contains("roundPanel", net.Output(dave));
	}

	[Fact]
	public void LeavingTheWaitingRoomMovesTheOthersUpAndADroppedFirstPhoneEndsIt()
	{
		using var net = new Net();
		const string play = "tap MainUIManager.LetsPlay\nwait 0.2\ntype nameField {0}\ntap LobbyStart.PlayPressed\n";
		int alice = net.Phone(string.Format(play, "Alice") + "wait 4\ntap myGameManager.LeaveRoom\nwait 1\nshow");
		Thread.Sleep(1000);
		int bob = net.Phone(string.Format(play, "Bob") + "wait 5.5");
		Thread.Sleep(1000);
		int carol = net.Phone(string.Format(play, "Carol") + "wait 3.5\nshow\nwait 5\nshow");

		string a = net.Output(alice);
		Assert.Contains("[scene] newCS2", a.Substring(a.IndexOf("tap myGameManager.LeaveRoom")));
		var c = RandomRoomRun.Shows(net.Output(carol));
		Assert.Contains("PlayerName1 text \"Bob\"\n    PlayerName2 text \"Carol\"\n    PlayerName3 text \" Waiting...\"", c[0]);
		Assert.Matches("gameStatus text \"Ready in [6-9]\"", c[0]);
		Assert.Contains("bullLeftPanel", c[1]);
		net.Output(bob);
	}
}
