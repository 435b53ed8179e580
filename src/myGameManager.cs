/*
 * Runs one client's side of a Photon match, from lobby to round end, with one client as the bull
 * (myChoice 2) and the others as players. Start records the join position and syncs names; on the
 * host, ShowNames drives a countdown whose end picks the bull through the lobby manager. A loading
 * screen leads to SpawnRound, which spawns the local character and reports readiness, and
 * CheckForGameStartOnceMore lets the bull's client start the round and its clock. State is shared
 * through the static Instance, myLobbyManager's counters and the flags myGameIsWaiting,
 * inGameStarted and isGameEnd. Timers are scheduled with Invoke by method-name strings, so
 * renaming those methods stops them silently.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;

public class myGameManager : PunBehaviour
{
    public GameObject newLoadingPanel;
    public GameObject newLoadingText;
    public GameObject timerPanel;
    public Text statusText;
    public GameObject startGameCreateRoomBtn;

    public InputManagerScript myIMS;
    public myCameraController myCam;
    public CameraShakes myCamShake;
    /// <summary>
    /// Assigned in Start, so it stays null until this component's Start has run.
    /// </summary>
    public static myGameManager Instance;

    [Tooltip("The prefab to use for representing the player")]
    public GameObject chickPrefab;
    [Tooltip("The prefab to use for representing the player")]
    public GameObject deerPrefab;



    public Color bullColor;
    public Color[] playerColors;

    public Texture2D[] playerShirts;

    public int bullAttackPoints;
    public int bullDashAttackPoints;
    public int bullAllPlayersKnockedPoints;

    public int playerGrabPoints;
    public int playerGrabSecondsPoints;

    public GameObject chickenButtons;
    public GameObject deerButtons;
    public GameObject chickenButtons2;
    public GameObject deerButtons2;
    public GameObject myJoystick;
    public GameObject myJoystick2;


    bool isPaused;

    public Text[] thePlayerNames;
    /// <summary>
    /// Counter for the in-game 3, 2, 1, GO sequence shown by ChangeText; StartGameCountDown resets
    /// it to 3.
    /// </summary>
    public int ctNum = 5;
    public MyLobbyManager myLobbyManager;

    /// <summary>
    /// Join slot worked out in Start from the room's player count; 0 marks the client that runs the
    /// host branches of ShowNames.
    /// </summary>
    public int myPosition;
    public int myChoice;//1player,2bull

    /// <summary>
    /// Lobby countdown in seconds, decremented by CountingDown once per second.
    /// </summary>
    public int countdownNum;

    public int maxPlayers;

    public int roundTime;
    /// <summary>
    /// Seconds left in the round; only the bull's client counts it down in ReduceTime and
    /// broadcasts the label.
    /// </summary>
    public int currentRoundtime;
    public int gameRoundCount;

    public int myScore;
    public Text scoreText;

    public GameObject loadingPanel;
    public bool isGameEnd;

    /// <summary>
    /// True from Start until SpawnRound; it decides whether a disconnect or LeaveRoom is handled as
    /// a lobby or an in-round event.
    /// </summary>
    public bool myGameIsWaiting;

    /// <summary>
    /// Expected to be 1 to 4 for a player; it picks the spawn pose, and playerStartingPos - 1
    /// indexes playerColors and playerShirts.
    /// </summary>
    public int playerStartingPos;
    public bool canPlayerMove;
    public GameObject introCam;
    public GameObject myPlayerObject;

    /// <summary>
    /// Set by StartInGametiming; once true, the repeated start checks stop acting, and the
    /// off-screen arrows are drawn while the game has not ended.
    /// </summary>
    public bool inGameStarted;

    /// <summary>
    /// In each arrow array, index 0 belongs to the bull and indices 1 and up to the players found
    /// by tag.
    /// </summary>
    public bool doWeNeedArrows;
    public Image[] topArrows;
    public Image[] bottomArrows;
    public Image[] leftArrows;
    public Image[] rightArrows;

    public int roomType;//1 playing,2 create room

    public bool isCountingDown;
    public GameObject entranceCollider;

    public GameObject bullWinCamera;
    public GameObject playerWinCamera;

    public Text audioText;
    public Text CtrText;
    public Text latencyText;

    public AudioSource playerAudioSource;

    public Text countDownGameText;
    public TMPro.TextMeshProUGUI countDownGameTextMesh;

    public GameObject connectionInterruptedPanel;

    /// <summary>
    /// Last clock label built by ReduceTime, in "m:ss" form.
    /// </summary>
    string timerMins;

    GameObject instance;
    /// <summary>
    /// Tracks whether the blinking loading text is showing; it starts true, so the first
    /// BlinkingLoading tick hides the text.
    /// </summary>
    private bool isLoadingON = true;
    /// <summary>
    /// Kept so a new status message can stop the previous hide timer.
    /// </summary>
    private Coroutine statusTextRoutine;

    void Start()
    {
        timerPanel.SetActive(false);
        startGameCreateRoomBtn.SetActive(false);
        // Replaces any inspector value with the CameraShakes component on the camera object.
        myCamShake = myCam.GetComponent<CameraShakes>();
        ctNum = 5;
        entranceCollider.SetActive(false);
        Instance = this;
        // A missing "room_type" key reads as 1, the matchmaking room; type 2 is a created room
        // whose size comes from PlayerPrefs.
        roomType = PlayerPrefs.GetInt("room_type", 1);

        if (roomType == 2)
        {
            // GetInt returns 0 when "maxPlayers" was never stored, which would hide all five name
            // slots below.
            maxPlayers = PlayerPrefs.GetInt("maxPlayers");
        }
        else
        {
            maxPlayers = 5;
        }

        // Name slots at or above maxPlayers are hidden. The round-panel arrays are read at i - 1,
        // one behind thePlayerNames and the end-game arrays; slot 0 has no round panel, which
        // matters when maxPlayers is 0.
        for (int i = 0; i < 5; i++)
        {
            if (i >= maxPlayers)
            {
                thePlayerNames[i].gameObject.SetActive(false);
                if (i > 0)
                {
                    myLobbyManager.roundHumanNames[i - 1].transform.parent.gameObject.SetActive(false);
                    myLobbyManager.roundHumanScores[i - 1].gameObject.SetActive(false);
                }
                myLobbyManager.endGamePlayerNames[i].gameObject.SetActive(false);
                myLobbyManager.endGamePlayerScores[i].gameObject.SetActive(false);
            }
        }

        foreach (Image myArrow in topArrows)
        {
            myArrow.gameObject.SetActive(false);
        }
        foreach (Image myArrow in bottomArrows)
        {
            myArrow.gameObject.SetActive(false);
        }
        foreach (Image myArrow in leftArrows)
        {
            myArrow.gameObject.SetActive(false);
        }
        foreach (Image myArrow in rightArrows)
        {
            myArrow.gameObject.SetActive(false);
        }

        loadingPanel.SetActive(false);
        myJoystick.SetActive(false);
        myJoystick2.SetActive(false);

        // The ping is read only once here and is not refreshed by this component.
        latencyText.text = PhotonNetwork.GetPing().ToString();

        // With no Photon connection the menu scene is loaded and the rest of setup is skipped, so
        // myPosition and name syncing never happen.
        if (!PhotonNetwork.connected)
        {
            SceneManager.LoadScene("newCS2");

            return;
        }

        // The count includes this client, so the third client to join sees 3 players and takes
        // position 2; the first client gets 0.
        myPosition = PhotonNetwork.playerList.Length - 1;

        print(myPosition);

        // Sent to all clients, this one included, so every name panel learns this nickname at this
        // slot.
        myLobbyManager.photonView.RPC("SyncNames", PhotonTargets.All, PhotonNetwork.player.NickName, myPosition);

        myGameIsWaiting = true;
    }

    void OnApplicationFocus(bool hasFocus)
    {
        // Losing focus only updates isPaused; the connection panel is driven from
        // OnApplicationPause.
        isPaused = !hasFocus;
    }

    void OnApplicationPause(bool pauseStatus)
    {
        isPaused = pauseStatus;

        // Only the bull's client reports a pause, and only after the round has started, so every
        // client shows or hides the interrupted panel together.
        if (myChoice == 2 && inGameStarted && isPaused == true)
        {
            photonView.RPC("ShowConnEndPanel", PhotonTargets.All);
        }

        if (myChoice == 2 && inGameStarted && isPaused == false)
        {
            photonView.RPC("HideConnEndPanel", PhotonTargets.All);
        }
    }

    [PunRPC]
    public void ShowConnEndPanel()
    {
        connectionInterruptedPanel.SetActive(true);
    }

    [PunRPC]
    public void HideConnEndPanel()
    {
        connectionInterruptedPanel.SetActive(false);
    }

    [PunRPC]
    public void ShowStatusText(string myStatus)
    {
        // Stopping the earlier coroutine keeps an older timer from hiding a newer message early;
        // each message stays up for 2 seconds after its latest call.
        if (statusTextRoutine != null)
        {
            StopCoroutine(statusTextRoutine);
        }
        statusText.text = myStatus;
        statusText.gameObject.SetActive(true);
        statusTextRoutine = StartCoroutine(SwitchOffStatusText());
    }

    IEnumerator SwitchOffStatusText()
    {
        yield return new WaitForSeconds(2f);

        statusText.gameObject.SetActive(false);
    }

    [PunRPC]
    public void StartGameCountDown()
    {
        // With ctNum 3, the ticks one second apart show "3", "2", "1", then "GO!", and the fifth
        // tick hides the text and shows the timer panel, about five seconds in all.
        ctNum = 3;

        InvokeRepeating("ChangeText", 1f, 1f);
    }

    void ChangeText()
    {
        // Positive values show the number, zero shows GO!, and the first negative value ends the
        // sequence; the decrement below runs on every tick.
        if(ctNum > 0)
        {
            countDownGameTextMesh.gameObject.SetActive(true);
            countDownGameText.gameObject.SetActive(true);
            countDownGameText.text = ctNum.ToString();
            countDownGameTextMesh.text = ctNum.ToString();
        }
		else if(ctNum == 0)
        {
            countDownGameText.text = "GO!";
            countDownGameTextMesh.text = "GO!";
        }
		else
        {
            countDownGameTextMesh.gameObject.SetActive(false);
            countDownGameText.gameObject.SetActive(false);
            timerPanel.SetActive(true);
            CancelInvoke("ChangeText");
        }

        ctNum--;

    }

    /// <summary>
    /// Debug path bound to the P key in Update: spawns a player character outside the round flow
    /// and wires input and camera the same way SpawnRound does.
    /// </summary>
    public void TestStartPlayer()
    {
        myLobbyManager.roundPanel.SetActive(false);
        myLobbyManager.ingamePanel.SetActive(true);
        myLobbyManager.startPanel.SetActive(false);

        myCam.gameObject.transform.position = new Vector3(-9.1f, 28.2f, 16.5f);
        // The prefab is looked up by name for the network spawn, then moved to a fixed test spot.
        GameObject playerGameObject = PhotonNetwork.Instantiate(this.chickPrefab.name, new Vector3(-17.3f, 0.5f, 29.3f), Quaternion.identity, 0);
        playerGameObject.transform.position = new Vector3(-15.78f, 0.5f, 28.12f);

        myIMS.myMMS = playerGameObject.GetComponent<MovementManager>();
        myIMS.mySM = playerGameObject.GetComponent<ShootingManager>();
        myIMS.myPM = playerGameObject.GetComponent<myPlayerManager>();
        myCam.player = playerGameObject;
        myCam.Setup(playerGameObject);
        playerGameObject.GetComponent<myPlayerManager>().myIM = myIMS;
        playerGameObject.GetComponent<myPlayerManager>().myPlayerTextMesh.text = PhotonNetwork.playerName;

        SkinnedMeshRenderer myRenderer = playerGameObject.GetComponentInChildren<SkinnedMeshRenderer>();

        // Test players always get the first shirt texture.
        myRenderer.material.mainTexture = playerShirts[0];

        myIMS.myPM.lookObj = myIMS.testTN;
        myIMS.myPM.ikActive = true;

        canPlayerMove = true;

    }

    /// <summary>
    /// Debug path bound to the B key: spawns the bull directly and starts the round clock itself,
    /// since StartTheTimer is not part of this path.
    /// </summary>
    public void TestStartBull()
    {
        currentRoundtime = roundTime;
        InvokeRepeating("ReduceTime", 1f, 1f);

        myLobbyManager.roundPanel.SetActive(false);
        myLobbyManager.ingamePanel.SetActive(true);
        myLobbyManager.startPanel.SetActive(false);

        myCam.gameObject.transform.position = new Vector3(-9.1f, 28.2f, 16.5f);
        GameObject playerGameObject = PhotonNetwork.Instantiate(this.deerPrefab.name, new Vector3(-8.32f, 0.5f, 42.56f), Quaternion.identity, 0);
        playerGameObject.transform.rotation = Quaternion.Euler(0f, 180f, 0f);

        chickenButtons.SetActive(false);
        deerButtons.SetActive(false);
        chickenButtons2.SetActive(false);
        deerButtons2.SetActive(false);

        playerGameObject.GetComponent<myPlayerManager>().myCircleSprite.color = bullColor;
        var main = playerGameObject.GetComponent<myPlayerManager>().myCirclePS.main;
        main.startColor = bullColor;
        // The local sprite and particle colours are set first; the RPC applies the bull colour on
        // every client's copy.
        playerGameObject.GetPhotonView().RPC("SetupBullColor", PhotonTargets.All);
        this.myPlayerObject = playerGameObject;

        myIMS.myMMS = playerGameObject.GetComponent<MovementManager>();
        myIMS.mySM = playerGameObject.GetComponent<ShootingManager>();
        myIMS.myPM = playerGameObject.GetComponent<myPlayerManager>();
        myCam.player = playerGameObject;
        myCam.Setup(playerGameObject);
        playerGameObject.GetComponent<myPlayerManager>().myIM = myIMS;
        playerGameObject.GetComponent<myPlayerManager>().myPlayerTextMesh.text = PhotonNetwork.playerName;

        myIMS.myPM.lookObj = myIMS.testTN;
        myIMS.myPM.ikActive = true;

        canPlayerMove = true;
    }
    void Update()
    {
        // Keyboard shortcuts for testing; the W and Q keys only switch on the win cameras and
        // never switch them off.
        if (Input.GetKeyDown(KeyCode.P))
        {
            TestStartPlayer();
        }

        if(Input.GetKeyDown(KeyCode.B))
        {
            TestStartBull();
        }

        if (Input.GetKeyDown(KeyCode.W))
        {
            bullWinCamera.SetActive(true);
        }

        if (Input.GetKeyDown(KeyCode.Q))
        {
            playerWinCamera.SetActive(true);
        }


        if (doWeNeedArrows)
        {
            // Every frame all arrows are hidden first, then re-shown only for characters the main
            // camera cannot see, so nothing stays lit after a character comes back into view.
            if (inGameStarted && !isGameEnd)
            {
                foreach (Image myArrow in topArrows)
                {
                    myArrow.gameObject.SetActive(false);
                }
                foreach (Image myArrow in bottomArrows)
                {
                    myArrow.gameObject.SetActive(false);
                }
                foreach (Image myArrow in leftArrows)
                {
                    myArrow.gameObject.SetActive(false);
                }
                foreach (Image myArrow in rightArrows)
                {
                    myArrow.gameObject.SetActive(false);
                }



                GameObject bullObj = GameObject.FindGameObjectWithTag("Bull");

                // The bull gets an arrow only when it is not this client's own object.
                if (bullObj != myPlayerObject && bullObj != null)
                {
                    SkinnedMeshRenderer myRenderer = bullObj.GetComponentInChildren<SkinnedMeshRenderer>();

                    if (!myRenderer.IsVisibleFrom(Camera.main))
                    {
                        Vector3 bullDistance = bullObj.transform.position - myPlayerObject.transform.position;
                        // The larger horizontal offset picks the arrow: an offset of (3, 0, -5)
                        // has |z| > |x| and negative z, so the bottom arrow lights; when |x|
                        // equals |z| the left or right arrow is used.
                        if (Mathf.Abs(bullDistance.x) >= Mathf.Abs(bullDistance.z))
                        {
                            if (bullDistance.x > 0)
                            {
                                rightArrows[0].gameObject.SetActive(true);
                                rightArrows[0].color = bullColor;
                            }
                            else
                            {
                                leftArrows[0].gameObject.SetActive(true);
                                leftArrows[0].color = bullColor;
                            }
                        }
                        else
                        {
                            if (bullDistance.z > 0)
                            {
                                topArrows[0].gameObject.SetActive(true);
                                topArrows[0].color = bullColor;
                            }
                            else
                            {
                                bottomArrows[0].gameObject.SetActive(true);
                                bottomArrows[0].color = bullColor;
                            }
                        }
                    }
                }

                // Player arrows are indexed by the order the tag search returns, from 1, so each
                // array needs one more entry than the number of Player-tagged objects.
                GameObject[] allPlayers = GameObject.FindGameObjectsWithTag("Player");
                int counter = 1;
                foreach (GameObject playerObj in allPlayers)
                {
                    if (playerObj != myPlayerObject && playerObj != null)
                    {
                        SkinnedMeshRenderer myRenderer = playerObj.GetComponentInChildren<SkinnedMeshRenderer>();

                        Color playerColor = playerObj.GetComponent<myPlayerManager>().myCircleSprite.color;

                        if (!myRenderer.IsVisibleFrom(Camera.main))
                        {
                            Vector3 playerDistance = playerObj.transform.position - myPlayerObject.transform.position;
                            if (Mathf.Abs(playerDistance.x) >= Mathf.Abs(playerDistance.z))
                            {
                                if (playerDistance.x > 0)
                                {
                                    rightArrows[counter].gameObject.SetActive(true);
                                    rightArrows[counter].color = playerColor;
                                }
                                else
                                {
                                    leftArrows[counter].gameObject.SetActive(true);
                                    leftArrows[counter].color = playerColor;
                                }
                            }
                            else
                            {
                                if (playerDistance.z > 0)
                                {
                                    topArrows[counter].gameObject.SetActive(true);
                                    topArrows[counter].color = playerColor;
                                }
                                else
                                {
                                    bottomArrows[counter].gameObject.SetActive(true);
                                    bottomArrows[counter].color = playerColor;
                                }
                            }
                        }
                    }
                    // The counter moves on for every found object, this client's own too, so the
                    // own object's slot is skipped, not reused.
                    counter++;
                }



            }
        }
    }

    public override void OnPhotonPlayerConnected(PhotonPlayer other)
    {
        Debug.Log("OnPhotonPlayerConnected() " + other.NickName); // not seen if you're the player connecting
        // Each client re-sends its own name and slot when someone joins, so the newcomer collects
        // the names of everyone already in the room.
        myLobbyManager.photonView.RPC("SyncNames", PhotonTargets.All, PhotonNetwork.player.NickName, myPosition);

        if (PhotonNetwork.isMasterClient)
        {
           
           
            Debug.Log("OnPhotonPlayerConnected isMasterClient " + PhotonNetwork.isMasterClient);
        }

    }
    public override void OnPhotonPlayerDisconnected(PhotonPlayer other)
    {
        Debug.Log("OnPhotonPlayerDisconnected() " + other.NickName); // seen when other disconnects

        // Disconnects after the game has ended are ignored; during play and during the lobby they
        // are handled differently.
        if (!isGameEnd)
        {
            if (!myGameIsWaiting)
            {
                int diff = 0;

                // Example: with totalKilled 1, a second disconnect makes totalDisconnected 2, so
                // diff is 1, totalIndex drops by 1 and totalDisconnected is set back to 1.
                myLobbyManager.totalDisconnected++;

                if (myLobbyManager.totalDisconnected > myLobbyManager.totalKilled)
                {
                    //This implies that some players have quit after they got killed
                    diff = myLobbyManager.totalDisconnected - myLobbyManager.totalKilled;
                    myLobbyManager.totalIndex = myLobbyManager.totalIndex - diff;
                    myLobbyManager.totalDisconnected = myLobbyManager.totalKilled;
                }

                string checkName = string.Empty;

                // Each step of the bull lookup that finds nothing (no bull object, no photon view,
                // no owner) ends the match through BullLeftScene on this client.
                if(GameObject.FindGameObjectWithTag("Bull") != null)
                {
                    if(GameObject.FindGameObjectWithTag("Bull").GetPhotonView() != null)
                    {
                        if (GameObject.FindGameObjectWithTag("Bull").GetPhotonView().owner != null)
                        {
                            checkName = GameObject.FindGameObjectWithTag("Bull").GetPhotonView().owner.NickName;

                            // The match also ends when this client is alone or when the client
                            // that left owned the bull, matched by nickname.
                            if ((PhotonNetwork.playerList.Length == 1) || (checkName == other.NickName))
                            {
                                print("only one player left or bull name matched");
                                BullLeftScene();
                            }
                            else
                            {
                                // Only the bull's client can declare the win; with totalIndex 3
                                // and totalKilled 3 no players are left standing, so totalLeft is
                                // 0 and the bull wins.
                                int totalLeft = myLobbyManager.totalIndex - myLobbyManager.totalKilled;
                                if (myChoice == 2 && totalLeft <= 0)
                                {
                                    //Player left game at the time when everybody gets killed
                                    //Bull wins at the time of deadlock
                                    myLobbyManager.BullWin();
                                }
                            }
                        }
                        else
                        {
                            BullLeftScene();
                        }
                    }
                    else
                    {
                        BullLeftScene();
                    }
                    
                }
                else
                {
                    BullLeftScene();
                }


            }
            else
            {
                // In the lobby, only the departure of the nickname in slot 0 ends the match.
                if(myLobbyManager.playerNames[0] == other.NickName)
                {
                    BullLeftScene();
                }
            }
        }



        if (PhotonNetwork.isMasterClient)
        {
            
            Debug.Log("OnPhotonPlayerConnected isMasterClient " + PhotonNetwork.isMasterClient);

        }
    }

    public override void OnLeftRoom()
    {

        // The "rateus" key is only ever raised from 0 to 1 here.
        if(PlayerPrefs.GetInt("rateus",0) == 0)
        {
            PlayerPrefs.SetInt("rateus", 1);
        }

        SceneManager.LoadScene("newCS2");
    }

    public void LeaveRoom()
    {
        AudioManagerScript.Instance.PlayButtonSound();

        if (PhotonNetwork.connected)
        {
            // Lobby leavers give up their slot; in-round leavers are marked disconnected, and a
            // leaving bull ends the match for all. These RPCs are sent before LeaveRoom, while
            // this client is still in the room.
            if (myGameIsWaiting)
            {
                myLobbyManager.photonView.RPC("RemovePlayerPosition", PhotonTargets.All, myPosition);
            }
            else//game playing
            {
                if (!isGameEnd)
                {
                    myLobbyManager.photonView.RPC("ChangePlayerDisconnected", PhotonTargets.All, myPosition);

                    if (myChoice == 2)//Bull quit
                    {
                        print("calling other loading panles");
                        photonView.RPC("BullLeftScene", PhotonTargets.All);
                    }
                }
            }

            PhotonNetwork.LeaveRoom(true);
        }
		else
		{
            // When already disconnected, this calls the room-left handler directly so the menu
            // scene still loads.
            OnLeftRoom();
        }

    }

    public void QuitApplication()
    {
        Application.Quit();
    }

    /// <summary>
    /// Changes only the local total and label; other clients get the score through SubmitScores.
    /// </summary>
    public void IncreaseScore(int num)
    {
        myScore = myScore + num;
        scoreText.text = myScore.ToString();
    }



    [PunRPC]
    public void BullLeftScene()
    {
        // Being both an RPC and called locally, each call schedules its own delayed end screen two
        // seconds later.
        Invoke("ShowEndScreen", 2f);
    }

    public void ShowEndScreen()
    {
        myLobbyManager.BullLeft();
    }

    public void ShowNames()
    {
        for (int count = 0; count < 5; count++)
        {
            // Slots 0 through nameIndex show names: with nameIndex 2, slots 0 to 2 hold names and
            // slots 3 and 4 read "Waiting...".
            if (count < (myLobbyManager.nameIndex + 1))
            {
                thePlayerNames[count].text = myLobbyManager.playerNames[count];
            }
            else
            {
                thePlayerNames[count].text = " Waiting...";
            }
        }

        // On the host, any running countdown is stopped and a waiting status sent; the branches
        // below may restart a countdown, and their status is sent after this one.
        if (myPosition == 0)
        {
            CancelInvoke("CountingDown");
            string statusMessage = "WAITING FOR PLAYERS";
            myLobbyManager.photonView.RPC("ChangeStatus", PhotonTargets.All, statusMessage);
        }

        //When Create room end check
        if (myLobbyManager.nameIndex == maxPlayers - 1 && myPosition == 0 && roomType == 2)
        {
            //when people start to join you after you create
            startGameCreateRoomBtn.SetActive(false);
            // A full created room (for example maxPlayers 4 and nameIndex 3) starts a shorter
            // 5-second countdown, as opposed to 10 elsewhere.
            countdownNum = 5;
            string statusMessage = "Ready in " + countdownNum.ToString();
            myLobbyManager.photonView.RPC("ChangeStatus", PhotonTargets.All, statusMessage);
            InvokeRepeating("CountingDown", 1, 1);
        }

        // In a created room, the host can start early once at least one other player has joined,
        // until the room is full and counts down by itself.
        if (myLobbyManager.nameIndex >= 1 && myLobbyManager.nameIndex < maxPlayers - 1 && myPosition == 0 && roomType == 2)
        {
            startGameCreateRoomBtn.SetActive(true);
        }

        // A host alone in a created room cannot start, so the button is hidden.
        if (myLobbyManager.nameIndex == 0 && myPosition == 0 && roomType == 2)
        {
            startGameCreateRoomBtn.SetActive(false);
        }

        //When play game manually end check
        if (roomType == 1 && myPosition == 0 && myLobbyManager.nameIndex > 0)
        {
            // This cancels every pending Invoke on this component, so each new arrival restarts
            // the 10-second countdown from the top.
            CancelInvoke();
			
            // At five players the room is closed and hidden so matchmaking stops sending people to
            // it.
            if (PhotonNetwork.playerList.Length == 5)
            {
                PhotonNetwork.room.IsOpen = false;
                PhotonNetwork.room.IsVisible = false;
            }

            countdownNum = 10;
            isCountingDown = true;
            string statusMessage = "Ready in " + countdownNum.ToString();
            myLobbyManager.photonView.RPC("ChangeStatus", PhotonTargets.All, statusMessage);
            InvokeRepeating("CountingDown", 1, 1);
        }
    }

    /// <summary>
    /// Host's early-start button: the room size is fixed at the current count, so with nameIndex 2
    /// maxPlayers becomes 3, and the unused slots are hidden on every client.
    /// </summary>
    public void StartGameForCreateRoomManually()
    {
        startGameCreateRoomBtn.SetActive(false);
        countdownNum = 10;
        // Only this client's PlayerPrefs are updated; other clients learn the size through the RPC
        // below.
        PlayerPrefs.SetInt("maxPlayers", myLobbyManager.nameIndex + 1);
        maxPlayers = myLobbyManager.nameIndex + 1;

        photonView.RPC("SwitchOffNamesRoundPanel", PhotonTargets.All, myLobbyManager.nameIndex + 1);

        string statusMessage = "Ready in " + countdownNum.ToString();
        myLobbyManager.photonView.RPC("ChangeStatus", PhotonTargets.All, statusMessage);
        InvokeRepeating("CountingDown", 1, 1);



    }

    [PunRPC]
    public void SwitchOffNamesRoundPanel(int playerNum)
    {
        // The button is only shown when nameIndex is at least 1, so playerNum here is at least 2
        // and the count - 1 index is never negative.
        for (int count = 0; count < 5; count++)
        {
            if (count >= playerNum)
            {
                myLobbyManager.roundHumanNames[count - 1].transform.parent.gameObject.SetActive(false);
                myLobbyManager.roundHumanScores[count - 1].gameObject.SetActive(false);
                myLobbyManager.endGamePlayerNames[count].gameObject.SetActive(false);
                myLobbyManager.endGamePlayerScores[count].gameObject.SetActive(false);
            }
        }
    }

    public void CountingDown()
    {
        // Decrementing before the check means a start value of 10 broadcasts "Ready in 9" down to
        // 1, then starts the round on the tenth tick.
        countdownNum--;

        if (countdownNum == 0)
        {
            //Play a random Round
            if (roomType == 1)
            {
                // For matchmaking rooms, every client shrinks maxPlayers to the real player count
                // before the bull is drawn.
                isCountingDown = false;

                photonView.RPC("UpdateTextActives", PhotonTargets.All);
            }

            PhotonNetwork.room.IsOpen = false;
            PhotonNetwork.room.IsVisible = false;

            // Stops this repeating countdown along with any other pending invokes before the round
            // is chosen.
            CancelInvoke();

            FindAndSetNextRound();
        }
        else
        {
            string statusMessage = "Ready in " + countdownNum.ToString();
            myLobbyManager.photonView.RPC("ChangeStatus", PhotonTargets.All, statusMessage);
        }
    }

    [PunRPC]
    public void UpdateTextActives()
    {
        // playerList includes this client, so maxPlayers is at least 1 and the count - 1 indexes
        // below stay at 0 or above.
        maxPlayers = PhotonNetwork.playerList.Length;

        for (int count = 0; count < 5; count++)
        {
            if (count >= maxPlayers)
            {
                thePlayerNames[count].gameObject.SetActive(false);
                myLobbyManager.roundHumanNames[count - 1].transform.parent.gameObject.SetActive(false);
                myLobbyManager.roundHumanScores[count - 1].gameObject.SetActive(false);
                myLobbyManager.endGamePlayerNames[count].gameObject.SetActive(false);
                myLobbyManager.endGamePlayerScores[count].gameObject.SetActive(false);
            }
        }
    }

    void SlowDownStart()
    {
        // Broadcasts to every client, this one included, to clear the loading panel and start the
        // music.
        photonView.RPC("TakeOffLoadingPanel", PhotonTargets.All);
    }

    [PunRPC]
    public void TakeOffLoadingPanel()
    {
        MenuSoundManager.Instance.myAS.volume = 0;
        AudioManagerScript.Instance.gameStarted = true;
        AudioManagerScript.Instance.StartAmbientMusic();
        loadingPanel.SetActive(false);
        // totalIndex starts at the last name slot: with five names nameIndex is 4, and the
        // disconnect handler compares it with totalKilled.
        myLobbyManager.totalIndex = myLobbyManager.nameIndex;

    }

    public void FindAndSetNextRound()
    {
        // Integer Random.Range excludes the upper bound, so a slot from 0 to maxPlayers - 1 is
        // drawn, using this client's maxPlayers.
        int bullPosition = Random.Range(0, maxPlayers);

        myLobbyManager.photonView.RPC("ChangetoRoundPanel", PhotonTargets.All, bullPosition);
    }

    [PunRPC]
    public void ShowNewLoadingScreen()
    {
        newLoadingPanel.SetActive(true);
        // The text toggles every 0.6 seconds, and the panel closes after 4 seconds, leading
        // straight into SpawnRound on each client.
        InvokeRepeating("BlinkingLoading", 0.6f, 0.6f);
        Invoke("CloseNewLoadingPanel", 4f);
    }

    public void BlinkingLoading()
    {
        if(isLoadingON)
        {
            newLoadingText.SetActive(false);
            isLoadingON = false;
        }
        else
        {
            newLoadingText.SetActive(true);
            isLoadingON = true;
        }
    }

    public void CloseNewLoadingPanel()
    {
        CancelInvoke("BlinkingLoading");
        newLoadingPanel.SetActive(false);
        SpawnRound();
    }

    public void StartGameRound()
    {
        // Logs an analytics event with the room's player count before every client is told to show
        // the loading screen.
        Dictionary<string, object> eventValues = new Dictionary<string, object>();
        eventValues.Add("no_of_players", PhotonNetwork.playerList.Length);
        Analytics.CustomEvent("GameStarted", eventValues);
        photonView.RPC("ShowNewLoadingScreen", PhotonTargets.All);
    }

    public void StartInGametiming()
    {
        // Setting this first stops the later CheckForGameStartOnceMore calls from starting the
        // round a second time.
        inGameStarted = true;

        GameObject[] playersAll = GameObject.FindGameObjectsWithTag("Player");

        foreach (GameObject myObj in playersAll)
        {
            myObj.GetComponent<myPlayerManager>().photonView.RPC("SetupName", PhotonTargets.All);
            // The volume is set on this client's copy of each character only, from the "sfx"
            // preference, defaulting to full.
            myObj.GetComponent<AudioSource>().volume = PlayerPrefs.GetFloat("sfx", 1f);
        }

       GameObject bullObj = GameObject.FindGameObjectWithTag("Bull");
        bullObj.GetComponent<myPlayerManager>().photonView.RPC("SetupName", PhotonTargets.All);
        bullObj.GetComponent<AudioSource>().volume = PlayerPrefs.GetFloat("sfx", 1f);

        currentRoundtime = roundTime;

        // Sends a fixed "5:00" label; later labels come from currentRoundtime in ReduceTime.
        myLobbyManager.photonView.RPC("TimerTextUpdate", PhotonTargets.All, "5:00");


        SlowDownStart();
		
        
        // If the bull or all players are missing, every pending invoke is cancelled and the match
        // ends on all clients without entry animations.
        if (bullObj == null || playersAll.Length == 0)
        {
            CancelInvoke();
            photonView.RPC("BullLeftScene", PhotonTargets.All);
            return;
        }

        bullObj.GetComponent<myPlayerManager>().photonView.RPC("EntryAnimationsBull", PhotonTargets.All);

        foreach (GameObject myObj in playersAll)
        {
            myObj.GetComponent<myPlayerManager>().photonView.RPC("EntryAnimationsPlayer", PhotonTargets.All);
        }
    }

    [PunRPC]
    public void StartTheTimer()
    {
        // Players get the chicken button set and the bull the deer set; the "ctr_type" preference
        // picks the first or second layout, defaulting to the first.
        if (myChoice == 1)
        {
            int ctrType = PlayerPrefs.GetInt("ctr_type",1);

            if(ctrType == 1)
            {
                chickenButtons.SetActive(true);
            }
			else
            {
                chickenButtons2.SetActive(true);
            }

            deerButtons.SetActive(false);
            deerButtons2.SetActive(false);
        }
        else
        {
            int ctrType = PlayerPrefs.GetInt("ctr_type", 1);

            if (ctrType == 1)
            {
                deerButtons.SetActive(true);
            }
            else
            {
                deerButtons2.SetActive(true);
            }

            chickenButtons2.SetActive(false);
            chickenButtons.SetActive(false);
        }

        // The same preference picks which joystick is shown, so buttons and joystick always use
        // the same layout.
        int joystickType = PlayerPrefs.GetInt("ctr_type", 1);

        if(joystickType == 1)
        {
            myJoystick.SetActive(true);
            myJoystick2.SetActive(false);
        }
        else
        {
            myJoystick.SetActive(false);
            myJoystick2.SetActive(true);
        }

        

        //round countdown Timer,
        if (myChoice == 2)
        {
            InvokeRepeating("ReduceTime", 1f, 1f);
        }

        canPlayerMove = true;

        GameObject[] playersAll = GameObject.FindGameObjectsWithTag("Player");

        foreach (GameObject myObj in playersAll)
        {
            myObj.GetComponent<myPlayerManager>().ShowCanvas();
        }

        GameObject bullObj = GameObject.FindGameObjectWithTag("Bull");
        bullObj.GetComponent<myPlayerManager>().ShowCanvas();
    }

    public void ReduceTime()
    {
        // The decrement comes first: from 300 the first tick gives 299, shown as "4:59".
        currentRoundtime--;
        timerMins = FormatSeconds(currentRoundtime);

        if (currentRoundtime != 0)
        {
            myLobbyManager.photonView.RPC("TimerTextUpdate", PhotonTargets.All, timerMins);
        }
        else//Game has ended, Bull wins
        {
            // Reaching zero is the bull's timeout win; all invokes stop, every client shows the
            // loading screen and gets this client's position as winner, and the win count is
            // stored locally.
            CancelInvoke();

            photonView.RPC("ShowLoadingScreen", PhotonTargets.All);
            myPlayerObject.GetComponent<myPlayerManager>().photonView.RPC("WinnerCameraFix", PhotonTargets.All, 0);
            myLobbyManager.photonView.RPC("GameWinner", PhotonTargets.All, myPosition);
            AudioManagerScript.Instance.PlayBullVictory();
            Dictionary<string, object> eventValues = new Dictionary<string, object>();
            eventValues.Add("no_of_players", PhotonNetwork.playerList.Length);
            Analytics.CustomEvent("GameBullWin", eventValues);

            int bullWins = PlayerPrefs.GetInt("bull_wins", 0);
            bullWins++;
            PlayerPrefs.SetInt("bull_wins", bullWins);

        }
    }
    string FormatSeconds(float elapsed)
    {
        // The value goes through hundredths: 65 becomes 6500, which is 1 minute and 500 / 100 = 5
        // seconds, so "1:05"; fractions of a second are dropped.
        int hundredths = (int)(elapsed * 100);
        int minutes = hundredths / 6000;
        int seconds = (hundredths % 6000) / 100;

        return string.Format("{0}:{1:00}", minutes, seconds);
    }

    public void CallEndGame()
    {
        myLobbyManager.photonView.RPC("GameEndNow", PhotonTargets.All);
    }

    [PunRPC]
    public void ShowLoadingScreen()
    {
        loadingPanel.SetActive(true);
    }

    [PunRPC]
    public void SubmitScores()
    {
        // Clears the ready counter on this client so the next round's readiness starts at zero,
        // then shares this client's score and slot with everyone.
        myLobbyManager.roundReadyPlayers = 0;
        myLobbyManager.photonView.RPC("SyncScores", PhotonTargets.All, myScore, myPosition);
    }

    [PunRPC]
    public void SpawnRound()
    {
        // Leaving the waiting state here switches disconnect handling to the in-round rules, and
        // movement and camera follow stay off until StartTheTimer.
        PlayerPrefs.SetInt("show_ads", 1);

        myGameIsWaiting = false;
        gameRoundCount++;
        canPlayerMove = false;
        myCam.canFollow = false;

        myLobbyManager.roundPanel.SetActive(false);
        myLobbyManager.ingamePanel.SetActive(true);
        myCam.gameObject.transform.position = new Vector3(-9.1f, 28.2f, 16.5f);

        // Spawning only when myPlayerManager.LocalPlayerInstance is null keeps a client from
        // spawning a second character in a later round.
        if (myPlayerManager.LocalPlayerInstance == null)
        {
            Debug.Log("We are Instantiating LocalPlayer from " + SceneManagerHelper.ActiveSceneName);


            GameObject playerGameObject = null;

            if (myChoice == 1)
            {
                playerGameObject = PhotonNetwork.Instantiate(this.chickPrefab.name, new Vector3(-17.3f, 0.5f, 29.3f), Quaternion.identity, 0);
                // Positions 1 to 4 each have a fixed pose; any other value keeps the spawn point
                // and would index outside the colour and shirt arrays.
                if (playerStartingPos == 1)
                {
                    playerGameObject.transform.position = new Vector3(-4.46f, 0.5f, 30.01f);
                    playerGameObject.transform.rotation = Quaternion.Euler(0f, -48.2f, 0f);
                }
                if (playerStartingPos == 2)
                {
                    playerGameObject.transform.position = new Vector3(-13.48f, 0.5f, 28.42f);
                    playerGameObject.transform.rotation = Quaternion.Euler(0f, 38.76f, 0f);
                }
                if (playerStartingPos == 3)
                {
                    playerGameObject.transform.position = new Vector3(-11.41f, 0.5f, 32.29f);
                    playerGameObject.transform.rotation = Quaternion.Euler(0f, 62.79f, 0f);
                }
                if (playerStartingPos == 4)
                {
                    playerGameObject.transform.position = new Vector3(-4.88f, 0.5f, 25.98f);
                    playerGameObject.transform.rotation = Quaternion.Euler(0f, -30.3f, 0f);
                }

                // All button sets are hidden while spawning; StartTheTimer turns on the right set
                // when the round begins.
                chickenButtons.SetActive(false);
                deerButtons.SetActive(false);
                chickenButtons2.SetActive(false);
                deerButtons2.SetActive(false);

                // Example: playerStartingPos 3 uses playerColors[2] and playerShirts[2] and sends
                // 2 to SetupColor, so other clients pick the same colour.
                playerGameObject.GetComponent<myPlayerManager>().myCircleSprite.color = playerColors[playerStartingPos - 1];
                var main = playerGameObject.GetComponent<myPlayerManager>().myCirclePS.main;
                main.startColor = playerColors[playerStartingPos - 1];
                SkinnedMeshRenderer myRenderer = playerGameObject.GetComponentInChildren<SkinnedMeshRenderer>();

                myRenderer.material.mainTexture = playerShirts[playerStartingPos - 1];

                playerGameObject.GetPhotonView().RPC("SetupColor", PhotonTargets.All, playerStartingPos - 1);

                this.myPlayerObject = playerGameObject;

            }

            if (myChoice == 2)
            {
                playerGameObject = PhotonNetwork.Instantiate(this.deerPrefab.name, new Vector3(-8.32f, 0.5f, 42.56f), Quaternion.identity, 0);
                playerGameObject.transform.rotation = Quaternion.Euler(0f, 180f, 0f);

                chickenButtons.SetActive(false);
                deerButtons.SetActive(false);
                chickenButtons2.SetActive(false);
                deerButtons2.SetActive(false);

                playerGameObject.GetComponent<myPlayerManager>().myCircleSprite.color = bullColor;
                var main = playerGameObject.GetComponent<myPlayerManager>().myCirclePS.main;
                main.startColor = bullColor;
                playerGameObject.GetPhotonView().RPC("SetupBullColor", PhotonTargets.All);
                this.myPlayerObject = playerGameObject;
            }

            // A myChoice other than 1 or 2 spawns nothing, so input and camera are left unwired.
            if (playerGameObject != null)
            {
                myIMS.myMMS = playerGameObject.GetComponent<MovementManager>();
                myIMS.mySM = playerGameObject.GetComponent<ShootingManager>();
                myIMS.myPM = playerGameObject.GetComponent<myPlayerManager>();
                myCam.player = playerGameObject;
                myCam.Setup(playerGameObject);
                playerGameObject.GetComponent<myPlayerManager>().myIM = myIMS;
                playerGameObject.GetComponent<myPlayerManager>().myPlayerTextMesh.text = PhotonNetwork.playerName;
                myIMS.myPM.lookObj = myIMS.testTN;
                myIMS.myPM.ikActive = true;

            }
        }


        // Readiness is announced even when no new character was spawned, so the ready count can
        // still reach the player count.
        myLobbyManager.photonView.RPC("PlayerRoundReady", PhotonTargets.All);

        //check multiple times after 3,6,9
        //check every 3 seconds multiple times, to make sure all players start game
        //everytime count == player count, game should start
        Invoke("CheckForGameStartOnceMore", 3);
        Invoke("CheckForGameStartOnceMore", 6);
        Invoke("CheckForGameStartOnceMore", 9);
        Invoke("CheckForGameStartOnceMore", 12);
        Invoke("CheckForGameStartOnceMore", 15);


    }

    public void CheckForGameStartOnceMore()
    {
        print("Check check");
        if (inGameStarted == false)
        {
            // The ready count must equal the current number of players; if it never does within
            // the scheduled checks, this client never starts the round.
            if(myLobbyManager.roundReadyPlayers == PhotonNetwork.playerList.Length)
            {
                //Check if bull has joined
                if(Instance.myChoice == 2)
                {
                    Instance.StartInGametiming();
                }
                else
                {
                    //Bull is not joining the game, hence end match now
                    if(GameObject.FindGameObjectWithTag("Bull") == null)
                    {
                        BullLeftScene();
                    }
                }
            }
        }
    }

    void LoadArena()
    {
        // A non-master client only logs an error and then still loads the level.
        if (!PhotonNetwork.isMasterClient)
        {
            Debug.LogError("PhotonNetwork : Trying to Load a level but we are not the master Client");
        }
        Debug.Log("PhotonNetwork : Loading Level : " + PhotonNetwork.room.PlayerCount);
        // The level name carries the room's player count, so three players load "PunBasics-Room
        // for 3".
        PhotonNetwork.LoadLevel("PunBasics-Room for " + PhotonNetwork.room.PlayerCount);
    }

}
