/*
 * Plays a looping background clip on an AudioSource added at start, and each frame fades its
 * volume in or out based on the game state stat. Start sets the global listener volume from the
 * overall audio pref, begins playback at a fade level of 0.1 and moves the object to the first
 * enabled listener. Update picks fade-out when the state is 1 and fade-in for any other state,
 * then multiplies the fade level by the music volume pref. It pauses the source when that product
 * reaches zero and resumes it when it turns positive.
 */
using System;
using UnityEngine;

public class BackgroundMusicMono : SingletonMonoBehaviour<BackgroundMusicMono>
{
	public AudioClip backgroundMusicClip;

	private AudioListener audioListener;

	private BackgroundMusicMono.FadeState fadeState;

	private int lastGameState;

	private bool stateChanged;

	private float fadeVolume;

	private enum FadeState
	{
		None,
		FadeIn,
		FadeOut
	}

	protected void Start()
	{
		// Mathf.Min caps the stored overall volume at 1, so a pref of 1.5 becomes 1.
		AudioListener.volume = Mathf.Min(GamePrefs.GetFloat(EnumGamePrefs.OptionsOverallAudioVolumeLevel), 1f);
		// The string overload adds an AudioSource, which base.audio then returns for the setup
		// below.
		base.gameObject.AddComponent("AudioSource");
		this.audioListener = base.GetComponent<AudioListener>();
		base.audio.volume = 0.1f;
		this.fadeVolume = 0.1f;
		base.audio.clip = this.backgroundMusicClip;
		base.audio.loop = true;
		base.audio.Play();
		this.fadeState = BackgroundMusicMono.FadeState.FadeIn;
		this.lastGameState = 0;
		// The position comes from the first enabled listener found, so the music plays where that
		// listener is.
		AudioListener[] array = (AudioListener[])UnityEngine.Object.FindObjectsOfType(typeof(AudioListener));
		for (int i = 0; i < array.Length; i++)
		{
			if (array[i].enabled)
			{
				base.transform.position = array[i].transform.position;
				return;
			}
		}
	}

	protected void Update()
	{
		int gameState = GameStats.GetInt(EnumGameStats.GameState);
		if (WorldUtils.CheckIfStartedAsDedicatedServer())
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		if (gameState == 1)
		{
			this.fadeState = BackgroundMusicMono.FadeState.FadeOut;
		}
		else
		{
			this.fadeState = BackgroundMusicMono.FadeState.FadeIn;
		}
		if (this.fadeState == BackgroundMusicMono.FadeState.FadeIn)
		{
			// The check happens before adding, so the level can pass 0.3 slightly: 0.29 + 0.15 *
			// 0.1 s = 0.305, and it stops growing after that.
			if (this.fadeVolume <= 0.3f)
			{
				this.fadeVolume += 0.15f * Time.deltaTime;
			}
		}
		else if (this.fadeState == BackgroundMusicMono.FadeState.FadeOut)
		{
			// Fade-out has no lower bound, so the level keeps falling below zero; from 0.3 at
			// 0.025 per second it takes 12 s to reach zero.
			this.fadeVolume -= 0.025f * Time.deltaTime;
		}
		this.lastGameState = gameState;
		base.audio.volume = GamePrefs.GetFloat(EnumGamePrefs.OptionsMusicVolumeLevel) * this.fadeVolume;
		if (base.audio.isPlaying && base.audio.volume <= 0f)
		{
			base.audio.Pause();
		}
		else if (!base.audio.isPlaying && base.audio.volume > 0f)
		{
			base.audio.Play();
		}
	}
}
