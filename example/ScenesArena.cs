// Scene builders for the arena: the parts of a character (shared by the single player scene and the
// online prefabs) and the single player scene JKTAI.
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// The bull spawns here. The four player spots below pair by index with playerTurns and
		/// playerColors, so index 0 is red, turned -48.2 degrees.
		/// </summary>
		static readonly Vector3 bullSpot = new Vector3(-8.32f, 0.5f, 42.56f);
		static readonly Vector3[] playerSpots = { new Vector3(-4.46f, 0.5f, 30.01f), new Vector3(-13.48f, 0.5f, 28.42f),
			new Vector3(-11.41f, 0.5f, 32.29f), new Vector3(-4.88f, 0.5f, 25.98f) };
		static readonly float[] playerTurns = { -48.2f, 38.76f, 62.79f, -30.3f };
		static readonly Color[] playerColors = { Color.red, Color.green, Color.blue, Color.yellow };

		/// <summary>The children that the character scripts use, on a bull or a player.</summary>
		class Parts
		{
			/// <summary>
			/// frontAttack, backAttack and the two rider objects are set only for a bull and stay
			/// null on players.
			/// </summary>
			public GameObject go, canvas, frontAttack, backAttack, riderLeft, riderRight;
			public Animator animator;
			public CharacterController controller;
			public ParticleSystem circle, dust, fall;
			public SpriteRenderer circleSprite;
			public SkinnedMeshRenderer body;
			public Image[] hearts;
			public Text bullHpText;
			public TextMeshProUGUI bullHpTextMesh, nameText;
		}

		/// <summary>
		/// Builds one character root at a world position, turned about y by turn degrees, with the
		/// children both character scripts expect.
		/// </summary>
		static Parts Character(string name, bool bull, Vector3 position, float turn)
		{
			var p = new Parts { go = Obj(name, null, position) };
			// Bull and player roots are told apart by their tag.
			p.go.tag = bull ? "Bull" : "Player";
			p.go.transform.rotation = Quaternion.Euler(0, turn, 0);
			p.body = Add<SkinnedMeshRenderer>(Obj(name + "Body", p.go));
			p.animator = Add<Animator>(p.go);
			p.controller = Add<CharacterController>(p.go);
			Audio(p.go);
			p.canvas = Obj("Canvas", p.go);
			// The name text starts as the character's name.
			p.nameText = Tmp("NameText", p.canvas, name);
			// The character has three hearts, Heart1 to Heart3, in canvas order.
			p.hearts = Enumerable.Range(1, 3).Select(i => Add<Image>(Obj("Heart" + i, p.canvas))).ToArray();
			// The HP text starts at "0" in both the Text and the TextMeshPro version.
			p.bullHpText = Txt("BullHpText", p.canvas, "0");
			p.bullHpTextMesh = Tmp("BullHpTextMesh", p.canvas, "0");
			// One Circle object carries both the sprite ring and its particle system.
			var circle = Obj("Circle", p.go);
			p.circleSprite = Add<SpriteRenderer>(circle);
			p.circle = Add<ParticleSystem>(circle);
			p.dust = Add<ParticleSystem>(Obj("Dust", p.go));
			p.fall = Add<ParticleSystem>(Obj("FallDust", p.go));
			if (bull)
			{
				// The front zone, 1.5 ahead, starts inactive; the back zone, 2 behind, starts
				// active.
				p.frontAttack = Zone("FrontAttack", p.go, "frontAttack", new Vector3(0, 0, 1.5f), new Vector3(3, 2, 3), false);
				p.backAttack = Zone("BackAttack", p.go, "backAttack", new Vector3(0, 0, -2), new Vector3(2.5f, 2, 2), true);
				// Two sphere triggers of radius 1.2 sit 1.2 to the left and right, each tagged
				// with its own name.
				foreach (var (zoneName, side) in new[] { ("catchLeft", -1.2f), ("catchRight", 1.2f) })
				{
					var zone = Add<SphereCollider>(Obj(zoneName, p.go, new Vector3(side, 0, 0)));
					zone.tag = zoneName;
					zone.isTrigger = true;
					zone.radius = 1.2f;
				}
				// The rider models start hidden.
				p.riderLeft = Obj("RiderLeft", p.go, false);
				Add<SkinnedMeshRenderer>(p.riderLeft);
				p.riderRight = Obj("RiderRight", p.go, false);
				Add<SkinnedMeshRenderer>(p.riderRight);
			}
			return p;
		}

		static GameObject Zone(string name, GameObject bull, string tag, Vector3 at, Vector3 size, bool active)
		{
			var zone = Obj(name, bull, at);
			zone.tag = tag;
			var box = Add<BoxCollider>(zone);
			box.isTrigger = true;
			box.size = size;
			// Activation comes last, after the collider is set up.
			zone.SetActive(active);
			return zone;
		}

		/// <summary>The values and parts that both character scripts have under the same names.</summary>
		static void Fill(dynamic m, Parts p, bool bull)
		{
			// dynamic binds each member by name at run time, so these assignments work on either
			// script without a shared type. A missing or mistyped member throws at run time, not
			// at compile time. myType is 2 for the bull and 1 for a player.
			m.myType = bull ? 2 : 1;
			m.myAnimator = p.animator;
			m.myCharacterController = p.controller;
			m.myCanvas = p.canvas;
			m.myCirclePS = p.circle;
			m.myCircleSprite = p.circleSprite;
			m.myFallPS = p.fall;
			m.mySkinmeshrenderer = p.body;
			m.myHPHearts = p.hearts;
			m.myBullHpTextMesh = p.bullHpTextMesh;
			// On a player these pass null, because the Parts fields for the zones and riders are
			// unset.
			m.frontAttackObj = p.frontAttack;
			m.backAttackObj = p.backAttack;
			m.myPlayerAttachingLeft = p.riderLeft;
			m.myPlayerAttachingRight = p.riderRight;
			// Both HP limits are 3, matching the three hearts. The bull is faster: speed 6 and
			// dash 14, against 5 and 10 for a player.
			m.myMaxHP = 3;
			m.myMaxBullHP = 3;
			m.myMaxSpeed = bull ? 6f : 5f;
			m.turnSpeed = 6f;
			m.dashSpeed = bull ? 14f : 10f;
			m.dashTime = 0.5f;
			m.buckTime = 1f;
			// The sound arrays are numbered from 1, for example bull_attack1 to bull_attack3.
			m.HitSounds = Arts<AudioClip>("hit", 2);
			m.HitEliminateSounds = Arts<AudioClip>("eliminate", 2);
			m.bullAttackSound = Arts<AudioClip>("bull_attack", 3);
			m.BackHitSound = Art<AudioClip>("back_hit");
			m.counterGrabSound = Art<AudioClip>("counter_grab");
			m.stumbleSound = Art<AudioClip>("stumble");
			m.playerRollSound = Art<AudioClip>("roll");
			m.grabSound = Art<AudioClip>("grab");
			m.runningSound = Art<AudioClip>("running");
			m.DashSound = Art<AudioClip>("dash");
		}

		static AudioManagerScript Sounds()
		{
			var go = Obj("AudioManager");
			var audio = Add<AudioManagerScript>(go);
			// Commentary plays on the manager's own source, and ambient music plays on a child.
			audio.commentarySource = Audio(go);
			audio.musicSource = Audio(Obj("AmbientMusic", go));
			audio.bullHit = Arts<AudioClip>("commentary_bull_hit", 3);
			audio.playerEliminate = Arts<AudioClip>("commentary_eliminate", 3);
			audio.catchBull = Arts<AudioClip>("commentary_catch", 3);
			audio.twoPlayercatch = Arts<AudioClip>("commentary_two_player_catch", 3);
			audio.bullVictory = Art<AudioClip>("bull_victory");
			audio.playerVictory = Art<AudioClip>("player_victory");
			audio.ambientMusic = Art<AudioClip>("ambient");
			audio.buttonSound = Art<AudioClip>("button");
			return audio;
		}

		static GameObject WinCamera(string name, bool withShirt)
		{
			// Win cameras start inactive. Only the player version gets a Winner child with a
			// renderer.
			var cam = Obj(name, null, false);
			Add<Camera>(cam);
			if (withShirt) Add<SkinnedMeshRenderer>(Obj("Winner", cam));
			return cam;
		}

		static GameObject MainCamera(out myCameraController follow, out CameraShakes shake)
		{
			var cam = Obj("Main Camera");
			cam.tag = "MainCamera";
			// The camera is pitched 50 degrees down, and the shake script starts disabled.
			cam.transform.rotation = Quaternion.Euler(50, 0, 0);
			Add<Camera>(cam);
			follow = Add<myCameraController>(cam);
			shake = Add<CameraShakes>(cam);
			shake.enabled = false;
			return cam;
		}

		/// <summary>The in-game texts, control layouts and joysticks that both game managers have under the same names.</summary>
		static void Hud(dynamic gm, GameObject panel, InputManagerScript input)
		{
			// As in Fill, the fields are bound by name on either game manager.
			gm.timerPanel = Obj("timerPanel", panel);
			gm.scoreText = Txt("scoreText", panel, "0");
			gm.countDownGameText = Txt("countDownGameText", panel);
			gm.countDownGameTextMesh = Tmp("countDownGameTextMesh", panel);
			gm.audioText = Txt("audioText", panel);
			gm.CtrText = Txt("CtrText", panel);
			gm.latencyText = Txt("latencyText", panel);
			// There are four layouts, two for the bull and two for players.
			gm.deerButtons = Buttons("deerButtons", panel, input, true);
			gm.deerButtons2 = Buttons("deerButtons2", panel, input, true);
			gm.chickenButtons = Buttons("chickenButtons", panel, input, false);
			gm.chickenButtons2 = Buttons("chickenButtons2", panel, input, false);
			// Both joysticks start hidden.
			gm.myJoystick = Obj("Joystick", panel, false);
			gm.myJoystick2 = Obj("Joystick2", panel, false);
		}

		/// <summary>A control layout: a group of buttons, hidden until the round starts.</summary>
		static GameObject Buttons(string name, GameObject parent, InputManagerScript input, bool bull)
		{
			// Every layout reuses the same button names, so a tap reaches whichever matching
			// button is in the first active layout. DashPressed appears in both kinds.
			var group = Obj(name, parent, false);
			if (bull)
			{
				// The bull layout gets attack, dash and buck buttons.
				Btn("InputManagerScript.AttackPressed", group, input.AttackPressed);
				Btn("InputManagerScript.DashPressed", group, input.DashPressed);
				Btn("InputManagerScript.BuckPressed", group, input.BuckPressed);
			}
			else
			{
				// CatchPressed is added first, so it is child 0 of a player layout.
				Btn("InputManagerScript.CatchPressed", group, input.CatchPressed);
				Btn("InputManagerScript.DashPressed", group, input.DashPressed);
			}
			return group;
		}

		static void SinglePlayer()
		{
			var gm = Add<AIGameManager>(Obj("GameManager"));
			gm.myChoice = 2;
			// 120 s matches the "2:00" timer text set below.
			gm.roundTime = 120;
			gm.bullColor = Color.white;
			gm.playerColors = playerColors;
			gm.playerShirts = Arts<Texture2D>("shirt", 4);
			Sounds();
			gm.myIMS = Add<InputManagerScript>(Obj("InputManager"));
			// An empty catch-button list, unlike the online scene.
			gm.myIMS.catchButtons = new GameObject[0];
			MainCamera(out gm.myCam, out gm.myCamShake);
			gm.bullWinCamera = WinCamera("BullWinCamera", false);
			gm.playerWinCamera = WinCamera("PlayerWinCamera", true);
			gm.introCam = Obj("IntroCamera", null, false);
			gm.entranceCollider = Obj("EntranceCollider");

			var canvas = Obj("GameCanvas");
			gm.gamePanel = Obj("gamePanel", canvas);
			Hud(gm, gm.gamePanel, gm.myIMS);
			gm.timerText = Txt("timerText", gm.timerPanel, "2:00");
			Btn("AIGameManager.LeaveRoom", gm.gamePanel, gm.LeaveRoom);
			gm.thePlayerNames = Enumerable.Range(1, 5).Select(i => Txt("PlayerName" + i, gm.gamePanel)).ToArray();
			// All four arrow fields share one empty array.
			gm.topArrows = gm.bottomArrows = gm.leftArrows = gm.rightArrows = new Image[0];
			gm.playerWinPanel = Obj("playerWinPanel", canvas, false);
			Txt("BullWinsText", gm.playerWinPanel, "BULL WINS!");
			Btn("AIGameManager.LeaveRoom", gm.playerWinPanel, gm.LeaveRoom);
			gm.playerLosePanel = Obj("playerLosePanel", canvas, false);
			Txt("PlayersWinText", gm.playerLosePanel, "PLAYERS WIN!");
			Btn("AIGameManager.LeaveRoom", gm.playerLosePanel, gm.LeaveRoom);
			gm.loadingPanel = Obj("loadingPanel", canvas, false);
			gm.connectionInterruptedPanel = Obj("connectionInterruptedPanel", canvas, false);

			// The lobby manager's script stays off here: the scene has it only for its name and score rows.
			var lobby = Add<MyLobbyManager>(Obj("LobbyRows", null, false));
			lobby.enabled = false;
			// Four round rows and five end rows of names and scores.
			lobby.roundHumanNames = Enumerable.Range(1, 4).Select(i => Txt("RoundName" + i, lobby.gameObject)).ToArray();
			lobby.roundHumanScores = Enumerable.Range(1, 4).Select(i => Txt("RoundScore" + i, lobby.gameObject)).ToArray();
			lobby.endGamePlayerNames = Enumerable.Range(1, 5).Select(i => Txt("EndName" + i, lobby.gameObject)).ToArray();
			lobby.endGamePlayerScores = Enumerable.Range(1, 5).Select(i => Txt("EndScore" + i, lobby.gameObject)).ToArray();
			gm.myLobbyManager = lobby;

			// The bull stands at bullSpot, turned 180 degrees.
			var bullParts = Character("BULL", true, bullSpot, 180);
			var bull = Add<AIPlayerManager>(bullParts.go);
			Fill(bull, bullParts, true);
			bull.myAIGM = gm;
			bull.myIM = gm.myIMS;
			bull.myDust = bullParts.dust;
			// The human controls the bull: the input manager drives it, and the main camera
			// follows it.
			gm.myPlayerObject = bullParts.go;
			gm.myIMS.myAIPM = bull;
			gm.myCam.player = bullParts.go;
			gm.myCam.canFollow = true;

			gm.allPlayers = new GameObject[4];
			// Four AI players take spot, turn, colour and shirt from the same index i.
			for (int i = 0; i < 4; i++)
			{
				var parts = Character("PLAYER" + (i + 1), false, playerSpots[i], playerTurns[i]);
				var player = Add<AIPlayerManager>(parts.go);
				Fill(player, parts, false);
				player.isAI = true;
				player.myAIGM = gm;
				player.myIM = gm.myIMS;
				player.myDust = parts.dust;
				player.myBullHpText = parts.bullHpText;
				parts.circleSprite.color = playerColors[i];
				parts.body.material.mainTexture = gm.playerShirts[i];
				Add<PlayerAIScript>(parts.go);
				// The agent stops 1 unit short of its target.
				Add<NavMeshAgent>(parts.go).stoppingDistance = 1f;
				gm.allPlayers[i] = parts.go;
			}
		}

		/// <summary>What the show command prints of a character script; empty for other scripts.</summary>
		public static string Character(MonoBehaviour m)
		{
			// A camera shows " following NAME" only while it may follow and has a target.
			if (m is myCameraController cam) return cam.canFollow && cam.player ? " following " + cam.player.name : "";
			if (m is AIPlayerManager a) return State(a.myType, a.myHP, a.myBullHP, a.isPlayerDown, a.isCatching, a.isGodMode, a.isBullHoldingPlayer);
			// The name text, the circle colour to one decimal, and a shirt texture name for
			// players (myType 1).
			if (m is myPlayerManager p) return $" \"{p.myPlayerTextMesh.text}\" colour {p.myCircleSprite.color.r:0.#},{p.myCircleSprite.color.g:0.#},{p.myCircleSprite.color.b:0.#}" +
				(p.myType == 1 ? " shirt " + p.mySkinmeshrenderer.material.mainTexture?.name : "") +
				State(p.myType, p.myHP, p.myBullHP, p.isPlayerDown, p.isCatching, p.isGodMode, p.isBullHoldingPlayer);
			return "";

			// For example, a player at (-4.46, 30.01) turned -48.2 degrees, with hp 3 and catches
			// 0, gives " at (-4.5, 30.0) facing 312 hearts 3 catches 0", since Unity reports
			// eulerAngles y as 0 to 360. The bull adds only " with a rider".
			string State(int type, int hp, int catches, bool down, bool riding, bool safe, bool rider) =>
				$" at ({m.transform.position.x:0.0}, {m.transform.position.z:0.0}) facing {m.transform.eulerAngles.y:0}" +
				(type == 2 ? (rider ? " with a rider" : "") : $" hearts {hp} catches {catches}{(down ? " down" : "")}{(riding ? " riding" : "")}{(safe ? " safe" : "")}");
		}
	}
}
