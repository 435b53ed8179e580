using UnityEngine;

/// <summary>
/// Drives the local character: its movement every frame and its actions from the on-screen buttons.
/// Online it drives myPM (set by myGameManager when the character spawns); in the single player scene
/// it drives the bull's AIPlayerManager, myAIPM, which the scene sets.
/// </summary>
public class InputManagerScript : MonoBehaviour
{
	public MovementManager myMMS;
	public ShootingManager mySM;
	public myPlayerManager myPM;
	public AIPlayerManager myAIPM;
	public Transform testTN;

	// The catch buttons of both control layouts; a missed grab switches them off for a moment.
	public GameObject[] catchButtons;
	public float catchDisableTime = 1f;

	void Update()
	{
		if (myPM)
		{
			myPM.MovementFn();
		}
		else if (myAIPM)
		{
			myAIPM.MovementFn();
		}
	}

	public void AttackPressed()
	{
		if (myPM)
		{
			myPM.BullAttackNow();
		}
		else if (myAIPM)
		{
			myAIPM.BullAttackNow();
		}
	}

	// The bull's dash, or the player's roll.
	public void DashPressed()
	{
		if (myPM)
		{
			myPM.DashNow();
		}
		else if (myAIPM)
		{
			myAIPM.DashNow();
		}
	}

	public void CatchPressed()
	{
		if (myPM)
		{
			myPM.GrabBull();
		}
	}

	// Bucking needs a rider on the bull.
	public void BuckPressed()
	{
		if (myPM && myPM.bullHoldingPlayer)
		{
			myPM.BuckNow();
		}
	}

	public void DisableManCatch()
	{
		foreach (GameObject button in catchButtons)
		{
			button.SetActive(false);
		}
		Invoke("EnableManCatch", catchDisableTime);
	}

	void EnableManCatch()
	{
		foreach (GameObject button in catchButtons)
		{
			button.SetActive(true);
		}
	}
}
