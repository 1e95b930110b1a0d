/*
 * Fills a single-enemy wave panel from the wave's first enemy model with its rounded health and
 * damage, its name, its big avatar and a weakness icon chosen by enemy type.
 */
using UnityEngine;

public class OneEnemy : MonoBehaviour {

	public UILabel Health;
	public UILabel Damage;
	public UILabel WaveNo;
	public UILabel TotalWaves;
	public UILabel EnemyName;
	public UILabel RaceName;
	public GameObject EnemyImage;
	public GameObject WeakAgainst;
	public UILabel EnemyName1;
	
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
		
	/// <summary>
	/// Reads only EnemyModels[0], so an empty list throws. Mathf.RoundToInt shows a totalHealth of
	/// 99.6 as 100.
	/// </summary>
	public void Populate(LevelWaveModel waveModel)
	{
		Health.text = Mathf.RoundToInt(waveModel.EnemyModels[0].totalHealth).ToString();
		Damage.text = Mathf.RoundToInt(waveModel.EnemyModels[0].damage).ToString();
		
		EnemyName.text = waveModel.EnemyModels[0].enemyName;
		
		// The bigAvatar asset comes from the enemy's bundle, found by id; the as-cast gives null
		// rather than an exception if the asset is not a Texture2D.
		EnemyImage.GetComponent<UITexture>().mainTexture = GameDirector.instance.networkManager.metaManager.GetEnemyWithEnemyId(waveModel.EnemyModels[0].enemyId).assetBundle.Load("bigAvatar") as Texture2D;
	
		// Agility maps to icon s2, Mage to s1 and Strength to s0. Any other type leaves the icon
		// unchanged.
		switch((int)waveModel.EnemyModels[0].enemyType)
		{
		case (int)EnemyType.Agility:
			{
				WeakAgainst.GetComponent<UISprite>().spriteName = WeakAgainst.GetComponent<UISprite>().atlas.GetSprite("s2").name;
				break;
			}
		case (int)EnemyType.Mage:
			{
				WeakAgainst.GetComponent<UISprite>().spriteName = WeakAgainst.GetComponent<UISprite>().atlas.GetSprite("s1").name;
				break;
			}
		case (int)EnemyType.Strength:
			{
				WeakAgainst.GetComponent<UISprite>().spriteName = WeakAgainst.GetComponent<UISprite>().atlas.GetSprite("s0").name;
				break;
			}
		}
	}
}
