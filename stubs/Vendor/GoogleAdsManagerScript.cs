// Stand-in for the ad service's interstitial manager: no ads are fetched or shown; showing one
// prints that an interstitial was shown. It lives on a persistent object of baseScene.
using UnityEngine;

public class GoogleAdsManagerScript : MonoBehaviour
{
	public static GoogleAdsManagerScript Instance;

	void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	public void ShowInterstitial()
	{
		Debug.Log("[ad] interstitial shown");
	}
}
