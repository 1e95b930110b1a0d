/*
 * Fills a three-enemy wave panel slot by slot from the wave's first three enemy models. Each slot
 * gets its rounded health and damage, its name, a small avatar texture and a weakness icon chosen
 * by enemy type. Each slot's widgets are separate fields set in the editor, and Populate fills
 * slot N only from EnemyModels[N-1].
 */
using UnityEngine;

public class ThreeEnemies : MonoBehaviour 
{
	/// <summary>
	/// Labels for slot 1. Slots 2 and 3 repeat the same three labels and are filled from
	/// EnemyModels[1] and [2].
	/// </summary>
	public UILabel Enemy1Health;
	public UILabel Enemy1Damage;
	public UILabel Enemy1EnemyName;
	
	public UILabel Enemy2Health;
	public UILabel Enemy2Damage;
	public UILabel Enemy2EnemyName;
	
	public UILabel Enemy3Health;
	public UILabel Enemy3Damage;
	public UILabel Enemy3EnemyName;
	
	/// <summary>
	/// Avatar targets; each needs a UITexture component, which Populate fetches with GetComponent.
	/// </summary>
	public GameObject Enemy1Image;
	public GameObject Enemy2Image;
	public GameObject Enemy3Image;
	
	/// <summary>
	/// Weakness icon targets; each needs a UISprite, and Populate looks up s0, s1 or s2 in that
	/// sprite's atlas.
	/// </summary>
	public GameObject Weak1Against;
	public GameObject Weak2Against;
	public GameObject Weak3Against;
	
	public UILabel WaveNo;
	public UILabel TotalWaves;

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Requires at least three enemy models. With fewer, it throws at the first missing index after
	/// the earlier slots' labels have already been written, and models past index 2 are ignored. A
	/// health of 49.4 shows as 49 after Mathf.RoundToInt.
	/// </summary>
	public void Populate(LevelWaveModel waveModel)
	{
		Enemy1Health.text = Mathf.RoundToInt(waveModel.EnemyModels[0].totalHealth).ToString();
		Enemy1Damage.text = Mathf.RoundToInt(waveModel.EnemyModels[0].damage).ToString();
		Enemy1EnemyName.text = waveModel.EnemyModels[0].enemyName;
		
		Enemy2Health.text = Mathf.RoundToInt(waveModel.EnemyModels[1].totalHealth).ToString();
		Enemy2Damage.text = Mathf.RoundToInt(waveModel.EnemyModels[1].damage).ToString();
		Enemy2EnemyName.text = waveModel.EnemyModels[1].enemyName;
		
		Enemy3Health.text = Mathf.RoundToInt(waveModel.EnemyModels[2].totalHealth).ToString();
		Enemy3Damage.text = Mathf.RoundToInt(waveModel.EnemyModels[2].damage).ToString();
		Enemy3EnemyName.text = waveModel.EnemyModels[2].enemyName;
		
		// All nine labels are written before any avatar loads. Each avatar comes from its enemy's
		// asset bundle, found by id, under the name smallAvatar rather than the single-enemy
		// panel's bigAvatar.
		Enemy1Image.GetComponent<UITexture>().mainTexture = GameDirector.instance.networkManager.metaManager.GetEnemyWithEnemyId(waveModel.EnemyModels[0].enemyId).assetBundle.Load("smallAvatar") as Texture2D;
		Enemy2Image.GetComponent<UITexture>().mainTexture = GameDirector.instance.networkManager.metaManager.GetEnemyWithEnemyId(waveModel.EnemyModels[1].enemyId).assetBundle.Load("smallAvatar") as Texture2D;
		Enemy3Image.GetComponent<UITexture>().mainTexture = GameDirector.instance.networkManager.metaManager.GetEnemyWithEnemyId(waveModel.EnemyModels[2].enemyId).assetBundle.Load("smallAvatar") as Texture2D;
		
		// The same mapping holds for all three slots: Agility to s2, Mage to s1, Strength to s0.
		// Unmatched types keep whatever icon the sprite already shows.
		switch((int)waveModel.EnemyModels[0].enemyType)
		{
		case (int)EnemyType.Agility:
			{
				Weak1Against.GetComponent<UISprite>().spriteName = Weak1Against.GetComponent<UISprite>().atlas.GetSprite("s2").name;
				break;
			}
		case (int)EnemyType.Mage:
			{
				Weak1Against.GetComponent<UISprite>().spriteName = Weak1Against.GetComponent<UISprite>().atlas.GetSprite("s1").name;
				break;
			}
		case (int)EnemyType.Strength:
			{
				Weak1Against.GetComponent<UISprite>().spriteName = Weak1Against.GetComponent<UISprite>().atlas.GetSprite("s0").name;
				break;
			}
		}
		
		// Slot 2's icon follows the same type mapping, read from EnemyModels[1].
		switch((int)waveModel.EnemyModels[1].enemyType)
		{
		case (int)EnemyType.Agility:
			{
				Weak2Against.GetComponent<UISprite>().spriteName = Weak2Against.GetComponent<UISprite>().atlas.GetSprite("s2").name;
				break;
			}
		case (int)EnemyType.Mage:
			{
				Weak2Against.GetComponent<UISprite>().spriteName = Weak2Against.GetComponent<UISprite>().atlas.GetSprite("s1").name;
				break;
			}
		case (int)EnemyType.Strength:
			{
				Weak2Against.GetComponent<UISprite>().spriteName = Weak2Against.GetComponent<UISprite>().atlas.GetSprite("s0").name;
				break;
			}
		}
		
		// Slot 3's icon comes from EnemyModels[2]; an unmatched type leaves this sprite as it was,
		// so it may still show the icon from an earlier call.
		switch((int)waveModel.EnemyModels[2].enemyType)
		{
			case (int)EnemyType.Agility:
			{
				Weak3Against.GetComponent<UISprite>().spriteName = Weak3Against.GetComponent<UISprite>().atlas.GetSprite("s2").name;
				break;
			}
		case (int)EnemyType.Mage:
			{
				Weak3Against.GetComponent<UISprite>().spriteName = Weak3Against.GetComponent<UISprite>().atlas.GetSprite("s1").name;
				break;
			}
		case (int)EnemyType.Strength:
			{
				Weak3Against.GetComponent<UISprite>().spriteName = Weak3Against.GetComponent<UISprite>().atlas.GetSprite("s0").name;
				break;
			}
		}
	}
}
