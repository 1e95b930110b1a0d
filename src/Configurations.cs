/// <summary>
/// Holds configuration values that ParseConfigurations reads from a JSON object whose
/// "Configuration" list contains Key/Value entries. Each entry's Key is matched against fixed
/// names, and its string Value is parsed into the matching field. Entries without a Key, and
/// unrecognised keys, are ignored. Fields whose key never appears keep their constructor defaults.
/// </summary>
public class Configurations
{
  public int MetaVersion;
  public float GameVersion;
  public int TotalLevels;
  public int ContentVersion;
  public bool UpdateOptional;
  public  bool ShowUpdatePopup;
  public float RateusPopupTime;
  public System.DateTime GameVersionUpdateTime;
  public bool ShowChartboostinterstitial;


  public Configurations ()
  {
    // Default used when the JSON has no RateusPopupTime entry.
    RateusPopupTime = 15f;
		ShowChartboostinterstitial = false;
  }

  public void ParseConfigurations (JSONObject jsonObject)
  {
    foreach (JSONObject obj in jsonObject["Configuration"].list) {
      if (obj.HasField ("Key")) {
				if (obj ["Key"].str == "MetaVersion") {
					MetaVersion = int.Parse(obj["Value"].str);    
        
        }
        if (obj ["Key"].str == "GameVersion") {
          // Invariant culture keeps "1.5" parsing as 1.5 whatever the device locale's decimal
          // separator is.
          GameVersion = float.Parse(obj["Value"].str, System.Globalization.CultureInfo.InvariantCulture);    
        
        }
				if(obj["Key"].str == "TotalLevels"){
					TotalLevels = int.Parse(obj["Value"].str);    
				}
				if(obj["Key"].str == "ContentVersion"){
					ContentVersion = int.Parse(obj["Value"].str);    
				}
				if(obj["Key"].str == "UpdateOptional"){
					// Only the exact lowercase string "true" sets the flag; "True", "1" or any
					// other text gives false.
					if (obj["Value"].str == "true") {
              UpdateOptional = true;    
          }else{
	          UpdateOptional = false; 
					  
				  }
        }
        if (obj ["Key"].str == "ShowUpdatePopup") {
          if (obj ["Value"].str == "true") {
            ShowUpdatePopup = true;    
          } else {
            ShowUpdatePopup = false; 
					  
				  }
        }

				if(obj["Key"].str == "RateusPopupTime"){
					RateusPopupTime = float.Parse(obj["Value"].str, System.Globalization.CultureInfo.InvariantCulture);  
				}
        // GameVersion is matched a second time here: besides the value parsed above, the entry's
        // "updatedAt" field is parsed into GameVersionUpdateTime.
        if (obj ["Key"].str == "GameVersion") {
          if (GameDirector.instance.gameConstants.DEBUG)
            UnityEngine.Debug.Log ("Version update time + " + obj ["updatedAt"]);
          GameVersionUpdateTime = System.DateTime.Parse (obj ["updatedAt"].str);
        }
        
        if (obj ["Key"].str == "ShowChartboostInterstitial") {
					// Unlike the other flags, bool.Parse accepts "True" or "true" in any case but
					// throws on text that is not a boolean.
					ShowChartboostinterstitial = bool.Parse(obj["Value"].str);

				}

      }
    }
  }
}
