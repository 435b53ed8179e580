/*
 * Runs a Unity round where the player faces AI-controlled players. Start sizes the player-slot UI
 * from the saved room type, hides every direction arrow and publishes the static Instance.
 * StartGameCountDown ticks ChangeText once a second until StartMainGame shows the control UI,
 * starts the timer and marks each entry in allPlayers as started. The round ends through BullWin,
 * which Update schedules once four kills are counted, or through ReduceTime when the clock reaches
 * zero, and both paths destroy the tagged bull and players.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

using UnityEngine.Analytics;
using System.Collections.Generic;
using Random = UnityEngine.Random;


public class AIGameManager : MonoBehaviour
{

    /// <summary>
    /// Assigned in Start, so it is null until this object's Start has run.
    /// </summary>
    public static AIGameManager Instance;
    /// <summary>
    /// Update acts only when this equals exactly 4, then resets it to 0; a count that skips past 4
    /// never triggers the win.
    /// </summary>
    public int playerKilled;

    #region Public Fields
    [Tooltip("The prefab to use for representing the player")]
	public GameObject chickPrefab;

	[Tooltip("The prefab to use for representing the player")]
	public GameObject deerPrefab;



    public GameObject playerWinPanel, playerLosePanel;

    public GameObject gamePanel;
    public GameObject[] allPlayers;
    public Text timerText;
    public GameObject timerPanel;

    public InputManagerScript myIMS;
    public myCameraController myCam;
    public CameraShakes myCamShake;

    public Color bullColor;
    public Color[] playerColors;
    public Texture2D[] playerShirts;

    public int bullAttackPoints, bullDashAttackPoints, bullAllPlayersKnockedPoints;
    public int playerGrabPoints, playerGrabSecondsPoints;
    
    public GameObject chickenButtons, deerButtons, chickenButtons2, deerButtons2, myJoystick, myJoystick2;
    public Text[] thePlayerNames;


    public MyLobbyManager myLobbyManager;
    /// <summary>
    /// myChoice 1 selects the chicken control set in StartTheTimer and any other value the deer
    /// set; only 2 runs the round timer and the pause panel.
    /// </summary>
    public int myPosition, myChoice, countdownNum;
    public int maxPlayers, roundTime, currentRoundtime, gameRoundCount;
    public int myScore;
    public Text scoreText;

    public GameObject loadingPanel;
    public bool isGameEnd, myGameIsWaiting;

    public int playerStartingPos;
    public bool canPlayerMove;
    public GameObject introCam;
    public GameObject myPlayerObject;
    public bool inGameStarted;

    public bool doWeNeedArrows;
    public Image[] topArrows, bottomArrows, leftArrows, rightArrows;
    public int roomType;
    public bool isCountingDown;
    public GameObject entranceCollider;
    public GameObject bullWinCamera, playerWinCamera;
    public Text audioText;
	public Text CtrText;
    public Text latencyText;
    public AudioSource playerAudioSource;
    public Text countDownGameText;
    public TMPro.TextMeshProUGUI countDownGameTextMesh;
    public GameObject connectionInterruptedPanel;

    private string timerMins;
    private GameObject instance;
    private bool isPaused;
    #endregion

    #region MonoBehaviour CallBacks

    /// <summary>
    /// ChangeText shows this value and decrements it; StartGameCountDown sets it to 3 before the
    /// ticks begin.
    /// </summary>
    public int ctNum=5;
    // Start is called before the first frame update
    void Start()
    {
        Debug.Log("HI");
        timerPanel.SetActive(false);
        ctNum = 5;
        entranceCollider.SetActive(false);
        Instance = this;
        // room_type defaults to 1; only 2 reads a saved count, and a missing maxPlayers key then
        // yields 0, hiding every slot.
        roomType = PlayerPrefs.GetInt("room_type", 1);
        if (roomType == 2)
        {
            maxPlayers = PlayerPrefs.GetInt("maxPlayers");
        }
        else
        {
            maxPlayers = 5;
        }

        


        // The bound of 5 requires each name list to hold at least five entries and each round list
        // at least four. With maxPlayers 3, name slots 3 and 4 and round slots 2 and 3 are hidden.
        for (var i = 0; i < 5; i++)
        {
            if (i >= maxPlayers)
            {
                thePlayerNames[i].gameObject.SetActive(false);
                // The round panels are indexed one lower than the other lists, so slot i of the
                // name list matches slot i-1 here. Slot 0 has no round panel, which matters when
                // maxPlayers is 0.
                if (i > 0)
                {
                    myLobbyManager.roundHumanNames[i - 1].gameObject.SetActive(false);
                    myLobbyManager.roundHumanScores[i - 1].gameObject.SetActive(false);
                }
                myLobbyManager.endGamePlayerNames[i].gameObject.SetActive(false);
                myLobbyManager.endGamePlayerScores[i].gameObject.SetActive(false);
            }
        }

        foreach (var item in topArrows)
        {
            item.gameObject.SetActive(false);
        }
        foreach (var item in bottomArrows)
        {
            item.gameObject.SetActive(false);
        }
        foreach (var item in leftArrows)
        {
            item.gameObject.SetActive(false);
        }
        foreach (var item in rightArrows)
        {
            item.gameObject.SetActive(false);
        }

        myPosition = 0;
        print(myPosition);
        myGameIsWaiting = true;

        // Mutes the menu music, which needs MenuSoundManager.Instance to exist when this Start
        // runs.
        MenuSoundManager.Instance.myAS.volume = 0;
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        // Focus changes only update the flag; the interruption panel is toggled by
        // OnApplicationPause alone.
        isPaused = !hasFocus;
    }
    private void OnApplicationPause(bool pauseStatus)
    {
        isPaused = pauseStatus;
        // The panel reacts only after TakeOffLoadingPanel has set inGameStarted, and only when
        // myChoice is 2.
        if(myChoice == 2 && inGameStarted && isPaused)
        {
            ShowConnEndPanel();
        }
        if (myChoice == 2 && inGameStarted && !isPaused)
        {
            HideConnEndPanel();
        }

    }

    public void ShowConnEndPanel()
    {
        connectionInterruptedPanel.SetActive(true);
    }

    public void HideConnEndPanel()
    {
        connectionInterruptedPanel.SetActive(false);
    }


    public void StartGameCountDown()
    {
        countDownGameText.text = "GET READY!!";
        countDownGameTextMesh.text = "GET READY!!";
        ctNum = 3;
        // First tick after one second, then every second: ctNum 3, 2 and 1 are shown, 0 calls
        // StartMainGame, and -1 cancels the repeat.
        InvokeRepeating("ChangeText", 1, 1);
    }
    public void StartMainGame()
    {
        countDownGameText.text = "GO!!";
        countDownGameTextMesh.text = "GO!";
        entranceCollider.SetActive(true);
        StartTheTimer();
        // One second later CloseText hides both countdown texts and shows the timer panel.
        Invoke("CloseText", 1);
        foreach (var item in allPlayers)
        {
            // Each entry in allPlayers needs a PlayerAIScript component, or GetComponent returns
            // null and this line throws.
            item.GetComponent<PlayerAIScript>().gameStarted = true;
        }
    }

    public void CloseText()
    {
        countDownGameText.gameObject.SetActive(false);
        countDownGameTextMesh.gameObject.SetActive(false);
        timerPanel.SetActive(true);
    }

    void ChangeText()
    {
        if (ctNum > 0)
        {
            countDownGameTextMesh.gameObject.SetActive(true);
            countDownGameTextMesh.text = ctNum.ToString();
            countDownGameText.gameObject.SetActive(true);
            countDownGameText.text = ctNum.ToString();
        }
        else if (ctNum == 0)
        {
            StartMainGame();
        }
        else
        {
            CancelInvoke("ChangeText");
        }
        // Runs after every branch, so the tick after StartMainGame sees -1 and stops the repeat.
        ctNum--;
    }


    // Update is called once per frame
    void Update()
    {
        if (playerKilled == 4)
        {
            // Resetting here keeps the check from firing again on the next frame.
            playerKilled = 0;
            // Stops the round clock so ReduceTime cannot also reach its own ending.
            CancelInvoke("ReduceTime");
            Dictionary<string, object> eventValues = new Dictionary<string, object>();
            eventValues.Add("time", currentRoundtime);
            Analytics.CustomEvent("SinglePlayerWin", eventValues);
            // BullWin follows after three seconds.
            Invoke("BullWin", 3);
        }
    }
    #endregion

    #region Single Player

    /// <summary>
    /// Shows the bull-win camera and playerWinPanel, plays the victory sound, silences the player's
    /// AudioSource and destroys the tagged bull and players; myPlayerObject must hold an
    /// AudioSource.
    /// </summary>
    public void BullWin()
    {
        bullWinCamera.SetActive(true);
        AudioManagerScript.Instance.PlayBullVictory();
        myPlayerObject.GetComponent<AudioSource>().enabled = false;

        gamePanel.SetActive(false);
        playerWinPanel.SetActive(true);



        GameObject bull = GameObject.FindGameObjectWithTag("Bull");
        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
        Destroy(bull);
        foreach (var player in players)
        {
            Destroy(player);
        }
    }

    public void LeaveRoom()
    {
        if (PlayerPrefs.GetInt("rateus", 0) == 0)
        {
            // Marks the flag the first time the room is left; later calls leave it at 1.
            PlayerPrefs.SetInt("rateus", 1);
        }
        SceneManager.LoadScene("baseScene");
  
    }

    public void QuitApplication()
    {
        Application.Quit();
    }

    /// <summary>
    /// num is added as given, so a negative value lowers the score.
    /// </summary>
    public void IncreaseScore(int num)
    {
        myScore = myScore + num;
        scoreText.text = myScore.ToString();
    }

    #endregion

    #region Common Voids

    public void BullLeftScene()
    {
        // After two seconds ShowEndScreen passes control to myLobbyManager.BullLeft.
        Invoke("ShowEndScreen", 2);
    }

    public void ShowEndScreen()
    {
        myLobbyManager.BullLeft();
    }

    void SlowDownStart()
    {
        TakeOffLoadingPanel();
        
    }

    public void TakeOffLoadingPanel()
    {
        AudioManagerScript.Instance.StartAmbientMusic();
        loadingPanel.SetActive(false);
        // This flag lets OnApplicationPause show the interruption panel.
        inGameStarted = true;
    }
    public void StartGameRound()
    {
        SpawnRound();
    }

    public void StartInGametiming()
    {
        
    }

    public void StartTheTimer()
    {
        if (myChoice == 1)
        {
            // ctr_type is read three times in this method; 1 picks the first button and joystick
            // sets, any other value the second.
            int ctrType = PlayerPrefs.GetInt("ctr_type", 1);

            if (ctrType == 1)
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
        int joystickType = PlayerPrefs.GetInt("ctr_type", 1);

        if (joystickType == 1)
        {
            myJoystick.SetActive(true);
            myJoystick2.SetActive(false);
        }
        else
        {
            myJoystick.SetActive(false);
            myJoystick2.SetActive(true);
        }
        // Only myChoice 2 starts the clock; for other choices this method sets no time limit.
        if (myChoice == 2)
        {
            currentRoundtime = roundTime;
            InvokeRepeating("ReduceTime", 1, 1);
        }
        canPlayerMove = true;
        PlayerPrefs.SetInt("singleplayer", 1);
    }

    public void ReduceTime()
    {
        // Decrements before displaying: with roundTime 60 the first tick shows "0:59". At zero the
        // else branch runs instead, so "0:00" is never written. A roundTime of 0 or less goes
        // negative and never equals 0.
        currentRoundtime--;
        timerMins = FormatSeconds(currentRoundtime);
        if (currentRoundtime != 0)
        {
            timerText.text = timerMins;
        }
        else
        {
            // With no argument this cancels every pending Invoke on this behaviour, including a
            // queued CloseText or BullWin.
            CancelInvoke();
            bullWinCamera.SetActive(true);
            AudioManagerScript.Instance.PlayBullVictory();
            gamePanel.SetActive(false);
            playerWinPanel.SetActive(true);
            Dictionary<string, object> eventValues = new Dictionary<string, object>();
            // currentRoundtime is always 0 on this branch.
            eventValues.Add("time", currentRoundtime);
            Analytics.CustomEvent("SinglePlayerWin", eventValues);

            GameObject bull = GameObject.FindGameObjectWithTag("Bull");
            GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
            Destroy(bull);
            foreach (var player in players)
            {
                Destroy(player);
            }
        }
    }

    /// <summary>
    /// Turns whole seconds into m:ss. For 125 seconds, hundredths = 12500, minutes = 2, seconds = 5,
    /// giving "2:05".
    /// </summary>
    string FormatSeconds(float elapsed)
    {
        // Fractions are truncated: 59.999 gives 5999 hundredths, shown as "0:59".
        int hundredths = (int)(elapsed * 100.00f);
        int minutes = hundredths / (60 * 100);
        int seconds = (hundredths % (60 * 100)) / 100;
        return String.Format("{0}:{1:00}", minutes, seconds);
    }

    public void CallEndGame()
    {

    }

    #endregion

    public void ShowLoadingScreen()
    {
        loadingPanel.SetActive(true);
    }
    /// <summary>
    /// Freezes player movement and camera follow until StartTheTimer sets canPlayerMove again. It
    /// also swaps the round panel for the in-game panel, moves the camera to a fixed position and
    /// counts the round.
    /// </summary>
    public void SpawnRound ()
    {
        myGameIsWaiting = false;
        gameRoundCount = gameRoundCount + 1;
        canPlayerMove = false;
        myCam.canFollow = false;
        myLobbyManager.roundPanel.SetActive(false);
        myLobbyManager.ingamePanel.SetActive(true);
        myCam.gameObject.transform.position = new Vector3(-9.1f, 28.2f, 16.5f);
	}
}
