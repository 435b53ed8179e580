/*
 * Keeps per-seat names, scores and disconnect flags for up to five seats, and switches which UI
 * panel is visible as a match moves between the start, round, in-game, end and bull-left screens.
 * All public methods except BullWin are Photon RPC targets, so each client updates its own copy of
 * this state when a call arrives. They read and set the local player's position and choice on
 * myGameManager.Instance. A round begins in ChangetoRoundPanel, which fills the round screen and
 * schedules ShowSpawnRound five seconds later, and RemovePlayerFromGame counts knockdowns until
 * BullWin ends the match through GameWinner.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class MyLobbyManager : Photon.PunBehaviour {

	/// <summary>
	/// RemovePlayerFromGame subtracts totalKilled from this, and a result of zero or less means the
	/// bull has won.
	/// </summary>
	public int totalIndex;
	public int totalDisconnected;
	public int totalKilled;

	/// <summary>
	/// Indexed by seat position; the RPC handlers ignore positions outside these arrays.
	/// </summary>
	public string[] playerNames;
	public int[] playerScores;
	public bool[] isPlayerDisconnected;
	public List<int> playersLeftGame;
	/// <summary>
	/// Highest seat filled so far: SyncNames raises it, and ChangePlayerDisconnected and
	/// RemovePlayerPosition each lower it by one.
	/// </summary>
	public int nameIndex;

	public Text gameStatus;

	public GameObject startPanel;

	public GameObject roundPanel;
	public Text roundBullName;
	public Text[] roundHumanNames;
	public Text roundBullScore;
	public Text[] roundHumanScores;

	public Text roundWinnerName;
	public Text roundStartStatus;

	public List<int> bullPlayers;

	public GameObject ingamePanel;
	public Text ingameTimer;

	public GameObject endGamePanel;
	public Text[] endGamePlayerNames;
	public Text[] endGamePlayerScores;
	public Text endGameWinnerName;

	public int roundReadyPlayers;

	public GameObject deadPanel;

	public GameObject bullLeftPanel;

	public int playersKnockedDown;

	public int myBullPosition;

	void Start () {
		// Every seat array gets five slots here, and the bounds checks below test against these
		// lengths.
		playerNames = new string[5];
		playerScores = new int[5];
		isPlayerDisconnected = new bool[5];
		bullPlayers = new List<int> ();
		ingamePanel.SetActive (false);
		startPanel.SetActive (true);
		roundPanel.SetActive (false);
		endGamePanel.SetActive (false);
		deadPanel.SetActive (false);
		bullLeftPanel.SetActive (false);
		playersLeftGame = new List<int> ();
	}

	void Update () {
	}

	[PunRPC]
	public void PlayerRoundReady(){
		roundReadyPlayers ++;
		// This tests for equality with the current player count, so with three players it fires on
		// the third call.
		if (roundReadyPlayers == PhotonNetwork.playerList.Length) {
			GameObject myBull = GameObject.FindGameObjectWithTag ("Bull");

			GameObject[] remainPlayers = GameObject.FindGameObjectsWithTag ("Player");

			// A missing bull or no remaining players cancels pending invokes on this component,
			// such as ShowSpawnRound, and sends BullLeftScene to everyone.
			if (myBull == null || remainPlayers.Length == 0) {
				CancelInvoke ();
				myGameManager.Instance.photonView.RPC ("BullLeftScene", PhotonTargets.All, new object[0]);
				return;
			}

			// Only the client given myChoice 2, the bull in ChangetoRoundPanel, starts the in-game
			// timing.
			if(myGameManager.Instance.myChoice==2)
				myGameManager.Instance.StartInGametiming ();
		}
	}

	[PunRPC]
	public void SyncNames(string newPlayerName,int position){
		if (position < 0 || position >= playerNames.Length)
			return;
		playerNames[position] = newPlayerName;
		// Receiving seat 3 after seats 0 to 2 raises nameIndex to 3. A lower seat arriving late
		// leaves it unchanged.
		if (position > nameIndex)
			nameIndex = position;
		myGameManager.Instance.ShowNames ();
	}

	[PunRPC]
	public void SyncScores(int newPlayerScore,int position){
		if (position < 0 || position >= playerScores.Length)
			return;
		playerScores [position] = newPlayerScore;
	}

	[PunRPC]
	public void ChangePlayerDisconnected(int playerPos){
		if (playerPos < 0 || playerPos >= isPlayerDisconnected.Length)
			return;
		isPlayerDisconnected [playerPos] = true;
		nameIndex--;
	}

	[PunRPC]
	public void ChangeStatus(string newstatus){
		gameStatus.text = newstatus;
	}

	[PunRPC]
	public void ChangetoRoundPanel(int bullPosition){
		if (bullPosition < 0 || bullPosition >= playerNames.Length || bullPosition >= playerScores.Length)
			return;
		myBullPosition = bullPosition;
		ingamePanel.SetActive (false);
		startPanel.SetActive (false);
		roundPanel.SetActive (true);
		endGamePanel.SetActive(false);

		myGameManager.Instance.loadingPanel.SetActive (false);

		// Each round's bull seat is appended, and nothing here clears the list.
		bullPlayers.Add (bullPosition);
		roundBullName.text = playerNames [bullPosition];
		roundBullScore.text = playerScores [bullPosition].ToString();
		if (myGameManager.Instance.myPosition == bullPosition) {
			myGameManager.Instance.myChoice = 2;
		} else {
			myGameManager.Instance.myChoice = 1;
		}

		// Humans fill round slots in seat order, skipping the bull, and playerStartingPos is
		// 1-based. With four players and the bull at seat 1, seats 0, 2 and 3 get start positions
		// 1, 2 and 3.
		int counter = 0;
		for (int i = 0; i < PhotonNetwork.playerList.Length; i++) {
			if (i != bullPosition) {
				roundHumanNames [counter].text = playerNames [i];
				roundHumanScores [counter].text = playerScores [i].ToString();
				counter++;
				if (myGameManager.Instance.myPosition == i) {
					myGameManager.Instance.playerStartingPos = counter;
				}
			}
		}
		// The five-second delay keeps the round screen visible before spawning, and CancelInvoke
		// in PlayerRoundReady can drop it.
		Invoke ("ShowSpawnRound", 5.0f);
	}

	void ShowSpawnRound(){
		myGameManager.Instance.SpawnRound ();
	}

	[PunRPC]
	public void TimerTextUpdate(string timerNumber){
		ingameTimer.text = timerNumber;
	}

	[PunRPC]
	public void GameEndNow(){
		myGameManager.Instance.isGameEnd = true;
		ingamePanel.SetActive (false);
		startPanel.SetActive (false);
		roundPanel.SetActive (false);
		endGamePanel.SetActive(true);
		deadPanel.SetActive (false);

		// The winner is the highest score among connected seats, and a strict greater-than gives
		// ties to the lower seat. Scores 3, 5, 5 pick seat 1.
		int maxScore = -1;
		int maxScoreIndex = -1;
		for (int i = 0; i < myGameManager.Instance.maxPlayers; i++) {
			endGamePlayerNames [i].text = playerNames [i];
			endGamePlayerScores [i].text = playerScores [i].ToString();

			if (playerScores [i] > maxScore && isPlayerDisconnected[i]==false) {
				maxScoreIndex = i;
				maxScore = playerScores [i];
			}
		}
		endGameWinnerName.text = playerNames [maxScoreIndex];

			// Adds the local myScore to the gold coin total saved in this device's PlayerPrefs.
			int getPlayerCoin = PlayerPrefs.GetInt ("goldcoins",0);
			getPlayerCoin = getPlayerCoin + myGameManager.Instance.myScore;
		PlayerPrefs.SetInt ("goldcoins", getPlayerCoin);

		myGameManager.Instance.loadingPanel.SetActive (false);

		AudioManagerScript.Instance.StopAmbientMusic ();
	}

	[PunRPC]
	public void BullLeft(){
		ingamePanel.SetActive (false);
		startPanel.SetActive (false);
		roundPanel.SetActive (false);
		endGamePanel.SetActive(false);
		deadPanel.SetActive (false);
		myGameManager.Instance.loadingPanel.SetActive (false);

		bullLeftPanel.SetActive (true);
	}

	[PunRPC]
	public void GameWinner(int position){
		if (position < 0 || position >= playerNames.Length)
			return;
		myGameManager.Instance.isGameEnd = true;
		// Stops the game manager's ReduceTime invoke before submitting scores.
		myGameManager.Instance.CancelInvoke ("ReduceTime");
		myGameManager.Instance.SubmitScores ();
		endGameWinnerName.text = playerNames [position];
		ingamePanel.SetActive (false);
		startPanel.SetActive (false);
		roundPanel.SetActive (false);
		endGamePanel.SetActive(true);
		deadPanel.SetActive (false);
		myGameManager.Instance.loadingPanel.SetActive (false);
	}

	[PunRPC]
	public void RemovePlayerPosition(int deletePos){
		if (deletePos < 0 || deletePos >= playerNames.Length)
			return;
		// Shifts names after deletePos down one seat and moves the local position with them. With
		// nameIndex 3 and deletePos 1, seats 2 and 3 move to 1 and 2, and the last slot keeps its
		// old name.
		for(int i=0;i<=nameIndex && i<playerNames.Length;i++){
			if (i > deletePos) {
				playerNames [i - 1] = playerNames [i];
				if (i == myGameManager.Instance.myPosition) {
					myGameManager.Instance.myPosition--;
				}
			}
		}


		nameIndex--;
		myGameManager.Instance.ShowNames ();
		}
		
	[PunRPC]
	public void RemovePlayerFromGame(int pos){
		totalKilled++;
		playersKnockedDown++;
		// With totalIndex 3, the third knockdown gives 0 and schedules BullWin five seconds later.
		int finalCount = totalIndex - totalKilled;
		if (finalCount <= 0) {
			Invoke ("BullWin", 5.0f);
		} else if (pos == myGameManager.Instance.myPosition) {
			GameObject myBull = GameObject.FindGameObjectWithTag ("Bull");
			myGameManager.Instance.myCam.Setup (myBull);
			myGameManager.Instance.myLobbyManager.ingamePanel.SetActive (false);
			myGameManager.Instance.myLobbyManager.deadPanel.SetActive (true);
		}
	}

	/// <summary>
	/// Runs on each client that scheduled it and calls GameWinner locally, not over the network. It
	/// also logs an analytics event with the player count. The bull_wins count rises only for the
	/// client that played the bull.
	/// </summary>
	public void BullWin(){
		GameObject myBull = GameObject.FindGameObjectWithTag ("Bull");
		myBull.GetComponent<myPlayerManager>().myDustPS.gameObject.SetActive (false);
		myBull.GetComponent<myPlayerManager>().photonView.RPC ("WinnerCameraFix", PhotonTargets.All, 0);

		AudioManagerScript.Instance.PlayBullVictory ();
		GameWinner (myBullPosition);
		var dict = new Dictionary<string, object>();
		dict.Add("no_of_players", PhotonNetwork.playerList.Length);
		Analytics.CustomEvent("GameBullWin", dict);
		
		if (myGameManager.Instance.myChoice == 2) {
			int getWins = PlayerPrefs.GetInt ("bull_wins", 0);
			getWins++;
			PlayerPrefs.SetInt ("bull_wins", getWins);
		}
	}
}
