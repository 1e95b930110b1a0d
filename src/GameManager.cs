using UnityEngine;
using System.Collections;

/// <summary>
/// Base of the three match directors (SingleplayManager, MultiplayManager, TrainingManager) that
/// GameDirector attaches for one Game-scene fight and hands out through GetManager(). It holds the
/// fight's shared references and counters, starts the fight and runs the tutorial overlays; the
/// subclasses override the virtual steps.
/// </summary>
public class GameManager : MonoBehaviour
{
	/// <summary>
	/// Set on the manager prefab; CombatManager sits on the same object.
	/// </summary>
	public CombatManager combatManager;
	public LevelLoader levelLoader;
	public GameUIAnimations uiAnimations;

	/// <summary>
	/// The scrolling scenery; the subclasses parent the background under it and tween it.
	/// </summary>
	public GameObject top;
	/// <summary>
	/// The enemy group that slides in with the scenery during the opening cut scene.
	/// </summary>
	public GameObject enemyHero;
	/// <summary>
	/// Score and damage label objects that PegDestroyer creates and animates.
	/// </summary>
	public GameObject prevScore;
	public GameObject damage;

	public float totalDamage;
	public float score;
	public bool gameOver;
	public bool firstMatch;
	/// <summary>
	/// True while a tap or long-tap hint is on screen.
	/// </summary>
	public bool tutorialPlayed;

	public AudioSource backgroundMusic;

	private GameObject master;
	private GameObject swapHand;
	private GameObject tapHand;
	private GameObject longTapHand;

	void Awake() {
		// Created as the manager is attached, so CombatManager can load the fight in its Start.
		levelLoader = new LevelLoader();
	}

	void Start() {
		top = GameObject.Find("Frame").transform.FindChild("Background").FindChild("Top").gameObject;
		enemyHero = GameObject.Find("Enemies");
		uiAnimations = GameObject.Find("UI Root (2D)").GetComponent<GameUIAnimations>();
		GameDirector.instance.userModel.SetLevelsUnlockedBeforeFight(GameDirector.instance.userModel.GetLevelsUnlocked());
		// Playing a level costs a life; SingleplayManager.ShowWinScreen gives it back on a win.
		// With none left (Try Again after a loss) the lives screen opens instead of the fight: a
		// bought life reloads Game, closing it goes to the Map.
		if(GameDirector.instance.playingMode == PlayingMode.Single) {
			if(GameDirector.instance.userModel.GetLivesRemaining() <= 0) {
				GameDirector.instance.RemoveLoadingScreen();
				Instantiate(GameScenePrefabs.instance.AddLivesScreen, Vector3.zero, Quaternion.identity);
				return;
			}
			GameDirector.instance.userModel.UpdateLivesRemaining(-1, false);
		}
		GameDirector.instance.RemoveLoadingScreen();
		Initialize();
	}

	/// <summary>
	/// Shows the tutorial master ("UI Root (2D)/Camera/Master") and returns its dialog, which the
	/// caller then points at one tutorial step. A swap hint still shown is removed.
	/// </summary>
	public IntroTutorialDialog ActivateMaster() {
		if(master == null) {
			master = GameObject.Find("UI Root (2D)").transform.FindChild("Camera").FindChild("Master").gameObject;
		}
		Destroy(swapHand);
		master.SetActive(true);
		return master.transform.FindChild("Dialog").GetComponent<IntroTutorialDialog>();
	}

	public void HideTutorialIntro() {
		if(master != null) {
			master.SetActive(false);
		}
	}

	/// <summary>
	/// Points the swap tutorial at two board pegs: a hand moves from the first to the second and back
	/// until the next hint.
	/// </summary>
	public void ShowTutorial(GameObject firstPeg, GameObject secondPeg) {
		Destroy(swapHand);
		swapHand = (GameObject)Instantiate(GameScenePrefabs.instance.hand, firstPeg.transform.position, Quaternion.identity);
		iTween.MoveTo(swapHand, iTween.Hash("position", secondPeg.transform.position, "time", 1f, "looptype", iTween.LoopType.pingPong));
	}

	public void ShowTapTutorial(Vector3 position, float delay) {
		tutorialPlayed = true;
		StartCoroutine(ShowTapHintCoroutine(GameScenePrefabs.instance.tapHere, position, delay, false));
	}

	public void ShowLongTapTutorial(Vector3 position, float delay) {
		tutorialPlayed = true;
		StartCoroutine(ShowTapHintCoroutine(GameScenePrefabs.instance.longTapHere, position, delay, true));
	}

	IEnumerator ShowTapHintCoroutine(GameObject prefab, Vector3 position, float delay, bool longTap) {
		yield return new WaitForSeconds(delay);
		// The player may have tapped before the hint appears.
		if(tutorialPlayed) {
			GameObject hint = (GameObject)Instantiate(prefab, position, Quaternion.identity);
			if(longTap) {
				longTapHand = hint;
			} else {
				tapHand = hint;
			}
		}
	}

	/// <summary>
	/// Shows the board once the cut scene is over and the fight begins: its columns wake and fill,
	/// the difficulty curves of the first wave are made (CombatManager makes those of the later
	/// waves), then the power-up panel and CombatManager's hook follow.
	/// </summary>
	public void DisplayColumns() {
		foreach(ColumnScript column in ColumnsManager.instance.gameColumns) {
			column.gameObject.SetActive(true);
		}
		BoardOperations.instance.difficultyManager.MakeLinearManagingCurves();
		PowerupUI();
		combatManager.ColumnDisplayed();
	}

	public void fadeBackgroundMusic() {
		StartCoroutine("FadeBackgroundMusicCoroutine");
	}

	IEnumerator FadeBackgroundMusicCoroutine() {
		while(backgroundMusic != null && backgroundMusic.volume > 0f) {
			backgroundMusic.volume = Mathf.Clamp01(backgroundMusic.volume - Time.deltaTime);
			yield return null;
		}
	}

	public void reviveBackgroundMusic() {
		StopCoroutine("FadeBackgroundMusicCoroutine");
		if(backgroundMusic != null) {
			backgroundMusic.volume = SoundFxManager.instance.musicLevel;
		}
	}

	protected virtual void Initialize() {
	}

	protected virtual void InitialCutScene() {
	}

	public virtual void TurnComplete() {
	}

	public virtual void Tapped(GameObject pickedObject) {
	}

	public virtual void StopTapTutorial() {
		tutorialPlayed = false;
		Destroy(tapHand);
	}

	public virtual void StopLongTapTutorial() {
		tutorialPlayed = false;
		Destroy(longTapHand);
	}

	public virtual void PowerupUI() {
	}

	public virtual void CreateChallenge() {
	}

	public virtual void AddScore() {
	}

	public virtual void ShowWinScreen() {
	}

	public virtual void ShowLoseScreen() {
	}

	public virtual void ContinueButton() {
	}

	public virtual void OnPause() {
	}

	public virtual void TryAgainButton() {
	}

	public virtual void IntroAnimationsComplete() {
	}
}
