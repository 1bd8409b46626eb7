using UnityEngine;
using System.Collections;

/// <summary>
/// The one audio object, kept through scene loads. Its own AudioSource (audio) plays every scene's
/// one-shot sounds. The dungeon, battle and woods music, the glitch sound and the node sounds each
/// have an AudioSource of their own on a child, so starting, pausing or stopping one leaves the
/// others as they are.
/// </summary>
public class GlobalAudio : MonoBehaviour {
	public AudioSource dungeonMusicSource;
	public AudioSource battleMusicSource;
	public AudioSource woodsMusicSource;
	/// <summary>
	/// Holds the glitch sound as its clip. GlitchCameraEffect starts it with a glitch-in and stops it
	/// when a glitch-out finishes, so a scene loaded under a glitch can tell that it should glitch
	/// out.
	/// </summary>
	public AudioSource glitchAudioSource;
	public AudioSource nodeAudioSource;

	protected static GlobalAudio _instance = null;
	public static GlobalAudio instance {
		get {
			return _instance;
		}
	}

	/// <summary>
	/// The dungeon source's own volume, used when music is started without one.
	/// </summary>
	protected float _dungeonMusicVolume;
	protected bool _dungeonMusicPaused = false;
	protected bool _woodsMusicPaused = false;
	protected AudioClip _nextBattleMusic = null;
	protected float _battleMusicCounter;

	void Awake() {
		// A GlobalAudio placed in a later scene gives way to the one already kept.
		if(_instance != null && _instance != this) {
			Destroy(gameObject);
			return;
		}
		_instance = this;
		DontDestroyOnLoad(gameObject);
		_dungeonMusicVolume = dungeonMusicSource.volume;
	}

	void Update() {
		// Battle music starts once its transition sound has played out, in real time like the sound
		// itself.
		if(_nextBattleMusic != null) {
			_battleMusicCounter -= Time.unscaledDeltaTime;
			if(_battleMusicCounter <= 0f) {
				playMusic(battleMusicSource, _nextBattleMusic);
				_nextBattleMusic = null;
			}
		}
	}

	public void startDungeonMusic(AudioClip music) {
		startDungeonMusic(music, _dungeonMusicVolume);
	}

	public void startDungeonMusic(AudioClip music, float volume) {
		_dungeonMusicPaused = false;
		dungeonMusicSource.volume = volume;
		playMusic(dungeonMusicSource, music);
	}

	/// <summary>
	/// Only music that was playing counts as paused, so resuming never starts music that had been
	/// stopped.
	/// </summary>
	public void pauseDungeonMusic() {
		if(dungeonMusicSource.isPlaying) {
			_dungeonMusicPaused = true;
			dungeonMusicSource.Pause();
		}
	}

	public void resumeDungeonMusic() {
		if(_dungeonMusicPaused) {
			_dungeonMusicPaused = false;
			dungeonMusicSource.Play();
		}
	}

	public void stopDungeonMusic() {
		_dungeonMusicPaused = false;
		dungeonMusicSource.Stop();
	}

	public bool isDungeonMusicPlaying() {
		return dungeonMusicSource.isPlaying;
	}

	/// <summary>
	/// Stops the battle music now playing, plays transitionSound on the battle source and starts
	/// music looping when it ends. A later call or stopBattleMusic replaces a transition still
	/// waiting.
	/// </summary>
	public void transitionToBattleMusic(AudioClip music, AudioClip transitionSound) {
		battleMusicSource.Stop();
		battleMusicSource.PlayOneShot(transitionSound);
		_nextBattleMusic = music;
		_battleMusicCounter = transitionSound.length;
	}

	public void stopBattleMusic() {
		_nextBattleMusic = null;
		battleMusicSource.Stop();
	}

	public void startWoodsMusic(AudioClip music) {
		_woodsMusicPaused = false;
		playMusic(woodsMusicSource, music);
	}

	public void pauseWoodsMusic() {
		if(woodsMusicSource.isPlaying) {
			_woodsMusicPaused = true;
			woodsMusicSource.Pause();
		}
	}

	public void resumeWoodsMusic() {
		if(_woodsMusicPaused) {
			_woodsMusicPaused = false;
			woodsMusicSource.Play();
		}
	}

	public void stopWoodsMusic() {
		_woodsMusicPaused = false;
		woodsMusicSource.Stop();
	}

	public bool isWoodsMusicPlaying() {
		return woodsMusicSource.isPlaying;
	}

	public bool isWoodsMusicPaused() {
		return _woodsMusicPaused;
	}

	/// <summary>
	/// Stops every music channel, including battle music still waiting on its transition. The
	/// glitch and node sounds are not music and go on.
	/// </summary>
	public void stopMusic() {
		stopDungeonMusic();
		stopBattleMusic();
		stopWoodsMusic();
	}

	public bool glitchAudioPlaying() {
		return glitchAudioSource.isPlaying;
	}

	/// <summary>
	/// Node sounds share one source: each starts over the one before instead of piling up as
	/// one-shots would.
	/// </summary>
	public void playNodeAudio(AudioClip clip) {
		nodeAudioSource.clip = clip;
		nodeAudioSource.Play();
	}

	protected void playMusic(AudioSource source, AudioClip music) {
		source.clip = music;
		source.loop = true;
		source.Play();
	}
}
