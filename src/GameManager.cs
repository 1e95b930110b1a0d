using UnityEngine;

/// <summary>
/// Base of the three match directors (SingleplayManager, MultiplayManager, TrainingManager) that
/// GameDirector attaches for one Game-scene fight and hands out through GetManager(). It holds the
/// fight's shared references and counters; the subclasses override the virtual steps.
/// </summary>
public class GameManager : MonoBehaviour
{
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
	public bool tutorialPlayed;

	public AudioSource backgroundMusic;

	/// <summary>
	/// Returns the tutorial dialog that the caller then points at one tutorial step.
	/// </summary>
	public IntroTutorialDialog ActivateMaster()
	{
		return null;
	}

	public void HideTutorialIntro()
	{
	}

	/// <summary>
	/// Points the swap tutorial at two board pegs.
	/// </summary>
	public void ShowTutorial(GameObject firstPeg, GameObject secondPeg)
	{
	}

	public void ShowTapTutorial(Vector3 position, float delay)
	{
	}

	public void ShowLongTapTutorial(Vector3 position, float delay)
	{
	}

	public void DisplayColumns()
	{
	}

	public void fadeBackgroundMusic()
	{
	}

	public void reviveBackgroundMusic()
	{
	}

	protected virtual void Initialize()
	{
	}

	protected virtual void InitialCutScene()
	{
	}

	public virtual void TurnComplete()
	{
	}

	public virtual void Tapped(GameObject pickedObject)
	{
	}

	public virtual void StopTapTutorial()
	{
	}

	public virtual void StopLongTapTutorial()
	{
	}

	public virtual void PowerupUI()
	{
	}

	public virtual void CreateChallenge()
	{
	}

	public virtual void AddScore()
	{
	}

	public virtual void ShowWinScreen()
	{
	}

	public virtual void ShowLoseScreen()
	{
	}

	public virtual void ContinueButton()
	{
	}

	public virtual void OnPause()
	{
	}

	public virtual void TryAgainButton()
	{
	}

	public virtual void IntroAnimationsComplete()
	{
	}
}
