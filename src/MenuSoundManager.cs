/*
 * Keeps one background-music AudioSource alive across scene loads: the first instance becomes
 * Instance, later copies are destroyed, and volume comes from saved "bgm".
 */
using UnityEngine;

public class MenuSoundManager : MonoBehaviour
{
	public AudioSource myAS;
	public static MenuSoundManager Instance;

	void Start()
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
		myAS = GetComponent<AudioSource>();
		float bgm = PlayerPrefs.GetFloat("bgm", 1);
		myAS.volume = bgm;
	}
	void Update()
	{

	}
}
