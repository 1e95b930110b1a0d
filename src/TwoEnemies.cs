/*
 * Fills a two-enemy wave panel from the wave's first two enemy models, giving each slot its
 * rounded health and damage, a name, a small avatar and a weakness icon chosen by enemy type.
 */
using UnityEngine;

public class TwoEnemies : MonoBehaviour
{
	/// <summary>
	/// Slot 1 is filled from EnemyModels[0] and slot 2 from EnemyModels[1].
	/// </summary>
	public UILabel Enemy1Health;
	public UILabel Enemy1Damage;
	public UILabel Enemy1EnemyName;
	
	public UILabel Enemy2Health;
	public UILabel Enemy2Damage;
	public UILabel Enemy2EnemyName;
	
	public GameObject Enemy1Image;
	public GameObject Enemy2Image;
	
	/// <summary>
	/// Each icon target needs a UISprite; Populate picks s0, s1 or s2 from that sprite's atlas.
	/// </summary>
	public GameObject WeakAgainst1;
	public GameObject WeakAgainst2;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Needs at least two enemy models. With only one, slot 1's labels are written and then reading
	/// index 1 throws. Extra models are ignored.
	/// </summary>
	public void Populate(LevelWaveModel waveModel)
	{
		Enemy1Health.text = Mathf.RoundToInt(waveModel.EnemyModels[0].totalHealth).ToString();
		Enemy1Damage.text = Mathf.RoundToInt(waveModel.EnemyModels[0].damage).ToString();
		Enemy1EnemyName.text = waveModel.EnemyModels[0].enemyName;
		
		Enemy2Health.text = Mathf.RoundToInt(waveModel.EnemyModels[1].totalHealth).ToString();
		Enemy2Damage.text = Mathf.RoundToInt(waveModel.EnemyModels[1].damage).ToString();
		Enemy2EnemyName.text = waveModel.EnemyModels[1].enemyName;
		
		// Avatars load only after all six labels are set, each by name from its enemy's asset
		// bundle found through the enemy id.
		Enemy1Image.GetComponent<UITexture>().mainTexture = GameDirector.instance.networkManager.metaManager.GetEnemyWithEnemyId(waveModel.EnemyModels[0].enemyId).assetBundle.Load("smallAvatar") as Texture2D;
		Enemy2Image.GetComponent<UITexture>().mainTexture = GameDirector.instance.networkManager.metaManager.GetEnemyWithEnemyId(waveModel.EnemyModels[1].enemyId).assetBundle.Load("smallAvatar") as Texture2D;
		
		// Agility maps to s2, Mage to s1 and Strength to s0. Any other type keeps the current icon.
		switch((int)waveModel.EnemyModels[0].enemyType)
		{
			case (int)EnemyType.Agility:
			{
				WeakAgainst1.GetComponent<UISprite>().spriteName = WeakAgainst1.GetComponent<UISprite>().atlas.GetSprite("s2").name;
				break;
			}
			case (int)EnemyType.Mage:
			{
				WeakAgainst1.GetComponent<UISprite>().spriteName = WeakAgainst1.GetComponent<UISprite>().atlas.GetSprite("s1").name;
				break;
			}
			case (int)EnemyType.Strength:
			{
				WeakAgainst1.GetComponent<UISprite>().spriteName = WeakAgainst1.GetComponent<UISprite>().atlas.GetSprite("s0").name;
				break;
			}
		}
		
		// Slot 2's icon uses the same mapping from EnemyModels[1]; an unmatched type keeps the
		// sprite's previous icon.
		switch((int)waveModel.EnemyModels[1].enemyType)
		{
			case (int)EnemyType.Agility:
			{
				WeakAgainst2.GetComponent<UISprite>().spriteName = WeakAgainst2.GetComponent<UISprite>().atlas.GetSprite("s2").name;
				break;
			}
			case (int)EnemyType.Mage:
			{
				WeakAgainst2.GetComponent<UISprite>().spriteName = WeakAgainst2.GetComponent<UISprite>().atlas.GetSprite("s1").name;
				break;
			}
			case (int)EnemyType.Strength:
			{
				WeakAgainst2.GetComponent<UISprite>().spriteName = WeakAgainst2.GetComponent<UISprite>().atlas.GetSprite("s0").name;
				break;
			}
		}
	}
}
