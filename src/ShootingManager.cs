using UnityEngine;

/// <summary>
/// Holds bullet prefab, speed, lifetime and spawn point settings for shooting.
/// </summary>
public class ShootingManager : Photon.PunBehaviour {

	public GameObject myBullet;
	public float myBulletSpeed;
	public float myBulletMaxTime;	//This value indicates how long the bullet will last for, in a case where it doesn't hit anything.

	public Transform myShootPos;

	void Start () {
		
	}
	
	void Update () {
	}

	public void ShootBullet(){
	}
}
