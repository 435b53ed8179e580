using UnityEngine;

/// <summary>
/// While enabled, jitters the camera around where it was for shakeDuration seconds, then puts it back.
/// </summary>
public class CameraShakes : MonoBehaviour
{
	public float shakeDuration;
	public float shakeAmount = 0.3f;

	Vector3 originalPos;
	bool isShaking;

	void Update()
	{
		if (shakeDuration > 0)
		{
			if (!isShaking)
			{
				originalPos = transform.position;
				isShaking = true;
			}
			transform.position = originalPos + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * shakeAmount;
			shakeDuration -= Time.deltaTime;
		}
		else if (isShaking)
		{
			isShaking = false;
			transform.position = originalPos;
		}
	}
}
