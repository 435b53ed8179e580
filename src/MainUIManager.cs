/*
 * Drives the main menu scene. Start restores saved coins, audio, control and volume settings from
 * PlayerPrefs into the UI. It then reads and clears one-shot flags that decide which panels open.
 * Button and toggle handlers write changes straight back to PlayerPrefs or load another scene. The
 * static myAS source plays the click sound at the saved sfx volume. Background music volume goes
 * through the persistent MenuSoundManager instance.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainUIManager : MonoBehaviour
{
	/// <summary>
	/// Static, so the click source assigned in Start is shared by every handler and any other code
	/// that reads MainUIManager.myAS.
	/// </summary>
	public static AudioSource myAS;
	public Text goldCoins;

	public GameObject basePanel;
	public GameObject settingPanel;
	public GameObject leftPanel;
	public GameObject howToPlayPanel;
	public Toggle audioToggle;
	public Toggle leftCtrToggle;
	public Toggle rightCtrToggle;
	public GameObject quitPanel;
	public GameObject noInternetPanel;
	public Slider bgmSlider;
	public Slider sfxSlider;
	public Text versionText;
	/// <summary>
	/// Stays false until Start has assigned the toggles, so toggle handlers triggered by that setup
	/// play no click sound.
	/// </summary>
	bool isStarted;

	public GameObject loadingPanel;
	public GameObject loadingText;
	/// <summary>
	/// Tracks whether loadingText is currently shown; BlinkLoading flips it on each call.
	/// </summary>
	bool isLoadingON = true;

	public GameObject singleplayerhelpPanel;
	public GameObject multiplayerhelpPanel;
	public GameObject rateusPanel;

	void Start()
	{
		Debug.Log("Application Version : " + Application.version);
		versionText.text = Application.version;

		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Time.timeScale = 1;
		myAS = GetComponent<AudioSource>();
		int goldcoins = PlayerPrefs.GetInt("goldcoins", 0);
		goldCoins.text = goldcoins.ToString();
		// Audio settings
		int aud = PlayerPrefs.GetInt("audio", 1);
		// Any stored value other than 1 counts as audio off.
		if (aud == 1)
		{
			audioToggle.isOn = true;
		}
		else
		{
			audioToggle.isOn = false;
		}
		// Controls settings
		leftCtrToggle.isOn = false;
		rightCtrToggle.isOn = false;
		int ctrtype = PlayerPrefs.GetInt("ctr_type", 1);
		if (ctrtype == 1)
		{
			leftCtrToggle.isOn = true;
		}
		else
		{
			rightCtrToggle.isOn = true;
		}

		// A one-shot flag: the interstitial shows once and the flag is reset to 0.
		if (PlayerPrefs.GetInt("singleplayer", 0) == 1)
		{
			GoogleAdsManagerScript.Instance.ShowInterstitial();
			PlayerPrefs.SetInt("singleplayer", 0);
		}
		PlayerPrefs.SetInt("show_ads", 0);
		basePanel.SetActive(true);
		leftPanel.SetActive(true);
		howToPlayPanel.SetActive(false);
		if (PlayerPrefs.GetInt("no_internet", 0) == 1)
		{
			noInternetPanel.SetActive(true);
			PlayerPrefs.SetInt("no_internet", 0);
		}

		// Sound
		float sfx = PlayerPrefs.GetFloat("sfx", 1);
		bgmSlider.value = PlayerPrefs.GetFloat("bgm", 1);
		sfxSlider.value = sfx;
		// MenuSoundManager.Instance must already be assigned when this runs, or this line throws.
		MenuSoundManager.Instance.myAS.volume = PlayerPrefs.GetFloat("bgm", 1);
		myAS.volume = sfx;
		isStarted = true;
		// Rate us
		if (PlayerPrefs.GetInt("rateus", 0) == 1)
		{
			rateusPanel.SetActive(true);
			PlayerPrefs.SetInt("rateus", 2);
		}
		// Load Instructions
		if (PlayerPrefs.GetInt("instructions", 0) == 1)
		{
			basePanel.SetActive(false);
			settingPanel.SetActive(true);
			PlayerPrefs.SetInt("instructions", 0);
		}
		PlayerPrefs.SetInt("onlinesceneloaded", 0);
	}

	public void OpenVideo()
	{
		Application.OpenURL("https://www.youtube.com/watch?v=upaygtaWaNc");
	}
	public void CloseRateUs()
	{
		myAS.Play();
		rateusPanel.SetActive(false);
	}
	public void RateUsClicked()
	{
		CloseRateUs();
		myAS.Play();
		// Rate us onelink
		Application.OpenURL("http://onelink.to/jallikattugame");
	}
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			QuitPanelOpen();
		}
	}
	public void OpenSinglePlayerHelp()
	{
		singleplayerhelpPanel.SetActive(true);
	}
	public void CloseSinglePlayerHelp()
	{
		singleplayerhelpPanel.SetActive(false);
	}
	public void OpenMultiPlayerHelp()
	{
		multiplayerhelpPanel.SetActive(true);
	}
	public void CloseMultiPlayerHelp()
	{
		multiplayerhelpPanel.SetActive(false);
	}
	public void LetsPlay()
	{
		myAS.Play();
		SceneManager.LoadScene("newCS2");
	}
	public void single_player_btn_click()
	{
		myAS.Play();
		basePanel.SetActive(false);
		loadingPanel.SetActive(true);
		// Toggles the text every 0.6 s until ChangeSceneToAI cancels it at 4 s, which gives about
		// six blinks.
		InvokeRepeating("BlinkLoading", 0.6f, 0.6f);
		Invoke("ChangeSceneToAI", 4f);
	}
	public void BlinkLoading()
	{
		if (isLoadingON)
		{
			loadingText.SetActive(false);
			isLoadingON = false;
		}
		else
		{
			loadingText.SetActive(true);
			isLoadingON = true;
		}
	}
	public void ChangeSceneToAI()
	{
		CancelInvoke("BlinkLoading");
		// Forces the text visible in case the last blink left it hidden.
		loadingText.SetActive(true);
		SceneManager.LoadScene("JKTAI");
	}
	public void Decorate()
	{
		SceneManager.LoadScene("decorate");
	}
	public void how_to_play_click()
	{
		myAS.Play();
		SceneManager.LoadScene("Controls");
	}
	public void controls_btn_click()
	{
		SceneManager.LoadScene("cs2_duplicate");
	}
	public void game_play_btn_click()
	{

	}
	public void SettingsPressed()
	{
		myAS.Play();
		basePanel.SetActive(false);
		settingPanel.SetActive(true);
	}
	public void HowToPlayPressed()
	{
		myAS.Play();
		PlayerPrefs.SetInt("instructions", 1);
		SceneManager.LoadScene("Instructions");
	}
	public void BackToMainMenu()
	{
		myAS.Play();
		settingPanel.SetActive(false);
		basePanel.SetActive(true);
	}
	public void AudioToggleChanged(bool myValue)
	{
		if (isStarted)
		{
			myAS.Play();
		}
		if (myValue)
		{
			PlayerPrefs.SetInt("audio", 1);
		}
		else
		{
			PlayerPrefs.SetInt("audio", 0);
		}
	}

	public void LeftToggleChanged(bool myValue)
	{
		if (isStarted)
		{
			myAS.Play();
		}
		// Only a tick writes; unticking leaves ctr_type unchanged, so the value set by
		// RightToggleChanged stands.
		if (myValue)
		{
			PlayerPrefs.SetInt("ctr_type", 1);
		}

	}
	public void RightToggleChanged(bool myValue)
	{
		if (isStarted)
		{
			myAS.Play();
		}
		if (myValue)
		{
			PlayerPrefs.SetInt("ctr_type", 2);
		}
	}
	public void BGMsliderChanged(float myVal)
	{
		// The slider value is saved as given and applied at once to the persistent music source.
		PlayerPrefs.SetFloat("bgm", myVal);
		MenuSoundManager.Instance.myAS.volume = myVal;
	}
	public void SFXsliderChanged(float myVal)
	{
		PlayerPrefs.SetFloat("sfx", myVal);
		myAS.volume = myVal;
	}
	public void CloseNoInternetPanel()
	{
		myAS.Play();
		noInternetPanel.SetActive(false);
	}
	public void QuitPanelOpen()
	{
		quitPanel.SetActive(true);
	}
	public void CloseQuitPanel()
	{
		myAS.Play();
		quitPanel.SetActive(false);
	}
	public void QuitGameNow()
	{
		myAS.Play();
		Application.Quit();
	}
}
