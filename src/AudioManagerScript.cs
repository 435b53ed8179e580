/*
 * Plays the scene's clips on two sources: every one-shot clip goes through commentarySource, so a
 * new one cuts off the one before, and the ambient clip loops alone on musicSource. Awake sets
 * both volumes once and fills the static Instance.
 */
using UnityEngine;

/// <summary>
/// The game scene's commentary, victory sounds, ambient music and button sound. Its sources follow
/// the settings screen: silent when "audio" is off, else at the "sfx" volume.
/// </summary>
public class AudioManagerScript : MonoBehaviour
{
	public static AudioManagerScript Instance;

	public AudioClip[] bullHit;
	public AudioClip[] playerEliminate;
	public AudioClip[] catchBull;
	public AudioClip[] twoPlayercatch;
	public AudioClip bullVictory;
	public AudioClip playerVictory;
	public AudioClip ambientMusic;
	public AudioClip buttonSound;

	public AudioSource commentarySource;
	public AudioSource musicSource;

	public bool gameStarted;

	void Awake()
	{
		Instance = this;
		// The settings are read only here, so a later change takes effect on the next scene load;
		// audio 1 with sfx 0.4 gives 0.4, and audio 0 gives 0 whatever sfx holds.
		float volume = PlayerPrefs.GetInt("audio", 1) == 1 ? PlayerPrefs.GetFloat("sfx", 1f) : 0f;
		commentarySource.volume = volume;
		musicSource.volume = volume;
	}

	void PlayClip(AudioSource source, AudioClip clip)
	{
		source.Stop();
		source.clip = clip;
		source.loop = false;
		source.Play();
	}

	public void PlayBullHit(int option)
	{
		// option indexes the clip array directly, so a value outside 0 to Length minus 1 throws;
		// the other three commentary methods work the same way.
		PlayClip(commentarySource, bullHit[option]);
	}

	public void PlayPlayerEliminate(int option)
	{
		PlayClip(commentarySource, playerEliminate[option]);
	}

	public void PlayCatchBull(int option)
	{
		PlayClip(commentarySource, catchBull[option]);
	}

	public void PlayTwoPlayerCatch(int option)
	{
		PlayClip(commentarySource, twoPlayercatch[option]);
	}

	public void PlayBullVictory()
	{
		PlayClip(commentarySource, bullVictory);
	}

	public void PlayPlayerVictory()
	{
		PlayClip(commentarySource, playerVictory);
	}

	public void PlayButtonSound()
	{
		PlayClip(commentarySource, buttonSound);
	}

	public void StartAmbientMusic()
	{
		musicSource.clip = ambientMusic;
		musicSource.loop = true;
		musicSource.Play();
	}

	public void StopAmbientMusic()
	{
		musicSource.Stop();
	}
}
