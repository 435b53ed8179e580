/*
 * One MonoBehaviour drives both sides of the match: myType 1 takes the player branches (catch
 * zones, hearts, rolling) and myType 2 the bull branches (entry sequence, dash attack, turn
 * triggers). A player that overlaps a catchLeft or catchRight trigger can call GrabBull, which
 * writes the rider state onto the bull's own instance of this class. Three seconds later
 * PlayerCaughtBull scores the catch and detaches the player, and reaching myMaxBullHP ends the
 * round through PlayerWin. Bull attacks switch on trigger objects, and when a player's
 * OnTriggerEnter meets them it calls HitbyBull or HitbyBullBack, which lower myHP. Timed state
 * changes are chained through Invoke with method names as strings, and Update turns the flags
 * isDashNow, isStumbling, isFalling and isCatching into per-frame motion.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using UnityEngine.AI;
using TMPro;

public class AIPlayerManager : MonoBehaviour
{

    /// <summary>
    /// Awake on every instance overwrites this static field, so with several instances in the scene
    /// it holds whichever ran Awake last.
    /// </summary>
    [Tooltip("The local player instance. Use this to know if the local player is represented in the Scene")]
    public static GameObject LocalPlayerInstance;

    public ParticleSystem myDust;
    public ParticleSystem myFallPS;
    public InputManagerScript myIM; 
    public AIGameManager myAIGM;
    public SpriteRenderer myCircleSprite;
    public ParticleSystem myCirclePS;

    public Transform myShootPos;
    public float myBulletSpeed;
    public float myBulletMaxTime;
    public float mySpeedValue;

    public float myMaxSpeed;
   
    public float mySpeed;
    public float turnSpeed;
    public float dashSpeed;
    public float dashTime;
    public float buckTime;
    public bool isDashNow;
    public bool isBuckNow;
   
    public Text myPlayerName;
    public CharacterController myCharacterController;
    public bool isInCatchAreaLeft;
    public bool isInCatchAreaRight;
    public bool isInCatchArea;
    public GameObject myBull;
    public bool isCatching;
    public bool isCatchingLeft;
    public bool isCatchingRight;
    /// <summary>
    /// Selects behaviour: code branches test 1 for player logic and 2 for bull logic.
    /// </summary>
    public int myType;


    public bool isHolding;
    /// <summary>
    /// Yaw before this frame's turn in MovementFn; the difference to the new yaw picks the bull's
    /// turn trigger.
    /// </summary>
    public float prevRotY;
    /// <summary>
    /// Counts moving frames in MovementFn so the turn triggers are only updated on every fifth one.
    /// </summary>
    public int countRot;
    // Animator stuff

    public Animator myAnimator;
    public bool dashing;
    public bool isGettingUp;
    public bool ikActive;
    public Transform rightHandObj;
    public Transform lookObj;

    public bool grabNow;
    public bool isPlayerDown;
    public bool isAttacking;
    public bool isFalling;
    public Vector3 bullHitFace;

    public bool bullHoldingPlayerLeft;
    public bool bullHoldingPlayerRight;
    public bool isBullHoldingPlayer;
    public GameObject bullHoldingPlayer;
    /// <summary>
    /// -1 means no rider. AttachMyself stores the rider's playerStartingPos - 1 here, and
    /// DetachMyself puts -1 back.
    /// </summary>
    public int bullHoldingPlayerID = -1;

    public Transform myMatchTarget;
    public GameObject frontAttackObj;
    public GameObject backAttackObj;
    public Vector3 diffFromBull;
    public SkinnedMeshRenderer mySkinmeshrenderer;
    public GameObject myPlayerAttachingLeft;
    public GameObject myPlayerAttachingRight;
    public bool isEntry;
    public List<int> playersKnockedDown;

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


    // Players Health and Bull Health stuff
    public int myMaxHP;
    /// <summary>
    /// Set to myMaxHP in Awake and lowered by one on each bull hit.
    /// </summary>
    public int myHP;
    public int myMaxBullHP;
    /// <summary>
    /// Counts completed catches; PlayerCaughtBull compares it with myMaxBullHP.
    /// </summary>
    public int myBullHP;
    public Text myHPText;
    public Text myBullHpText;
    public TextMeshProUGUI myBullHpTextMesh;
    /// <summary>
    /// Update reads indices 0 to 2 and HitbyBullBack indexes by the lowered myHP, so the array
    /// needs at least three entries.
    /// </summary>
    public Image[] myHPHearts;

    public bool isGrabMissing;
    /// <summary>
    /// While true, OnTriggerEnter ignores frontAttack and backAttack hits. ResetAttack and
    /// LeaveTheBullNow set it, and DelayPlayerGettingUp clears it two seconds later.
    /// </summary>
    public bool isGodMode;
    public bool isOutOfBounds;

    public GameObject myCanvas;

    public int playersKnockedDownMultiplier = 1;

    public bool isAI;

    private int grabState_right = Animator.StringToHash("Base Layer.Player_Grab_Right");
    private int grabState_left = Animator.StringToHash("Base Layer.Player_Grab_Left");
    
    public void Awake()
    {
   

        // The saved "sfx" preference sets this object's volume, with 1.0 used when the key has
        // never been saved.
        myAudioSource = GetComponent<AudioSource>();
        float curSFXValue = PlayerPrefs.GetFloat("sfx", 1.0f);
        myAudioSource.volume = curSFXValue;

        playersKnockedDown = new List<int>();

        // Health is filled here in Awake from the inspector value, before any Start runs.
        myHP = myMaxHP;
        myBullHP = 0;

        LocalPlayerInstance = this.gameObject;

       
    }

    public void Start()
    {
        playersKnockedDown.Clear();
        // MovementFn and MoveMentTry move at mySpeed, so it starts each match at the maximum.
        mySpeed = myMaxSpeed;

        // The bull's entry sequence ends by starting the game countdown, so the round only begins
        // once a bull instance has started.
        if (myType == 2)
        {
            EntryAnimationsBull();
        }
    }

    void OnAnimatorIK()
    {
        if (myAnimator)
        {

            if (ikActive)
            {
                if (lookObj != null)
                {
                }
            }

            //if the IK is not active, reset the look-at weight
            else
            {
                // A look-at weight of zero turns head look-at off while IK is inactive.
                myAnimator.SetLookAtWeight(0);
            }
        }
    }

    

    /// <summary>
    /// The run trigger is set on every call while the character is able to act, but the looping run
    /// sound only starts on the first call, because isRunning latches until EndAnim clears it.
    /// </summary>
    public void StartAnim()
    {
        if (!isDashNow && !isPlayerDown)
        {
            myAnimator.SetTrigger("run");
            if (!isRunning)
            {
                isRunning = true;
                HitSoundRun();
            }
        }
    }

    public void EntryAnimationsBull()
    {
        StartCoroutine("myEntryStuff");
    }

    public void ShowCanvas()
    {
        myCanvas.SetActive(true);
    }

    public void EntryAnimationsPlayer()
    {
        StartCoroutine("myEntryStuffPlayer");
    }

    /// <summary>
    /// Random.Range with int bounds excludes the maximum, so the intro variant is 1, 2 or 3. It is
    /// applied after one second, and half a second later "start_anim" goes to 4 and the idle
    /// trigger fires.
    /// </summary>
    IEnumerator myEntryStuffPlayer()
    {
        int myRand = Random.Range(1, 4);
        yield return new WaitForSeconds(1f);
        myAnimator.SetInteger("start_anim", myRand);
        yield return new WaitForSeconds(0.5f);
        myAnimator.SetInteger("start_anim", 4);
        myAnimator.SetTrigger("idle");
    }

    /// <summary>
    /// Same timing as the player intro, but it starts the countdown instead of going idle. It is
    /// started by string name, so renaming the method breaks StartCoroutine("myEntryStuff") without
    /// a compile error.
    /// </summary>
    IEnumerator myEntryStuff()
    {
        int myRand = Random.Range(1, 4);
        yield return new WaitForSeconds(1f);
        myAnimator.SetInteger("start_anim", myRand);
        yield return new WaitForSeconds(0.5f);
        myAnimator.SetInteger("start_anim", 4);

        AIGameManager.Instance.StartGameCountDown();
    }

    /// <summary>
    /// Update calls this once when a dash or roll ends. A player still holding the stick
    /// (mySpeedValue above 0) goes back to running, otherwise it idles and clears isRunning so the
    /// next StartAnim restarts the run sound. The bull always clears its action triggers and idles.
    /// </summary>
    public void EndAnim()
    {
        if (myType == 1)
        {
            myAnimator.ResetTrigger("backToIdle");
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
                    StopSoundRun();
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
            StopSoundRun();
            isRunning = false;
        }
       
    }

    /// <summary>
    /// Ends a scored catch: the controller comes back on, the player is unhittable for two seconds,
    /// and DetachMyself drops them at the bull's position with a stumble.
    /// </summary>
    public void LeaveTheBullNow()
    {
        myAnimator.ResetTrigger("grab_left");
        myAnimator.ResetTrigger("grab_right");
        myCharacterController.enabled = true;
        isCatchingLeft = false;
        isCatchingRight = false;
        isGodMode = true;
        Invoke("DelayPlayerGettingUp", 2f);
        DetachMyself();

    }

    /// <summary>
    /// The bull is looked up by tag on every call. A second grab while already catching does
    /// nothing, and a grab needs a catch zone while not down, rolling or getting up.
    /// </summary>
    public void GrabBull()
    {

        myBull = GameObject.FindGameObjectWithTag("Bull");
        if (isCatching)
        {
            return;
        }
        if ((isInCatchAreaRight || isInCatchAreaLeft) && !isPlayerDown && !isDashNow && !isGettingUp)
        {
            // A grab only goes ahead while the bull's bullHoldingPlayer is empty; if another rider
            // is on the bull this call does nothing.
            if (!myBull.GetComponent<AIPlayerManager>().bullHoldingPlayer)
            {
               

                int bullAttached = 0;
                if (myBull.GetComponent<AIPlayerManager>().bullHoldingPlayer)
                {
                    myBull.GetComponent<AIPlayerManager>().DetachThePlayer();
                    bullAttached = 1;
                }
                // The controller stays off until LeaveTheBullNow or ReleaseMeFromBull enable it
                // again, and while it is off MovementFn skips its SimpleMove branch.
                myCharacterController.enabled = false;

                // The bull's position is taken at this object's own height, so LookAt only turns
                // it around the vertical axis.
                Vector3 temp = new Vector3(myBull.transform.position.x, this.transform.position.y,
                 myBull.transform.position.z);

                this.transform.LookAt(temp);

                // Pending triggers are cleared so that a queued run, idle or hit transition cannot
                // fire over the grab animation.
                myAnimator.ResetTrigger("backToIdle");
                myAnimator.ResetTrigger("roll");
                myAnimator.ResetTrigger("run");
                myAnimator.ResetTrigger("hit_front");
                myAnimator.ResetTrigger("idle");

                // When both zone flags are set, the right side wins.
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
                if (isCatchingLeft)
                {
                    // Side 1 is left and 2 is right; for example, starting position 1 stores ID 0
                    // on the bull.
                    AttachMyself(1, AIGameManager.Instance.playerStartingPos - 1);
                }
                else
                {
                    AttachMyself(2, AIGameManager.Instance.playerStartingPos - 1);
                }

                if (bullAttached == 0)
                {
                   
                    int myRand = Random.Range(0, AudioManagerScript.Instance.catchBull.Length);
                    CatchBullCommentary(myRand);
                    HitSoundGrab();

                }
                else
                {

                   
                    int myRand = Random.Range(0, AudioManagerScript.Instance.twoPlayercatch.Length);
                    TwoPlayerCatchCommentary(myRand);
                    HitSoundSecondGrab();

                }

                // The catch is scored after three seconds of riding.
                Invoke("PlayerCaughtBull", 3f);
            }
            
        }
        else if (!isDashNow && !isGettingUp && !isPlayerDown)
        {
            // A grab outside a catch zone by a player free to act plays a whiff animation and has
            // the input manager turn off its catch input.
            isGrabMissing = true;
           myAnimator.SetTrigger("grab_idle");
           myIM.DisableManCatch();
        }
    }

    public void PlayerCaughtBull()
    {
        // The check is for equality, so with myMaxBullHP at 3 the third catch ends the round. The
        // catch is counted before the detach.
        myBullHP++;
        LeaveTheBullNow();
        if (myBullHP == myMaxBullHP)
        {
            var eventData = new Dictionary<string, object>();
            eventData.Add("time", AIGameManager.Instance.currentRoundtime);
            // The analytics event records how far into the round the deciding catch came.
            UnityEngine.Analytics.Analytics.CustomEvent("SinglePlayerLose", eventData);


            // The two-second delay lets the detach stumble play before the end screen.
            Invoke("PlayerWin", 2f);
        }
    }

    /// <summary>
    /// Ends the round: the game manager's repeating "ReduceTime" invoke is cancelled, the game
    /// panel is swapped for the bull win camera and lose panel, and the bull and every object
    /// tagged "Player" are destroyed. Destroy takes effect at the end of the frame, so the loop
    /// finishes even if this object is among them.
    /// </summary>
    public void PlayerWin()
    {
       
        AIGameManager.Instance.CancelInvoke("ReduceTime");
        AIGameManager.Instance.gamePanel.SetActive(false);
        AIGameManager.Instance.bullWinCamera.SetActive(true);
        AIGameManager.Instance.myPlayerObject.GetComponent<AudioSource>().enabled = false;
        PlayerWinSounds();
        AIGameManager.Instance.playerLosePanel.SetActive(true);
        GameObject myBull = GameObject.FindGameObjectWithTag("Bull");
        GameObject[] myPlayers = GameObject.FindGameObjectsWithTag("Player");
        Destroy(myBull);
        foreach (GameObject pl in myPlayers)
        {
            Destroy(pl);
        }

    }

    public void PlayerWinSounds()
    {
        AudioManagerScript.Instance.PlayPlayerVictory();
    }

    /// <summary>
    /// pos indexes playerShirts. Assigning through .material gives the renderer its own material
    /// instance, so the shared material is left unchanged.
    /// </summary>
    public void WinnerCameraFix(int pos)
    {
        if (myType == 1)
        {
         
            SkinnedMeshRenderer mySMR = AIGameManager.Instance.playerWinCamera.GetComponentInChildren<SkinnedMeshRenderer>();
            mySMR.material.mainTexture = AIGameManager.Instance.playerShirts[pos];
            AIGameManager.Instance.playerWinCamera.SetActive(true);

        }
        else if (myType == 2)
        {
           
            AIGameManager.Instance.bullWinCamera.SetActive(true);
        }
    }

    public void ShowPlayerAttachedLeft()
    {
        myPlayerAttachingLeft.SetActive(true);
    }

    public void ShowPlayerAttachedRight()
    {
        myPlayerAttachingRight.SetActive(true);
    }

    public void HidePlayerAttached()
    {
        myPlayerAttachingLeft.SetActive(false);
        myPlayerAttachingRight.SetActive(false);
    }

    /// <summary>
    /// Writes the rider state onto the bull's instance and shows the matching rider model on the
    /// bull. It then hides this player's own mesh, canvas and circle so only the bull's copy is
    /// visible. DetachMyself and ReleaseMeFromBull undo these fields.
    /// </summary>
    public void AttachMyself(int side, int playerPos)
    {
        myBull = GameObject.FindGameObjectWithTag("Bull");
        myBull.GetComponent<AIPlayerManager>().isBullHoldingPlayer = true;
        myBull.GetComponent<AIPlayerManager>().bullHoldingPlayer = this.gameObject;
        myBull.GetComponent<AIPlayerManager>().bullHoldingPlayerID = playerPos;
        if (side == 1)
        {
            myBull.GetComponent<AIPlayerManager>().ShowPlayerAttachedLeft();
            myBull.GetComponent<AIPlayerManager>().bullHoldingPlayerLeft = true;
        }
        else
        {
            myBull.GetComponent<AIPlayerManager>().ShowPlayerAttachedRight();
            myBull.GetComponent<AIPlayerManager>().bullHoldingPlayerRight = true;

        }
        mySkinmeshrenderer.enabled = false;
        HideCanvas();
        HideCircle();
    }

    /// <summary>
    /// Undoes AttachMyself, moves the player to the bull's position and starts a stumble. Update
    /// pushes the player backward while isStumbling is set, and StopStumbling ends this after half
    /// a second.
    /// </summary>
    public void DetachMyself()
    {
        HitSoundStumble();

        myBull = GameObject.FindGameObjectWithTag("Bull");
        ShowCanvas();
        ShowCircle();
        this.transform.position = myBull.transform.position;
        myBull.GetComponent<AIPlayerManager>().isBullHoldingPlayer = false;
        myBull.GetComponent<AIPlayerManager>().bullHoldingPlayer = null;
        myBull.GetComponent<AIPlayerManager>().bullHoldingPlayerID = -1;
        myBull.GetComponent<AIPlayerManager>().bullHoldingPlayerLeft = false;
        myBull.GetComponent<AIPlayerManager>().bullHoldingPlayerRight = false;
        myBull.GetComponent<AIPlayerManager>().HidePlayerAttached();
        this.transform.position = myBull.transform.position;
        isCatching = false;

        myAnimator.SetTrigger("stumble");

        isStumbling = true;

        Invoke("StopStumbling", 0.5f);

        mySkinmeshrenderer.enabled = true;
    }

    public void StopStumbling()
    {
        isStumbling = false;
    }

    public void StopCatching()
    {
        isCatching = false;
    }

  
   
    /// <summary>
    /// Called on the bull's instance; it forwards to the current rider's ReleaseMeFromBull. With no
    /// rider it does nothing.
    /// </summary>
    public void DetachThePlayer()
    {

        

        if (bullHoldingPlayer != null)
        {
            bullHoldingPlayer.GetComponent<AIPlayerManager>().ReleaseMeFromBull();
        }
    }

    /// <summary>
    /// Unlike DetachMyself, this path also clears the grab triggers and side flags, re-enables the
    /// controller and clears isPlayerInBullBucking. isCatching is cleared at once and again by
    /// StopCatching after 1.5 seconds.
    /// </summary>
    public void ReleaseMeFromBull()
    {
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

        this.transform.position = myBull.transform.position;
        myBull.GetComponent<AIPlayerManager>().isBullHoldingPlayer = false;
        myBull.GetComponent<AIPlayerManager>().bullHoldingPlayer = null;
        myBull.GetComponent<AIPlayerManager>().bullHoldingPlayerLeft = false;
        myBull.GetComponent<AIPlayerManager>().bullHoldingPlayerRight = false;
        myBull.GetComponent<AIPlayerManager>().HidePlayerAttached();
        this.transform.position = myBull.transform.position;
        isPlayerInBullBucking = false;

        myAnimator.SetTrigger("stumble");

        isStumbling = true;

        Invoke("StopCatching", 1.5f);
        mySkinmeshrenderer.enabled = true;

    }

    /// <summary>
    /// Reads the cross-platform stick, steers toward it and moves forward. Input of magnitude 0.1
    /// or less is a dead zone that neither turns nor moves the character.
    /// </summary>
    public void MovementFn()
    {
        Vector2 inputVector = Vector2.zero;
        {
            inputVector = new Vector2(
                                CrossPlatformInputManager.GetAxis("Horizontal"),
                                CrossPlatformInputManager.GetAxis("Vertical"));

            
            mySpeedValue = inputVector.magnitude;
            float targetAngle = 0;

          

            if (mySpeedValue > 0.1)
            {
                if (inputVector.x < 0)
                {
                    // Atan2(x, y) gives the heading clockwise from forward. For input (-1, 0) it
                    // is -90, and 360 - (-90 * -1) = 270, so left input maps into 180 to 360
                    // instead of a negative angle.
                    targetAngle = 360f - (Mathf.Atan2(inputVector.x, inputVector.y) * Mathf.Rad2Deg * -1);
                }
                else
                {
                    // Input (1, 0) gives 90 and input (0, 1) gives 0.
                    targetAngle = Mathf.Atan2(inputVector.x, inputVector.y) * Mathf.Rad2Deg;
                }

                // Steering and movement also wait on the game manager's canPlayerMove, which stays
                // false until the round starts.
                if (!isDashNow && !isGettingUp && !isPlayerDown && !isCatching && myAIGM.canPlayerMove)
                {
                    print("running");
                    Quaternion myQuat = Quaternion.Euler(0, targetAngle, 0);
                    prevRotY = this.transform.rotation.eulerAngles.y;
               
                    // Slerp covers a fixed fraction of the remaining angle each frame. With
                    // turnSpeed 5 at 60 frames per second that is about 0.083, so the turn eases
                    // in instead of turning at a constant rate.
                    this.transform.rotation = Quaternion.Slerp(this.transform.rotation, myQuat, turnSpeed * Time.deltaTime);
                    // rotDiff is the change in yaw this frame. Crossing 0/360 makes it jump by
                    // about 360, so its sign is unreliable for that frame.
                    float rotDiff = prevRotY - this.transform.rotation.eulerAngles.y;
                    countRot++;
                    // A bull carrying a rider only plays turn animations, and player movement
                    // below excludes it, so it turns in place.
                    if (isBullHoldingPlayer && myType == 2)
                    {
                        if (countRot % 5 == 0)
                        {
                            
                            // A falling yaw gives a positive rotDiff; for example, from 90 to 85
                            // gives 5 and selects turn_left.
                            if (rotDiff > 0)
                            {
                                myAnimator.ResetTrigger("turn_right");
                                myAnimator.SetTrigger("turn_left");
                                if(rotDiff < 5f)
                                {
                                    print("DIRECTION LEFT " + rotDiff);
                                }
                               
                            }
                            else
                            {
                                if(rotDiff < -1f)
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
                        // SimpleMove takes a speed in units per second and applies gravity itself,
                        // so no deltaTime is multiplied in here.
                        if ((myType == 1 && !isGettingUp) || (myType == 2 && !isBullHoldingPlayer))
                        {
                            Vector3 simpleVector = this.transform.TransformDirection(Vector3.forward);
                            myCharacterController.SimpleMove(simpleVector * mySpeed);
                        }
                    }
                }
            }
           
        }
    }

  

    /// <summary>
    /// Every sound method shares one AudioSource and stops it first, so a new effect cuts off
    /// whatever was playing, including the looping run or dash sound.
    /// </summary>
    public void HitSoundSecondGrab()
    {

        myAudioSource.Stop();
        myAudioSource.clip = counterGrabSound;
        myAudioSource.loop = false;
        myAudioSource.Play();

    }

    public void HitSoundStumble()
    {

        myAudioSource.Stop();
        myAudioSource.clip = stumbleSound;
        myAudioSource.loop = false;
        myAudioSource.Play();

    }

    public void HitSoundRoll()
    {

        myAudioSource.Stop();
        myAudioSource.clip = playerRollSound;
        myAudioSource.loop = false;
        myAudioSource.Play();

    }

    public void HitSoundGrab()
    {

        myAudioSource.Stop();
        myAudioSource.clip = grabSound;
        myAudioSource.loop = false;
        myAudioSource.Play();


    }
    /// <summary>
    /// Hit sounds also restart the fall particle system so the burst replays from the start.
    /// </summary>
    public void HitSoundBackHit()
    {
        myAudioSource.Stop();
        myAudioSource.clip = BackHitSound;
        myAudioSource.loop = false;
        myAudioSource.Play();
        myFallPS.Stop();
        myFallPS.Play();
    }

    /// <summary>
    /// option must be a valid index into HitSounds; callers pick it with Random.Range over the
    /// array length.
    /// </summary>
    public void HitSoundPlay(int option)
    {
        myAudioSource.Stop();
        myAudioSource.clip = HitSounds[option];
        myAudioSource.loop = false;
        myAudioSource.Play();
        myFallPS.Stop();
        myFallPS.Play();

    }

    public void HitSoundPlayEliminate(int option)
    {
        myAudioSource.Stop();
        myAudioSource.clip = HitEliminateSounds[option];
        myAudioSource.loop = false;
        myAudioSource.Play();
        myFallPS.Stop();
        myFallPS.Play();
    }

    public void HitSoundPlayBullAttack(int option)
    {
        myAudioSource.Stop();
        myAudioSource.clip = bullAttackSound[option];
        myAudioSource.loop = false;
        myAudioSource.Play();

    }

    /// <summary>
    /// Running sets dust emission to 100 per second and loops the clip; a dash uses 200, and both
    /// stop methods set it to 0.
    /// </summary>
    public void HitSoundRun()
    {

        if (myDust)
        {
            ParticleSystem.EmissionModule em = myDust.emission;
            em.rateOverTime = 100;
        }

        myAudioSource.Stop();
        myAudioSource.clip = runningSound;
        myAudioSource.loop = true;
        myAudioSource.Play();
    }

    public void HitSoundDash()
    {
        if (myDust)
        {
            ParticleSystem.EmissionModule em = myDust.emission;
            em.rateOverTime = 200;
        }
        myAudioSource.Stop();
        myAudioSource.clip = DashSound;
        myAudioSource.loop = true;
        myAudioSource.Play();
    }

    public void StopSoundDash()
    {
        if (myDust)
        {
            ParticleSystem.EmissionModule em = myDust.emission;
            em.rateOverTime = 0;
        }
        myAudioSource.Stop();
    }

    public void StopSoundRun()
    {
        if (myDust)
        {
            ParticleSystem.EmissionModule em = myDust.emission;
            em.rateOverTime = 0;
        }
        myAudioSource.Stop();
    }

    /// <summary>
    /// The commentary methods pass an index that callers draw from the matching array length on
    /// AudioManagerScript.
    /// </summary>
    public void HitCommentary(int option)
    {
       AudioManagerScript.Instance.PlayBullHit(option);

    }

    public void EliminateCommentary(int option)
    {
        AudioManagerScript.Instance.PlayPlayerEliminate(option);
    }

    public void CatchBullCommentary(int option)
    {
        AudioManagerScript.Instance.PlayCatchBull(option);
    }

    public void TwoPlayerCatchCommentary(int option)
    {
        AudioManagerScript.Instance.PlayTwoPlayerCatch(option);
    }

    /// <summary>
    /// Scheduled by FrontAttackBull half a second after the shake starts; it lets the camera follow
    /// again and turns the shake off.
    /// </summary>
    public void SwitchOnCamBack()
    {

        AIGameManager.Instance.myCam.canFollow = true;
        AIGameManager.Instance.myCamShake.enabled = false;

    }

    /// <summary>
    /// bullHitFace is the bull's facing. While isFalling is set, Update slides the player along it
    /// at 15 units per second, and FallReset stops this after 0.5 seconds, about 7.5 units.
    /// </summary>
    public void HitbyBull()
    {
        print("hit by bull");
        myBull = GameObject.FindGameObjectWithTag("Bull");
        bullHitFace = myBull.transform.forward;
        isFalling = true;
        myAnimator.ResetTrigger("backToIdle");
        myAnimator.ResetTrigger("idle");
        myAnimator.ResetTrigger("run");

        // Hearts are not changed here; Update hides every heart at an index of myHP or above on
        // the next frame.
        myHP--;
        isPlayerDown = true;
       myCharacterController.enabled = false;
        Invoke("FallReset", 0.5f );
        if (myHP > 0)
        {
            // Random.Range(1, 3) returns 1 or 2, picking one of the two hit animations.
            int hitType = Random.Range(1, 3);
            if (hitType == 1)
            {
                myAnimator.SetTrigger("hit1");
            }
            else
            {
                myAnimator.SetTrigger("hit2");
            }

            int myRand = Random.Range(0, HitSounds.Length);
            HitSoundPlay(myRand);

            int myRandCommentary= Random.Range(0, AudioManagerScript.Instance.bullHit.Length);
            HitCommentary(myRandCommentary);

            // Timeline for a hit that leaves HP: slide ends at 0.5 s, backToIdle fires at 2 s, and
            // movement and vulnerability return at 4 s through ResetAttack's own two-second
            // invokes.
            Invoke("CallReset", 2f);
        }
        else
        {
            // At zero HP no reset is scheduled, so the player stays down with its controller off,
            // and the game manager's kill count goes up.
            myAnimator.SetTrigger("hit_front");
            int myRand = Random.Range(0, HitEliminateSounds.Length);
            HitSoundPlayEliminate(myRand);
            int myRandCommentary = Random.Range(0, AudioManagerScript.Instance.playerEliminate.Length);
            EliminateCommentary(myRandCommentary);
            AIGameManager.Instance.playerKilled +=1;
        }
    }

    public void HitbyBullBack()
    {
        print("hit by bull buck");
        myBull = GameObject.FindGameObjectWithTag("Bull");
        // A back hit pushes the player opposite the bull's facing, out behind it.
        bullHitFace = -myBull.transform.forward;
        isFalling = true;
        myAnimator.ResetTrigger("backToIdle");
        myAnimator.ResetTrigger("idle");
        myAnimator.ResetTrigger("run");

        myHP--;
        // The heart is hidden right away, indexed by the lowered HP; going from 3 to 2 hides index
        // 2.
        myHPHearts[myHP].enabled = false;
        isPlayerDown = true;
        myCharacterController.enabled = false;
        Invoke("FallReset", 0.5f);
        if (myHP > 0)
        {
            myAnimator.SetTrigger("hit_back");
            HitSoundBackHit();
            int myRandCommentary = Random.Range(0, AudioManagerScript.Instance.bullHit.Length);
            HitCommentary(myRandCommentary);
            Invoke("CallReset", 2f);
        }
        else
        {
            myAnimator.SetTrigger("hit_front");
            int myRand = Random.Range(0, HitEliminateSounds.Length);
            HitSoundPlayEliminate(myRand);
            int myRandCommentary = Random.Range(0, AudioManagerScript.Instance.playerEliminate.Length);
            EliminateCommentary(myRandCommentary);
            AIGameManager.Instance.playerKilled +=1;
        }
    }

    public void FallReset()
    {
        isFalling = false;
    }


    public void CallReset()
    {
        ResetAttack();
        
    }

    /// <summary>
    /// Gets the player up: the controller comes back on at once, but isPlayerDown stays set and
    /// isGodMode keeps hits off for two more seconds.
    /// </summary>
    public void ResetAttack()
    {
        myAnimator.ResetTrigger("hit_front");
        
        myAnimator.SetTrigger("backToIdle");
        myCharacterController.enabled = true;
        Invoke("StartRunNow", 2f);
        isGodMode = true;
        Invoke("DelayPlayerGettingUp", 2f);

    }

    void StartRunNow()
    {
        isPlayerDown = false;
    }

    void DelayPlayerGettingUp()
    {
        isGodMode = false;
    }

    /// <summary>
    /// Marks the player as riding a bucking bull; StopBuckingStaminaDecrease and ReleaseMeFromBull
    /// clear it.
    /// </summary>
    public void StartBuckingStaminaDecrease()
    {
        
        isPlayerInBullBucking = true;
    }


    public void StopBuckingStaminaDecrease()
    {
        isPlayerInBullBucking = false;
    }

    /// <summary>
    /// Per-frame motion comes from state flags set elsewhere; several blocks can move the same
    /// object in one frame.
    /// </summary>
    public void Update()
    {
        // Pressing E replays the bull entry sequence, which starts the countdown again, only until
        // the round has started.
        if(Input.GetKeyDown(KeyCode.E) && myType == 2 && !AIGameManager.Instance.canPlayerMove)
        {
            StartCoroutine("myEntryStuff");
        }

        


        // dashing follows isDashNow while not catching. The frame after isDashNow drops, the else
        // branch runs EndAnim once. OnTriggerEnter also reads dashing to make a rolling player
        // immune to hits.
        if (isDashNow && !isCatching)
        {
            Vector3 forward = this.transform.TransformDirection(Vector3.forward);
            myCharacterController.SimpleMove(forward * dashSpeed);
            dashing = true;
        }
        else if (dashing)
        {
            dashing = false;
            EndAnim();
        }


        if (isStumbling)
        {
            print("hello stumbling");
            Vector3 forward = this.transform.TransformDirection(-Vector3.forward);
            // A stumble moves backward at two-thirds of dash speed; dashSpeed 12 gives 8 units per
            // second.
            myCharacterController.SimpleMove(forward * dashSpeed / 1.5f);
        }


        if (isFalling)
        {
            // The fall moves the transform directly in world space, which works because HitbyBull
            // and HitbyBullBack have disabled the controller.
            this.transform.Translate(bullHitFace  * 15f * Time.deltaTime,Space.World);
        }

        if(isEntry && myType == 2)
        {
            Vector3 forward = this.transform.TransformDirection(Vector3.forward);
            myCharacterController.SimpleMove(forward * dashSpeed);
        }

        // While catching, the player is pinned to the bull every frame, so myBull must still refer
        // to the bull here.
        if (isCatching)
        {
          this.transform.position = myBull.transform.position;
        }

        if (myType == 1)
        {
            myBullHpText.text = myBullHP.ToString();
            myBullHpTextMesh.text = myBullHP.ToString();

            // Only the first three hearts are checked, and each one at or above the current HP is
            // hidden.
            for (int i = 0; i < 3; i++)
            {
                if (i >= myHP)
                {
                    myHPHearts[i].enabled = false;
                }
            }
            

        }


    }

    /// <summary>
    /// Same turn as MovementFn but without input or state checks; the caller supplies the target
    /// yaw in degrees.
    /// </summary>
    public void RotateTry(float myDirection)
    {
        Quaternion myQuat = Quaternion.Euler(0, myDirection, 0);
        this.transform.rotation = Quaternion.Slerp(this.transform.rotation, myQuat, turnSpeed * Time.deltaTime);
    }

    /// <summary>
    /// Moves forward at mySpeed without the state checks in MovementFn.
    /// </summary>
    public void MoveMentTry()
    {
        Vector3 forward = this.transform.TransformDirection(Vector3.forward);
        myCharacterController.SimpleMove(forward * mySpeed);
    }

    public void BullAttackNow()
    {
       
            // Random.Range(1, 4) returns 1, 2 or 3, one for each attack trigger.
            int attackType = Random.Range(1, 4); 
            FrontAttackBull2(attackType);
        
    }

    /// <summary>
    /// The front hitbox stays on for dashTime, the same delay DashNow gives DashOver, so the hitbox
    /// and the dash end together.
    /// </summary>
    public void DashAttackNow()
    {

        frontAttackObj.SetActive(true);
        Invoke("FinishDashAttack", dashTime);

    }

    public void FinishDashAttack()
    {
        frontAttackObj.SetActive(false);
    }

    public void FrontAttackBull2(int attackType)
    {
        int myRand = Random.Range(0, bullAttackSound.Length);
        HitSoundPlayBullAttack(myRand);

        
        // Layer 1 is weighted fully in for the attack, and FinishAttacking2 sets it back to 0.
        myAnimator.SetLayerWeight(1, 1f);
        if (attackType == 1)
        {
            myAnimator.SetTrigger("attack");
        }
        if(attackType == 2)
        {
            myAnimator.SetTrigger("attack2");
        }
        if (attackType == 3)
        {
            myAnimator.SetTrigger("attack3");
        }
        isAttacking = true;
       
        frontAttackObj.SetActive(true);
        // The hitbox and attack state last one second. Afterward the run loop is restarted if the
        // bull was running, because the attack sound stopped it.
        Invoke("FinishAttacking2", 1f);
    }

    public void FinishAttacking2()
    {
        myAnimator.SetLayerWeight(1, 0f);
        isAttacking = false;
        frontAttackObj.SetActive(false);
        if (isRunning)
        {
            HitSoundRun();
        }
    }

    /// <summary>
    /// Stops the camera follow and runs a 0.1-second shake; SwitchOnCamBack restores the follow
    /// after half a second.
    /// </summary>
    public void FrontAttackBull( int playerPos)
    {
        
        AIGameManager.Instance.myCam.StopFollowing();
        AIGameManager.Instance.myCamShake.enabled = true;
        AIGameManager.Instance.myCamShake.shakeDuration = 0.1f;
        Invoke("SwitchOnCamBack", 0.5f);

  
    }

    public void HideCanvas()
    {
        myCanvas.SetActive(false);
    }

    public void HideCircle()
    {
        myCirclePS.gameObject.SetActive(false);
    }

    public void ShowCircle()
    {
        myCirclePS.gameObject.SetActive(true);
    }

    /// <summary>
    /// Marks the bull as attacking for one second; FinishAttacking also sets layer 1's weight to 0.
    /// </summary>
    public void BackAttackBull()
    {

        isAttacking = true;

        myAnimator.SetTrigger("back_attack");

        
        Invoke("FinishAttacking", 1f);

       

    }

    public void FinishAttacking()
    {
        myAnimator.SetLayerWeight(1, 0f);
        isAttacking = false;

    }

    private void OnTriggerEnter(Collider other)
    {
        // Catch-zone and hit handling only apply to players that are not already down.
        if (myType == 1 && !isPlayerDown)
        {
            if (other.tag == "catchRight")
            {
                isInCatchAreaRight = true;

                // Entering either catch zone turns off the bull's back-attack hitbox, so a player
                // standing beside the bull cannot also be back-hit. OnTriggerExit turns it back
                // on.
                other.transform.parent.GetComponent<AIPlayerManager>().backAttackObj.SetActive(false);
            }
            if (other.tag == "catchLeft")
            {
                isInCatchAreaLeft = true;

                other.transform.parent.GetComponent<AIPlayerManager>().backAttackObj.SetActive(false);

            }
            if (other.tag == "frontAttack")
            {
                if (!isCatching && !dashing && !isGodMode)
                {
                    HitbyBull();
                }

            }
            if (other.tag == "backAttack" && !isCatching && !dashing && !isGodMode)
            {
                // The bull that owns the back hitbox plays its back attack while the player takes
                // the hit.
                other.transform.parent.GetComponent<AIPlayerManager>().BackAttackBull();
                HitbyBullBack();
            }
        }

        // This check does not depend on isPlayerDown. It moves the player to a fixed x/z point at
        // their current height and clears both catch flags.
        if (myType == 1 && other.tag == "Boundary")
        {
            print("OUT OF BOUNDS TRUE NOW!!"+this.gameObject.name);
            this.transform.position = new Vector3(-8.83f, transform.position.y, 35.56f);
            isInCatchAreaLeft = false;
            isInCatchAreaRight = false;
        }
    }

    void OnTriggerExit(Collider other)
    {
        // Contains("catch") matches both catchLeft and catchRight. Leaving either zone clears both
        // flags, even if the other zone still overlaps.
        if (myType == 1 && other.tag.Contains("catch"))
        {
           
            other.transform.parent.GetComponent<AIPlayerManager>().backAttackObj.SetActive(true);
            isInCatchAreaLeft = false;
            isInCatchAreaRight = false;
            myBull = null;

        }
    }

   

    /// <summary>
    /// Ends the bull's dash by stopping the dash sound and dust, while EvadeOver ends a player's
    /// roll and restarts the run loop if the player was running.
    /// </summary>
    public void DashOver()
    {
        isDashNow = false;
        StopSoundDash();
    }

    public void EvadeOver()
    {
        isDashNow = false;
        if (isRunning)
        {
            HitSoundRun();
        }
    }

    /// <summary>
    /// Clears isGettingUp, which blocks grabbing, steering and movement in MovementFn while set.
    /// </summary>
    public void GotUpPlayer()
    {
        isGettingUp = false;
    }

    /// <summary>
    /// Both branches set isDashNow, so Update drives the character forward at dashSpeed until the
    /// invoke after dashTime clears it; dashSpeed 10 for 0.5 seconds covers about 5 units. The bull
    /// also turns on its front hitbox for the whole dash.
    /// </summary>
    public void DashNow()
    {

        if (myType == 2)
        {
            DashAttackNow();
            HitSoundDash();
            isDashNow = true;
            myAnimator.ResetTrigger("idle");
            myAnimator.SetTrigger("dash");
            Invoke("DashOver", dashTime);


        }
        else
        {
            HitSoundRoll();
            isDashNow = true;
            myAnimator.ResetTrigger("idle");
            myAnimator.SetTrigger("roll");
            Invoke("EvadeOver", dashTime);
        }
    }
}
