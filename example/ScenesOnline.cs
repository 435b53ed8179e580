// Scene builders for online play: the lobby start (newCS2), the online game scene (OnlineArena) with
// its two scene views, and the character prefabs that PhotonNetwork.Instantiate builds by name.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// Lobby.gameScene and Register share this name, so the lobby loads the scene that Register
		/// maps.
		/// </summary>
		const string OnlineScene = "OnlineArena";

		/// <summary>Builds the network characters by prefab name, as the engine's resources would.</summary>
		class Prefabs : IPunPrefabPool
		{
			public GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation)
			{
				// Only "BullPrefab" builds a bull; every other id builds a player.
				bool bull = prefabId == "BullPrefab";
				var parts = Character(bull ? "Bull" : "Player", bull, position, 0);
				// The character is built unturned, and then the network rotation is applied.
				parts.go.transform.rotation = rotation;
				// The object is named like an engine clone, for example "BullPrefab(Clone)".
				parts.go.name = prefabId + "(Clone)";
				// Each network character gets a view, a movement script and myPlayerManager,
				// filled like the single-player characters.
				Add<PhotonView>(parts.go);
				Add<MovementManager>(parts.go);
				var m = Add<myPlayerManager>(parts.go);
				Fill(m, parts, bull);
				m.myDustPS = parts.dust;
				m.myPlayerTextMesh = parts.nameText;
				return parts.go;
			}

			public void Destroy(GameObject gameObject) => UnityEngine.Object.Destroy(gameObject);
		}

		static void Lobby()
		{
			var canvas = Obj("LobbyCanvas");
			var lobby = Add<LobbyStart>(canvas);
			lobby.gameScene = OnlineScene;
			lobby.nameField = Add<InputField>(Obj("nameField", canvas));
			lobby.roomNameField = Add<InputField>(Obj("roomNameField", canvas));
			lobby.maxPlayersSlider = Add<Slider>(Obj("maxPlayersSlider", canvas));
			// Room size runs from 2 to 5 players and starts at 5.
			lobby.maxPlayersSlider.minValue = 2;
			lobby.maxPlayersSlider.maxValue = 5;
			lobby.maxPlayersSlider.value = 5;
			lobby.statusText = Txt("statusText", canvas);
			Btn("LobbyStart.PlayPressed", canvas, lobby.PlayPressed);
			Btn("LobbyStart.CreatePressed", canvas, lobby.CreatePressed);
			Btn("LobbyStart.JoinPressed", canvas, lobby.JoinPressed);
			Btn("LobbyStart.BackPressed", canvas, lobby.BackPressed);
		}

		/// <summary>
		/// Texts are numbered from 1, for example endGamePlayerName1 to endGamePlayerName5.
		/// </summary>
		static Text[] Texts(string name, GameObject parent, int count) =>
			Enumerable.Range(1, count).Select(i => Txt(name + i, parent)).ToArray();

		/// <summary>
		/// Arrows are numbered from 0, so topArrow0 to topArrow4.
		/// </summary>
		static Image[] Arrows(string name, GameObject parent) =>
			Enumerable.Range(0, 5).Select(i => Add<Image>(Obj(name + i, parent))).ToArray();

		static void OnlineArena()
		{
			// The pool is set before anything is built, so network instantiation goes through
			// Prefabs.
			PhotonNetwork.PrefabPool = new Prefabs();
			var canvas = Obj("GameCanvas");

			// The lobby manager starts first: the game manager's Start sends it the names.
			var lm = Add<MyLobbyManager>(Obj("LobbyManager"));
			// The lobby manager's view ID is 2, and the game manager's below is 1.
			Add<PhotonView>(lm.gameObject).viewID = 2;
			lm.startPanel = Obj("startPanel", canvas);
			lm.gameStatus = Txt("gameStatus", lm.startPanel);
			lm.roundPanel = Obj("roundPanel", canvas);
			lm.roundBullName = Txt("roundBullName", lm.roundPanel);
			lm.roundBullScore = Txt("roundBullScore", lm.roundPanel);
			// Each of the four rows holds children with the same names, so only the row's parent
			// tells them apart.
			var rows = Enumerable.Range(1, 4).Select(i => Obj("roundRow" + i, lm.roundPanel)).ToArray();
			lm.roundHumanNames = rows.Select(r => Txt("roundHumanName", r)).ToArray();
			lm.roundHumanScores = rows.Select(r => Txt("roundHumanScore", r)).ToArray();
			lm.roundWinnerName = Txt("roundWinnerName", lm.roundPanel);
			lm.roundStartStatus = Txt("roundStartStatus", lm.roundPanel);
			lm.ingamePanel = Obj("ingamePanel", canvas);
			lm.ingameTimer = Txt("ingameTimer", lm.ingamePanel);
			lm.endGamePanel = Obj("endGamePanel", canvas);
			lm.endGamePlayerNames = Texts("endGamePlayerName", lm.endGamePanel, 5);
			lm.endGamePlayerScores = Texts("endGamePlayerScore", lm.endGamePanel, 5);
			lm.endGameWinnerName = Txt("endGameWinnerName", lm.endGamePanel);

			lm.deadPanel = Obj("deadPanel", canvas);
			lm.bullLeftPanel = Obj("bullLeftPanel", canvas);

			var gm = Add<myGameManager>(Obj("GameManager"));
			Add<PhotonView>(gm.gameObject).viewID = 1;
			gm.myLobbyManager = lm;
			gm.roundTime = 300;
			// Points are awarded per action: 10 for a bull attack, 5 for a dash attack, 20 for
			// knocking every player, 10 for a grab and 1 per second of a grab.
			gm.bullAttackPoints = 10;
			gm.bullDashAttackPoints = 5;
			gm.bullAllPlayersKnockedPoints = 20;
			gm.playerGrabPoints = 10;
			gm.playerGrabSecondsPoints = 1;
			gm.bullColor = Color.white;
			gm.playerColors = playerColors;
			gm.playerShirts = Arts<Texture2D>("shirt", 4);
			// These inactive objects are named PlayerPrefab and BullPrefab, the same ids
			// Prefabs.Instantiate tests.
			gm.chickPrefab = Obj("PlayerPrefab", null, false);
			gm.deerPrefab = Obj("BullPrefab", null, false);
			var audio = Sounds();
			gm.playerAudioSource = audio.commentarySource;
			gm.myIMS = Add<InputManagerScript>(Obj("InputManager"));
			gm.myIMS.testTN = Obj("LookTarget").transform;
			MainCamera(out gm.myCam, out gm.myCamShake);
			gm.bullWinCamera = WinCamera("BullWinCamera", false);
			gm.playerWinCamera = WinCamera("PlayerWinCamera", true);
			gm.introCam = Obj("IntroCamera", null, false);
			gm.entranceCollider = Obj("EntranceCollider");

			// There are five LeaveRoom buttons with one name, and tap reaches the first one in an
			// active panel.
			foreach (var panel in new[] { lm.startPanel, lm.ingamePanel, lm.endGamePanel, lm.deadPanel, lm.bullLeftPanel })
				Btn("myGameManager.LeaveRoom", panel, gm.LeaveRoom);
			Btn("myGameManager.CallEndGame", lm.endGamePanel, gm.CallEndGame);
			gm.thePlayerNames = Texts("PlayerName", lm.startPanel, 5);
			gm.startGameCreateRoomBtn = Btn("myGameManager.StartGameForCreateRoomManually", lm.startPanel, gm.StartGameForCreateRoomManually);
			gm.statusText = Txt("statusText", lm.ingamePanel);
			Hud(gm, lm.ingamePanel, gm.myIMS);
			// This must follow Hud: child 0 of each player layout is its CatchPressed button.
			gm.myIMS.catchButtons = new[] { gm.chickenButtons.transform.GetChild(0).gameObject, gm.chickenButtons2.transform.GetChild(0).gameObject };
			gm.doWeNeedArrows = true;
			gm.topArrows = Arrows("topArrow", lm.ingamePanel);
			gm.bottomArrows = Arrows("bottomArrow", lm.ingamePanel);
			gm.leftArrows = Arrows("leftArrow", lm.ingamePanel);
			gm.rightArrows = Arrows("rightArrow", lm.ingamePanel);
			// Here the loading panel starts visible, unlike in the single-player scene.
			gm.loadingPanel = Obj("loadingPanel", canvas);
			gm.newLoadingPanel = Obj("newLoadingPanel", canvas, false);
			gm.newLoadingText = Txt("newLoadingText", gm.newLoadingPanel, "Loading...").gameObject;
			gm.connectionInterruptedPanel = Obj("connectionInterruptedPanel", canvas, false);
		}
	}
}
