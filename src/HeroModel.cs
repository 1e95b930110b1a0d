/*
 * Holds one hero's stats and asset bundle, filled from a JSON record by PopulateHeroModel or
 * copied field by field by the copy constructor. The copy shares the same AssetBundle object and
 * strings as the source.
 */
using System.Globalization;
using UnityEngine;

public class HeroModel {

	public HeroType heroType;
	public AttackType attackType;
	/// <summary>
	/// Hero divides this by 3 for each normal peg in a first match.
	/// </summary>
	public float baseDamage;
	public float totalHealth;
	/// <summary>
	/// Hero uses heroId*4 as the first of the hero's four hurt sound indices.
	/// </summary>
	public int heroId;

	/// <summary>
	/// Hero subtracts damageGain * levelsUnlocked / 2 from baseDamage for power-up pegs.
	/// </summary>
	public float damageGain;
	public float healthGain;
	public string codeName;
	public string heroName;
	public AssetBundle assetBundle;

	public HeroModel(){}

	public HeroModel(HeroModel h){
		heroType = h.heroType;
		attackType = h.attackType;
		baseDamage = h.baseDamage;
		totalHealth = h.totalHealth;
		heroId = h.heroId;
		damageGain = h.damageGain;
		healthGain = h.healthGain;
		codeName = h.codeName;
		heroName = h.heroName;
		
		assetBundle = h.assetBundle;
	}

	/// <summary>
	/// Missing fields and unrecognised enum names leave the current values unchanged. Numbers are
	/// stored as strings with a dot for decimals, and float.Parse/int.Parse throw on non-numeric
	/// text.
	/// </summary>
	public void PopulateHeroModel(JSONObject selectedHero){
		// The text must match an enum name exactly. For example, "Mage" sets Mage, while "mage"
		// leaves heroType as it was.
		if(selectedHero.HasField("Characteristic")){
			if(selectedHero["Characteristic"].str == HeroType.Agility.ToString()){
				heroType = HeroType.Agility;
			}else if(selectedHero["Characteristic"].str == HeroType.Strength.ToString()){
				heroType = HeroType.Strength;
			}
			else if(selectedHero["Characteristic"].str == HeroType.Mage.ToString()){
				heroType = HeroType.Mage;
			}
		}else{
		}
		if(selectedHero.HasField("AttackType")){
			if(selectedHero["AttackType"].str == AttackType.Ranged.ToString()){
				attackType = AttackType.Ranged;
			}else if(selectedHero["AttackType"].str == AttackType.RangedChain.ToString()){
				attackType = AttackType.RangedChain;
			}
			else if(selectedHero["AttackType"].str == AttackType.Melee.ToString()){
				attackType = AttackType.Melee;
			}
		}else{
		}
		if(selectedHero.HasField("Health")){
			totalHealth = float.Parse(selectedHero["Health"].str, CultureInfo.InvariantCulture);
		}else{
		}
		if(selectedHero.HasField("Damage")){
			baseDamage = float.Parse(selectedHero["Damage"].str, CultureInfo.InvariantCulture);
		}else{
		}

		if(selectedHero.HasField("HeroId")){
			// Unlike the float fields, this is parsed with the current culture.
			heroId = int.Parse(selectedHero["HeroId"].str);
		}else{
		}
		if(selectedHero.HasField("DamageGain")){
			damageGain = float.Parse(selectedHero["DamageGain"].str, CultureInfo.InvariantCulture);
		}else{
		}
		if(selectedHero.HasField("HealthGain")){
			healthGain = float.Parse(selectedHero["HealthGain"].str, CultureInfo.InvariantCulture);
		}else{
		}
		if(selectedHero.HasField("CodeName")){
			codeName = selectedHero["CodeName"].str;
		}else{
		}
		if(selectedHero.HasField("HeroName")){
			heroName = selectedHero["HeroName"].str;
		}else{
		}


	}
}
