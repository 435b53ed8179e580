/*
 * Steers a NavMesh agent toward the object tagged "Bull" once gameStarted is set. It halts the
 * agent while AIPlayerManager reports the player down, and it calls GrabBull when a catch trigger
 * is touched, at most once per six-second cooldown. Start caches the components and the target
 * that Update and OnTriggerEnter use.
 */
using UnityEngine;
using UnityEngine.AI;

public class PlayerAIScript : MonoBehaviour
{

    public bool canFollow;
    NavMeshAgent agent;
    public Transform target;

    /// <summary>
    /// Last position handed to the agent, compared against the bull each frame.
    /// </summary>
    Vector3 destination;
    public Animator myAnimator;
    public AIPlayerManager myCharManager;
   
    public bool gameStarted; 
    public bool canCatch = true;

    void Start()
    {
        agent = GetComponent<NavMeshAgent>();
        destination = agent.destination;
        myAnimator = GetComponent<Animator>();
        myCharManager = GetComponent<AIPlayerManager>();
        target = GameObject.FindGameObjectWithTag("Bull").transform;


    }


    void Update()
    {
        if(gameStarted)
        {
            if (myCharManager.isPlayerDown)
            {
                canFollow = false;

                agent.isStopped = true; 
            }
            else
            {
                canFollow = true;
                agent.isStopped = false;
            }

            if (canFollow)
            {
                // Repath only after the bull drifts over one unit from that position, e.g. 0.8
                // units keeps the old path.
                if (Vector3.Distance(destination, target.position) > 1f)
                {

                    destination = target.position;
                    agent.destination = destination;
                }
                // Chooses run or idle every frame from the agent's actual speed.
                if (agent.velocity.magnitude > 0)
                {
                    myAnimator.SetTrigger("run");
                }
                else
                {
                    myAnimator.SetTrigger("idle");

                }

            }
            else
            {
                agent.isStopped = true;

            }
        }

    }

    public void SwitchOnCatch()
    {
        canCatch = true;
    }

    private void OnTriggerEnter(Collider other)
    {
        if(gameStarted)
        {
            if (other.tag == "catchRight" && canCatch)
            {
                // Cleared before GrabBull so further trigger entries are ignored until
                // SwitchOnCatch runs six seconds later.
                canCatch = false;
                myCharManager.GrabBull();
                Invoke("SwitchOnCatch", 6f);

            }
            if (other.tag == "catchLeft" && canCatch)
            {
                canCatch = false;
                myCharManager.GrabBull();

                Invoke("SwitchOnCatch", 6f);

            }
        }

    }
}
