/*
 * Debug script that logs each frame whether IsVisibleFrom reports this object's renderer as seen
 * by the main camera. When it does not, the script prints which side mySphere lies on, choosing
 * the axis with the larger offset.
 */
using UnityEngine;

public class testTriggerScript : MonoBehaviour {

	public Transform mySphere;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if (GetComponent<Renderer>().IsVisibleFrom(Camera.main) == true) {
			Debug.Log ("Visible");
		} else {
			Debug.Log ("Not visible");

			var dir = mySphere.position - transform.position;
			// Ties go to the x axis: for example, dir (3, 0, -3) prints "in LEFT".
			if (Mathf.Abs (dir.x) >= Mathf.Abs (dir.z)) {
				if (dir.x > 0) {
					print ("in LEFT");
				} else {
					print ("in RIGHT");
				}
			} else {
				if (dir.z > 0) {
					print ("in BOTTOM");
				} else {
					print ("in TOP");
				}
			}
		}
	}

	void OnTriggerEnter(Collider other){
		print ("Enter tirgger");
	}
}
