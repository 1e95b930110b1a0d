using UnityEngine;

/// <summary>
/// Animations of the Game scene's UI (on "UI Root (2D)"): the boss-fight banner and the enemy
/// health bar, both in "Camera/PanelGameUI".
/// </summary>
public class GameUIAnimations : MonoBehaviour
{
	/// <summary>
	/// The "BossFight" banner grows in, stays two seconds and hides again.
	/// </summary>
	public void AnimateBossFight()
	{
		GameObject bossFight = transform.FindChild("Camera").FindChild("PanelGameUI").FindChild("BossFight").gameObject;
		SoundFxManager.instance.PlaySound(SoundFxManager.instance.ingameFightAppears);
		bossFight.SetActive(true);
		bossFight.transform.localScale = Vector3.zero;
		iTween.ScaleTo(bossFight, Vector3.one, 0.35f);
		Invoke("HideBossFight", 2f);
	}

	void HideBossFight()
	{
		transform.FindChild("Camera").FindChild("PanelGameUI").FindChild("BossFight").gameObject.SetActive(false);
	}

	/// <summary>
	/// Draws attention to the enemy health bar that has just slid in.
	/// </summary>
	public void AnimateEnemyHealthBar()
	{
		GameObject enemyHealthbar = transform.FindChild("Camera").FindChild("PanelGameUI").FindChild("EnemyHealthbar").gameObject;
		SoundFxManager.instance.PlaySound(SoundFxManager.instance.ingameHealthMeterAppears);
		iTween.PunchScale(enemyHealthbar, iTween.Hash("amount", new Vector3(0.2f, 0.2f, 0f), "time", 1f));
	}
}
