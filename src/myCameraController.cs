using UnityEngine;

/// <summary>
/// Follows a character with a fixed offset. StopFollowing lets a shake move the camera;
/// SwitchOnCamBack turns following back on.
/// </summary>
public class myCameraController : MonoBehaviour
{
	public GameObject player;
	public bool canFollow;
	public Vector3 offset = new Vector3(0f, 14f, -10f);

	public void Setup(GameObject target)
	{
		player = target;
		canFollow = true;
	}

	public void StopFollowing()
	{
		canFollow = false;
	}

	void LateUpdate()
	{
		if (canFollow && player)
		{
			transform.position = player.transform.position + offset;
		}
	}
}
