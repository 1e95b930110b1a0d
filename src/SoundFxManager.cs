/*
 * Holds a persistent, globally reachable set of audio clips and plays them by cloning a prefab
 * that carries an AudioSource. PlaySound handles one-shot effects: it reads sfxLevel at play time
 * and schedules the clone's destruction after the clip's length, using a coroutine on this
 * manager. PlayMusic loops a clip at musicLevel, records it in currentMusic and leaves cleanup to
 * StopMusic. The volume fields only affect sounds started after they change; sources already
 * playing keep the volume they were given.
 */
using UnityEngine;
using System.Collections;

public class SoundFxManager : MonoBehaviour {
	public static SoundFxManager instance;
	private static SoundFxManager _instance;
	
	/// <summary>
	/// Prefab cloned for every sound; each play method reads its AudioSource with GetComponent and
	/// uses it without a null check, so the prefab must carry one.
	/// </summary>
	public GameObject SoundObject;

	//music
	//Map song
	public AudioClip mapThemeMusic1;
	public AudioClip mapThemeMusic2;

	// Match3 Music
	public AudioClip trainingMusic1;
	public AudioClip trainingMusic2; 
	public AudioClip ingameMusic1;
	public AudioClip ingameMusic2;

	// Ambience in match3
	public AudioClip greenForestAmbience; 
	public AudioClip blackForestAmbience; 
	public AudioClip dummyHit; // hit dummy sound
	
	// Match3 sfx
	public AudioClip ingameVsDrop;
	public AudioClip ingameHealthMeterFills;
	public AudioClip ingameHealthMeterAppears;
	public AudioClip ingameFightAppears;
	public AudioClip ingameTutorialSlide;
	public AudioClip ingameDamageCombo1;

	//outgame sfx
	public AudioClip outgamePopupWindow;
	public AudioClip outgameSelectLockedLevel;
	public AudioClip outgameSelectArea;
	public AudioClip outgameClosePopup;
	public AudioClip outgameButtonClick;
	public AudioClip outgameAvatarMovesStart;
	public AudioClip outgameAvatarMovesLoop;
	public AudioClip outgameAvatarMovesEnd;

	//Hero Sfx
	public AudioClip[] heroWalk;
	public AudioClip[] heroAttack;
	public AudioClip[] heroPowerAttack;
	public AudioClip[] heroMegaAttack;
	public AudioClip[] heroDying;
	public AudioClip[] heroHurt;
	public AudioClip[] heroRun;
	public AudioClip[] heroSpellAttack;
	public AudioClip[] heroMegaStrike;
	public AudioClip heroWin;

	// Gems sfx
	public AudioClip match3;
	public AudioClip match4;
	public AudioClip match5;
	public AudioClip match5L;
	public AudioClip universal;
	public AudioClip blast;
	public AudioClip lineDestroyer;
	public AudioClip swipe;
	public AudioClip pegFalls;

	// PopUp sfx
	public AudioClip scoreTally;
	public AudioClip scoreTotal;
	public AudioClip victory;
	public AudioClip defeat;

	// Purchase
	public AudioClip purchaseCoins;
	public AudioClip purchaseCrystals;
	public AudioClip winFlourish;

	// Spell sfx
	public AudioClip stun;
	public AudioClip serpent;
	public AudioClip megastrike;
	public AudioClip fireballs;
	public AudioClip miss;
	public AudioClip bolt;
	public AudioClip stunA;
	public AudioClip serpentA;
	public AudioClip megastrikeA;
	public AudioClip fireballsA;
	public AudioClip missA;
	public AudioClip boltA;
	public AudioClip bombExplode;

	// Loading Screen Sound
	public AudioClip loadingScreenWoosh;

	// Magic Specials
	public AudioClip enemySpellSummon;
	public AudioClip makeDisablePeg;
	public AudioClip makeSwapPeg;
	public AudioClip makeHauntPeg;
	public AudioClip destroyDisablePeg;
	public AudioClip destroyHauntPeg;

	//AudioSource
	public AudioSource currentMusic;
	public AudioSource currentSound;

	/// <summary>
	/// Both levels are copied into AudioSource.volume, which spans 0 to 1; a level of 0 silences
	/// everything started afterwards.
	/// </summary>
	public float sfxLevel = 1f;
	public float musicLevel = 1f;
	

	void Awake()
	{
		// Static access point used by other scripts; DontDestroyOnLoad keeps this object, its
		// clips and its coroutines alive across scene loads.
		SoundFxManager.instance = this;
		DontDestroyOnLoad(gameObject);
	}
	
	void Start () {
	}

	public void PlaySound(AudioClip clip) {
		GameObject sound = (GameObject)Instantiate(SoundObject, Vector3.zero, Quaternion.identity);
		AudioSource soundAudioSource = sound.GetComponent<AudioSource>();
		soundAudioSource.clip = clip;
		soundAudioSource.volume = sfxLevel;
		soundAudioSource.Play();
		// The clone lives as long as the clip, so a clip of 2.5 seconds is removed 2.5 seconds
		// after it starts.
		DestroyGameObject(sound, clip.length);
	}

	public void PlaySound(AudioClip clip, int amplificationFactor) {
		GameObject sound = (GameObject)Instantiate(SoundObject, Vector3.zero, Quaternion.identity);
		AudioSource soundAudioSource = sound.GetComponent<AudioSource>();
		soundAudioSource.clip = clip;
		// Example: sfxLevel 0.4 with factor 2 gives 0.8, and with factor 3 gives 1.2, clamped to
		// 1; an sfxLevel of 0 stays 0 for any factor.
		soundAudioSource.volume = Mathf.Clamp01(sfxLevel * amplificationFactor);
		soundAudioSource.Play();
		DestroyGameObject(sound, clip.length);
	}

	void DestroyGameObject(GameObject go, float time) {
		StartCoroutine(DestroyGameObjectCoroutine(go, time));
	}

	IEnumerator DestroyGameObjectCoroutine(GameObject go, float time) {
		// WaitForSeconds counts scaled game time, so while Time.timeScale is 0 the clone is not
		// destroyed.
		yield return new WaitForSeconds(time);
		Destroy(go);
		yield return null;
	}

	public AudioSource PlayMusic(AudioClip clip) {
		GameObject sound = (GameObject)Instantiate(SoundObject, Vector3.zero, Quaternion.identity);
		AudioSource soundAudioSource = sound.GetComponent<AudioSource>();
		soundAudioSource.clip = clip;
		// Looping means the clone never ends by itself; the caller must pass the returned source
		// to StopMusic, and a previous currentMusic keeps playing unless it is stopped first.
		soundAudioSource.loop = true;
		soundAudioSource.volume = musicLevel;
		soundAudioSource.Play();
		currentMusic = soundAudioSource;
		return soundAudioSource;
	}

	/// <summary>
	/// Only stops playback and keeps the object; a null source is ignored.
	/// </summary>
	public void StopSound(AudioSource sound) {
		if(sound != null) 
			sound.Stop();
	}
	
	/// <summary>
	/// Stops the music and removes its object; a later PlayMusic makes a fresh one.
	/// </summary>
	public void StopMusic(AudioSource sound) {
		if(sound != null) {
			sound.Stop();
			Destroy(sound.gameObject);
		}
	}

}
