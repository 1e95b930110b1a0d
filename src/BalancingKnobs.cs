/*
 * Holds game tuning values with built-in defaults that apply until the server sends its own.
 * PopulateBalancingKnobs walks a JSON list of Key/Value entries and overwrites each field whose
 * name matches a key exactly, case included. The fields are public and mutable, so a later call
 * changes only the knobs named in that payload. Other code reads the fields directly; for example,
 * the revive popup uses the revive time and costs.
 */
using UnityEngine;
using System.Globalization;

public class BalancingKnobs {
	
	/// <summary>
	/// Each default below stays in force for any key the server leaves out.
	/// </summary>
	public int MissChanceMovesDuration = 4;
	public float MissChance = 0.30f;
	public float BoarsDamage = 1.5f;
	public int EarthenSpiritsStunMovesDuration = 1;						
	public float EarthenSpiritsDamage = 1.5f;
	public int StunMovesDuration = 2;
	public float MegaStrikeDamage = 7.0f;
	public float LightningBoltDamage = 5.0f;
	public int ConvertPowerupCost = 200;
	public int SpellPowerupCost = 170;
	public int ShieldPowerupCost = 400;
	public float InvalidMovePenaltyFactor = 0.02f;
	public float BadComboPenaltyFactor = 0.03f;
	public float BadHeroSelectionPenaltyFactor = 0.15f;
	public float ONoDifficultyIndex = 0.42f;
	public int TreasureBoxRegenDuration = 1800;
	public int TreasureBoxLimitPerDay = 3;
	/// <summary>
	/// RevivePopUpController counts this down in seconds against Time.time, and a value of 0 ends
	/// the countdown at once.
	/// </summary>
	public int HeroReviveTime = 30;
	// Cost of crystals to revive is: HeroReviveCost + HeroReccuringRevivalPenalty*timesRevived
	public int HeroReviveCost = 100;
	/// <summary>
	/// With the defaults, the first revive costs 100, the second 150 and the third 200.
	/// </summary>
	public int HeroReccuringRevivalPenalty = 50;
	public float HardLevelThreshold = 0.50f;
	public float InvalidMovePenaltyFactorMultiplierForHardLevels = 1.0f;
	/*
	 * ONoDifficultyIndex	         = Old No Difficulty Index
	 */
	public BalancingKnobs() {
		
	}
	
	//Update balancing knobs values
	public void PopulateBalancingKnobs(JSONObject jsonObject) {
						
		// Each entry needs "Key" and a string "Value". Unknown keys are ignored, and a repeated
		// key keeps its last value. int.Parse throws on text such as "1.5". float.Parse reads the
		// server's dotted decimals whatever the device's culture.
		foreach(JSONObject jsonObj in jsonObject.list) {
			
			// Every entry is compared with every key because there is no else. An entry matches at
			// most one name and passes the other checks unchanged.
			if(jsonObj.HasField("Key") && jsonObj["Key"].str == "MissChanceMovesDuration") {
			   // A parse error throws out of the loop. Knobs already read stay updated, and the
			   // later ones keep their prior values.
			   MissChanceMovesDuration = int.Parse(jsonObj["Value"].str);
			}
			if(jsonObj.HasField("Key") && jsonObj["Key"].str == "MissChance") {
			   // For example, a Value of "0.25" sets MissChance to 0.25f.
			   MissChance = float.Parse(jsonObj["Value"].str, CultureInfo.InvariantCulture);
			}
			if(jsonObj.HasField("Key") && jsonObj["Key"].str == "BoarsDamage") {
			   BoarsDamage = float.Parse(jsonObj["Value"].str, CultureInfo.InvariantCulture);
			}
			if(jsonObj.HasField("Key") && jsonObj["Key"].str == "EarthenSpiritsStunMovesDuration") {
			   EarthenSpiritsStunMovesDuration = int.Parse(jsonObj["Value"].str);
			}
			if(jsonObj.HasField("Key") && jsonObj["Key"].str == "EarthenSpiritsDamage") {
			   EarthenSpiritsDamage = float.Parse(jsonObj["Value"].str, CultureInfo.InvariantCulture);
			}
			if(jsonObj.HasField("Key") && jsonObj["Key"].str == "StunMovesDuration") {
			   StunMovesDuration = int.Parse(jsonObj["Value"].str);
			}
			if(jsonObj.HasField("Key") && jsonObj["Key"].str == "MegaStrikeDamage") {
			   MegaStrikeDamage = float.Parse(jsonObj["Value"].str, CultureInfo.InvariantCulture);
			}
			if(jsonObj.HasField("Key") && jsonObj["Key"].str == "LightningBoltDamage") {
			  LightningBoltDamage = float.Parse(jsonObj["Value"].str, CultureInfo.InvariantCulture);
			}
			if(jsonObj.HasField("Key") && jsonObj["Key"].str == "ConvertPowerupCost") {
			  ConvertPowerupCost = int.Parse(jsonObj["Value"].str);
			}
			if(jsonObj.HasField("Key") && jsonObj["Key"].str == "SpellPowerupCost") {
			  SpellPowerupCost = int.Parse(jsonObj["Value"].str);
			}
			if(jsonObj.HasField("Key") && jsonObj["Key"].str == "ShieldPowerupCost") {
			  ShieldPowerupCost = int.Parse(jsonObj["Value"].str);
			}
			if(jsonObj.HasField("Key") && jsonObj["Key"].str == "InvalidMovePenaltyFactor") {
			  InvalidMovePenaltyFactor = float.Parse(jsonObj["Value"].str, CultureInfo.InvariantCulture);
			}
			if(jsonObj.HasField("Key") && jsonObj["Key"].str == "BadComboPenaltyFactor") {
			   BadComboPenaltyFactor = float.Parse(jsonObj["Value"].str, CultureInfo.InvariantCulture);
			}
			if(jsonObj.HasField("Key") && jsonObj["Key"].str == "BadHeroSelectionPenaltyFactor") {
			   BadHeroSelectionPenaltyFactor = float.Parse(jsonObj["Value"].str, CultureInfo.InvariantCulture);
			}
			if(jsonObj.HasField("Key") && jsonObj["Key"].str == "ONoDifficultyIndex") {
			   ONoDifficultyIndex = float.Parse(jsonObj["Value"].str, CultureInfo.InvariantCulture);
			}
			if(jsonObj.HasField("Key") && jsonObj["Key"].str == "TreasureBoxRegenDuration") {
			   TreasureBoxRegenDuration = int.Parse(jsonObj["Value"].str);
			}
			if(jsonObj.HasField("Key") && jsonObj["Key"].str == "TreasureBoxLimitPerDay") {
			   TreasureBoxLimitPerDay = int.Parse(jsonObj["Value"].str);
			}
			if(jsonObj.HasField("Key") && jsonObj["Key"].str == "HeroReviveTime") {
			   HeroReviveTime = int.Parse(jsonObj["Value"].str);
			}
			if(jsonObj.HasField("Key") && jsonObj["Key"].str == "HeroReviveCost") {
			   HeroReviveCost = int.Parse(jsonObj["Value"].str);
			}
			if(jsonObj.HasField("Key") && jsonObj["Key"].str == "HeroReccuringRevivalPenalty") {
			   HeroReccuringRevivalPenalty = int.Parse(jsonObj["Value"].str);
			}
			if(jsonObj.HasField("Key") && jsonObj["Key"].str == "HardLevelThreshold") {
			   HardLevelThreshold = float.Parse(jsonObj["Value"].str, CultureInfo.InvariantCulture);
			}
			if(jsonObj.HasField("Key") && jsonObj["Key"].str == "InvalidMovePenaltyFactorMultiplierForHardLevels") {
			   InvalidMovePenaltyFactorMultiplierForHardLevels = float.Parse(jsonObj["Value"].str, CultureInfo.InvariantCulture);
		    }
		}
	}	 
}
