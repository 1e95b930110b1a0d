using System.Globalization;
using UnityEngine;

/// <summary>
/// Enemy stats read from the meta "Enemies" list. The copy constructor shares the same
/// assetBundle reference.
/// </summary>
public class EnemyModel {

	/// <summary>
	/// Looked up as a float (wave slots, bundle ids such as 1.1). 0 marks an empty wave slot and
	/// the training enemies use -1.
	/// </summary>
	public float enemyId;
	public EnemyType enemyType;
	public AttackType attackType;
	public float damage;
	public float totalHealth;

	public string codeName;
	public string enemyName;
	public string raceName;
	/// <summary>
	/// Multiplies the animation's x and y scale (LevelLoader), so 0 makes the enemy invisible.
	/// </summary>
	public float relativeScale;
	public AssetBundle assetBundle;

	public EnemyModel(){}

	public EnemyModel(EnemyModel e){
		enemyId = e.enemyId;
		enemyType = e.enemyType;
		attackType = e.attackType;
		damage = e.damage;
		totalHealth = e.totalHealth;
		codeName = e.codeName;
		enemyName = e.enemyName;
		raceName = e.raceName;
		relativeScale = e.relativeScale;

		assetBundle = e.assetBundle;
	}

	/// <summary>
	/// Missing fields and unrecognised enum names leave the current values unchanged. Numbers are
	/// stored as strings with a dot for decimals, and float.Parse throws on non-numeric text.
	/// </summary>
	public void PopulateEnemyModel(JSONObject selectedEnemy){
		if(selectedEnemy.HasField("EnemyId")){
			enemyId = float.Parse(selectedEnemy["EnemyId"].str, CultureInfo.InvariantCulture);
		}else{
		}
		if(selectedEnemy.HasField("Characteristic")){
			if(selectedEnemy["Characteristic"].str == EnemyType.Agility.ToString()){
				enemyType = EnemyType.Agility;
			}else if(selectedEnemy["Characteristic"].str == EnemyType.Strength.ToString()){
				enemyType = EnemyType.Strength;
			}else if(selectedEnemy["Characteristic"].str == EnemyType.Mage.ToString()){
				enemyType = EnemyType.Mage;
			}
		}else{
		}
		if(selectedEnemy.HasField("AttackType")){
			if(selectedEnemy["AttackType"].str == AttackType.Melee.ToString()){
				attackType = AttackType.Melee;
			}else if(selectedEnemy["AttackType"].str == AttackType.Ranged.ToString()){
				attackType = AttackType.Ranged;
			}else if(selectedEnemy["AttackType"].str == AttackType.RangedChain.ToString()){
				attackType = AttackType.RangedChain;
			}
		}else{
		}
		if(selectedEnemy.HasField("Health")){
			totalHealth = float.Parse(selectedEnemy["Health"].str, CultureInfo.InvariantCulture);
		}else{
		}
		if(selectedEnemy.HasField("Damage")){
			damage = float.Parse(selectedEnemy["Damage"].str, CultureInfo.InvariantCulture);
		}else{
		}
		if(selectedEnemy.HasField("CodeName")){
			codeName = selectedEnemy["CodeName"].str;
		}else{
		}
		if(selectedEnemy.HasField("EnemyName")){
			enemyName = selectedEnemy["EnemyName"].str;
		}else{
		}
		if(selectedEnemy.HasField("RaceName")){
			raceName = selectedEnemy["RaceName"].str;
		}else{
		}
		if(selectedEnemy.HasField("RelativeScale")){
			relativeScale = float.Parse(selectedEnemy["RelativeScale"].str, CultureInfo.InvariantCulture);
		}else{
		}
	}
}
