using System.Globalization;
using UnityEngine;

/// <summary>
/// A sword or armour upgrade read from the meta "Upgrades" list. Ids run in blocks of 100 per
/// hero: swords from x01, armour from x51.
/// </summary>
public class UpgradeModel {

	public int upgradeId;
	public int heroId;
	public UpgradeType upgradeType;
	public string upgradeName;
	public int unlockLevel;
	public bool IsPremium;
	public float upgradeValue;
	/// <summary>
	/// Coins for a regular upgrade, crystals for a premium one.
	/// </summary>
	public int upgradeCost;
	public float difficultyIndexPenalty;

	public UpgradeModel(){}

	/// <summary>
	/// Missing fields and unrecognised type names leave the current values unchanged. Values are
	/// stored as strings; int/float/bool.Parse throw on text of another form.
	/// </summary>
	public void PopulateUpgradeModel(JSONObject selectedUpgrade){
		if(selectedUpgrade.HasField("UpgradeId")){
			upgradeId = int.Parse(selectedUpgrade["UpgradeId"].str);
		}else{
		}
		if(selectedUpgrade.HasField("HeroId")){
			heroId = int.Parse(selectedUpgrade["HeroId"].str);
		}else{
		}
		if(selectedUpgrade.HasField("UpgradeType")){
			if(selectedUpgrade["UpgradeType"].str == UpgradeType.SwordUpgrade.ToString()){
				upgradeType = UpgradeType.SwordUpgrade;
			}else if(selectedUpgrade["UpgradeType"].str == UpgradeType.ArmorUpgrade.ToString()){
				upgradeType = UpgradeType.ArmorUpgrade;
			}
		}else{
		}
		if(selectedUpgrade.HasField("UpgradeName")){
			upgradeName = selectedUpgrade["UpgradeName"].str;
		}else{
		}
		if(selectedUpgrade.HasField("UnlockLevel")){
			unlockLevel = int.Parse(selectedUpgrade["UnlockLevel"].str);
		}else{
		}
		if(selectedUpgrade.HasField("IsPremium")){
			IsPremium = bool.Parse(selectedUpgrade["IsPremium"].str);
		}else{
		}
		if(selectedUpgrade.HasField("UpgradeValue")){
			upgradeValue = float.Parse(selectedUpgrade["UpgradeValue"].str, CultureInfo.InvariantCulture);
		}else{
		}
		if(selectedUpgrade.HasField("UpgradeCost")){
			upgradeCost = int.Parse(selectedUpgrade["UpgradeCost"].str);
		}else{
		}
		if(selectedUpgrade.HasField("DifficultyIndexPenalty")){
			difficultyIndexPenalty = float.Parse(selectedUpgrade["DifficultyIndexPenalty"].str, CultureInfo.InvariantCulture);
		}else{
		}
	}
}
