/*
 * Plays one phone in this process against a relay inside the test. The lobby manager's SyncNames
 * and RemovePlayerPosition are called directly, standing in for other phones' messages. After each
 * call the tests check the name slots, the countdown text and the room flags, using Play.More to
 * let game time pass.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The waiting room's rules on one phone in this process, other phones' names arriving as their RPCs would.</summary>
public class LobbyRuleTests
{
	static string Text(string name) => Play.Find(name).GetComponent<Text>().text;

	/// <summary>
	/// Points PhotonNetwork at this Net's relay before any tap, so the join goes there. It waits up
	/// to 15 s for OnlineArena with Alice in the first slot.
	/// </summary>
	static MyLobbyManager JoinAlone(Net net)
	{
		Play.Fresh();
		PhotonNetwork.serverAddress = net.Address;
		Play.Run("tap MainUIManager.LetsPlay\nwait 0.2\ntype nameField Alice\ntap LobbyStart.PlayPressed");
		Assert.True(Play.Until(() => EngineLoop.activeScene == "OnlineArena" && Text("PlayerName1") == "Alice", 15));
		return myGameManager.Instance.myLobbyManager;
	}

	[Fact]
	public void NamesFillTheSlotsAndEachNewNameRestartsTheCountdown()
	{
		using var net = new Net();
		var lobby = JoinAlone(net);
		Assert.Equal("WAITING FOR PLAYERS", Text("gameStatus"));
		Assert.Equal(" Waiting...", Text("PlayerName2"));

		// Slots count from 0, so slot 1 fills PlayerName2.
		lobby.SyncNames("Bob", 1);
		Assert.Equal("Bob", Text("PlayerName2"));
		Assert.Equal(" Waiting...", Text("PlayerName3"));
		Assert.Equal("Ready in 10", Text("gameStatus"));
		Play.More("wait 3");
		// The countdown starts at 10 when the second name arrives, so 3 s later it reads 7.
		Assert.Equal("Ready in 7", Text("gameStatus"));

		lobby.SyncNames("Carol", 2);
		// Carol's name starts the countdown over at 10, so 9 s later it reads 1.
		Assert.Equal("Ready in 10", Text("gameStatus"));
		Play.More("wait 9");
		Assert.Equal("Ready in 1", Text("gameStatus"));
		Assert.True(PhotonNetwork.room.IsOpen);

		// At 0 the room closes and hides, and a round is drawn among those present.
		Play.More("wait 1");
		Assert.False(PhotonNetwork.room.IsOpen || PhotonNetwork.room.IsVisible);
		Assert.True(Play.Shown("roundPanel"));
		Assert.False(Play.Shown("startPanel"));
	}

	[Fact]
	public void ALeaveMovesLaterNamesAndPositionsUpAndTheNewFirstCountsDown()
	{
		using var net = new Net();
		var lobby = JoinAlone(net);
		var gm = myGameManager.Instance;
		// This phone stands third, as a phone that joined after Bob and Carol.
		gm.myPosition = 2;
		lobby.SyncNames("Bob", 0);
		lobby.SyncNames("Carol", 1);
		lobby.SyncNames("Alice", 2);
		lobby.SyncNames("Dave", 3);
		Assert.Equal("Dave", Text("PlayerName4"));

		// Removing position 1 (Carol) moves Alice from 2 to 1 and Dave from 3 to 2, and slot 4
		// goes back to " Waiting...".
		lobby.RemovePlayerPosition(1);
		Assert.Equal(new[] { "Bob", "Alice", "Dave", " Waiting..." }, new[] { Text("PlayerName1"), Text("PlayerName2"), Text("PlayerName3"), Text("PlayerName4") });
		Assert.Equal(1, gm.myPosition);
		Assert.Equal(2, lobby.nameIndex);
		Play.More("wait 1.1");
		// This phone is not first, so no countdown shows.
		Assert.Equal("WAITING FOR PLAYERS", Text("gameStatus"));

		lobby.RemovePlayerPosition(0);
		Assert.Equal(0, gm.myPosition);
		Assert.Equal("Alice", Text("PlayerName1"));
		Play.More("wait 1.1");
		// Once Alice moves to position 0 the countdown starts at 10, so 1.1 s later it reads 9.
		Assert.Equal("Ready in 9", Text("gameStatus"));
	}
}
