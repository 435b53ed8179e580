/*
 * Drives one networked character in a Photon match, where myType 1 is a player who catches the
 * bull and myType 2 is the bull. The owning client feeds input into MovementFn, DashNow, GrabBull
 * and BuckNow. These change local state and send RPCs, so every copy of the object plays the same
 * animation, sound and attach visuals. A catch runs from GrabBull through the AttachMyself RPC,
 * which writes holding state onto the bull's component; after three seconds PlayerCaughtBull
 * scores the catch and detaches the player. Hits are detected in the hit player's own
 * OnTriggerEnter. Many timed steps are scheduled with Invoke by method name, so renaming those
 * methods silently breaks the timing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

using UnityEngine.SceneManagement;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// One component serves both roles. myType selects the branch: 1 uses the hearts, catch areas and
/// player win camera, and 2 uses dashing attacks, bucking and the bull win camera.
/// </summary>
public class myPlayerManager : Photon.PunBehaviour, IPunObservable
{
    [Tooltip("The local player instance. Use this to know if the local player is represented in the Scene")]
    public static GameObject LocalPlayerInstance;
    public InputManagerScript myIM;


    public SpriteRenderer myCircleSprite;
    public ParticleSystem myCirclePS;
    public ParticleSystem myDustPS;
    public ParticleSystem myFallPS;
    public Transform myShootPos;
    public float myBulletSpeed;
    public float myBulletMaxTime;
    public float mySpeedValue;
    public float myMaxSpeed;
    /// <summary>
    /// Reset to myMaxSpeed in Start. MovementFn and MoveMentTry move the character forward at this
    /// many units per second.
    /// </summary>
    public float mySpeed;
    public float turnSpeed;


    public float dashSpeed;
    public float dashTime;
    public float buckTime;
    /// <summary>
    /// True for dashTime after DashNow. While it is set, Update drives the character forward at
    /// dashSpeed, and turning, running and grabbing are blocked.
    /// </summary>
    public bool isDashNow;
    public bool isBuckNow;

    public TextMeshProUGUI myPlayerTextMesh;
    public CharacterController myCharacterController;
    /// <summary>
    /// Set by OnTriggerEnter on the catchLeft and catchRight tags. Cleared on trigger exit, on
    /// hitting the boundary and once a grab starts.
    /// </summary>
    public bool isInCatchAreaLeft;
    public bool isInCatchAreaRight;
    public bool isInCatchArea;
    public GameObject myBull;
    /// <summary>
    /// True from a successful grab until LeaveTheBullNow or ReleaseMeFromBull. While it is set,
    /// Update pins this character to the bull's position every frame and MovementFn does nothing.
    /// </summary>
    public bool isCatching;
    public bool isCatchingLeft;
    public bool isCatchingRight;

    public int myType;

    public bool isHolding;

    /// <summary>
    /// prevRotY is the yaw before this frame's turn step, and countRot counts moving frames. The
    /// bull's turn triggers are only re-evaluated on every fifth count.
    /// </summary>
    public float prevRotY;
    public int countRot;

    public Animator myAnimator;
    /// <summary>
    /// Mirrors isDashNow inside Update, so EndAnim runs exactly once on the first frame after a
    /// dash or roll ends.
    /// </summary>
    public bool dashing;
    public bool isGettingUp;
    public bool ikActive = false;
    public Transform rightHandObj = null;
    public Transform lookObj = null;

    public bool grabNow;
    public bool isPlayerDown;
    public bool isAttacking;
    public bool isFalling;
    public Vector3 bullHitFace;

    /// <summary>
    /// Written onto the bull's copy of this component by the rider's AttachMyself, DetachMyself and
    /// ReleaseMeFromBull RPCs. bullHoldingPlayerID is the rider's zero-based position, used to pick
    /// a shirt texture, and is -1 when no one rides.
    /// </summary>
    public bool bullHoldingPlayerLeft;
    public bool bullHoldingPlayerRight;
    public bool isBullHoldingPlayer;
    public int bullHoldingPlayerID = -1;
    public GameObject bullHoldingPlayer;


    const string GRAB_RIGHT = "Base Layer.Player_Grab_Right";
    const string GRAB_LEFT = "Base Layer.Player_Grab_Left";
    /// <summary>
    /// Full-path hashes, in the form Animator.StringToHash produces for comparison with
    /// AnimatorStateInfo.fullPathHash.
    /// </summary>
    int grabState_right = Animator.StringToHash(GRAB_RIGHT);
    int grabState_left = Animator.StringToHash(GRAB_LEFT);

    public Transform myMatchTarget;

    public GameObject frontAttackObj;
    public GameObject backAttackObj;

    public Vector3 diffFromBull;

    public SkinnedMeshRenderer mySkinmeshrenderer;

    public GameObject myPlayerAttachingLeft;
    public GameObject myPlayerAttachingRight;


    public bool isEntry;

    /// <summary>
    /// Distinct player positions this bull has knocked down with back attacks since the last bonus.
    /// BackAttackBull pays a bonus and clears the list when the list reaches maxPlayers - 1
    /// entries.
    /// </summary>
    public List<int> playersKnockedDown;

    /// <summary>
    /// Doubles after each bonus. With 4 max players, the third distinct knockdown pays the bonus
    /// times 1, the next full set pays times 2, then times 4.
    /// </summary>
    public int playersKnockedDownMultiplier = 1;
    public bool isStumbling;

    public bool isPlayerInBullBucking;

    public AudioClip[] HitSounds;
    public AudioClip[] HitEliminateSounds;
    public AudioClip BackHitSound;
    public AudioClip counterGrabSound;
    public AudioClip stumbleSound;
    public AudioClip playerRollSound;
    public AudioClip grabSound;

    public AudioClip[] bullAttackSound;

    public AudioClip runningSound;
    public AudioClip DashSound;
    public bool isRunning;

    public AudioSource myAudioSource;

    /// <summary>
    /// myHP starts at myMaxHP in Awake, and each bull hit lowers it by one. myBullHP counts
    /// completed catches from 0, and reaching myMaxBullHP wins. OnPhotonSerializeView syncs both
    /// values.
    /// </summary>
    public int myMaxHP;
    public int myHP;
    public int myMaxBullHP;
    public int myBullHP;

    public TextMeshProUGUI myBullHpTextMesh;

    /// <summary>
    /// Update hides heart i whenever i &gt;= myHP, checking only indices 0 to 2. A player object
    /// therefore needs at least three entries here.
    /// </summary>
    public Image[] myHPHearts;

    public bool isGrabMissing;

    /// <summary>
    /// While true, frontAttack and backAttack triggers are ignored. It is held for 2 s after
    /// leaving the bull and for 2 s after ResetAttack.
    /// </summary>
    public bool isGodMode;

    public bool isOutOfBounds;

    public GameObject myCanvas;


    public bool isAI;


    // Use this for initialization
    void Awake()
    {

        myCanvas.SetActive(false);

        myAudioSource = GetComponent<AudioSource>();

        // The stored sfx volume defaults to 1 when no value has been saved.
        float mySFx =  PlayerPrefs.GetFloat("sfx",1f);

        myAudioSource.volume = mySFx;

        playersKnockedDown = new List<int>();

        myHP = myMaxHP;
        myBullHP = 0;


        // we keep track of the localPlayer instance
        if (photonView != null && photonView.isMine)
        {
            LocalPlayerInstance = this.gameObject;

        }
        else
        {

        }

        // #Critical
        // we flag as don't destroy on load so that instance survives level synchronization, thus giving a seamless experience when levels load.
        DontDestroyOnLoad(this.gameObject);
    }
    void Start()
    {
        // Records in PlayerPrefs that the online scene has loaded.
        PlayerPrefs.SetInt("onlinesceneloaded", 1);
        playersKnockedDown.Clear();
        mySpeed = myMaxSpeed;
    }

    void OnAnimatorIK()
    {

        // Only the IK-off branch has an effect: it zeroes the look-at weight. The ikActive branch
        // sets nothing.
        if (myAnimator)
        {


            if (ikActive)
            {
                if (lookObj != null)
                {

                }



            }

            else
            {

                myAnimator.SetLookAtWeight(0);

            }
        }
    }


    /// <summary>
    /// MovementFn calls this every frame while the character moves. The run trigger is set each
    /// time, but the looping run sound is broadcast only once, because isRunning stays true until
    /// EndAnim clears it.
    /// </summary>
    [PunRPC]
    public void StartAnim()
    {
        if (!isDashNow && !isPlayerDown)
        {
            myAnimator.SetTrigger("run");
            if (!isRunning)
            {
                isRunning = true;
                photonView.RPC("HitSoundRun", PhotonTargets.All);

            }

        }
    }

    [PunRPC]
    public void EntryAnimationsBull()
    {
        // Started by name. The string must match the coroutine's name here and in Update.
        StartCoroutine("myEntryStuff");
    }

    [PunRPC]
    public void ShowCanvas()
    {
        myCanvas.SetActive(true);
    }

    [PunRPC]
    public void EntryAnimationsPlayer()
    {
        // Only the owner runs the player intro. EntryAnimationsBull instead runs the bull's
        // sequence on every client that receives it.
        if (photonView.isMine)
        {
            StartCoroutine("myEntryStuffPlayer");

        }
    }

    IEnumerator myEntryStuffPlayer()
    {
        // The integer overload of Random.Range excludes the upper bound, so this picks intro pose
        // 1, 2 or 3. The value 4 is set afterwards as the resting value.
        int myRand = Random.Range(1, 4);


        yield return new WaitForSeconds(1);

        myAnimator.SetInteger("start_anim", myRand);

        yield return new WaitForSeconds(0.5f);

        myAnimator.SetInteger("start_anim", 4);
        myAnimator.SetTrigger("idle");
    }

    /// <summary>
    /// The bull's entrance timeline runs 1 s, then an intro pose, then 0.5 s, then the owner starts
    /// the countdown. After 3 s the bull charges forward through isEntry for 1 s. Finally it
    /// returns to idle, enables the entrance collider and has the owner start the timer, about 5.5
    /// s in total.
    /// </summary>
    IEnumerator myEntryStuff()
    {
        int myRand = Random.Range(1, 4);


        yield return new WaitForSeconds(1);

        myAnimator.SetInteger("start_anim", myRand);

        yield return new WaitForSeconds(0.5f);
        myAnimator.SetInteger("start_anim", 4);

        if (photonView.isMine)
        {
            myGameManager.Instance.photonView.RPC("StartGameCountDown", PhotonTargets.All);

        }

        yield return  new WaitForSeconds(3f);
        photonView.RPC("HitSoundDash", PhotonTargets.All);
        // Update reads isEntry for myType 2 and drives the bull forward at dashSpeed during this
        // one-second window.
        isEntry = true;
        myAnimator.SetInteger("entrance", 1);
        yield return new WaitForSeconds(1);

        isEntry = false;
        photonView.RPC("StopSoundDash", PhotonTargets.All);
        myAnimator.SetInteger("entrance", 0);
        myAnimator.SetTrigger("idle");

        // Enabled on every client that runs this coroutine, not only on the owner.
        myGameManager.Instance.entranceCollider.SetActive(true);


        if (photonView.isMine)
        {
            myGameManager.Instance.photonView.RPC("StartTheTimer", PhotonTargets.All);
        }
    }

    /// <summary>
    /// For players, EndAnim picks run or idle from the magnitude MovementFn last stored in
    /// mySpeedValue, and does nothing while catching. Going idle stops the run loop and clears
    /// isRunning, so the next StartAnim broadcasts the sound again.
    /// </summary>
    [PunRPC]
    public void EndAnim()
    {
        if (myType == 1)
        {
            // backToIdle is kept while the player is down, so the stand-up trigger that
            // ResetAttack set is not cancelled during the 2 s before isPlayerDown clears.
            if (!isPlayerDown)
            {
                myAnimator.ResetTrigger("backToIdle");
            }
            myAnimator.ResetTrigger("roll");
            myAnimator.ResetTrigger("run");
            if (!isCatching)
            {

                if (mySpeedValue > 0)
                {
                    myAnimator.SetTrigger("run");

                }
                else
                {
                    myAnimator.SetTrigger("idle");

                    photonView.RPC("StopSoundRun", PhotonTargets.All);
                    isRunning = false;
                }
            }

        }
        else
        {
            myAnimator.ResetTrigger("buck");
            myAnimator.ResetTrigger("turn_left");
            myAnimator.ResetTrigger("turn_right");
            myAnimator.ResetTrigger("dash");
            myAnimator.ResetTrigger("run");
            myAnimator.SetTrigger("idle");
            photonView.RPC("StopSoundRun", PhotonTargets.All);
            isRunning = false;
        }

    }

    /// <summary>
    /// Ends a catch normally. It restores the controller, clears the catch flags, grants 2 s of god
    /// mode and then detaches the player on every client.
    /// </summary>
    public void LeaveTheBullNow()
    {
        myAnimator.ResetTrigger("grab_left");
        myAnimator.ResetTrigger("grab_right");
            
        myCharacterController.enabled = true;
        isCatching = false;
        isCatchingLeft = false;
        isCatchingRight = false;

        isGodMode = true;
        Invoke("DelayPlayerGettingUp", 2f);
        photonView.RPC("DetachMyself", PhotonTargets.All);
    }

    /// <summary>
    /// Owner input. The bull is looked up by tag on each call. A grab needs a catch area and a
    /// player who is not down, dashing or getting up. It succeeds when the bull is free, or when
    /// the current rider hangs on the side opposite this player's catch area, in which case that
    /// rider is knocked off.
    /// </summary>
    public void GrabBull()
    {

        myBull = GameObject.FindGameObjectWithTag("Bull");

        if (!isCatching)
        {
            if ((isInCatchAreaRight || isInCatchAreaLeft) && !isPlayerDown && !isDashNow && !isGettingUp)
             {
                // Example: the rider is on the left and this player stands in the right catch
                // area, so the grab goes ahead and twoPlayerGrab becomes 1.
                if (!myBull.GetComponent<myPlayerManager>().bullHoldingPlayer || (myBull.GetComponent<myPlayerManager>().bullHoldingPlayerLeft && isInCatchAreaRight) || (myBull.GetComponent<myPlayerManager>().bullHoldingPlayerRight && isInCatchAreaLeft))
                { 

                    int twoPlayerGrab = 0;

                    if (myBull.GetComponent<myPlayerManager>().bullHoldingPlayer)
                    {
                        // Makes the current rider run ReleaseMeFromBull on all clients, which also
                        // cancels that rider's pending catch.
                        myBull.GetComponent<myPlayerManager>().DetachThePlayer();
                        twoPlayerGrab = 1;
                    }


                    // The controller is disabled, so it does not collide with the bull while
                    // Update pins this transform to the bull each frame.
                    myCharacterController.enabled = false;
                    // Keeps this character's own height, so LookAt changes only the yaw.
                    Vector3 lookPos = new Vector3(myBull.transform.position.x, transform.position.y, myBull.transform.position.z);
                    transform.LookAt(lookPos);
                    myAnimator.ResetTrigger("backToIdle");
                    myAnimator.ResetTrigger("roll");
                    myAnimator.ResetTrigger("run");
                    myAnimator.ResetTrigger("hit_front");
                    myAnimator.ResetTrigger("idle");
                    // If both catch areas were somehow set, the right side wins.
                    if (isInCatchAreaRight)
                    {
                        myAnimator.SetTrigger("grab_right");
                        isCatchingRight = true;



                    }
                    else
                    {

                        myAnimator.SetTrigger("grab_left");
                        isCatchingLeft = true;
                    }
                    isCatching = true;

                    isInCatchAreaLeft = false;
                    isInCatchAreaRight = false;

                    // The side code is 1 for left and 2 for right. playerStartingPos - 1 gives the
                    // zero-based index the bull uses into playerShirts. AllViaServer delivers the
                    // call to the sender as well, in server order.
                    if (isCatchingLeft)
                    {
                        photonView.RPC("AttachMyself", PhotonTargets.AllViaServer, 1, myGameManager.Instance.playerStartingPos - 1);
                    }
                    else
                    {
                        photonView.RPC("AttachMyself", PhotonTargets.AllViaServer, 2, myGameManager.Instance.playerStartingPos - 1);

                    }

                     if (twoPlayerGrab==0)
                    {
                        // The index is chosen once here and sent, so every client plays the same
                        // commentary line. The exclusive upper bound keeps it inside the array.
                        int myRand = Random.Range(0, AudioManagerScript.Instance.catchBull.Length);
                        photonView.RPC("CatchBullCommentary", PhotonTargets.All,myRand);
                        photonView.RPC("HitSoundGrab", PhotonTargets.All);

                    }
                    else
                    {
                        
                        int myRand = Random.Range(0, AudioManagerScript.Instance.twoPlayercatch.Length);
                        photonView.RPC("TwoPlayerCatchCommentary", PhotonTargets.All, myRand);
                        photonView.RPC("HitSoundSecondGrab", PhotonTargets.All);
                    }

                    // Holding on for 3 s scores a catch. ReleaseMeFromBull cancels this if the
                    // rider is knocked off first.
                    Invoke("PlayerCaughtBull", 3f);

                }

            } else
            if(!isDashNow && !isGettingUp && !isPlayerDown)
            {
                // Reached only when the player is outside both catch areas and free to act. Manual
                // catching is then disabled through the input manager, and the grab_idle animation
                // plays.
                isGrabMissing = true;
                myAnimator.SetTrigger("grab_idle");
                myIM.DisableManCatch();


            }
        }

    }

    /// <summary>
    /// Scores one catch and leaves the bull. Both branches post the same status text. Reaching
    /// myMaxBullHP also schedules the win 2 s later; with myMaxBullHP set to 3, the third completed
    /// hold wins.
    /// </summary>
    public void PlayerCaughtBull()
    {
        myBullHP++;
        LeaveTheBullNow();

        if(myBullHP >= myMaxBullHP)
        {
            Invoke("PlayerWin", 2f);
            string statusMessage = myBull.GetPhotonView().owner.NickName + " caught by " + photonView.owner.NickName + " !";


            myGameManager.Instance.photonView.RPC("ShowStatusText", PhotonTargets.All, statusMessage);

        } else
        {
            string statusMessage = myBull.GetPhotonView().owner.NickName + " caught by " + photonView.owner.NickName + " !";


            myGameManager.Instance.photonView.RPC("ShowStatusText", PhotonTargets.All, statusMessage);

        }


    }

    /// <summary>
    /// Runs on the winner's owner. It hides the bull's dust, shows the winner camera everywhere,
    /// opens the loading panel locally, logs an analytics event with the room's player count,
    /// reports the winner to the lobby and adds one to a persistent local win counter.
    /// </summary>
    public void PlayerWin()
    {
        GameObject bullToCount = GameObject.FindGameObjectWithTag("Bull");

        bullToCount.GetComponent<myPlayerManager>().myDustPS.gameObject.SetActive(false);

        photonView.RPC("WinnerCameraFix", PhotonTargets.All, myGameManager.Instance.playerStartingPos - 1);
        myGameManager.Instance.loadingPanel.SetActive(true);

        photonView.RPC("PlayerWinSounds", PhotonTargets.All);


        Dictionary<string, object> eventValue = new Dictionary<string, object>();
        eventValue.Add("no_of_players", PhotonNetwork.playerList.Length);

        UnityEngine.Analytics.Analytics.CustomEvent("GamePlayerWin", eventValue);


        myGameManager.Instance.myLobbyManager.photonView.RPC("GameWinner", PhotonTargets.All, myGameManager.Instance.myPosition);

        int currentPlayerWins = PlayerPrefs.GetInt("player_wins", 0);

        currentPlayerWins++;
        PlayerPrefs.SetInt("player_wins", currentPlayerWins);

    }


    [PunRPC]
    public void PlayerWinSounds()
    {
        AudioManagerScript.Instance.PlayPlayerVictory();
    }

    [PunRPC]
    public void WinnerCameraFix(int pos)
    {
        // For a player, the win camera's model is dressed in the shirt at the winner's position
        // index, which PlayerWin passes in.
        if (myType == 1)
        {
            SkinnedMeshRenderer myRenderer = myGameManager.Instance.playerWinCamera.GetComponentInChildren<SkinnedMeshRenderer>();
            myRenderer.material.mainTexture = myGameManager.Instance.playerShirts[pos];

            myGameManager.Instance.playerWinCamera.SetActive(true);

        } else if (myType == 2)
        {
            myGameManager.Instance.bullWinCamera.SetActive(true);
        }
    }

    public void EverySecondGrabScore()
    {
        myGameManager.Instance.IncreaseScore(myGameManager.Instance.playerGrabSecondsPoints);
    }


    /// <summary>
    /// Runs on the bull's component. It reads bullHoldingPlayerID, so AttachMyself writes that ID
    /// before sending this RPC.
    /// </summary>
    [PunRPC]
    public void ShowPlayerAttachedLeft()
    {
        myPlayerAttachingLeft.SetActive(true);
        SkinnedMeshRenderer myRenderer = myPlayerAttachingLeft.GetComponentInChildren<SkinnedMeshRenderer>();
        myRenderer.material.mainTexture = myGameManager.Instance.playerShirts[bullHoldingPlayerID];

    }

    [PunRPC]
    public void ShowPlayerAttachedRight()
    {
        myPlayerAttachingRight.SetActive(true);
        SkinnedMeshRenderer myRenderer = myPlayerAttachingRight.GetComponentInChildren<SkinnedMeshRenderer>();
        myRenderer.material.mainTexture = myGameManager.Instance.playerShirts[bullHoldingPlayerID];

    }

    [PunRPC]
    public void HidePlayerAttached()
    {
        myPlayerAttachingLeft.SetActive(false);
        myPlayerAttachingRight.SetActive(false);
    }

    /// <summary>
    /// Runs on every client for the rider. It writes the holding state directly onto that client's
    /// copy of the bull, then hides the rider's own mesh, name canvas and circle. The attached
    /// model shown on the bull stands in for the rider.
    /// </summary>
    [PunRPC]
    public void AttachMyself(int side, int playerPos)
    {

        myBull = GameObject.FindGameObjectWithTag("Bull");
        myBull.GetComponent<myPlayerManager>().isBullHoldingPlayer = true;
        myBull.GetComponent<myPlayerManager>().bullHoldingPlayer = this.gameObject;
        myBull.GetComponent<myPlayerManager>().bullHoldingPlayerID = playerPos;

        if (side == 1)
        {


            myBull.GetPhotonView().RPC("ShowPlayerAttachedLeft", PhotonTargets.All);
            myBull.GetComponent<myPlayerManager>().bullHoldingPlayerLeft = true;

        }
        else
        {



            myBull.GetPhotonView().RPC("ShowPlayerAttachedRight", PhotonTargets.All);

            myBull.GetComponent<myPlayerManager>().bullHoldingPlayerRight = true;

        }

        mySkinmeshrenderer.enabled = false;



        HideCanvas();

        HideCircle();

    }

    /// <summary>
    /// Reverses AttachMyself and relies on the myBull that AttachMyself stored. The rider reappears
    /// at the bull's position, and only the owner gets the 0.35 s stumble push.
    /// </summary>
    [PunRPC]
    public void DetachMyself()
    {
        HitSoundStumble();
        ShowCanvas();

        ShowCircle();
        transform.position = myBull.transform.position;


        myBull.GetComponent<myPlayerManager>().isBullHoldingPlayer = false;
        myBull.GetComponent<myPlayerManager>().bullHoldingPlayer = null;
        myBull.GetComponent<myPlayerManager>().bullHoldingPlayerID = -1;
        myBull.GetComponent<myPlayerManager>().bullHoldingPlayerLeft = false;
        myBull.GetComponent<myPlayerManager>().bullHoldingPlayerRight = false;

        myBull.GetPhotonView().RPC("HidePlayerAttached", PhotonTargets.All);
        transform.position = myBull.transform.position;
        myAnimator.SetTrigger("stumble");

        if (photonView.isMine)
        {
            isStumbling = true;
            Invoke("StopStumbling", 0.35f);

        }

        mySkinmeshrenderer.enabled = true;
       

    }

    public void StopStumbling()
    {
        isStumbling = false;
    }

    /// <summary>
    /// Called on the bull's component. It does nothing when no one rides; otherwise it makes the
    /// rider release itself on every client.
    /// </summary>
    public void DetachThePlayer()
    {
        if (bullHoldingPlayer != null)
        {

            bullHoldingPlayer.GetPhotonView().RPC("ReleaseMeFromBull", PhotonTargets.All);
        }
    }

    /// <summary>
    /// This is called when the rider is forced off by a hit or a counter grab. Unlike
    /// LeaveTheBullNow, it gives no god-mode window and no point: the catch that GrabBull
    /// scheduled is cancelled.
    /// </summary>
    [PunRPC]
    public void ReleaseMeFromBull()
    {
        // Every client cancels the catch, but only the owner's copy had scheduled it, in GrabBull.
        CancelInvoke("PlayerCaughtBull");
        HitSoundStumble();
        ShowCircle();
        ShowCanvas();
        myBull = GameObject.FindGameObjectWithTag("Bull");
        myAnimator.ResetTrigger("grab_left");
        myAnimator.ResetTrigger("grab_right");
        myCharacterController.enabled = true;

        isCatching = false;
        isCatchingLeft = false;
        isCatchingRight = false;
       
        transform.position = myBull.transform.position;
        myPlayerTextMesh.gameObject.SetActive(true);

        myBull.GetComponent<myPlayerManager>().isBullHoldingPlayer = false;
        myBull.GetComponent<myPlayerManager>().bullHoldingPlayer = null;
        myBull.GetComponent<myPlayerManager>().bullHoldingPlayerLeft = false;
        myBull.GetComponent<myPlayerManager>().bullHoldingPlayerRight = false;


        myBull.GetPhotonView().RPC("HidePlayerAttached", PhotonTargets.All);
        transform.position = myBull.transform.position;
        // Clears the bucking flag the bull set, so a released rider does not keep it.
        isPlayerInBullBucking = false;
        myAnimator.SetTrigger("stumble");

        if (photonView.isMine)
        {
            isStumbling = true;
            Invoke("StopStumbling", 0.35f);

        }

        mySkinmeshrenderer.enabled = true;
    }
        
    /// <summary>
    /// Called each frame by the owner. mySpeedValue is always updated for EndAnim, but below 0.1
    /// stick magnitude the character neither turns nor moves.
    /// </summary>
    public void MovementFn()
    {
        Vector2 inputVector = new Vector2(CrossPlatformInputManager.GetAxis("Horizontal"), CrossPlatformInputManager.GetAxis("Vertical"));

    
        mySpeedValue = inputVector.magnitude;

        float myDirection = 0f;

        if (mySpeedValue > 0.1)
        {
            // Atan2(x, y) gives degrees clockwise from forward in the range -180 to 180. For x < 0
            // the expression equals 360 + angle. For example, input (-1, 0) gives -90, which
            // becomes 270; input (1, 0) gives 90 and (0, 1) gives 0.
            if (inputVector.x<0)
            {
                myDirection =  360 - (Mathf.Atan2(inputVector.x, inputVector.y) * Mathf.Rad2Deg)*(-1);
            
            }
            else
            {
                myDirection = Mathf.Atan2(inputVector.x, inputVector.y) * Mathf.Rad2Deg;
            }


            if (!isDashNow && !isGettingUp && !isPlayerDown && !isCatching && myGameManager.Instance.canPlayerMove)
            {
                Quaternion q = Quaternion.Euler(0, myDirection, 0);

                prevRotY = transform.rotation.eulerAngles.y;


                // Each frame the yaw turns a fraction turnSpeed * deltaTime of the way toward the
                // target. With turnSpeed 10 at 60 fps, that is about a sixth of the remaining
                // angle per frame.
                transform.rotation = Quaternion.Slerp(transform.rotation, q, turnSpeed * Time.deltaTime);
                // Previous yaw minus new yaw. A positive value means the yaw decreased, which the
                // code below maps to the turn_left trigger.
                float rotDiff = prevRotY - transform.rotation.eulerAngles.y;
                countRot++;

                // A bull carrying a rider plays turn animations instead of running. Checking only
                // every fifth moving frame limits how often the trigger can flip.
                if (isBullHoldingPlayer && myType==2)
                {

                    if (countRot % 5 == 0)
                    {
                        if (rotDiff > 0)
                        {
                            myAnimator.ResetTrigger("turn_right");
                            myAnimator.SetTrigger("turn_left");

                            if (rotDiff < 5)
                            {
                                print("DIRECTION LEFT " + rotDiff);
                            }

                        }
                        else
                        {
                            if (rotDiff < -1)
                            {
                                print("DIRECTION RIGHT " + rotDiff);

                            }
                            myAnimator.ResetTrigger("turn_left");
                            myAnimator.SetTrigger("turn_right");

                        }

                    }

                }
                else
                {
                    StartAnim();

                }



                if (myCharacterController.enabled)
                {
                    // A bull carrying a rider only rotates on the spot, while a player moves
                    // unless getting up.
                    if ((myType == 1 && !isGettingUp) || (myType == 2 && !isBullHoldingPlayer))
                    {
                        Vector3 forward = transform.TransformDirection(Vector3.forward);
                        // SimpleMove takes a speed in units per second and applies gravity itself.
                        myCharacterController.SimpleMove(forward * mySpeed);



                    }
                }
            }

        }
      

        
    }


    [PunRPC]
    public void HitSoundSecondGrab()
    {
        // Each sound RPC stops whatever this character's single AudioSource was playing and
        // replaces it. Only one of this character's clips is ever audible, and a one-shot clip
        // cuts off a running loop.
        myAudioSource.Stop();
        myAudioSource.clip = counterGrabSound;
        myAudioSource.loop = false;
        myAudioSource.Play();
    }


    [PunRPC]
    public void HitSoundStumble()
    {
        myAudioSource.Stop();
        myAudioSource.clip = stumbleSound;
        myAudioSource.loop = false;
        myAudioSource.Play();
    }

    [PunRPC]
    public void HitSoundRoll()
    {
        myAudioSource.Stop();
        myAudioSource.clip = playerRollSound;
        myAudioSource.loop = false;
        myAudioSource.Play();
    }

    [PunRPC]
    public void HitSoundGrab()
    {
        myAudioSource.Stop();
        myAudioSource.clip = grabSound;
        myAudioSource.loop = false;
        myAudioSource.Play();
    }

    [PunRPC]
    public void HitSoundBackHit()
    {
        myAudioSource.Stop();
        myAudioSource.clip = BackHitSound;
        myAudioSource.loop = false;
        myAudioSource.Play();
        myFallPS.Stop();
        myFallPS.Play();
    }

    [PunRPC]
    public void HitSoundPlay(int option)
    {
        myAudioSource.Stop();
        // The sender picks the index from its own array length. Every client must therefore hold
        // the same clips in the same order.
        myAudioSource.clip = HitSounds[option];
        myAudioSource.loop = false;
        myAudioSource.Play();
        myFallPS.Stop();
        myFallPS.Play();
    }

    [PunRPC]
    public void HitSoundPlayEliminate(int option)
    {
        myAudioSource.Stop();
        myAudioSource.clip = HitEliminateSounds[option];
        myAudioSource.loop = false;
        myAudioSource.Play();
        myFallPS.Stop();
        myFallPS.Play();
    }

    [PunRPC]
    public void HitSoundPlayBullAttack(int option)
    {
        myAudioSource.Stop();
        myAudioSource.clip = bullAttackSound[option];
        myAudioSource.loop = false;
        myAudioSource.Play();
    }

    [PunRPC]
    public void HitSoundRun()
    {

        // Dust emission is 100 while running, 200 while dashing and 0 when either sound stops.
        if (myDustPS)
        {
            var emission = myDustPS.emission;
            emission.rateOverTime = 100;
        }
        myAudioSource.Stop();
        myAudioSource.clip = runningSound;
        myAudioSource.loop = true;
        myAudioSource.Play();
    }


    [PunRPC]
    public void HitSoundDash()
    {
        if (myDustPS)
        {
            var emission = myDustPS.emission;
            emission.rateOverTime = 200;
        }


        myAudioSource.Stop();
        myAudioSource.clip = DashSound;
        myAudioSource.loop = true;
        myAudioSource.Play();
    }

    [PunRPC]
    public void StopSoundDash()
    {
        if (myDustPS)
        {
            var emission = myDustPS.emission;
            emission.rateOverTime = 0;
        }

        myAudioSource.Stop();
    }

    [PunRPC]
    public void StopSoundRun()
    {
        if (myDustPS)
        {
            var emission = myDustPS.emission;
            emission.rateOverTime = 0;
        }

        myAudioSource.Stop();
    }

    [PunRPC]
    public void HitCommentary(int option)
    {
        AudioManagerScript.Instance.PlayBullHit(option);
    }
    [PunRPC]
    public void EliminateCommentary(int option)
    {
        AudioManagerScript.Instance.PlayPlayerEliminate(option);


    }


    [PunRPC]
    public void CatchBullCommentary(int option)
    {
        AudioManagerScript.Instance.PlayCatchBull(option);


    }


    [PunRPC]
    public void TwoPlayerCatchCommentary(int option)
    {
        AudioManagerScript.Instance.PlayTwoPlayerCatch(option);


    }

    /// <summary>
    /// Scheduled 0.5 s after a hit. It hands the camera back to following and turns the shake off.
    /// </summary>
    public void SwitchOnCamBack()
    {
        myGameManager.Instance.myCam.canFollow = true;
        myGameManager.Instance.myCamShake.enabled = false;
    }

    /// <summary>
    /// Runs on the owner of the player who was hit. It reports the hit to the bull for scoring,
    /// knocks this player along the bull's facing direction, drops one HP and disables the
    /// controller. At 0 HP it plays the death sequence and removes the player through the lobby.
    /// </summary>
    public void HitbyBull()
    {
        myBull = GameObject.FindGameObjectWithTag("Bull");

        myBull.GetPhotonView().RPC("AttackSuccess", PhotonTargets.All, myGameManager.Instance.myPosition);


        // Update translates the player 15 units per second along this direction until FallReset
        // clears isFalling 0.5 s later, a push of about 7.5 units.
        bullHitFace = myBull.transform.forward;

        isFalling = true;
        myAnimator.ResetTrigger("backToIdle");
        myAnimator.ResetTrigger("idle");
        myAnimator.ResetTrigger("run");

        myGameManager.Instance.myCam.StopFollowing();
        myGameManager.Instance.myCamShake.enabled = true;
        myGameManager.Instance.myCamShake.shakeDuration = 0.1f;

        Invoke("SwitchOnCamBack", 0.5f);

        myHP--;


        isPlayerDown = true;
        myCharacterController.enabled = false;

        // Attack triggers are ignored while catching, so the player hit here is never the rider.
        // Any hit on another player still throws whoever is riding off the bull.
        myBull.GetComponent<myPlayerManager>().DetachThePlayer();


        if (myHP>0)
        {
            // Picks 1 or 2, because the upper bound is excluded.
            int myRand = Random.Range(1, 3);

            if (myRand == 1)
            {
               photonView.RPC("PlayHitOneAnimation", PhotonTargets.All);

            }
            else
            {
               photonView.RPC("PlayHitTwoAnimation", PhotonTargets.All);
            }


            int myHitsound = Random.Range(0, HitSounds.Length);


            photonView.RPC("HitSoundPlay", PhotonTargets.All, myHitsound);
           


            int hitCommentary = Random.Range(0, AudioManagerScript.Instance.bullHit.Length);
            photonView.RPC("HitCommentary", PhotonTargets.All, hitCommentary);

            //bull attacked the player
            string statusMessage = myBull.GetPhotonView().owner.NickName + " attacked " + photonView.owner.NickName + " !";


            myGameManager.Instance.photonView.RPC("ShowStatusText", PhotonTargets.All, statusMessage);

        } else
        {
            photonView.RPC("PlayerDieAnimation", PhotonTargets.All);

            int myHitsound = Random.Range(0, HitEliminateSounds.Length);

            photonView.RPC("HitSoundPlayEliminate", PhotonTargets.All, myHitsound);

            int eliminateCommentary = Random.Range(0, AudioManagerScript.Instance.playerEliminate.Length);
            photonView.RPC("EliminateCommentary", PhotonTargets.All, eliminateCommentary);

            //bull attacked the player
            string statusMessage = myBull.GetPhotonView().owner.NickName + " killed " + photonView.owner.NickName + " !";


            myGameManager.Instance.photonView.RPC("ShowStatusText", PhotonTargets.All, statusMessage);


            myGameManager.Instance.myLobbyManager.photonView.RPC("RemovePlayerFromGame", PhotonTargets.All, myGameManager.Instance.myPosition);

        }
      



     

    }


    /// <summary>
    /// Same flow as HitbyBull, with four differences. The push goes opposite to the bull's facing,
    /// the matching heart is hidden at once and a fixed back-hit sound plays. No AttackSuccess is
    /// sent, because OnTriggerEnter already sent BackAttackBull for scoring.
    /// </summary>
    public void HitbyBullBack()
    {
        myBull = GameObject.FindGameObjectWithTag("Bull");

        bullHitFace = -(myBull.transform.forward);

        isFalling = true;
        myAnimator.ResetTrigger("backToIdle");
        myAnimator.ResetTrigger("idle");
        myAnimator.ResetTrigger("run");

        myGameManager.Instance.myCam.StopFollowing();
        myGameManager.Instance.myCamShake.enabled = true;
        myGameManager.Instance.myCamShake.shakeDuration = 0.1f;

        Invoke("SwitchOnCamBack", 0.5f);

        myHP--;
        // Example: when myHP falls from 3 to 2, heart index 2 is hidden.
        myHPHearts[myHP].enabled = false;

        isPlayerDown = true;
        myCharacterController.enabled = false;

        myBull.GetComponent<myPlayerManager>().DetachThePlayer();

        if (myHP > 0)
        {



            photonView.RPC("PlayHitBackAnimation", PhotonTargets.All);


            photonView.RPC("HitSoundBackHit", PhotonTargets.All);

            int hitCommentary = Random.Range(0, AudioManagerScript.Instance.bullHit.Length);
            photonView.RPC("HitCommentary", PhotonTargets.All, hitCommentary);




            //bull attacked the player
            string statusMessage = myBull.GetPhotonView().owner.NickName + " attacked " + photonView.owner.NickName + " !";


            myGameManager.Instance.photonView.RPC("ShowStatusText", PhotonTargets.All, statusMessage);

        } else
        {
            photonView.RPC("PlayerDieAnimation", PhotonTargets.All);

            int myHitsound = Random.Range(0, HitEliminateSounds.Length);

            photonView.RPC("HitSoundPlayEliminate", PhotonTargets.All, myHitsound);

            int eliminateCommentary = Random.Range(0, AudioManagerScript.Instance.playerEliminate.Length);
            photonView.RPC("EliminateCommentary", PhotonTargets.All, eliminateCommentary);

            //bull attacked the player
            string statusMessage = myBull.GetPhotonView().owner.NickName + " killed " + photonView.owner.NickName + " !";


            myGameManager.Instance.photonView.RPC("ShowStatusText", PhotonTargets.All, statusMessage);

            myGameManager.Instance.myLobbyManager.photonView.RPC("RemovePlayerFromGame", PhotonTargets.All, myGameManager.Instance.myPosition);

        }





    }


    /// <summary>
    /// Unlike the hit animations, the death animation schedules no CallReset, so the player stays
    /// down with the controller disabled.
    /// </summary>
    [PunRPC]
    void PlayerDieAnimation()
    {
        Invoke("FallReset", 0.5f);
        myAnimator.SetTrigger("hit_front");
    }


    [PunRPC]
    void PlayHitOneAnimation()
    {
        Invoke("FallReset", 0.5f);
        myAnimator.ResetTrigger("backToIdle");
        myAnimator.ResetTrigger("idle");
        myAnimator.ResetTrigger("run");
        myAnimator.SetTrigger("hit1");
        // Recovery timeline after a hit at 0 s: the push ends at 0.5 s, and at 2 s the player
        // stands and the controller returns. At 4 s isPlayerDown and god mode both clear.
        Invoke("CallReset", 2f);
    }

    [PunRPC]
    void PlayHitTwoAnimation()
    {
        Invoke("FallReset", 0.5f);
        myAnimator.ResetTrigger("backToIdle");
        myAnimator.ResetTrigger("idle");
        myAnimator.ResetTrigger("run");
        myAnimator.SetTrigger("hit2");
        Invoke("CallReset", 2f);
    }
    [PunRPC]
    void PlayHitBackAnimation()
    {
        Invoke("FallReset", 0.5f);
        myAnimator.SetTrigger("hit_back");
        Invoke("CallReset", 2f);
    }

    public void FallReset()
    {
        isFalling = false;
    }

    public void CallReset()
    {
        ResetAttack();

    }

    [PunRPC]
    public void ResetAttack()
    {

        myAnimator.ResetTrigger("idle");
        myAnimator.ResetTrigger("hit_back");
        myAnimator.ResetTrigger("hit2");
        myAnimator.ResetTrigger("hit1");
        myAnimator.ResetTrigger("hit_front");
        
        myAnimator.SetTrigger("backToIdle");
        myCharacterController.enabled = true;

        // isPlayerDown stays true until this fires, which keeps movement, grabbing and EndAnim's
        // backToIdle reset blocked while standing up.
        Invoke("ResetRunAfterAttack", 2f);

        isGodMode = true;
        Invoke("DelayPlayerGettingUp", 2f);
    }

    void ResetRunAfterAttack()
    {
        isPlayerDown = false;
    }

    void DelayPlayerGettingUp()
    {
        isGodMode = false;
    }


    [PunRPC]
    public void StartBuckingStaminaDecrease()
    {
        // Set on the rider by the bull's BuckNow and cleared by BuckOver or ReleaseMeFromBull.
        isPlayerInBullBucking = true;
    }

    [PunRPC]
    public void StopBuckingStaminaDecrease()
    {
        isPlayerInBullBucking = false;
    }



    // Update is called once per frame
    void Update()
    {



        // Pressing E replays the bull entry sequence, only while the room is waiting, so a running
        // round is not restarted.
        if (Input.GetKeyDown(KeyCode.E) && myType == 2 && myGameManager.Instance.myGameIsWaiting)
        {
            StartCoroutine("myEntryStuff");

        }


        // Dash or roll movement happens here rather than in MovementFn, which ignores input while
        // isDashNow is set.
        if (isDashNow && !isCatching)
        {
            Vector3 forward = transform.TransformDirection(Vector3.forward);
            myCharacterController.SimpleMove(forward * dashSpeed);
            dashing = true;



        }
        else if (dashing == true) {

            dashing = false;
            EndAnim();
        }



        if (isStumbling)
        {

            Vector3 forward = transform.TransformDirection(Vector3.forward);
            // The post-detach stumble pushes forward at half the dash speed until StopStumbling
            // fires after 0.35 s.
            myCharacterController.SimpleMove(forward * dashSpeed/2);

        }


        if (isFalling)
        {
            // Translate is used here because the controller is disabled while the player is down.
            transform.Translate(bullHitFace * 15f * Time.deltaTime, Space.World);

        }

        if (isEntry && myType ==2)
        {
            Vector3 forward = transform.TransformDirection(Vector3.forward);
            myCharacterController.SimpleMove(forward * dashSpeed);
        }

        if (isCatching)
        {

            // Keeps the rider on the bull every frame, while its mesh is hidden and the bull shows
            // the attached model.
            transform.position = myBull.transform.position;
        }

        if (myType == 1)
        {

            // Refreshes the catch counter every frame, so values received through
            // OnPhotonSerializeView show up on remote copies too.
            myBullHpTextMesh.text = myBullHP.ToString();

            for(int i = 0; i < 3; i++)
            {
                if (i >= myHP)
                {
                    myHPHearts[i].enabled = false;
                }
            }




        }







    }


    [PunRPC]
    public void RotateTry(float myDirection)
    {
        Quaternion q = Quaternion.Euler(0, myDirection, 0);
        transform.rotation = Quaternion.Slerp(transform.rotation, q, turnSpeed * Time.deltaTime);

    }

    [PunRPC]
    public void MoveMentTry()
    {
        // Applies a single frame's forward move at mySpeed.
        Vector3 forward = transform.TransformDirection(Vector3.forward);
        myCharacterController.SimpleMove( forward * mySpeed);
    }

    [PunRPC]
    public void SetupName()
    {
        myPlayerTextMesh.text = photonView.owner.NickName;
    }

    [PunRPC]
    public void SetupColor(int playerPos)
    {
        myCircleSprite.color = myGameManager.Instance.playerColors[playerPos];

        var main = myCirclePS.main;
        main.startColor = myGameManager.Instance.playerColors[playerPos];

        SkinnedMeshRenderer myRenderer = this.gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
        myRenderer.material.mainTexture = myGameManager.Instance.playerShirts[playerPos];
  
    }
    [PunRPC]
    public void SetupBullColor()
    {
        myCircleSprite.color = myGameManager.Instance.bullColor;
        var main = myCirclePS.main;
        main.startColor = myGameManager.Instance.bullColor;


    }

    [PunRPC]
    public void SetMyBull(string bullname)
    {



    }


    /// <summary>
    /// The bull's owner picks attack variant 1, 2 or 3 and broadcasts it, so every client plays the
    /// same animation.
    /// </summary>
    public void BullAttackNow()
    {
        int option = Random.Range(1, 4);
        photonView.RPC("FrontAttackBull2", PhotonTargets.All,option);



    }

    [PunRPC]
    public void DashAttackNow()
    {
        frontAttackObj.SetActive(true);
        Invoke("FinishDashAttack", dashTime);
    }

    public void FinishDashAttack()
    {
        frontAttackObj.SetActive(false);
    }

    [PunRPC]
    public void FrontAttackBull2(int attackType)
    {
        int attackSound = Random.Range(0, bullAttackSound.Length);


        photonView.RPC("HitSoundPlayBullAttack", PhotonTargets.All, attackSound);
        // Attack layer 1 goes to full weight and frontAttackObj stays active until
        // FinishAttacking2 runs 1 s later.
        myAnimator.SetLayerWeight(1, 1f);
        if (attackType == 1)
        {


            myAnimator.SetTrigger("attack");
        }
        if (attackType == 2)
        {
            myAnimator.SetTrigger("attack2");
        }
        if (attackType == 3)
        {

            myAnimator.SetTrigger("attack3");
        }
        isAttacking = true;
        
            frontAttackObj.SetActive(true);



        Invoke("FinishAttacking2", 1f);


    }

    /// <summary>
    /// Runs on the bull. Only its owner adds bullAttackPoints and records the knocked position, and
    /// each position is counted once until the list is cleared.
    /// </summary>
    [PunRPC]
    public void AttackSuccess(int playerPos)
    {
        if (photonView.isMine)
        {
            myGameManager.Instance.IncreaseScore(myGameManager.Instance.bullAttackPoints);

            if (!playersKnockedDown.Contains(playerPos))
            {
                playersKnockedDown.Add(playerPos);
                if (playersKnockedDown.Count == myGameManager.Instance.maxPlayers - 1)
                {


                }
            }
        }
    }

    public void FinishAttacking2()
    {
        // The attack sound replaced the run loop, so the loop restarts if the bull is still
        // running.
        myAnimator.SetLayerWeight(1, 0f);
        isAttacking = false;
        
        frontAttackObj.SetActive(false);


        if (isRunning)
        {
            photonView.RPC("HitSoundRun", PhotonTargets.All);
        }
    }

    /// <summary>
    /// A front hit only shakes the bull owner's camera here. Scoring comes separately from
    /// AttackSuccess, which HitbyBull sends.
    /// </summary>
    [PunRPC]
    public void FrontAttackBull(int playerPos)
    {
        if (photonView.isMine)
        {
            myGameManager.Instance.myCam.StopFollowing();
            myGameManager.Instance.myCamShake.enabled = true;
            myGameManager.Instance.myCamShake.shakeDuration = 0.1f;

            Invoke("SwitchOnCamBack", 0.5f);
        }


    }

    [PunRPC]
    public void HideCanvas()
    {
        myCanvas.SetActive(false);
    }

    [PunRPC]
    public void HideCircle()
    {
        myCirclePS.gameObject.SetActive(false);
    }

    [PunRPC]
    public void ShowCircle()
    {
        myCirclePS.gameObject.SetActive(true);
    }

    /// <summary>
    /// The bull owner scores bullAttackPoints, plus bullDashAttackPoints if the hit landed
    /// mid-dash. When the distinct knockdowns reach maxPlayers - 1, it pays
    /// bullAllPlayersKnockedPoints times the multiplier, clears the list and doubles the
    /// multiplier.
    /// </summary>
    [PunRPC]
    public void BackAttackBull(int playerPos)
    {
        if (photonView.isMine)
        {
            myGameManager.Instance.IncreaseScore(myGameManager.Instance.bullAttackPoints);

            if (isDashNow)
            {
                myGameManager.Instance.IncreaseScore(myGameManager.Instance.bullDashAttackPoints);
            }

            if (!playersKnockedDown.Contains(playerPos))
            {
                playersKnockedDown.Add(playerPos);
                if (playersKnockedDown.Count == myGameManager.Instance.maxPlayers - 1)
                {
                    myGameManager.Instance.IncreaseScore(myGameManager.Instance.bullAllPlayersKnockedPoints * playersKnockedDownMultiplier);
                    playersKnockedDown.Clear();
                    playersKnockedDownMultiplier *= 2;

                }
            }
        }
        isAttacking = true;
        myAnimator.SetTrigger("back_attack");
        Invoke("FinishAttacking", 1f);

    }





    public void FinishAttacking()
    {
        myAnimator.SetLayerWeight(1, 0f);
        isAttacking = false;
    }

   /// <summary>
   /// Only the owner of a player detects hits and catch areas, then notifies the bull. Each
   /// collider's parent is expected to carry the bull's myPlayerManager.
   /// </summary>
   private void OnTriggerEnter(Collider other)
    {
        if (photonView.isMine)
        {
            if (myType == 1 && !isPlayerDown)
            {
                if (other.tag == "catchRight")
                {

                    isInCatchAreaRight = true;
                    // Entering a catch area switches off the bull's back-attack object on this
                    // client; OnTriggerExit switches it back on.
                    other.transform.parent.GetComponent<myPlayerManager>().backAttackObj.SetActive(false);

                }
                if (other.tag == "catchLeft")
                {
                    isInCatchAreaLeft = true;
                    other.transform.parent.GetComponent<myPlayerManager>().backAttackObj.SetActive(false);
                }

                if (other.tag == "frontAttack")
                {
                    // dashing is true during a roll, so a rolling player, a rider and a player in
                    // god mode all ignore attacks.
                    if (!isCatching && !dashing && !isGodMode)
                    {

                        other.transform.parent.GetComponent<myPlayerManager>().photonView.RPC("FrontAttackBull", PhotonTargets.All, myGameManager.Instance.myPosition);
                        HitbyBull();
                    }
                    
                }
                if (other.tag == "backAttack")
                {
                    if (!isCatching && !dashing && !isGodMode)
                    {
                        other.transform.parent.GetComponent<myPlayerManager>().photonView.RPC("BackAttackBull", PhotonTargets.All, myGameManager.Instance.myPosition);
                        HitbyBullBack();
                    }
                    
                }

            }


            // Leaving the arena puts the player back at a fixed spawn point, keeping the current
            // height, and clears any catch area flag.
            if (myType == 1 && other.tag == "Boundary")
            {
                print("OUT OF BOUNDS TRUE NOW!!"+ gameObject.name);

                transform.position = new Vector3(-8.83f, transform.position.y, 35.56f);


                isInCatchAreaLeft = false;
                isInCatchAreaRight = false;

            }
            else
            {

            }

        }
        
    }

    private void OnTriggerExit(Collider other)
    {
        if (photonView.isMine)
        {
            if (myType == 1)
            {
                // Any tag containing "catch" clears both side flags and myBull. GrabBull looks the
                // bull up again by tag, so the cleared reference is not needed.
                if (other.tag.Contains("catch"))
                {
                    other.transform.parent.GetComponent<myPlayerManager>().backAttackObj.SetActive(true);
                    isInCatchAreaLeft = false;
                    isInCatchAreaRight = false;
                    myBull = null;
                }

            }
        }
    }


    public void DashOver()
    {
        isDashNow = false;
        photonView.RPC("StopSoundDash", PhotonTargets.All);
    }

    public void EvadeOver()
    {
        // Ends a player's roll and restarts the run loop if the player was running before it.
        isDashNow = false;
        if (isRunning) {
            photonView.RPC("HitSoundRun", PhotonTargets.All);
        }

    }

    public void GotUpPlayer()
    {
        isGettingUp = false;
    }


    /// <summary>
    /// Both roles set isDashNow for dashTime. The bull's dash also enables frontAttackObj on every
    /// client for that time, while a player's roll plays only the roll sound and animation.
    /// </summary>
    public void DashNow()
    {

        if (myType == 2)
        {
            photonView.RPC("DashAttackNow", PhotonTargets.All);
            photonView.RPC("HitSoundDash", PhotonTargets.All);
            isDashNow = true;
            myAnimator.ResetTrigger("idle");
            myAnimator.SetTrigger("dash");
            Invoke("DashOver", dashTime);
        }
        else
        {

            photonView.RPC("HitSoundRoll", PhotonTargets.All);
            isDashNow = true;
            myAnimator.ResetTrigger("idle");
            myAnimator.SetTrigger("roll");
            Invoke("EvadeOver", dashTime);
        }

    }

    /// <summary>
    /// Needs a rider in bullHoldingPlayer. The rider is flagged as bucked for buckTime, and then
    /// BuckOver ends the buck.
    /// </summary>
    public void BuckNow()
    {
        isBuckNow = true;
        myAnimator.ResetTrigger("idle");
        myAnimator.SetTrigger("buck");
        bullHoldingPlayer.GetPhotonView().RPC("StartBuckingStaminaDecrease", PhotonTargets.All);
        Invoke("BuckOver", buckTime);
    }

    public void BuckOver()
    {
        EndAnim();
        isBuckNow = false;

        bullHoldingPlayer.GetPhotonView().RPC("StopBuckingStaminaDecrease",PhotonTargets.All);
    }

    #region IPunObservable implementation

    /// <summary>
    /// The owner writes myHP and then myBullHP, and other clients read them back in the same order.
    /// The two lists must keep matching types and order, and each received value overwrites the
    /// remote copy's local one.
    /// </summary>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            // We own this player: send the others our data
            stream.SendNext(myHP);
            stream.SendNext(myBullHP);
        }
        else
        {
            // Network player, receive data
            myHP = (int)stream.ReceiveNext();
            myBullHP = (int)stream.ReceiveNext();
        }
    }


    #endregion
}
