/*
 * Loads the game's configuration and meta data, keeps the meta data in memory, and derives
 * difficulty adjustments from it. Configuration and meta JSON are fetched from Parse when a
 * connection exists and written to files under the persistent data path; otherwise an existing
 * file is reused, or a copy is seeded from bundled Resources. Reads then go the other way:
 * ParseConfiguration and ParseMeta read those files back. ParseMeta rebuilds the Heroes, Enemies,
 * LevelWaves, Upgrades, InApps and BalancingKnobs members, which the lookup methods scan linearly.
 * Each loading step adds one to stepCompleted when it finishes, including coroutines that finish
 * frames later. LoadMeta reads configurations.MetaVersion, so configuration must be parsed before
 * meta is loaded.
 */
using System;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Parse;

/// <summary>
/// Lists are filled only by the PopulateAll methods, so every lookup below returns null, an empty
/// list or a default value until ParseMeta has run.
/// </summary>
public class MetaManager : MonoBehaviour
{
	/// <summary>
	/// Replaced by a new list on each PopulateAllHeroes call, so a reference to the old list keeps
	/// the old data.
	/// </summary>
	public List<HeroModel> Heroes;
	public List<EnemyModel> Enemies;
	public List<LevelWaveModel> LevelWaves;
	/// <summary>
	/// Its order is not fixed. GetLatestUpgradeForHeroId and its level overload sort this shared
	/// list in place by id, and the typed GetLatestUpgradeForHeroId overload scans it in whatever
	/// order it has at that moment.
	/// </summary>
	public List<UpgradeModel> Upgrades;
	public List<InAppModel> InApps;
	public BalancingKnobs BalancingKnobs;

	public bool IsMetaLoaded = false;

	/// <summary>
	/// Loading progress counter. Each step adds one when it finishes: a configuration backup, the
	/// update check, ParseConfiguration, LoadMeta or BackupMetaData, and ParseMeta. Coroutine steps
	/// add their one only after their network task has ended.
	/// </summary>
	public int stepCompleted = 0;
	
	public string deviceId;
	private void Start()
	{
		// Start runs before the first frame, so deviceId is null until then.
		deviceId = Utility.GetAndroidId();
	}
	/// <summary>
	/// Returns the first entry whose identifier matches exactly, using ordinal string equality.
	/// Returns null when there is no match.
	/// </summary>
	public InAppModel getInappModel( string InAppIdentifier )
	{
		
		foreach(InAppModel i in InApps)
		{
			if( i.inAppIdentifier == InAppIdentifier )
			{
				return i;
			}
		}
		return null;
	}
	/// <summary>
	/// Coroutine that downloads the configuration, keeps only rows whose Platform is "Google", and
	/// writes the first such row's "data" string over the local configuration file. It does not
	/// parse anything; ParseConfiguration must run afterwards. When there is no connection, the
	/// query fails or is cancelled, or no Google row is returned, it falls back to
	/// LoadLocalConfigurations. It adds exactly one to stepCompleted on every path.
	/// </summary>
	public IEnumerator BackupConfigurations() 
	{
		String configurationFilePath = GameDirector.instance.gameConstants.PERSISTENT_DATA_PATH + "/" + GameDirector.instance.gameConstants.CONFIGURATION_FILENAME;

		if (GameDirector.instance.gameConstants.DEBUG)
			Debug.Log ("Connectivity " + GameDirector.instance.networkManager.isConnected);
		if(GameDirector.instance.networkManager.isConnected)
		{
			Task<IEnumerable<ParseObject>> t = ParseObject.GetQuery("Configurations").FindAsync();
			// Polling with a null yield resumes the coroutine on the next frame, so the main
			// thread is not blocked while the Parse task runs.
			while (!t.IsCompleted)
				yield return null;
			if (!(t.IsFaulted || t.IsCanceled))
			{
				IEnumerable<ParseObject> parseObjects = t.Result;
				ArrayList array = new ArrayList();
				foreach(ParseObject parseObject in parseObjects)
				{
					if (GameDirector.instance.gameConstants.DEBUG)
					{
						Debug.Log ("Configuration query returned");
					}

					if (GameDirector.instance.gameConstants.DEBUG)
					{
						Debug.Log ("Android");
					}

					if (GameDirector.instance.gameConstants.DEBUG)
					{
						Debug.Log ("Google");
					}
					// Rows for other platforms are dropped here, so a result with no Google row
					// counts the same as an empty result.
					if (parseObject ["Platform"].ToString () == "Google") {
						if (GameDirector.instance.gameConstants.DEBUG)
						{
							if (GameDirector.instance.gameConstants.DEBUG)
								Debug.Log ("Google configuration");
						}
						array.Add(parseObject);
					}
				}

				if (array.Count > 0) 
				{
					// When several Google rows come back, the first in query order wins.
					ParseObject parseObject = array[0] as ParseObject;
					var metaDataJsonString = parseObject.Get<string>("data");
					// Overwriting the file means a later run without a connection reuses the last
					// configuration that was downloaded.
					Utility.WriteAllText(configurationFilePath, metaDataJsonString);
				} 
				else
				{
					LoadLocalConfigurations();
				}
			}
			else
			{
				LoadLocalConfigurations();
			}
			stepCompleted++;
		}
		else
		{
			LoadLocalConfigurations();
			stepCompleted++;
		}
		yield return null;
	}
	/// <summary>
	/// Makes sure the configuration file holds text. An empty or new file is filled from the
	/// bundled TextAsset with the same name. Existing contents are left as they are.
	/// </summary>
	private void LoadLocalConfigurations()
	{
		string configurationFilePath = GameDirector.instance.gameConstants.PERSISTENT_DATA_PATH + "/" + GameDirector.instance.gameConstants.CONFIGURATION_FILENAME;
		// OpenOrCreate followed by Close creates an empty file on first run, so the read that
		// follows always has a file to open.
		File.Open(configurationFilePath, FileMode.OpenOrCreate).Close();
		string metaDataJsonString = Utility.ReadAllText(configurationFilePath);
		
		if (String.IsNullOrEmpty(metaDataJsonString))
		{
			TextAsset txt = Resources.Load<TextAsset>(GameDirector.instance.gameConstants.CONFIGURATION_FILENAME);
			if (GameDirector.instance.gameConstants.DEBUG)
			{
				Debug.Log ("Text" + txt);
			}

			// The bundled resource must exist. If Resources.Load finds nothing it returns null,
			// and reading text from it throws.
			metaDataJsonString = txt.text;
			Utility.WriteAllText (configurationFilePath, metaDataJsonString);
		}
		
	}
	/// <summary>
	/// An alternative to BackupConfigurations. When online, it backs up the configuration table
	/// through BackupParseClasses, which writes the whole file as a JSON object keyed by table name
	/// and counts the step once it finishes, frames later. When offline, it seeds the file from
	/// Resources if the file is empty and counts the step right away.
	/// </summary>
	public void BackupConfigurationClass()
	{
		String configurationFilePath = GameDirector.instance.gameConstants.PERSISTENT_DATA_PATH + "/" + GameDirector.instance.gameConstants.CONFIGURATION_FILENAME;
		if (GameDirector.instance.networkManager.isConnected) {	
			if (GameDirector.instance.gameConstants.DEBUG)
				Debug.Log ("Configuration from internet");
			List<string> backupClassStrings = new List<string>();
			backupClassStrings.Add(GameDirector.instance.gameConstants.CONFIGURATION_TABLE_NAME);
			StartCoroutine(BackupParseClasses(backupClassStrings, configurationFilePath));
		} 
		else {
			File.Open(configurationFilePath, FileMode.OpenOrCreate).Close();
			string fileContents = Utility.ReadAllText(configurationFilePath);
			if (String.IsNullOrEmpty (fileContents)) {
				TextAsset txt = Resources.Load<TextAsset> (GameDirector.instance.gameConstants.CONFIGURATION_FILENAME);
				if (GameDirector.instance.gameConstants.DEBUG) {
					Debug.Log ("Text" + txt);
				}

				fileContents = txt.text;
				Utility.WriteAllText (configurationFilePath, fileContents);
			}
			stepCompleted++;
		}
	}
	public void CheckUpdate()
	{
		// The 0.005 tolerance absorbs float noise. For example, with GAME_VERSION 1.2 and a remote
		// version of 1.204, the test is 1.2 < 1.199, which is false, so there is no popup. With a
		// remote version of 1.21, the test is 1.2 < 1.205, which is true.
		if (GameDirector.instance.gameConstants.GAME_VERSION < GameDirector.instance.configurations.GameVersion - 0.005f) {
			if(GameDirector.instance.configurations.ShowUpdatePopup)
			{
				// The step is not counted here. It is counted later, when the popup invokes
				// UpdateGame or CancelUpdate on this GameObject. It finds them by their string
				// names, so renaming those methods breaks the popup.
				GenericPopupController.instance.ShowSingleButtonPopup(new PopupCallback(gameObject, "UpdateGame", "CancelUpdate", "CancelUpdate"),"There is a new update available", "NEW UPDATE","Update",GameDirector.instance.configurations.UpdateOptional,2,true);
			}
			else
			{
				stepCompleted++;
			}
		} else {
			stepCompleted++;
		}

	}

	/// <summary>
	/// Popup callback. When the installed version is still behind by more than 0.0005, it opens the
	/// store page and counts no step. Otherwise it counts the step.
	/// </summary>
	public void UpdateGame()
	{
		if (GameDirector.instance.gameConstants.GAME_VERSION < GameDirector.instance.configurations.GameVersion - 0.0005f) {
			Application.OpenURL (GameDirector.instance.gameConstants.GAME_PLAYSTORE_URL);
		}
		else
		{
			stepCompleted++;
		}

	}

	/// <summary>
	/// Closes the popup before counting, so loading resumes with no popup left on screen.
	/// </summary>
	public void CancelUpdate()
	{
		GenericPopupController.instance.PopupComplete();
		stepCompleted++;
	}
	/// <summary>
	/// Returns a new HeroModel built from the stored entry, not the stored entry itself.
	/// GetHeroWithHeroId returns the shared instance instead.
	/// </summary>
	public HeroModel GetNewHeroWithHeroId(int heroId)
	{
		foreach(HeroModel hero in Heroes)
		{
			if(hero.heroId == heroId)
			{
				return new HeroModel(hero);
			}

		}
		return null;
	}
	public HeroModel GetHeroWithHeroId(int heroId)
	{
		foreach(HeroModel hero in Heroes)
		{
			if(hero.heroId == heroId)
			{
				return hero;
			}
			
		}
		return null;
	}
	/// <summary>
	/// Collects every wave of the level and sorts them with LevelWaveOrderingClass. Returns an
	/// empty list when the level has no waves.
	/// </summary>
	public List<LevelWaveModel> GetLevelWaveWithLevelNumber(int levelNumber)
	{
		List<LevelWaveModel> levelWaves = new List<LevelWaveModel>();
		foreach(LevelWaveModel level in LevelWaves)
		{
			if(level.LevelNumber == levelNumber)
			{

				levelWaves.Add(level);
			}
		}
		IComparer<LevelWaveModel> comparer = new LevelWaveOrderingClass();
		levelWaves.Sort(comparer);
		return levelWaves;
	}
	/// <summary>
	/// True when any wave of the level is a Boss wave. False for an unknown level.
	/// </summary>
	public bool IsBossLevel(int levelNumber)
	{
		foreach(LevelWaveModel level in LevelWaves)
		{
			if(level.LevelNumber == levelNumber && level.levelType == LevelType.Boss)
			{				
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Reads the attribute from the first wave found for the level. Returns 0 when the level is
	/// unknown or the attribute is none of the four handled. Callers cast the result to int, which
	/// truncates it, and GetThirdWrapperRideStandardDeviation divides by RideLinearIncrement.
	/// </summary>
	public float GetThirdWrapperAttribute(ThirdWrapperAttributes attribute, int levelNumber)
	{
		foreach(LevelWaveModel level in LevelWaves)
		{
			if(level.LevelNumber == levelNumber)
			{
                if (attribute == ThirdWrapperAttributes.HoursRequiredToTriggerOYeah)
                {
                    return level.HoursRequiredToTriggerOYeah;
                }
                else if (attribute == ThirdWrapperAttributes.AttemptsRequiredBeforeOYeahHours)
                {
                    return level.AttemptsRequiredBeforeOYeahHours;
                }
                else if (attribute == ThirdWrapperAttributes.AttemptsRequiredAfterOYeahHours)
                {
                    return level.AttemptsRequiredAfterOYeahHours;
                }
                else if (attribute == ThirdWrapperAttributes.RideLinearIncrement)
                {
                    return level.RideLinearIncrement;
                }
            }
		}
		return 0.0f;
	}
	public float GetLevelDifficultyWithLevelNumber(int levelNumber)
	{
		foreach(LevelWaveModel level in LevelWaves)
		{
			if(level.LevelNumber == levelNumber)
			{
				return level.LevelDifficulty;
			}
		}
		// Unknown levels get a difficulty of 0.5 rather than 0.
		return 0.5f;
	}
	/// <summary>
	/// Reads whatever the backup step left in the configuration file and hands the parsed JSON to
	/// configurations.ParseConfigurations. Run it after a configuration backup or local load,
	/// because an empty new file is all this method creates.
	/// </summary>
	public void ParseConfiguration()
	{
		string configurationFilePath = GameDirector.instance.gameConstants.PERSISTENT_DATA_PATH + "/" + GameDirector.instance.gameConstants.CONFIGURATION_FILENAME;
		File.Open(configurationFilePath, FileMode.OpenOrCreate).Close();
		string metaDataJsonString = Utility.ReadAllText(configurationFilePath);
		JSONObject metaJson = new JSONObject(metaDataJsonString);


		GameDirector.instance.configurations.ParseConfigurations (metaJson);
        stepCompleted++;
    }
	/// <summary>
	/// Regular (non-premium) upgrades of both types for one hero, sorted by UpgradeOrderingClass.
	/// Empty when the hero has none.
	/// </summary>
	public List<UpgradeModel> GetUpgradesForHeroId(int heroId)
	{
		List<UpgradeModel> upgrades = new List<UpgradeModel>();
		foreach(UpgradeModel upgrade in Upgrades)
		{
            if (upgrade.heroId == heroId && !upgrade.IsPremium)
            {
                upgrades.Add(upgrade);
            }
            
		}
		IComparer<UpgradeModel> comparer = new UpgradeOrderingClass();
		upgrades.Sort(comparer);
		return upgrades;
	}
    /// <summary>
    /// Armor and sword purchases are both counted against a single total, so the result can exceed
    /// 100. With no matching upgrades it is 0.
    /// </summary>
    public int GetPercentageOfPurchasedBelowLevelInclusive(int level)
    {
        int purchased = 0;
        int total = 0;
        foreach (UpgradeModel upgrade in Upgrades)
        {
            if (upgrade.unlockLevel <= level && !upgrade.IsPremium)
            {
                // An id found in both purchased lists adds two. For example, with 4 eligible
                // upgrades, 3 of them in the armor list and 2 in the sword list, the result is
                // 5/4*100 = 125. The cast truncates, so 1 of 3 gives 33.
                if (Utility.Contains(GameDirector.instance.userModel.GetPurchasedArmorUpgradeID(), upgrade.upgradeId))
                {
                    purchased++;
                }
                if (Utility.Contains(GameDirector.instance.userModel.GetPurchasedSwordUpgradeID(), upgrade.upgradeId))
                {
                    purchased++;
                }
                total++;
            }

        }
        return total == 0 ? 0 : (int)((float)purchased/(float)total*100);
    }
    /// <summary>
    /// Counts purchases the same way as the regular version, but over premium upgrades only. The
    /// same double counting and truncation apply, and the result is 0 when no premium upgrade
    /// unlocks at or below the level.
    /// </summary>
    public int GetPercentageOfPurchasedPremiumBelowLevelInclusive(int level)
    {
        int purchased = 0;
        int total = 0;
        foreach (UpgradeModel upgrade in Upgrades)
        {
            if (upgrade.unlockLevel <= level && upgrade.IsPremium)
            {
                if (Utility.Contains(GameDirector.instance.userModel.GetPurchasedArmorUpgradeID(), upgrade.upgradeId))
                {
                    purchased++;
                }
                if (Utility.Contains(GameDirector.instance.userModel.GetPurchasedSwordUpgradeID(), upgrade.upgradeId))
                {
                    purchased++;
                }
                total++;
            }

        }
        return total == 0 ? 0 : (int)((float)purchased / (float)total * 100);
    }
    /// <summary>
    /// Regular armor upgrades for one hero, sorted by UpgradeOrderingClass. The armor penalty
    /// calculation walks this list by index.
    /// </summary>
    public List<UpgradeModel> GetArmorUpgradesForHeroId(int heroId)
    {
        List<UpgradeModel> upgrades = new List<UpgradeModel>();
        foreach (UpgradeModel upgrade in Upgrades)
        {
            if (upgrade.heroId == heroId && upgrade.upgradeType == UpgradeType.ArmorUpgrade && !upgrade.IsPremium)
            {
                upgrades.Add(upgrade);
            }

        }
        IComparer<UpgradeModel> comparer = new UpgradeOrderingClass();
        upgrades.Sort(comparer);
        return upgrades;
    }

    /// <summary>
    /// Scans the sorted premium armor list until the first tier above the player's unlocked level,
    /// then steps back one. With tiers unlocking at 5, 15 and 25 and 20 levels unlocked, the scan
    /// stops at index 2 and index 1 (level 15) is returned. With 3 unlocked, it stops at 0 and null
    /// is returned. With 30 unlocked, the scan runs off the end and index 2 is returned.
    /// </summary>
    public UpgradeModel GetPremiumArmorUpgradeForHeroId(int heroId)
    {
        List<UpgradeModel> upgrades = GetAllPremiumArmorUpgradesForHeroId(heroId);
        int indexOfUpgradeFound = 0;
        for (indexOfUpgradeFound = 0; indexOfUpgradeFound < upgrades.Count; indexOfUpgradeFound++)
        {
            if (upgrades[indexOfUpgradeFound].unlockLevel > GameDirector.instance.userModel.GetLevelsUnlocked())
            {
                break;
            }
        }
        indexOfUpgradeFound--;
        if (indexOfUpgradeFound >= 0)
        {
            return upgrades[indexOfUpgradeFound];
        }
        return null;
    }

    /// <summary>
    /// Same search as GetPremiumArmorUpgradeForHeroId, but against the given level instead of the
    /// player's unlocked level.
    /// </summary>
    public UpgradeModel GetPremiumArmorUpgradeForHeroIdBelowLevelInclusive(int heroId, int level)
    {
        List<UpgradeModel> upgrades = GetAllPremiumArmorUpgradesForHeroId(heroId);
        int indexOfUpgradeFound = 0;
        for (indexOfUpgradeFound = 0; indexOfUpgradeFound < upgrades.Count; indexOfUpgradeFound++)
        {
            if (upgrades[indexOfUpgradeFound].unlockLevel > level)
            {
                break;
            }
        }
        indexOfUpgradeFound--;
        if (indexOfUpgradeFound >= 0)
        {
            return upgrades[indexOfUpgradeFound];
        }
        return null;
    }
    /// <summary>
    /// Premium armor tiers for one hero in UpgradeOrderingClass order. Both the premium armor
    /// getters and the in-app armor modifier index into this list.
    /// </summary>
    private List<UpgradeModel> GetAllPremiumArmorUpgradesForHeroId(int heroId)
    {
        List<UpgradeModel> upgrades = new List<UpgradeModel>();
        foreach (UpgradeModel upgrade in Upgrades)
        {
            if (upgrade.heroId == heroId && upgrade.upgradeType == UpgradeType.ArmorUpgrade && upgrade.IsPremium)
            {
                upgrades.Add(upgrade);
            }

        }
        IComparer<UpgradeModel> comparer = new UpgradeOrderingClass();
        upgrades.Sort(comparer);
        return upgrades;
    }
    /// <summary>
    /// Regular sword upgrades for one hero, sorted by UpgradeOrderingClass. The sword penalty
    /// calculation walks this list by index.
    /// </summary>
    public List<UpgradeModel> GetSwordUpgradesForHeroId(int heroId)
    {
        List<UpgradeModel> upgrades = new List<UpgradeModel>();
        foreach (UpgradeModel upgrade in Upgrades)
        {
            if (upgrade.heroId == heroId && upgrade.upgradeType == UpgradeType.SwordUpgrade && !upgrade.IsPremium)
            {
                upgrades.Add(upgrade);
            }

        }
        IComparer<UpgradeModel> comparer = new UpgradeOrderingClass();
        upgrades.Sort(comparer);
        return upgrades;
    }
    /// <summary>
    /// The shared Upgrades list is sorted in place by the id comparer, so its order changes for
    /// every other reader. The search stops at the first matching tier that is still locked and
    /// then steps back to the hero's previous regular entry.
    /// </summary>
    public UpgradeModel GetLatestUpgradeForHeroId(int heroId)
	{
		if (GameDirector.instance.gameConstants.DEBUG)
			Debug.Log ("Upgrades I , Getting Latest Upgrade For Hero:  Upgrades Count: " + Upgrades.Count + " HeroID: " + heroId);
		IComparer<UpgradeModel> comparer = new UpgradeOrderingClassById();
		Upgrades.Sort(comparer);
		int indexOfUpgradeFound = 0; 
		// Worked case: ids in order A(hero 1, level 1), B(hero 2, level 1), C(hero 1, level 10),
		// D(hero 1, level 20), with 12 levels unlocked and hero 1. The scan breaks at D, steps
		// back to C, and C passes the filter, so C is returned. The type is not checked, so armor
		// and sword tiers are mixed.
		for (indexOfUpgradeFound = 0; indexOfUpgradeFound < Upgrades.Count; indexOfUpgradeFound++)
		{
            if (Upgrades[indexOfUpgradeFound].heroId == heroId && Upgrades[indexOfUpgradeFound].unlockLevel > GameDirector.instance.userModel.GetLevelsUnlocked() && !Upgrades[indexOfUpgradeFound].IsPremium)
            {
				break;
			}
		}
		indexOfUpgradeFound--;
        // Steps past premium entries and other heroes' entries; null when none of the hero's is
        // left before the locked tier.
        while(indexOfUpgradeFound >= 0 && (Upgrades[indexOfUpgradeFound].IsPremium || Upgrades[indexOfUpgradeFound].heroId != heroId))
        {
            indexOfUpgradeFound--;
        }
		if (indexOfUpgradeFound>=0) 
		{
			return Upgrades[indexOfUpgradeFound];
		}
		return null;
	}
    /// <summary>
    /// Same search as GetLatestUpgradeForHeroId, with the level passed in. It also re-sorts the
    /// shared Upgrades list in place.
    /// </summary>
    public UpgradeModel GetLatestUpgradeForHeroIdBelowLevelInclusive(int heroId, int level)
    {
        if (GameDirector.instance.gameConstants.DEBUG)
            Debug.Log("Upgrades I , Getting Latest Upgrade For Hero:  Upgrades Count: " + Upgrades.Count + " HeroID: " + heroId);
        IComparer<UpgradeModel> comparer = new UpgradeOrderingClassById();
        Upgrades.Sort(comparer);
        int indexOfUpgradeFound = 0;
        for (indexOfUpgradeFound = 0; indexOfUpgradeFound < Upgrades.Count; indexOfUpgradeFound++)
        {
            if (Upgrades[indexOfUpgradeFound].heroId == heroId && Upgrades[indexOfUpgradeFound].unlockLevel > level && !Upgrades[indexOfUpgradeFound].IsPremium)
            {
                break;
            }
        }
        indexOfUpgradeFound--;
        while (indexOfUpgradeFound >= 0 && (Upgrades[indexOfUpgradeFound].IsPremium || Upgrades[indexOfUpgradeFound].heroId != heroId))
        {
            indexOfUpgradeFound--;
        }
        if (indexOfUpgradeFound >= 0)
        {
            return Upgrades[indexOfUpgradeFound];
        }
        return null;
    }

    /// <summary>
    /// Matches the upgrade type as well, but does not sort Upgrades. The result therefore depends
    /// on the list's current order, which is id order only after a sorting overload has run.
    /// </summary>
    public UpgradeModel GetLatestUpgradeForHeroId(int heroId, UpgradeType upgradeTypeToCheck)
    {
        int indexOfUpgradeFound = 0;
        for (indexOfUpgradeFound = 0; indexOfUpgradeFound < Upgrades.Count; indexOfUpgradeFound++)
        {
            if (Upgrades[indexOfUpgradeFound].heroId == heroId && Upgrades[indexOfUpgradeFound].unlockLevel > GameDirector.instance.userModel.GetLevelsUnlocked() && Upgrades[indexOfUpgradeFound].upgradeType == upgradeTypeToCheck && !Upgrades[indexOfUpgradeFound].IsPremium)
            {
                break;
            }
        }
        indexOfUpgradeFound--;
        while (indexOfUpgradeFound >= 0 && (Upgrades[indexOfUpgradeFound].IsPremium || Upgrades[indexOfUpgradeFound].heroId != heroId || Upgrades[indexOfUpgradeFound].upgradeType != upgradeTypeToCheck))
        {
            indexOfUpgradeFound--;
        }
        if (indexOfUpgradeFound >= 0)
        {
            return Upgrades[indexOfUpgradeFound];
        }
        return null;
    }

    /// <summary>
    /// Picks the hero's regular list for the given type; any type other than ArmorUpgrade uses the
    /// sword list. It returns the last tier before the first one locked above the level. With tiers
    /// at 1, 10 and 20 and level 10, the scan breaks at index 2 and returns index 1. Those lists
    /// already exclude premium entries.
    /// </summary>
    public UpgradeModel GetLatestUpgradeForHeroIdBelowLevelInclusive(int heroId, int level, UpgradeType upgradeTypeToCheck)
    {
        List<UpgradeModel> upgrades = null;
        if (upgradeTypeToCheck == UpgradeType.ArmorUpgrade)
        {
            upgrades = GetArmorUpgradesForHeroId(heroId);
        }
        else
        {
            upgrades = GetSwordUpgradesForHeroId(heroId);
        }
        int indexOfUpgradeFound = 0;
        for (indexOfUpgradeFound = 0; indexOfUpgradeFound < upgrades.Count; indexOfUpgradeFound++)
        {
            if (upgrades[indexOfUpgradeFound].unlockLevel > level)
            {
                break;
            }
        }
        indexOfUpgradeFound--;
        if (indexOfUpgradeFound >= 0 && upgrades[indexOfUpgradeFound].IsPremium)
        {
            indexOfUpgradeFound--;
        }
        if (indexOfUpgradeFound >= 0)
        {
            return upgrades[indexOfUpgradeFound];
        }
        return null;
    }
    /// <summary>
    /// Premium sword counterpart of the armor search, against a given level. Returns null when the
    /// first premium tier is above the level.
    /// </summary>
    public UpgradeModel GetPremiumSwordUpgradeForHeroIdBelowLevelInclusive(int heroId, int level)
    {
        List<UpgradeModel> upgrades = GetAllPremiumSwordUpgradesForHeroId(heroId);
        int indexOfUpgradeFound = 0;
        for (indexOfUpgradeFound = 0; indexOfUpgradeFound < upgrades.Count; indexOfUpgradeFound++)
        {
            if (upgrades[indexOfUpgradeFound].unlockLevel > level)
            {
                break;
            }
        }
        indexOfUpgradeFound--;
        if (indexOfUpgradeFound >= 0)
        {
            return upgrades[indexOfUpgradeFound];
        }
        return null;
    }
    /// <summary>
    /// Premium sword tier for the player's unlocked level. The sword penalty calculation uses it to
    /// decide whether the equipped sword cancels the penalty.
    /// </summary>
    public UpgradeModel GetPremiumSwordUpgradeForHeroId(int heroId)
    {
        List<UpgradeModel> upgrades = GetAllPremiumSwordUpgradesForHeroId(heroId);
        int indexOfUpgradeFound = 0;
        for (indexOfUpgradeFound = 0; indexOfUpgradeFound < upgrades.Count; indexOfUpgradeFound++)
        {
            if (upgrades[indexOfUpgradeFound].unlockLevel > GameDirector.instance.userModel.GetLevelsUnlocked())
            {
                break;
            }
        }
        indexOfUpgradeFound--;
        if (indexOfUpgradeFound >= 0)
        {
            return upgrades[indexOfUpgradeFound];
        }
        return null;
    }
    /// <summary>
    /// Premium sword tiers for one hero in UpgradeOrderingClass order. Both the premium sword
    /// getters and the in-app sword modifier index into this list.
    /// </summary>
    private List<UpgradeModel> GetAllPremiumSwordUpgradesForHeroId(int heroId)
    {
        List<UpgradeModel> upgrades = new List<UpgradeModel>();
        foreach (UpgradeModel upgrade in Upgrades)
        {
            if (upgrade.heroId == heroId && upgrade.upgradeType == UpgradeType.SwordUpgrade && upgrade.IsPremium)
            {
                upgrades.Add(upgrade);
            }

        }
        IComparer<UpgradeModel> comparer = new UpgradeOrderingClass();
        upgrades.Sort(comparer);
        return upgrades;
    }

    /// <summary>
    /// Returns the stored instance, not a copy, for the first matching id. Returns null when there
    /// is none.
    /// </summary>
    public UpgradeModel GetUpgradeModelForUpgradeId(int uId)
	{
		foreach (UpgradeModel upgrade in Upgrades)
		{
			if(upgrade.upgradeId == uId)
			{
				return upgrade;
			}
		}
		return null;
	}
	/// <summary>
	/// Returns 0 for an unknown id, which looks the same as an upgrade whose value really is 0.
	/// </summary>
	public float GetUpgradeValueForUpgradeId(int uId)
	{
		foreach (UpgradeModel upgrade in Upgrades)
		{
			if(upgrade.upgradeId == uId)
			{
				return upgrade.upgradeValue;
			}
		}
		return 0;
	}
	/// <summary>
	/// Enemy ids are floats compared with exact equality, so an id must equal the stored value bit
	/// for bit. Returns a new EnemyModel built from the match.
	/// </summary>
	public EnemyModel GetNewEnemyWithEnemyId(float enemyId)
	{
		foreach(EnemyModel enemy in Enemies)
		{
			if(enemy.enemyId == enemyId)
			{
				return new EnemyModel(enemy);
			}
		}
		return null;
	}

	public EnemyModel GetEnemyWithEnemyId(float enemyId)
	{
		foreach(EnemyModel enemy in Enemies)
		{
			if(enemy.enemyId == enemyId)
			{
				return enemy;
			}
		}
		return null;
	}

	public EnemyModel GetEnemyWithCodeName(string codeName)
	{
		foreach(EnemyModel enemy in Enemies)
		{
			if(enemy.codeName == codeName)
			{
				return enemy;
			}
		}
		return null;
	}
	/// <summary>
	/// An id of 0 marks an empty slot and is skipped. Results keep slot order, each match is added
	/// as a new EnemyModel, and passing the same id twice yields two models.
	/// </summary>
	public List<EnemyModel> GetAllEnemyWithIds(float enemyId1 , float enemyId2, float enemyId3)
	{
		List<EnemyModel> enemyModels = new List<EnemyModel>();

		if(enemyId1!= 0.0f)
		{
			foreach(EnemyModel enemy in Enemies)
			{
				if(enemy.enemyId == enemyId1)
				{
					enemyModels.Add(new EnemyModel(enemy));
				}
			}
		}
		if(enemyId2!=0.0f)
		{
			foreach(EnemyModel enemy in Enemies)
			{
				if(enemy.enemyId == enemyId2)
				{
					enemyModels.Add(new EnemyModel(enemy));
				}
			}
		}
		
		if(enemyId3!=0.0f)
		{
			foreach(EnemyModel enemy in Enemies)
			{
				if(enemy.enemyId == enemyId3)
				{
					enemyModels.Add(new EnemyModel(enemy));
				}
			}
		}

		return enemyModels;
	}
	/// <summary>
	/// Lists the of enemy ids in number of levels.
	/// </summary>
	/// <returns>The of enemy ids in levels.</returns>
	/// <param name="levels">Levels.</param>
	public List<float> ListOfEnemyIdsInLevels(int levels)
	{
		// Scans levels 1 through the given number inclusive. It keeps each nonzero enemy id once,
		// in first-seen order. The cost is levels times waves.
		List<float> enemyIdsInLevels = new List<float>();
		for (int i = 1; i <= levels; i++)
		{
			for(int j=0; j<LevelWaves.Count;j++)
			{
				if(LevelWaves[j].LevelNumber == i)
				{
					if (LevelWaves[j].LevelNumber == 3) 
					{
						Debug.Log ("Level Waves 3" + LevelWaves [j].Enemy1 + " " + LevelWaves [j].Enemy2 + " " + LevelWaves [j].Enemy3);
					}
					if(!enemyIdsInLevels.Contains(LevelWaves[j].Enemy1) && LevelWaves[j].Enemy1 != 0.0f)
					{
						enemyIdsInLevels.Add(LevelWaves[j].Enemy1);
					}
					if(!enemyIdsInLevels.Contains(LevelWaves[j].Enemy2) && LevelWaves[j].Enemy2 != 0.0f)
					{
						enemyIdsInLevels.Add(LevelWaves[j].Enemy2);
					}
					if(!enemyIdsInLevels.Contains(LevelWaves[j].Enemy3) && LevelWaves[j].Enemy3 != 0.0f)
					{
						enemyIdsInLevels.Add(LevelWaves[j].Enemy3);
					}
				}
			}
		}
		return enemyIdsInLevels;
	}
	/// <summary>
	/// Meta is re-downloaded only when the MetaVersion stored in PlayerPrefs differs from the one
	/// in the parsed configuration. The default of -1 makes the first run always fetch. In that
	/// case BackupMetaData counts the step. When the versions match, the existing file is kept and
	/// the step is counted here. When offline, the file is seeded from Resources if empty.
	/// </summary>
	public IEnumerator LoadMeta()
	{			
		if(GameDirector.instance.networkManager.isConnected)
		{
			if(PlayerPrefs.GetInt("metaDataVersion",-1)!= GameDirector.instance.configurations.MetaVersion)
			{
				Debug.Log ("Fetching");
				String backupFile = GameDirector.instance.gameConstants.PERSISTENT_DATA_PATH + "/" + GameDirector.instance.gameConstants.LOCAL_META_FILENAME;
				StartCoroutine(BackupMetaData(backupFile));
			}
			else
			{
				Debug.Log("Not downloading new meta");
				stepCompleted+=1;
			}
			yield return null;
			
		}
		else
		{
			LoadLocalMetaData();
			stepCompleted+=1;
			yield return null;
			
		}
		yield return null;
	}

	/// <summary>
	/// Rebuilds every meta list from the local meta file. It expects the keys Enemies, Heroes,
	/// Levels, Upgrades, InApps and BalancingKnobs. Each Populate call replaces its member with a
	/// new object, so lists fetched earlier by other code keep the previous data.
	/// </summary>
	public void ParseMeta()
	{
		
		string filePath = GameDirector.instance.gameConstants.PERSISTENT_DATA_PATH + "/" + GameDirector.instance.gameConstants.LOCAL_META_FILENAME;
		File.Open(filePath, FileMode.OpenOrCreate).Close();
		string metaDataJsonString = Utility.ReadAllText(filePath);
		Debug.Log("MetafileString" + metaDataJsonString);
		JSONObject metaJson = new JSONObject(metaDataJsonString);
		Debug.Log("MetaJSON" + metaJson.str);
		PopulateAllEnemies(metaJson["Enemies"].list);
		PopulateAllHeroes(metaJson["Heroes"].list);
		PopulateAllLevelWaves(metaJson["Levels"].list);
		PopulateAllUpgrades(metaJson["Upgrades"].list);
		PopulateAllInApps(metaJson["InApps"].list);
		PopulateAllBalancingKnobs (metaJson ["BalancingKnobs"]);
		stepCompleted+=1;

	}
	/// <summary>
	/// Looks up the row whose Key is MetaVersion in the cached configuration table and compares its
	/// Value, parsed with the invariant culture, to the given version. For example, a stored "3"
	/// against 2.0 gives false. Returns true only when the stored value is not greater.
	/// </summary>
	private bool IsMetaUptodate(float metaVersion)
	{
		string configurationFilePath = GameDirector.instance.gameConstants.PERSISTENT_DATA_PATH + "/" + GameDirector.instance.gameConstants.CONFIGURATION_FILENAME;
		File.Open(configurationFilePath, FileMode.OpenOrCreate).Close();
		string metaDataJsonString = Utility.ReadAllText(configurationFilePath);
		JSONObject metaJson = new JSONObject(metaDataJsonString);

		List<JSONObject> listOfAllConfigurations = metaJson [GameDirector.instance.gameConstants.CONFIGURATION_TABLE_NAME].list;

		foreach(JSONObject j in listOfAllConfigurations)
		{
			if(j["Key"].str =="MetaVersion")
			{
				if(float.Parse(j["Value"].str, CultureInfo.InvariantCulture) > metaVersion)
				{
					return false;
				}
				return true;

			}
		}

		//If we can't find metaVersion key in configuration, then just load the local data
		return false;
	}
	/// <summary>
	/// Fills the meta file from the bundled resource only when the file is empty. Otherwise the
	/// file is left untouched. Like the configuration seeding, it needs that resource to be
	/// present.
	/// </summary>
	private void LoadLocalMetaData()
	{
		Debug.Log("Loading local meta");
		String configurationFilePath = GameDirector.instance.gameConstants.PERSISTENT_DATA_PATH + "/" + GameDirector.instance.gameConstants.LOCAL_META_FILENAME;
		File.Open(configurationFilePath, FileMode.OpenOrCreate).Close();
		string metaDataJsonString = Utility.ReadAllText(configurationFilePath);
		if (String.IsNullOrEmpty(metaDataJsonString))
		{
			TextAsset txt = Resources.Load<TextAsset>(GameDirector.instance.gameConstants.LOCAL_META_FILENAME);
			
			metaDataJsonString = txt.text;
			Utility.WriteAllText(configurationFilePath, metaDataJsonString);
		}
		
		
	}
	
	private IEnumerator BackupMetaData(String backupFile)
	{

		// Formats GAME_VERSION with the invariant culture, so the version string matched on the
		// server uses a dot decimal separator on every device locale.
		Task<IEnumerable<ParseObject>> t = ParseObject.GetQuery("MetaData").WhereEqualTo("version",GameDirector.instance.gameConstants.GAME_VERSION.ToString(CultureInfo.InvariantCulture)).FindAsync();
		while (!t.IsCompleted)
			yield return null;
		if (!(t.IsFaulted || t.IsCanceled))
		{
			IEnumerable<ParseObject> parseObjects = t.Result;
			ArrayList array = new ArrayList();
			foreach(ParseObject parseObject in parseObjects)
			{
				array.Add(parseObject);
			}
			
			if (array.Count > 0) 
			{
				ParseObject parseObject = array[0] as ParseObject;
				var metaDataJsonString = parseObject.Get<string>("data");
				Utility.WriteAllText(backupFile, metaDataJsonString);
				// The version is recorded only after a successful write, so a failed or empty
				// fetch makes LoadMeta try again on the next launch.
				PlayerPrefs.SetInt("metaDataVersion",GameDirector.instance.configurations.MetaVersion);
			} 
			else
			{
				LoadLocalMetaData();
			}
		}
		else
		{
			LoadLocalMetaData();
		}
		// Counted once on every path, success or fallback.
		stepCompleted+=1;
			
		yield return null;
	}

	/// <summary>
	/// For each class name, downloads all rows into an object keyed by class name, holding an array
	/// of objects that map each field to its ToString value. The file is written once, after the
	/// last class. A failed class reuses its section from the previous file, or from the bundled
	/// resource when that file is empty.
	/// </summary>
	private IEnumerator BackupParseClasses(List<string> classesToBackup, String backupFile)
	{
		if (GameDirector.instance.gameConstants.DEBUG)
		{
			Debug.Log("Backing parse class");
		}
		JSONObject metaJson = new JSONObject(JSONObject.Type.OBJECT);
		int i=0;
		foreach (string classToBackup in classesToBackup)
		{
			if (GameDirector.instance.gameConstants.DEBUG)
			{
				Debug.Log("classesToBackup" + classesToBackup.Count);
			}
			var query = ParseObject.GetQuery(classToBackup);
			Task<IEnumerable<ParseObject>> t = query.FindAsync();
			// The loop ends as soon as the task reports an exception or finishes, whichever comes
			// first.
			while (t.Exception == null && !t.IsCompleted)
			{
				yield return null;
			}
			
			if (t.Exception != null)
			{
				if (GameDirector.instance.gameConstants.DEBUG)
				{
					Debug.Log("Exception" + t.Exception.Message);
				}
			}

			if (!(t.IsFaulted || t.IsCanceled))
			{
				if (GameDirector.instance.gameConstants.DEBUG)
				{
					Debug.Log("Backing up" );
				}

				IEnumerable<ParseObject> results = t.Result;
				JSONObject arrayOfObjects = new JSONObject(JSONObject.Type.ARRAY);

				foreach (ParseObject obj in results)
				{
					JSONObject parseObjectJson = new JSONObject(JSONObject.Type.OBJECT);
					foreach (string key in obj.Keys)
					{
						// Every field is stored as a string, so numbers and nested values reach
						// the file in their ToString form.
						parseObjectJson.AddField(key,obj[key].ToString());
						if(classToBackup == GameDirector.instance.gameConstants.CONFIGURATION_TABLE_NAME)
						{
							parseObjectJson.AddField ("updatedAt", obj.UpdatedAt.ToString());
						}
                    }
					arrayOfObjects.Add(parseObjectJson);
				}
				
				// A class with no rows adds no section, because the section key is taken from the
				// first row's ClassName.
				if(results.Count() > 0)
				{
					metaJson.AddField(results.ElementAt(0).ClassName, arrayOfObjects);
				}
				
			}
			else
			{
				// The backup file has not been rewritten yet at this point, so this reads the
				// previous run's contents rather than a partial result.
				string fileContents = Utility.ReadAllText(backupFile);
				if (!String.IsNullOrEmpty(fileContents))
				{
					JSONObject json = new JSONObject(fileContents);
					metaJson.AddField(classToBackup, json.GetField(classToBackup));
					if (GameDirector.instance.gameConstants.DEBUG)
					{
						Debug.Log ("Meta, Backup not complete");
					}
				}
				else
				{
					if (GameDirector.instance.gameConstants.DEBUG)
					{
						Debug.Log ("Meta, fetching from resources");
					}
					if(classToBackup == GameDirector.instance.gameConstants.CONFIGURATION_TABLE_NAME)
					{
						if (GameDirector.instance.gameConstants.DEBUG)
						{
							Debug.Log ("Getting configuration frmo resources");
						}
						TextAsset txt = Resources.Load<TextAsset>(GameDirector.instance.gameConstants.CONFIGURATION_FILENAME);
						if (GameDirector.instance.gameConstants.DEBUG)
						{
							Debug.Log ("Text" + txt);
						}

						JSONObject json = new JSONObject(txt.text);
						metaJson.AddField(classToBackup, json.GetField(classToBackup));
					}
					else
					{
						if (GameDirector.instance.gameConstants.DEBUG)
						{
							Debug.Log ("Getting configuration frmo resources");
						}
						TextAsset txt = Resources.Load<TextAsset>(GameDirector.instance.gameConstants.LOCAL_META_FILENAME);
						if (GameDirector.instance.gameConstants.DEBUG)
						{
							Debug.Log ("Text" + txt);
						}

						JSONObject json = new JSONObject(txt.text);
						metaJson.AddField(classToBackup, json.GetField(classToBackup));
					}
					
				}
			}
			i++;
			// Writing only after the last class keeps the fallback reads above working from the
			// old file. It also means the step is counted once, at the end.
			if(i==classesToBackup.Count)
			{
				Utility.WriteAllText(backupFile, metaJson.ToString());
				stepCompleted+=1;
			}

		}
		// The meta version is recorded only when the Heroes class was part of the backup.
		if (classesToBackup.Contains ("Heroes")) 
		{
			PlayerPrefs.SetInt ("metaDataVersion", GameDirector.instance.configurations.MetaVersion);
		}
		yield return null;
	}
	/// <summary>
	/// Each entry is filled by HeroModel.PopulateHeroModel. An empty JSON list leaves Heroes empty
	/// but not null.
	/// </summary>
	public void PopulateAllHeroes(List<JSONObject> listOfHeroesJson)
	{
		Heroes = new List<HeroModel>();
		foreach(JSONObject heroJSON in listOfHeroesJson )
		{
			HeroModel newHeroModel = new HeroModel();
			newHeroModel.PopulateHeroModel(heroJSON);
			
			Heroes.Add (newHeroModel);
		}

		
	}
	/// <summary>
	/// Builds Enemies from the JSON list, one EnemyModel per entry.
	/// </summary>
	public void PopulateAllEnemies(List<JSONObject> listOfEnemiesJson)
	{
		Enemies = new List<EnemyModel>();
		foreach(JSONObject enemyJSON in listOfEnemiesJson )
		{
			EnemyModel newEnemyModel = new EnemyModel();
			newEnemyModel.PopulateEnemyModel(enemyJSON);
			
			Enemies.Add (newEnemyModel);
		}

		
	}
	/// <summary>
	/// Builds LevelWaves, which holds every wave of every level in a single flat list.
	/// </summary>
	public void PopulateAllLevelWaves(List<JSONObject> listOfLevelWaves)
	{
		LevelWaves = new List<LevelWaveModel>();
		foreach(JSONObject levelWaveJson in listOfLevelWaves )
		{
			LevelWaveModel levelWave = new LevelWaveModel();
			levelWave.PopulateLevelWaveModel(levelWaveJson);
			
			LevelWaves.Add (levelWave);
		}
		
		
	}
	/// <summary>
	/// Builds Upgrades in JSON order. Sorting happens later, in the individual getters.
	/// </summary>
	public void PopulateAllUpgrades(List<JSONObject> listOfUpgradesJson)
	{
		Upgrades = new List<UpgradeModel>();
		foreach(JSONObject upgradesJson in listOfUpgradesJson )
		{

			UpgradeModel upgradeModel = new UpgradeModel();
			upgradeModel.PopulateUpgradeModel(upgradesJson);
			
			Upgrades.Add (upgradeModel);
		}
		
		
	}
	/// <summary>
	/// Builds InApps, which the identifier lookups and GetInappProductIdientifiers scan.
	/// </summary>
	public void PopulateAllInApps(List<JSONObject> listOfInAppsJson)
	{
		InApps = new List<InAppModel>();
		foreach(JSONObject inAppsJson in listOfInAppsJson )
		{
			
			InAppModel inAppModel = new InAppModel();
			inAppModel.PopulateInAppModel(inAppsJson);
			
			InApps.Add (inAppModel);
		}
		
		
	}
	/// <summary>
	/// Receives a single JSON object rather than a list, and replaces BalancingKnobs with a newly
	/// populated instance.
	/// </summary>
	public void PopulateAllBalancingKnobs(JSONObject listOfBalancingKnobsJson)
	{

			this.BalancingKnobs = new BalancingKnobs();
			this.BalancingKnobs.PopulateBalancingKnobs(  listOfBalancingKnobsJson   ); 

		
		
	}
	public float GetDifficultyIndexModifierBasedOnExperience(int heroId, int currentLevel, float winningChance)
	{
        // The experience path applies only when the win chance is below
        // MAX_LEVEL_DIFFICULTY_TO_TRIGGER_THIRD_WRAPPER and the player is on their highest
        // unlocked level. Otherwise it goes straight to the exponential fallback at the end.
        if (winningChance < GameDirector.instance.gameConstants.MAX_LEVEL_DIFFICULTY_TO_TRIGGER_THIRD_WRAPPER && currentLevel == GameDirector.instance.userModel.GetLevelsUnlocked())
        {
            if (GameDirector.instance.gameConstants.DEBUG)
            {
                Debug.Log("GameDirector.instance.userModel.GetCurrentLevelExperience().Count " + GameDirector.instance.userModel.GetCurrentLevelExperience().Count);
            }
            TimeSpan hoursSinceLastLevelCompletion = DateTime.Now.Subtract(GameDirector.instance.userModel.GetLastLevelCompletionTime());
            if (hoursSinceLastLevelCompletion.Ticks<0)//-ve timespan -> user changed the time
            {
                // The reset is stored in the user model, so the hours clock restarts from now and
                // the recomputed span is about zero.
                GameDirector.instance.userModel.SetLastLevelCompletionTime(DateTime.Now);
                hoursSinceLastLevelCompletion = DateTime.Now.Subtract(GameDirector.instance.userModel.GetLastLevelCompletionTime());
            }
            if (GameDirector.instance.gameConstants.DEBUG)
            {
                Debug.Log(" hoursSinceLastLevelCompletion.TotalHours" + hoursSinceLastLevelCompletion.TotalHours);
            }
            // The attribute values are truncated by the int cast. An HoursRequiredToTriggerOYeah
            // of 2.9 acts as 2, so either enough attempts or enough elapsed hours can trigger the
            // OYeah branch.
            if (GameDirector.instance.userModel.GetCurrentLevelExperience().Count >= (int)GetThirdWrapperAttribute(ThirdWrapperAttributes.AttemptsRequiredAfterOYeahHours, currentLevel)
                || hoursSinceLastLevelCompletion.TotalHours >= (int)GetThirdWrapperAttribute(ThirdWrapperAttributes.HoursRequiredToTriggerOYeah, currentLevel))
            {
                // Level 0 and boss levels never enter this branch. They go on to the next check,
                // where the same test sends them to the ride-and-noise branch.
                if (currentLevel != 0 && !GameDirector.instance.networkManager.metaManager.IsBossLevel(currentLevel))
                {
                    // Sets the combat manager's flag as a side effect. It is not cleared here.
                    GameDirector.instance.GetManager().combatManager.OYeah = true;
                    // For example, with 5 attempts, AttemptsRequiredBeforeOYeahHours of 3 and
                    // RideLinearIncrement of 0.1, the increment is (5+1-3)*0.1 = 0.3, and 0.15 is
                    // returned.
                    float linearIncrement = (GameDirector.instance.userModel.GetCurrentLevelExperience().Count + 1 - (int)GetThirdWrapperAttribute(ThirdWrapperAttributes.AttemptsRequiredBeforeOYeahHours, currentLevel)) * GetThirdWrapperAttribute(ThirdWrapperAttributes.RideLinearIncrement, currentLevel); ;
                    if (GameDirector.instance.gameConstants.DEBUG)
                    {
                        UnityEngine.Debug.Log("linearIncrement = " + linearIncrement.ToString("F3"));
                    }
                    return (linearIncrement / 2);
                }
            }
            if (GameDirector.instance.userModel.GetCurrentLevelExperience().Count >= (int)GetThirdWrapperAttribute(ThirdWrapperAttributes.AttemptsRequiredBeforeOYeahHours, currentLevel))
            {
                // Even after enough attempts, OYeah is granted only on the one-in-a-hundred roll.
                if (currentLevel != 0 && !GameDirector.instance.networkManager.metaManager.IsBossLevel(currentLevel) && IsLuckyEnoughForOYeah())
                {
                    GameDirector.instance.GetManager().combatManager.OYeah = true;
                    float linearIncrement = (GameDirector.instance.userModel.GetCurrentLevelExperience().Count + 1 - (int)GetThirdWrapperAttribute(ThirdWrapperAttributes.AttemptsRequiredBeforeOYeahHours, currentLevel)) * GetThirdWrapperAttribute(ThirdWrapperAttributes.RideLinearIncrement, currentLevel);
                    if (GameDirector.instance.gameConstants.DEBUG)
                    {
                        UnityEngine.Debug.Log("linearIncrement = " + linearIncrement.ToString("F3"));
                    }
                    return (linearIncrement / 2);
                }
                else
                {
                    // Same ride increment as above, capped at 1.0 and not halved. The example
                    // above gives 0.3.
                    float linearIncrement = Mathf.Min((GameDirector.instance.userModel.GetCurrentLevelExperience().Count + 1 - (int)GetThirdWrapperAttribute(ThirdWrapperAttributes.AttemptsRequiredBeforeOYeahHours, currentLevel)) * GetThirdWrapperAttribute(ThirdWrapperAttributes.RideLinearIncrement, currentLevel), 1.0f);
                    // Noise has mean 0, and its spread comes from
                    // GetThirdWrapperRideStandardDeviation, where the ride runs from the current
                    // win chance to 1.0.
                    float gaussianDeviation = rnd(0.0f, GetThirdWrapperRideStandardDeviation(winningChance, 1.0f, currentLevel));
                    if (GameDirector.instance.gameConstants.DEBUG)
                    {
                        UnityEngine.Debug.Log("linearIncrement = " + linearIncrement.ToString("F3"));
                    }
                    if (GameDirector.instance.gameConstants.DEBUG)
                    {
                        UnityEngine.Debug.Log("gaussianDeviation = " + gaussianDeviation.ToString("F3"));
                    }
                    return linearIncrement + gaussianDeviation;
                }
            }
        }
        if(winningChance<0.5f)
        {
			// Adds a positive amount below the gap to the capped maximum. For a win chance of 0.3,
			// the sample falls in [0.3, 0.36), so the result is in [0, 0.06). For 0.47, the cap of
			// 0.5 narrows the gap to 0.03.
			return GetExponentiallyDistributedNumber(winningChance, Mathf.Min(winningChance + 0.06f, 0.5f)) - winningChance;
		}
		return 0f;

	}

	/// <summary>
	/// Draws from an exponential distribution with rate 1, shifted to start at minVal and scaled so
	/// that t = 6 lands on maxVal. Draws at or above maxVal are rejected and redrawn, which happens
	/// with probability e^-6, about 0.25 percent. maxVal must exceed minVal, or every draw is
	/// rejected and the loop never ends.
	/// </summary>
	public float GetExponentiallyDistributedNumber(float minVal, float maxVal)
	{
		float number = 0.0f;

		float lambda = 1.0f;
		do
		{
			float u = UnityEngine.Random.Range(0f, 1f);

			if (GameDirector.instance.gameConstants.DEBUG) 
			{
				Debug.Log ("u" + u);
			}

			// Inverse-transform sampling: t = -ln(1-u). If u is exactly 1, t is infinite and the
			// draw is simply rejected.
			float t = (float) (-Math.Log(1 - u) / lambda);

			if (GameDirector.instance.gameConstants.DEBUG) 
			{
				Debug.Log ("t" + t);
			}

			float increment = (maxVal - minVal) / 6f;

			if (GameDirector.instance.gameConstants.DEBUG) 
			{
				Debug.Log ("increment" + increment);
			}

			
			number  = minVal + t * increment;
			if(number < maxVal)
			{
				if (GameDirector.instance.gameConstants.DEBUG) 
				{
					Debug.Log ("GetExponentiallyDistributedNumber = " + number.ToString("F3"));
				}
			}
			
			
		}
		while (number >= maxVal);
		
		return number;

	}
	public bool IsLuckyEnoughForOYeah()
	{
		// Unity's integer Random.Range excludes its maximum, giving 0 to 99, so this is a 1
		// percent chance.
		if (UnityEngine.Random.Range(0,100) == 0)
			return true;

		return false;
	}
	/// <summary>
	/// Returns RideLinearIncrement divided by a factor that falls from 9 at either end of the ride
	/// to 3 at its middle, so the noise is widest halfway through. For example, with a start of
	/// 0.3, an end of 1.0 and an increment of 0.1, the ride takes 7 games. The 3rd game gives a
	/// proportion of 3/7, a divisor of 9-12*3/7 ≈ 3.86, and a deviation of about 0.026.
	/// </summary>
	public float GetThirdWrapperRideStandardDeviation(float rideStartingDifficultyIndex, float rideEndingDifficultyIndex, int currentLevel)
	{
        int numberOfGamesForCompleteRide = Mathf.CeilToInt((rideEndingDifficultyIndex-rideStartingDifficultyIndex)/GetThirdWrapperAttribute(ThirdWrapperAttributes.RideLinearIncrement, currentLevel));
		int numberOfGameToBePlayedUnderRide = GameDirector.instance.userModel.GetCurrentLevelExperience().Count + 1 - (int)GetThirdWrapperAttribute(ThirdWrapperAttributes.AttemptsRequiredBeforeOYeahHours, currentLevel);
		float rideProportion = (float)numberOfGameToBePlayedUnderRide / (float)numberOfGamesForCompleteRide;
		if (GameDirector.instance.gameConstants.DEBUG)
		{
			Debug.Log ("numberOfGamesForCompleteRide " + numberOfGamesForCompleteRide);
		}
		if (GameDirector.instance.gameConstants.DEBUG)
		{
			Debug.Log ("numberOfGameToBePlayedUnderRide " + numberOfGameToBePlayedUnderRide);
		}
		if (rideProportion<0.5) 
		{
			// In this half, 3+(6-12p) equals 9 at p = 0 and 3 at p = 0.5. A proportion beyond 1 in
			// the other branch keeps raising the divisor.
			float divisor = 3f+(6f-rideProportion*12f);
			if (GameDirector.instance.gameConstants.DEBUG)
			{
				Debug.Log ("divisor " + divisor);
			}
			return GetThirdWrapperAttribute(ThirdWrapperAttributes.RideLinearIncrement, currentLevel) / divisor;
		}
		else
		{
			float divisor = 3f+(6f-(1f-rideProportion)*12f);
			if (GameDirector.instance.gameConstants.DEBUG)
			{
				Debug.Log ("divisor " + divisor);
			}
			return GetThirdWrapperAttribute(ThirdWrapperAttributes.RideLinearIncrement, currentLevel) / divisor;
		}


	}

	public float rnd(float mean, float stdev)
	{

		// Scales and shifts the unit-variance sample from rnd_snd.
		return rnd_snd() * stdev + mean;
	}

	public float rnd_snd()
	{
		// Each uniform value on [-1,1] has variance 1/3, so the sum of three has variance 1 and
		// approximates a standard normal, bounded to ±3.
		return (UnityEngine.Random.Range(-1.0f, 1.0f) + UnityEngine.Random.Range(-1.0f, 1.0f) + UnityEngine.Random.Range(-1.0f, 1.0f));
	}

	/// <summary>
	/// Copies the enemy ids of the combat manager's first three waves into the wave arrays on
	/// metaSceneScript. Missing waves stay at zero. The method then ranks the hero by enemy scores.
	/// The combat manager needs at least one wave, because wave 0 is read without a check.
	/// </summary>
	public float GetDifficultyIndexReductionForHeroSelectionInLevelBasedOnEnemies(int heroId, int currentLevel, float winningChance)
	{
		GameDirector.instance.metaSceneScript.wave1EnemyIds = new float[3];
		GameDirector.instance.metaSceneScript.wave1EnemyIds[0] = GameDirector.instance.GetManager().combatManager.LevelWaves[0].Enemy1;
		GameDirector.instance.metaSceneScript.wave1EnemyIds[1] = GameDirector.instance.GetManager().combatManager.LevelWaves[0].Enemy2;
		GameDirector.instance.metaSceneScript.wave1EnemyIds[2] = GameDirector.instance.GetManager().combatManager.LevelWaves[0].Enemy3;

		GameDirector.instance.metaSceneScript.wave2EnemyIds = new float[3];
		if(GameDirector.instance.GetManager().combatManager.LevelWaves.Count>1)
		{
			GameDirector.instance.metaSceneScript.wave2EnemyIds[0] = GameDirector.instance.GetManager().combatManager.LevelWaves[1].Enemy1;
			GameDirector.instance.metaSceneScript.wave2EnemyIds[1] = GameDirector.instance.GetManager().combatManager.LevelWaves[1].Enemy2;
			GameDirector.instance.metaSceneScript.wave2EnemyIds[2] = GameDirector.instance.GetManager().combatManager.LevelWaves[1].Enemy3;  
		}

		GameDirector.instance.metaSceneScript.wave3EnemyIds = new float[3];
		if(GameDirector.instance.GetManager().combatManager.LevelWaves.Count>2)
		{
			GameDirector.instance.metaSceneScript.wave3EnemyIds[0] = GameDirector.instance.GetManager().combatManager.LevelWaves[2].Enemy1;
			GameDirector.instance.metaSceneScript.wave3EnemyIds[1] = GameDirector.instance.GetManager().combatManager.LevelWaves[2].Enemy2;
			GameDirector.instance.metaSceneScript.wave3EnemyIds[2] = GameDirector.instance.GetManager().combatManager.LevelWaves[2].Enemy3;  
		}


		return CalculateHeroSelectionPenaltyForHero (heroId, currentLevel);
	
	}
	public float CalculateHeroSelectionPenaltyForHero(int heroId, int currentLevel)
	{				
		// Turns a rank into a penalty: rank 0, the best choice, costs nothing, and each lower rank
		// adds one BadHeroSelectionPenaltyFactor.
		return (float)CalculateHeroSelectionRankForHero(heroId, currentLevel) * GameDirector.instance.networkManager.metaManager.BalancingKnobs.BadHeroSelectionPenaltyFactor;
	}

	/// <summary>
	/// Dense ranking, where tied heroes share a rank. For scores [2, 5, 2], the distinct values in
	/// descending order are [5, 2], so hero 1 ranks 0 and heroes 0 and 2 both rank 1. heroId
	/// indexes the three scores, so it must be 0, 1 or 2.
	/// </summary>
	public int CalculateHeroSelectionRankForHero(int heroId, int currentLevel)
	{
		List<int> judgementScoresForHeroes = new List<int>() ;
		judgementScoresForHeroes = GetScoresForEnemies(currentLevel);

		List<int> judgementScoresForHeroesSorted = new List<int>();
		int[] judgementScoresForHeroesArray = new int[judgementScoresForHeroes.Count];
		// Copying through an array gives a separate list to sort, so judgementScoresForHeroes
		// keeps its hero order for the lookup below.
		judgementScoresForHeroes.CopyTo(judgementScoresForHeroesArray);
		judgementScoresForHeroesSorted = judgementScoresForHeroesArray.ToList();
		judgementScoresForHeroesSorted.Sort ();
		judgementScoresForHeroesSorted.Reverse ();
		for (int i = 1; i < judgementScoresForHeroesSorted.Count; i++)
		{
			if (GameDirector.instance.gameConstants.DEBUG)
			{
				Debug.Log ("JudgementScoresForHeroesSorted at " + (i - 1) + " = " + judgementScoresForHeroesSorted[i - 1]);
			}

			// Duplicates can only be adjacent in the sorted list. Stepping i back re-checks the
			// same position after a removal.
			if (judgementScoresForHeroesSorted[i] == judgementScoresForHeroesSorted[i-1])
			{
				judgementScoresForHeroesSorted.RemoveAt(i);
				i--;
			}

		}
		int rank = 0;
		foreach (int score in judgementScoresForHeroesSorted) 
		{
			if (score == judgementScoresForHeroes [heroId])
				break;
			rank++;
		}
		if (GameDirector.instance.gameConstants.DEBUG)
		{
			Debug.Log ("rank is" + rank);
		}
		return rank;

	}

	/// <summary>
	/// Index 0 counts Strength enemies (only after level 10), index 1 counts Mage, and index 2
	/// counts Agility (only after level 30). The waves come from metaSceneScript after
	/// FillHeroAndWaveModels.
	/// </summary>
	private List<int> GetScoresForEnemies(int currentLevel)
	{
		List<int> judgementScoresForHeroes = new List<int>(new int[3]) ;
		GameDirector.instance.metaSceneScript.FillHeroAndWaveModels();
		foreach(List<EnemyModel> EnemyList in GameDirector.instance.metaSceneScript.waves)
		{
			if (GameDirector.instance.gameConstants.DEBUG)
			{
				Debug.Log ("EnemyList = " + EnemyList.Count);
			}
			foreach(EnemyModel e in EnemyList)
			{
				// The else-if chain counts each enemy at most once. An Agility enemy at level 30
				// or below fails every branch and counts nowhere.
				if(e.enemyType == EnemyType.Agility && currentLevel > 30)
				{
					judgementScoresForHeroes[2]++;
					
				}
				else if(e.enemyType == EnemyType.Strength && currentLevel > 10)
				{
					judgementScoresForHeroes[0]++;
					
				}
				else if(e.enemyType == EnemyType.Mage)
				{
					judgementScoresForHeroes[1]++;
					
				}
			}
		}

		return judgementScoresForHeroes;
	}





	/// <summary>
	/// Sets the same wave ids on metaSceneScript as the enemy-based version, plus the difficulty
	/// and level. It computes moves per hero type with the same level gates as the enemy scores:
	/// type 0 only above level 10, type 1 always, type 2 only above 30. It then returns the dense
	/// rank of the hero's score multiplied by the penalty factor.
	/// </summary>
	public float GetDifficultyIndexReductionForHeroSelectionInLevelBasedOnMoves(int heroId, int currentLevel, float winningChance)
	{
		GameDirector.instance.metaSceneScript.wave1EnemyIds = new float[3];
		GameDirector.instance.metaSceneScript.wave1EnemyIds[0] = GameDirector.instance.GetManager().combatManager.LevelWaves[0].Enemy1;
		GameDirector.instance.metaSceneScript.wave1EnemyIds[1] = GameDirector.instance.GetManager().combatManager.LevelWaves[0].Enemy2;
		GameDirector.instance.metaSceneScript.wave1EnemyIds[2] = GameDirector.instance.GetManager().combatManager.LevelWaves[0].Enemy3;
		
		GameDirector.instance.metaSceneScript.wave2EnemyIds = new float[3];
		if(GameDirector.instance.GetManager().combatManager.LevelWaves.Count>1)
		{
			GameDirector.instance.metaSceneScript.wave2EnemyIds[0] = GameDirector.instance.GetManager().combatManager.LevelWaves[1].Enemy1;
			GameDirector.instance.metaSceneScript.wave2EnemyIds[1] = GameDirector.instance.GetManager().combatManager.LevelWaves[1].Enemy2;
			GameDirector.instance.metaSceneScript.wave2EnemyIds[2] = GameDirector.instance.GetManager().combatManager.LevelWaves[1].Enemy3;  
		}
		
		GameDirector.instance.metaSceneScript.wave3EnemyIds = new float[3];
		if(GameDirector.instance.GetManager().combatManager.LevelWaves.Count>2)
		{
			GameDirector.instance.metaSceneScript.wave3EnemyIds[0] = GameDirector.instance.GetManager().combatManager.LevelWaves[2].Enemy1;
			GameDirector.instance.metaSceneScript.wave3EnemyIds[1] = GameDirector.instance.GetManager().combatManager.LevelWaves[2].Enemy2;
			GameDirector.instance.metaSceneScript.wave3EnemyIds[2] = GameDirector.instance.GetManager().combatManager.LevelWaves[2].Enemy3;  
		}

		GameDirector.instance.metaSceneScript.difficultyIndex = winningChance;
		GameDirector.instance.metaSceneScript.currentLevel  = currentLevel;
		// Reset before each evaluation so that moves from an earlier call do not add to this one.
		// The list holds one entry per hero type, indexed 0 to 2.
		GameDirector.instance.metaSceneScript.allMovesAllWavesAllHeroes = new List<List<List<TotalMovesInfo>>>(3){new List<List<TotalMovesInfo>>(), new List<List<TotalMovesInfo>>(), new List<List<TotalMovesInfo>>()};

		if (currentLevel > 10) { 
			GameDirector.instance.metaSceneScript.heroType = 0;
			GameDirector.instance.metaSceneScript.FillHeroAndWaveModels();
			GameDirector.instance.metaSceneScript.CalculateAllMovesForAllWavesForThirdWrapper ();
		}
		GameDirector.instance.metaSceneScript.heroType = 1;
		GameDirector.instance.metaSceneScript.FillHeroAndWaveModels();
		GameDirector.instance.metaSceneScript.CalculateAllMovesForAllWavesForThirdWrapper ();
			
		if (currentLevel > 30) { 
			GameDirector.instance.metaSceneScript.heroType = 2;
			GameDirector.instance.metaSceneScript.FillHeroAndWaveModels();
			GameDirector.instance.metaSceneScript.CalculateAllMovesForAllWavesForThirdWrapper ();
		}



		List<int> judgementScoresForHeroes = new List<int>() ;
		judgementScoresForHeroes = GetScoresForWaveMovesInfo(GameDirector.instance.metaSceneScript.allMovesAllWavesAllHeroes);
	

		List<int> judgementScoresForHeroesSorted = new List<int>();
		int[] judgementScoresForHeroesArray = new int[judgementScoresForHeroes.Count];
		judgementScoresForHeroes.CopyTo(judgementScoresForHeroesArray);
		judgementScoresForHeroesSorted = judgementScoresForHeroesArray.ToList();
		judgementScoresForHeroesSorted.Sort ();
		judgementScoresForHeroesSorted.Reverse ();
		for (int i = 1; i < judgementScoresForHeroesSorted.Count; i++)
		{
			if (judgementScoresForHeroesSorted[i] == judgementScoresForHeroesSorted[i-1])
			{
				judgementScoresForHeroesSorted.RemoveAt(i);
				i--;
			}


		}
		int rank = 0;
		foreach (int score in judgementScoresForHeroesSorted) 
		{
			if (score == judgementScoresForHeroes [heroId])
				break;
			rank++;
		}
		if (GameDirector.instance.gameConstants.DEBUG)
		{
			Debug.Log ("rank is" + rank);
		}
		return rank * GameDirector.instance.networkManager.metaManager.BalancingKnobs.BadHeroSelectionPenaltyFactor;

	}

	/// <summary>
	/// For each move index, a hero earns a point for any outbound move and a point for matching the
	/// highest max-moves count. An outbound hero counts as 0 moves. Iteration is bounded by hero
	/// 1's count, the one always filled; a hero left empty counts as 0 moves.
	/// </summary>
	private List<int> GetScoresForWaveMovesInfo(List<List<List<TotalMovesInfo>>> movesInfo)
	{
		List<int> judgementScoresForHeroes = new List<int>(new int[3]) ;
		List<int> movesOfHeroes = new List<int>(new int[3]) ;
		
		for (int moveNo = 0; moveNo < movesInfo[1].Count; moveNo++) 
		{
			List<TotalMovesInfo> heroMoves1 = moveNo < movesInfo[0].Count ? movesInfo[0][moveNo] : new List<TotalMovesInfo>();
			List<TotalMovesInfo> heroMoves2 = movesInfo[1][moveNo];
			List<TotalMovesInfo> heroMoves3 = moveNo < movesInfo[2].Count ? movesInfo[2][moveNo] : new List<TotalMovesInfo>();
			if (IsOutboundPresent (heroMoves1)) 
			{
				judgementScoresForHeroes [0]++;	
				movesOfHeroes[0] = 0;
			} else 
			{
				movesOfHeroes[0] = CalculateMaxMoves (heroMoves1);		
			}

			if (IsOutboundPresent (heroMoves2)) 
			{
				judgementScoresForHeroes [1]++;	
				movesOfHeroes[1] = 0;
			} else 
			{
				movesOfHeroes[1] = CalculateMaxMoves (heroMoves2);		
			}

			if (IsOutboundPresent (heroMoves3)) 
			{
				judgementScoresForHeroes [2]++;	
				movesOfHeroes[2] = 0;
			} 
			else 
			{
				movesOfHeroes[2] = CalculateMaxMoves (heroMoves3);		
			}
		
			// Ties at the maximum all score. For moves [0 (outbound), 7, 7], hero 0 gets its
			// outbound point, and heroes 1 and 2 each get a point for 7. If all three are
			// outbound, every hero is at 0, matches the maximum, and gets a second point.
			int allMoves = Mathf.Max(movesOfHeroes.ToArray());
			for (int currentHero = 0; currentHero < movesOfHeroes.Count; currentHero++)
			{
				if (GameDirector.instance.gameConstants.DEBUG)
				{
					Debug.Log ("Max Move is " + movesOfHeroes[currentHero] + " for hero " + currentHero + " overall max is " + allMoves);
				}
				if (movesOfHeroes[currentHero] == allMoves) 
				{
					judgementScoresForHeroes[currentHero]++;	
				}
				if (GameDirector.instance.gameConstants.DEBUG)
				{
					Debug.Log ("Score is " + judgementScoresForHeroes[currentHero] + " for hero " + currentHero);
				}
			}
		}
		return judgementScoresForHeroes;
	}

	/// <summary>
	/// Returns 0 for an empty list. Because it starts at 0, negative move counts never raise it.
	/// </summary>
	private int CalculateMaxMoves(List<TotalMovesInfo> movesInfo)
	{
		int maxMoves = 0;
		for (int i = 0; i < movesInfo.Count; i++) 
		{
			if(movesInfo[i].moves > maxMoves)
			{
				maxMoves = movesInfo[i].moves;
			}	
		}
		return maxMoves;
	}

	private bool IsOutboundPresent(List<TotalMovesInfo> movesInfo)
	{
		for (int i = 0; i < movesInfo.Count; i++) 
		{
			if(movesInfo[i].isOutbound)
			{
				return true;
			}	
		}
		return false;
	}

	public float GetDifficultyIndexModifierInAppUpgrade(int heroId, int currentLevel)
    {
        // Adds the armor and sword in-app modifiers. Each can be nonzero only when its equipped
        // tier is the newest premium tier unlocked at this level.
        return GetDifficultyIndexModifierFromInAppUpgradedArmor(heroId, currentLevel) + GetDifficultyIndexModifierFromInAppUpgradedSword(heroId, currentLevel);
    }

    /// <summary>
    /// Finds the premium tier the player should own at currentLevel, the last one unlocked by then.
    /// If the equipped armor is that tier, the modifier is the maximum scaled by the share of the
    /// gap to the next tier still ahead. For tiers at 10 and 20, level 14 and tier 0 equipped, that
    /// share is (10-4)/10 = 0.6, so the result is MAX*0.6. An older tier, or none, gives 0.
    /// </summary>
    public float GetDifficultyIndexModifierFromInAppUpgradedArmor(int heroId, int currentLevel)
    {
        float difficultyIndexModifier = 0;

        List<UpgradeModel> upgrades = GetAllPremiumArmorUpgradesForHeroId(heroId);
        int purchaseLevelIndex = upgrades.Count() - 1;
        int equippedLevelIndex = -1;

        int levelsClearedWithoutUpgrading = 0;
        int levelsBetweenUnlockedAndLockedUpgrade = 1;

        float percentageOfPenaltyRemaining = 1;

        for (int i = 0; i < upgrades.Count(); i++)
        {
            // The equipped ids are indexed by hero id, and matching against premium tiers only
            // means a regular upgrade is never found here.
            if (upgrades[i].upgradeId == GameDirector.instance.userModel.GetEquippedArmorUpgradeID()[heroId])
            {
                equippedLevelIndex = i;
            }
            if (upgrades[i].unlockLevel > currentLevel && upgrades[i].IsPremium)
            {
                purchaseLevelIndex = i-1;
                if (i > 0)
                {
                    levelsClearedWithoutUpgrading = currentLevel - upgrades[i - 1].unlockLevel;
                    levelsBetweenUnlockedAndLockedUpgrade = upgrades[i].unlockLevel - upgrades[i - 1].unlockLevel;
                    percentageOfPenaltyRemaining = (float)(levelsBetweenUnlockedAndLockedUpgrade - levelsClearedWithoutUpgrading) / (float)levelsBetweenUnlockedAndLockedUpgrade;
                }
                break;
            }
        }
        // If no later tier exists, the newest tier is the one to own and the full penalty
        // applies; if the first tier is still locked, purchaseLevelIndex is -1 and none applies.
        if(purchaseLevelIndex >= 0 && equippedLevelIndex == purchaseLevelIndex)
        {
            difficultyIndexModifier = GameDirector.instance.gameConstants.MAX_IN_APP_UPGRADE_DIFFICULTY_INDEX_MODIFIER * percentageOfPenaltyRemaining;
        }

        return difficultyIndexModifier;
    }

    /// <summary>
    /// Sword counterpart of the armor modifier, with the same tier search and the same scaling by
    /// the share of the gap still ahead.
    /// </summary>
    public float GetDifficultyIndexModifierFromInAppUpgradedSword(int heroId, int currentLevel)
    {
        float difficultyIndexModifier = 0;

        List<UpgradeModel> upgrades = GetAllPremiumSwordUpgradesForHeroId(heroId);
        int purchaseLevelIndex = upgrades.Count() - 1;
        int equippedLevelIndex = -1;

        int levelsClearedWithoutUpgrading = 0;
        int levelsBetweenUnlockedAndLockedUpgrade = 1;

        float percentageOfPenaltyRemaining = 1;

        for (int i = 0; i < upgrades.Count(); i++)
        {
            if (upgrades[i].upgradeId == GameDirector.instance.userModel.GetEquippedSwordUpgradeID()[heroId])
            {
                equippedLevelIndex = i;
            }
            if (upgrades[i].unlockLevel > currentLevel && upgrades[i].IsPremium)
            {
                purchaseLevelIndex = i - 1;
                if (i > 0)
                {
                    levelsClearedWithoutUpgrading = currentLevel - upgrades[i - 1].unlockLevel;
                    levelsBetweenUnlockedAndLockedUpgrade = upgrades[i].unlockLevel - upgrades[i - 1].unlockLevel;
                    percentageOfPenaltyRemaining = (float)(levelsBetweenUnlockedAndLockedUpgrade - levelsClearedWithoutUpgrading) / (float)levelsBetweenUnlockedAndLockedUpgrade;
                }
                break;
            }
        }
        if (purchaseLevelIndex >= 0 && equippedLevelIndex == purchaseLevelIndex)
        {
            difficultyIndexModifier = GameDirector.instance.gameConstants.MAX_IN_APP_UPGRADE_DIFFICULTY_INDEX_MODIFIER * percentageOfPenaltyRemaining;
        }

        return difficultyIndexModifier;
    }

    public float GetDifficultyIndexReductionForHeroUpgradesInLevel(int heroId, int currentLevel)
	{
		// Adds the sword and armor penalties, each of which is the cost of regular tiers unlocked
		// but not equipped.
		return GetDifficultyIndexReductionFromSwordForHeroInLevel(heroId, currentLevel) + GetDifficultyIndexReductionFromArmorForHeroInLevel(heroId, currentLevel);
	}

	/// <summary>
	/// Penalises regular sword tiers that are unlocked but newer than the equipped one. For tiers
	/// at levels 1, 10 and 20, each with penalty 0.05, and current level 15: the scan stops at
	/// index 2, the latest unlocked tier is 1 and its share is 5/10 = 0.5. With tier 0 equipped the
	/// result is 0.025; with none equipped it is 0.075.
	/// </summary>
	public float GetDifficultyIndexReductionFromSwordForHeroInLevel(int heroId, int currentLevel)
	{
		float swordUpgradePenalty = 0;

		List<UpgradeModel> upgrades = GetSwordUpgradesForHeroId(heroId);
		int semiEquippedLevelIndex = -1;
		int equippedLevelIndex = -1;

        int levelsClearedWithoutUpgrading = 0;
        int levelsBetweenUnlockedAndLockedUpgrade = 1;

        float percentageOfPenaltyRemaining = 1;

		// Having the current premium sword equipped cancels the penalty. The premium getter
		// returns null when no premium tier is unlocked, and then nothing cancels it.
		UpgradeModel premiumSword = GetPremiumSwordUpgradeForHeroId(heroId);
		if (premiumSword != null && GameDirector.instance.userModel.GetEquippedSwordUpgradeID()[heroId] == premiumSword.upgradeId)
		{
			return swordUpgradePenalty;
		}
		for (int i = 0; i < upgrades.Count(); i++)
		{
			if (upgrades[i].upgradeId == GameDirector.instance.userModel.GetEquippedSwordUpgradeID()[heroId])
			{
				equippedLevelIndex = i;
			}
			if (upgrades[i].unlockLevel > currentLevel && !upgrades[i].IsPremium)
			{
				
				if(i>0)
				{
					semiEquippedLevelIndex = i-1;
                    levelsClearedWithoutUpgrading = currentLevel - upgrades[i-1].unlockLevel;
                    levelsBetweenUnlockedAndLockedUpgrade = upgrades[i].unlockLevel - upgrades[i-1].unlockLevel;
                    if (GameDirector.instance.gameConstants.DEBUG)
                    {
                        Debug.Log("levelsClearedWithoutUpgrading  "+ levelsClearedWithoutUpgrading + "levelsBetweenUnlockedAndLockedUpgrade  "+ levelsBetweenUnlockedAndLockedUpgrade);
                    }
                    // The share grows with levels cleared since the unlock, which is the opposite
                    // of the in-app modifier's remaining share. A tier that has just unlocked
                    // costs nothing yet.
                    percentageOfPenaltyRemaining = (float)levelsClearedWithoutUpgrading / (float)levelsBetweenUnlockedAndLockedUpgrade;
				}
				break;
			}
		}
        // If every tier is unlocked, or the first is still locked, semiEquippedLevelIndex stays -1
        // and the loop adds nothing. A premium sword other than the current premium tier is absent
        // from the regular list, so it leaves equippedLevelIndex at -1 and the full penalty
        // applies.
        for (int i = equippedLevelIndex + 1; i <= semiEquippedLevelIndex; i++)
        {
            if(i== semiEquippedLevelIndex)
            {
                swordUpgradePenalty = swordUpgradePenalty + upgrades[i].difficultyIndexPenalty * percentageOfPenaltyRemaining; ;
            }
            else
            {
                swordUpgradePenalty = swordUpgradePenalty + upgrades[i].difficultyIndexPenalty;
            }
        }
        if (GameDirector.instance.gameConstants.DEBUG)
        {
            Debug.Log("swordUpgradePenalty  "+ swordUpgradePenalty);
        }
        return swordUpgradePenalty;
    }
	
	/// <summary>
	/// Armor counterpart of the sword penalty. It has the same early return for the current premium
	/// tier, the same share of the newest unlocked tier, and the same full charge for every older
	/// unequipped tier.
	/// </summary>
	public float GetDifficultyIndexReductionFromArmorForHeroInLevel(int heroId, int currentLevel)
	{
		float armorUpgradePenalty = 0;
		
		List<UpgradeModel> upgrades = GetArmorUpgradesForHeroId(heroId);
		int semiEquippedLevelIndex = -1;
		int equippedLevelIndex = -1;

        int levelsClearedWithoutUpgrading = 0;
        int levelsBetweenUnlockedAndLockedUpgrade = 1;

        float percentageOfPenaltyRemaining = 1;

        // Same as the sword case: having the current premium armor equipped returns no penalty,
        // and a null premium result cancels nothing.
        UpgradeModel premiumArmor = GetPremiumArmorUpgradeForHeroId(heroId);
        if (premiumArmor != null && GameDirector.instance.userModel.GetEquippedArmorUpgradeID()[heroId] == premiumArmor.upgradeId)
        {
            return armorUpgradePenalty;
        }

        for (int i = 0; i < upgrades.Count(); i++)
		{
			if (upgrades[i].upgradeId == GameDirector.instance.userModel.GetEquippedArmorUpgradeID()[heroId])
			{
				equippedLevelIndex = i;
			}
			if (upgrades[i].unlockLevel > currentLevel && !upgrades[i].IsPremium)
			{
				
				if(i>0)
				{
					semiEquippedLevelIndex = i-1;
                    levelsClearedWithoutUpgrading = currentLevel - upgrades[i - 1].unlockLevel;
                    levelsBetweenUnlockedAndLockedUpgrade = upgrades[i].unlockLevel - upgrades[i - 1].unlockLevel;
                    if (GameDirector.instance.gameConstants.DEBUG)
                    {
                        Debug.Log("levelsClearedWithoutUpgrading  " + levelsClearedWithoutUpgrading + "levelsBetweenUnlockedAndLockedUpgrade  " + levelsBetweenUnlockedAndLockedUpgrade);
                    }
                    percentageOfPenaltyRemaining = (float)levelsClearedWithoutUpgrading / (float)levelsBetweenUnlockedAndLockedUpgrade;
                }
				break;
			}
		}
        for (int i = equippedLevelIndex + 1; i <= semiEquippedLevelIndex; i++)
        {
            if (i == semiEquippedLevelIndex)
            {
                armorUpgradePenalty = armorUpgradePenalty + upgrades[i].difficultyIndexPenalty * percentageOfPenaltyRemaining; ;
            }
            else
            {
                armorUpgradePenalty = armorUpgradePenalty + upgrades[i].difficultyIndexPenalty;
            }
        }
        if (GameDirector.instance.gameConstants.DEBUG)
        {
            Debug.Log("armorUpgradePenalty  " + armorUpgradePenalty);
        }
        return armorUpgradePenalty;
    }
	/// <summary>
	/// Collects the in-apps of one type and sorts them with InAppOrderingClass. Returns an empty
	/// list when none match.
	/// </summary>
	public List<InAppModel> GetInAppsForInAppType(InAppType inAppType)
	{
		List<InAppModel> inAppModels = new List<InAppModel>();
		foreach(InAppModel in_App in InApps)
		{
			if(in_App.inAppType == inAppType)
			{

				inAppModels.Add(in_App);
			}
		}
		IComparer<InAppModel> comparer = new InAppOrderingClass();
		inAppModels.Sort(comparer);
		return inAppModels;
	}
	
	public int GetCoinsForIdentifier(string productIdentifier)
	{
		foreach(InAppModel in_App in InApps)
		{
			if(in_App.inAppIdentifier == productIdentifier)
			{
				
				// Returns the amount of the first exact identifier match, or 0 when nothing
				// matches.
				return in_App.inAppAmount;
			}
		}
		return 0;

	}
	public string[] GetInappProductIdientifiers()
	{
		// One slot per in-app, in list order, filled from GetIdentifier rather than from the
		// inAppIdentifier field that the lookups above compare.
		string[] productIdientifiers = new string[InApps.Count];
		int index = 0;
		foreach(InAppModel in_App in InApps)
		{
			productIdientifiers[index] = in_App.GetIdentifier();
			index++;
		}
		return productIdientifiers;
	}
}
