/*
 * Updates three kinds of NGUI health bar every frame, and the GameObject's name picks which one
 * this component drives: the hero bar, a bar for the whole current enemy wave, or a single-enemy
 * bar named Slider. Nothing is touched until ColumnsManager reports column population done. Each
 * branch eases the slider toward current over total health and rewrites a text label once three
 * seconds have passed since Start. It also slides a thumb sprite along the bar, or moves it out of
 * view near either end.
 */
using UnityEngine;

public class KeepHealthBarUpdated : MonoBehaviour {

	/// <summary>
	/// Set the first time the single-enemy bar drops below two thirds or one third, and never
	/// cleared here, so each sprite swap happens at most once per component.
	/// </summary>
	private bool orange = false, red = false;
	/// <summary>
	/// Time at Start; labels keep their text until three seconds after it.
	/// </summary>
	private float time;
	private float prevHealthHero;
	private float prevHealthEnemy;

	// Use this for initialization
	void Start () {
		time = Time.time;
		prevHealthHero = GameDirector.instance.GetManager().combatManager.Hero.currentHealth;
		prevHealthEnemy = GameDirector.instance.GetManager().combatManager.SumAllEnemiesCurrentHealth(GameDirector.instance.GetManager().combatManager.CurrentWaveIndex);
	}
	
	// Update is called once per frame
	void Update () {
		// Until ColumnPopulationDone is true, no bar, label or thumb is changed.
		if (ColumnsManager.instance.ColumnPopulationDone) {

			if (gameObject.name == "HeroProgress") {
				// Labels and thumb anchors are found by child name on every frame, so renaming
				// HeroHealthLabel, Thumb, Foreground, ThumbStartPos or ThumbEndPos in the
				// hierarchy breaks this branch.
				UILabel healthLabel = transform.parent.FindChild ("HeroHealthLabel").gameObject.GetComponent ("UILabel") as UILabel;
				// Health is cast to int for display, so 87.6 of 120 shows as 87 / 120.
				if (Time.time - time > 3.0f) {
					healthLabel.text = ((int)GameDirector.instance.GetManager().combatManager.Hero.currentHealth) + " / " + ((int)GameDirector.instance.GetManager().combatManager.Hero.heroModel.totalHealth);
				}
				UISlider hpSlider = gameObject.GetComponent("UISlider") as UISlider;
				UISprite thumbSprite = gameObject.transform.FindChild ("Thumb").gameObject.GetComponent ("UISprite") as UISprite;
				GameObject thumbStartPos = gameObject.transform.FindChild("Foreground").FindChild("ThumbStartPos").gameObject;
				GameObject thumbEndPos = gameObject.transform.FindChild("Foreground").FindChild("ThumbEndPos").gameObject;
				if(hpSlider != null) {
					// Each frame the slider covers 10% of the remaining gap to the health ratio,
					// so drops animate instead of jumping: from 1.0 toward 0.5 it reads 0.95, then
					// 0.905.
					hpSlider.value = Mathf.Lerp(
						hpSlider.value,
						GameDirector.instance.GetManager().combatManager.Hero.currentHealth /
						GameDirector.instance.GetManager().combatManager.Hero.heroModel.totalHealth,
						0.1f);
				}
				// Between 3% and 97% the thumb's x is interpolated between the two anchors while
				// its y and z are kept: start x 0, end x 10 and value 0.4 give x 4.
				if(hpSlider.value > 0.03f && hpSlider.value < 0.97f) {
					Vector3 direction = (thumbEndPos.transform.position - thumbStartPos.transform.position)/ Vector3.Distance(thumbEndPos.transform.position, thumbStartPos.transform.position) ;
					thumbSprite.transform.position = new Vector3(
						thumbStartPos.transform.position.x + (thumbEndPos.transform.position.x - thumbStartPos.transform.position.x) * hpSlider.value,
						thumbSprite.transform.position.y,
						thumbSprite.transform.position.z);
				}
				else {
					// Near empty or full, the thumb is moved to x -999999 with z 0, which places
					// it far outside the bar.
					thumbSprite.transform.position = new Vector3(
						-999999.0f,
						thumbSprite.transform.position.y,
						0);
				}
			}
			else if (gameObject.name == "EnemyProgress") {
				// Health is summed over every enemy of the current wave index, so the ratio covers
				// the whole wave: 150 left of 400 in total reads 0.375.
				CombatManager combatManager = GameDirector.instance.GetManager().combatManager;
				UILabel healthLabel = transform.parent.FindChild ("EnemyHealthLabel").gameObject.GetComponent ("UILabel") as UILabel;
				if(Time.time - time > 3.0f) {
					healthLabel.text = ((int)combatManager.SumAllEnemiesCurrentHealth (combatManager.CurrentWaveIndex)) + " / " + ((int)combatManager.SumAllEnemiesTotalHealth (combatManager.CurrentWaveIndex));
				}
				UISlider hpSlider = gameObject.GetComponent("UISlider") as UISlider;
				UISprite thumbSprite = gameObject.transform.FindChild ("Thumb").gameObject.GetComponent ("UISprite") as UISprite;
				GameObject thumbStartPos = gameObject.transform.FindChild("Foreground").FindChild("ThumbStartPos").gameObject;
				GameObject thumbEndPos = gameObject.transform.FindChild("Foreground").FindChild("ThumbEndPos").gameObject;
				if(hpSlider != null) {
					hpSlider.value = Mathf.Lerp(
						hpSlider.value,
						combatManager.SumAllEnemiesCurrentHealth (combatManager.CurrentWaveIndex) /
						combatManager.SumAllEnemiesTotalHealth (combatManager.CurrentWaveIndex),
						0.1f);
				}
				if(hpSlider.value > 0.03f && hpSlider.value < 0.97f) {
					thumbSprite.transform.position = new Vector3(
						thumbStartPos.transform.position.x + (thumbEndPos.transform.position.x - thumbStartPos.transform.position.x) * hpSlider.value,
						thumbSprite.transform.position.y,
						thumbSprite.transform.position.z);
				}
				else {
					thumbSprite.transform.position = new Vector3(
						-999999.0f,
						thumbSprite.transform.position.y,
						0);
				}
			}
			else if(gameObject.name =="Slider"){

				// A Slider bar belongs to one enemy, which is read from the Enemy component on its
				// grandparent transform.
				Enemy enemy = transform.parent.parent.GetComponent<Enemy> ();
				UILabel healthLabel = transform.parent.FindChild ("HealthText").gameObject.GetComponent ("UILabel") as UILabel;
				if(Time.time - time > 3.0f) {
					healthLabel.text = ((int)enemy.currentHealth) + " / " + (int)(enemy.enemyModel.totalHealth);
				}
				UISlider hpSlider = gameObject.GetComponent("UISlider") as UISlider;
				UISprite thumbSprite = gameObject.transform.FindChild ("Thumb").gameObject.GetComponent ("UISprite") as UISprite;
				GameObject thumbStartPos = gameObject.transform.FindChild("Foreground").FindChild("ThumbStartPos").gameObject;
				GameObject thumbEndPos = gameObject.transform.FindChild("Foreground").FindChild("ThumbEndPos").gameObject;
				if(hpSlider != null && enemy != null && enemy.enemyModel != null) {
					hpSlider.value = Mathf.Lerp(
						hpSlider.value,
						enemy.currentHealth /
						enemy.enemyModel.totalHealth,
						0.1f);
				}
				// Below 0.667 the bar and glow switch to the orange sprites, and below 0.333 to
				// the red ones. If the value crosses both thresholds in one frame, red is applied
				// second and stays.
				if(hpSlider.value < 0.667f && !orange) {
					hpSlider.transform.FindChild ("Foreground").GetComponent<UISprite> ().spriteName = "e_orange_bar";
					thumbSprite.spriteName = "e_orange_glow";
					orange = true;
				}
				if(hpSlider.value < 0.333f && !red) {
					hpSlider.transform.FindChild ("Foreground").GetComponent<UISprite> ().spriteName = "e_red_bar";
					thumbSprite.spriteName = "e_red_glow";
					red = true;
				}
				if(hpSlider.value > 0.03f && hpSlider.value < 0.97f) {
					thumbSprite.transform.position = new Vector3(
						thumbStartPos.transform.position.x + (thumbEndPos.transform.position.x - thumbStartPos.transform.position.x) * hpSlider.value,
						thumbSprite.transform.position.y,
						thumbSprite.transform.position.z);
				}
				else {
					thumbSprite.transform.position = new Vector3(
						-999999.0f,
						thumbSprite.transform.position.y,
						0);
				}
			}
		}
	}
}
