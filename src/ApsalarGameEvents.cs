/*
 * Reports game events to three analytics sinks at once: GA.API.Design, Apsalar and Mixpanel. Each
 * public method sends the same event name to all three. Apsalar takes its properties as
 * alternating name and value arguments, and Mixpanel takes them as a dictionary with the same keys
 * and values. LevelCleared first turns raw totals into range strings such as "Coins 1400-1599" so
 * that reports group players into buckets. The component calls DontDestroyOnLoad in Awake, so a
 * single instance keeps working across scene changes.
 */
using UnityEngine;
using System.Collections;

public class ApsalarGameEvents: MonoBehaviour{
    void Awake()
    {
        // Keeps this object alive when a new scene loads, so callers in later scenes can still
        // reach it.
        DontDestroyOnLoad(gameObject);
    }
    public  void LevelCleared(int attempts,int totalCoins,int totalCrystals,bool latestPremium,bool latestNormal,int totalPremium,int totalNormal)
    {
        // Event names use currentLevel - 1 as the level number, so the unlocked count is expected
        // to be one ahead of the level being reported.
        int currentLevel = GameDirector.instance.userModel.GetLevelsUnlocked();
        // A milestone event fires when currentLevel - 1 is a multiple of 5. For example,
        // currentLevel 11 gives k = 2 and sends "Levels 11-15", and currentLevel 1 sends "Levels
        // 1-5".
        if ((currentLevel - 1) % 5 == 0) {
            int k = (currentLevel - 1) / 5;
            GA.API.Design.NewEvent ("Levels " + (k * 5 + 1) + "-" + (k * 5 + 5));
            Apsalar.SendEvent ("Levels " + (k * 5 + 1) + "-" + (k * 5 + 5));
            Mixpanel.SendEvent ("Levels " + (k * 5 + 1) + "-" + (k * 5 + 5));
        }
        string tc = string.Empty;
        // Coin buckets are 100 wide below 1000, 200 wide below 2000 and 500 wide above that. For
        // example, 1450 gives 1450/200 = 7 and "Coins 1400-1599", and 2730 gives "Coins
        // 2500-2999".
        if (totalCoins < 1000) {
            tc = "Coins " + (totalCoins / 100) * 100 + "-" + ((totalCoins / 100) * 100 + 99);
        }
        else if(totalCoins < 2000) {
            tc = "Coins " + (totalCoins / 200) * 200 + "-" + ((totalCoins / 200) * 200 + 199);
        }         
        else {
            tc = "Coins " + (totalCoins / 500) * 500 + "-" + ((totalCoins / 500) * 500 + 499);
        }
        string tcr = string.Empty;

        // Crystals and both item percentages use buckets 10 wide. For example, 37 gives "Crystals
        // 30-39".
        tcr = "Crystals " + (totalCrystals / 10) * 10 + "-" + ((totalCrystals / 10) * 10 + 9);
        string tp = string.Empty;
        tp = "PremiumItemsPercentage " + (totalPremium / 10) * 10 + "-" + ((totalPremium / 10) * 10 + 9);
        string tn = string.Empty;
        tn = "NormalItemsPercentage " + (totalNormal/10) * 10 + "-" + ((totalNormal/10) * 10 + 9);
        // GA gets only the attempt count, cast to float as the event value. The other totals go
        // only to Apsalar and Mixpanel.
        GA.API.Design.NewEvent ("LevelCleared " + (currentLevel -1),(float)attempts);
        Apsalar.SendEvent ("LevelCleared " + (currentLevel -1),"Attempts",attempts,"TotalCoins",tc,"TotalCrystals",tcr,"LatestPremiumBought",latestPremium,"LatestNormalBought",latestNormal,
                           "PremiumItemsPercentage",tp,"NormalItemsPercentage",tn);
        // Dictionary.Add throws on a duplicate key, so each key must appear only once in this
        // list.
        System.Collections.Generic.IDictionary<string ,object> d =  new System.Collections.Generic.Dictionary<string,object>();
        d.Add ("Attempts",attempts);
        d.Add ("TotalCoins",tc);
        d.Add ("TotalCrystals",tcr);
        d.Add ("LatestPremiumBought",latestPremium);
        d.Add ("LatestNormalBought",latestNormal);
        d.Add ("PremiumItemsPercentage",tp);
        d.Add ("NormalItemsPercentage",tn);
        Mixpanel.SendEvent ("LevelCleared " + (currentLevel - 1),d);      
    }
    public void GameLaunchEvent()
    {
        GA.API.Design.NewEvent("Game Launched");
        // The device ID is attached for Apsalar and Mixpanel, while the GA event carries no value.
        Apsalar.SendEvent("Game Launched","Device ID",Utility.GetAndroidId());
        System.Collections.Generic.IDictionary<string ,object> d =  new System.Collections.Generic.Dictionary<string,object>();
        d.Add("Device ID",Utility.GetAndroidId());
        Mixpanel.SendEvent("Game Launched",d);
    }
    /// <summary>
    /// The three Starting* methods differ only in their event name. GA gets the level as a float
    /// value, and the other two sinks get the device ID and the level.
    /// </summary>
    public  void StartingSpellUsed(int currentLevel)
    {
        GA.API.Design.NewEvent("Starting Spell Used",(float)currentLevel);
        Apsalar.SendEvent("Starting Spell Used","Device ID",Utility.GetAndroidId(),"Level",currentLevel);
        System.Collections.Generic.IDictionary<string ,object> d =  new System.Collections.Generic.Dictionary<string,object>();
        d.Add("Device ID",Utility.GetAndroidId());
        d.Add("Level",currentLevel);
        Mixpanel.SendEvent("Starting Spell Used",d);
    }
    public  void StartingConvertUsed(int currentLevel)
    {
        GA.API.Design.NewEvent("Starting Convert Used",(float)currentLevel);
        Apsalar.SendEvent("Starting Convert Used","Device ID",Utility.GetAndroidId(),"Level",currentLevel);
        System.Collections.Generic.IDictionary<string ,object> d =  new System.Collections.Generic.Dictionary<string,object>();
        d.Add("Device ID",Utility.GetAndroidId());
        d.Add("Level",currentLevel);
        Mixpanel.SendEvent("Starting Convert Used",d);
    }
    public  void StartingShieldUsed(int currentLevel)
    {
        GA.API.Design.NewEvent("Starting Shield Used",(float)currentLevel);
        Apsalar.SendEvent("Starting Shield Used","Device ID",Utility.GetAndroidId(),"Level",currentLevel);
        System.Collections.Generic.IDictionary<string ,object> d =  new System.Collections.Generic.Dictionary<string,object>();
        d.Add("Device ID",Utility.GetAndroidId());
        d.Add("Level",currentLevel);
        Mixpanel.SendEvent("Starting Shield Used",d);
    }
}
