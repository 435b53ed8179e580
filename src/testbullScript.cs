/*
 * On start, runs the bull's entry sequence. Three times, a coroutine sets the Animator's
 * start_anim integer to a random value and resets it to 4 half a second later. It then fires the
 * idle trigger.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class testbullScript : MonoBehaviour {

	public Animator myAnimator;

	void Start () {

		EntryAnimationsBull ();
	}

	void Update () {
		
	}


	public void EntryAnimationsBull(){
		// Started by name, so StopCoroutine("myEntryStuff") can stop it.
		StartCoroutine ("myEntryStuff");
	}
	/// <summary>
	/// The whole run takes 11 seconds: 1 + 0.5, then two rounds of 2.5 + 0.5, then 2.5 + 1.0 before
	/// idle.
	/// </summary>
	IEnumerator myEntryStuff(){
		// The integer overload of Random.Range excludes the max, so myRand is 1, 2 or 3.
		int myRand = Random.Range (1, 4);

		yield return new WaitForSeconds (1.0f);
		myAnimator.SetInteger ("start_anim", myRand);
		yield return new WaitForSeconds (0.5f);
		myAnimator.SetInteger ("start_anim", 4);
		myRand = Random.Range (1, 4);

		yield return new WaitForSeconds (2.5f);
		myAnimator.SetInteger ("start_anim", myRand);
		yield return new WaitForSeconds (0.5f);
		myAnimator.SetInteger ("start_anim", 4);
		myRand = Random.Range (1, 4);

		yield return new WaitForSeconds (2.5f);
		myAnimator.SetInteger ("start_anim", myRand);
		yield return new WaitForSeconds (0.5f);
		myAnimator.SetInteger ("start_anim", 4);

		yield return new WaitForSeconds (2.5f);
		yield return new WaitForSeconds (1.0f);
		myAnimator.SetTrigger ("idle");
	}
}
