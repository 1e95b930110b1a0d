/*
 * Keeps a list of content entries for heroes, enemies, maps, backgrounds and map metadata, and
 * turns each entry into a loaded AssetBundle. Each bundle comes either from a copy built into
 * Resources or from the Unity download cache or network. DownloadFromServer refreshes that list
 * from a Parse query and saves it as JSON in persistent storage. Two coroutines, load and
 * LoadLocally, then read the saved list and load bundles, each blocked on a flag that
 * StartLoadingAssets or DownloadFromServer raises. After a first pass covering the unlocked levels
 * plus a look-ahead, AssignAssetBundlesToRespectiveModels hands bundles to hero and enemy models
 * and to the map and background lists, and the pass is reported through metaManager.stepCompleted;
 * remaining entries may then be fetched in the background. A failed download shows a retry popup
 * whose buttons either restart loading or quit the application.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System;
using System.Globalization;
using Parse;
using System.Threading.Tasks;

public class ContentManager : MonoBehaviour
{
	/// <summary>
	/// Gate for load, which polls it each frame. DownloadFromServer sets it after a fresh list is
	/// saved, after a failed query, or when the stored content version already matches; a cancelled
	/// query leaves it false.
	/// </summary>
	public bool isAssetDownloadingDone;
	/// <summary>
	/// Set only when a first loading pass ends with retry still false, that is, with no download
	/// error during that pass.
	/// </summary>
	public bool isAssetbundleLoaded;
	/// <summary>
	/// Gate for LoadLocally, which idles until this is true; nothing in this class sets it back to
	/// false.
	/// </summary>
	public bool startLoadingLocally;
	public List<CharacterAssetsModel> characterAssetsModels;
	/// <summary>
	/// Indexed by the digits left in an entry's id after dropping the 10000 prefix and the decimal
	/// point, so id 10000.3 lands at index 3 and id 10000 at index 0; unfilled slots hold
	/// placeholder bundles.
	/// </summary>
	public List<AssetBundle> mapBundles;
	/// <summary>
	/// Same slot rule as mapBundles but with the 20000 prefix, so id 20000.5 lands at index 5.
	/// </summary>
	public List<AssetBundle> backgroundBundles;
	public AssetBundle MapTextMetaFileBundle;

	/// <summary>
	/// One request field reused by every download in load and LoadLocally.
	/// </summary>
	WWW www;
	/// <summary>
	/// Raised by AskToRetryNewContent on any failed download and cleared by StartLoadingAssets;
	/// while it is set, a finished pass neither marks bundles loaded nor advances stepCompleted.
	/// </summary>
	bool retry;
	/// <summary>
	/// Both loaders are started by name so that StopCoroutine with the same string can stop them
	/// later. Each idles on its flag, so nothing loads until StartLoadingAssets or
	/// DownloadFromServer raises one.
	/// </summary>
	private void Start()
	{
		characterAssetsModels = new List<CharacterAssetsModel>();
		mapBundles = new List<AssetBundle>();
		backgroundBundles = new List<AssetBundle>();
		StartCoroutine("load");
		StartCoroutine("LoadLocally");
	}
	
	private void Update()
	{

	}

	private void overrideWaves()
	{ 
	}
	#region Load Asset Bundles
	/// <summary>
	/// Entry point for a loading round. Every bundle held by the current entries is unloaded with
	/// Unload(true), which also destroys objects loaded from it, before the models are rebuilt from
	/// the saved list. On a first call with a connection, DownloadFromServer refreshes the list and
	/// LoadLocally is stopped, leaving load to continue once isAssetDownloadingDone is set.
	/// Offline, raising startLoadingLocally lets the already waiting LoadLocally run on the saved
	/// list.
	/// </summary>
	public void StartLoadingAssets(bool isRetry)
	{
		overrideWaves();
		if(characterAssetsModels != null)
		{
			for(int i = 0;i < characterAssetsModels.Count;i++)
			{
				if(characterAssetsModels[i].assetBundle != null)
				{
					characterAssetsModels[i].assetBundle.Unload(true);
				}
			}
		}
		// Cleared before any new pass so that a failure from an earlier pass does not block the
		// completion step.
		retry = false;
		if(!isRetry)
		{
			if(GameDirector.instance.networkManager.isConnected)
			{
				// Raised here although LoadLocally is stopped just below; if load restarts
				// LoadLocally later, it then runs at once instead of waiting.
				startLoadingLocally = true;
				StartCoroutine(DownloadFromServer());
				StopCoroutine("LoadLocally");
			}else
			{
				startLoadingLocally = true;
			}
			
		}else 
		{
			if(GameDirector.instance.networkManager.isConnected)
			{
				if(GameDirector.instance.gameConstants.DEBUG) Debug.Log("Retrying with connection");
				// Restarting load makes it wait on isAssetDownloadingDone again, which
				// DownloadFromServer sets once the package list is settled. An earlier
				// LoadLocally pass is stopped, as below.
				StopCoroutine("LoadLocally");
				StopCoroutine("load");
				isAssetDownloadingDone = false;
				StartCoroutine("load");
				StartCoroutine(DownloadFromServer());
			}else
			{
				if(GameDirector.instance.gameConstants.DEBUG) Debug.Log("Retrying without connection");
				// Stopped before restarting so two LoadLocally passes, or load and LoadLocally,
				// never fill the same models at once.
				StopCoroutine("load");
				StopCoroutine("LoadLocally");
				startLoadingLocally = true;
				StartCoroutine("LoadLocally");
			}
		}
	}

	/// <summary>
	/// A failed download shows the CONNECTION REQUIRED popup and sets retry.
	/// </summary>
	void AskToRetryNewContent()
	{
		GenericPopupController.instance.ShowTwoButtonPopup(new PopupCallback(this.gameObject, "RetryNewContentInternetConnected","CancelNewContent","CloseNewContent"), "Connect to internet for new content and retry", "CONNECTION REQUIRED","Retry","Cancel",(int)UIPopupTypes.TWO_BUTTON_POPUP, true);
		retry = true;
	}

	public void RetryNewContentInternetConnected()
	{
		GenericPopupController.instance.PopupComplete();
		StartCoroutine("RetryInternetConnectionCoroutine");
	}

	/// <summary>
	/// Asks networkManager to recheck connectivity and waits one second before restarting loading
	/// in retry mode, where StartLoadingAssets reads isConnected to choose between a server round
	/// and an offline round.
	/// </summary>
	public IEnumerator RetryInternetConnectionCoroutine()
	{
		if(GameDirector.instance.gameConstants.DEBUG) Debug.Log("Retrying");
		GameDirector.instance.networkManager.CheckInternetConnectivity(false);
		yield return new WaitForSeconds(1.0f);
		StartLoadingAssets(true);
	}

	/// <summary>
	/// Both Cancel and the close action end the application, so content loading resumes only
	/// through Retry.
	/// </summary>
	public void CancelNewContent()
	{
		GenericPopupController.instance.PopupComplete();
		Application.Quit();
	}

	public void CloseNewContent()
	{
		GenericPopupController.instance.PopupComplete();
		Application.Quit();
	}
	#endregion

	#region Get CAM  
	/// <summary>
	/// Linear search that returns the first entry whose id equals the given float exactly and whose
	/// type matches. It returns null when none matches, including before the list is filled.
	/// </summary>
	public CharacterAssetsModel GetCharacterAssetWithIdAndType(float id,string type)
	{
		foreach(CharacterAssetsModel cam in characterAssetsModels)
		{
			if(cam.id == id && type == cam.characterType)
			{
				return cam;
			}
		}
		return null;
	}
	#endregion
	#region Load Locally  
	/// <summary>
	/// Loading pass driven by the saved list and the bundles built into Resources. Entries modified
	/// before configurations.GameVersionUpdateTime whose names match a built-in copy are created
	/// from that copy's bytes; the rest come from the Unity cache or network, limited by level.
	/// After the pass, bundles are handed out and, with a connection, the remaining entries are
	/// fetched in the background.
	/// </summary>
	IEnumerator LoadLocally()
	{
		while (!startLoadingLocally) 
		{
			yield return null;
		}
		// The file is opened with OpenOrCreate and closed so that the read below finds an existing
		// file. An empty file is seeded from the copy stored in Resources, and that copy is also
		// written back to persistent storage.
		string filePath = (GameDirector.instance.gameConstants.PERSISTENT_DATA_PATH+"/"+GameDirector.instance.gameConstants.CHARACTER_ASSETS_MODEL_FILENAME);
		FileStream fileStream = File.Open(filePath, FileMode.OpenOrCreate); 
		fileStream.Close();
		string text = File.ReadAllText(filePath);
		if(string.IsNullOrEmpty(text))
		{
			TextAsset txt = Resources.Load<TextAsset>(GameDirector.instance.gameConstants.LOCAL_CHARACTERASSETSMODELS_FILENAME);
			text = txt.text;
			File.WriteAllText(filePath, text);
		}

		// Rebuilds characterAssetsModels from the persistent file, replacing the entry objects
		// held before.
		PopuplateAllCharacterAssetModels();
		// Enemies needed now are those in levels up to the unlocked count plus
		// NEXT_N_LEVELS_TO_LOAD, capped at TotalLevels; for example, 5 unlocked levels with a
		// look-ahead of 3 and 20 levels in total gives levels up to 8.
		List<float> enemyIds = GameDirector.instance.networkManager.metaManager.ListOfEnemyIdsInLevels(Mathf.Min(GameDirector.instance.userModel.GetLevelsUnlocked() + GameDirector.instance.gameConstants.NEXT_N_LEVELS_TO_LOAD, GameDirector.instance.configurations.TotalLevels));
		foreach(float enemyId in enemyIds){
			Debug.Log("Enemy Ids: " + enemyId);
		}


		foreach(CharacterAssetsModel cam in characterAssetsModels)
		{
			// An entry that already has a bundle is left as it is; each branch below handles one
			// entry type.
			if(cam.assetBundle != null)
				continue;

			if(cam.characterType == "Map")
			{
				// Built-in copies are used only for entries modified before the game version's
				// update time; a newer entry comes from the cache or network even when its name
				// matches.
				if(cam.modifiedDate.CompareTo(GameDirector.instance.configurations.GameVersionUpdateTime)<0 && (cam.fileName.Contains("Map0") || cam.fileName.Contains("Map1")))
				{
					if(cam.fileName.Contains("Map0") && cam.assetBundle == null)
					{
						TextAsset map0 = Resources.Load("Map0GreenAndroid.unity3d") as TextAsset;
						if(GameDirector.instance.gameConstants.DEBUG) Debug.Log("Map 0 + "+ map0);
						AssetBundleCreateRequest map0Request = AssetBundle.CreateFromMemory(map0.bytes);
						while (!map0Request.isDone) {
							yield return null;
						} 
						cam.assetBundle = map0Request.assetBundle;
					}else if(cam.fileName.Contains("Map1") && cam.assetBundle == null)
					{
						TextAsset map1 = Resources.Load("Map1DarkAndroid.unity3d") as TextAsset;
						if(GameDirector.instance.gameConstants.DEBUG) Debug.Log("Map 1 + "+ map1.name);
						AssetBundleCreateRequest map1Request = AssetBundle.CreateFromMemory(map1.bytes);
						while (!map1Request.isDone) {
							yield return null;
						} 
						cam.assetBundle = map1Request.assetBundle;
					}
				}
				else
				{
					if(GameDirector.instance.gameConstants.DEBUG) Debug.Log("Loading "+ cam.fileName + " from cache ");
					// assetMeta holds JSON with escaped quotes, which are unescaped before
					// parsing; its StartLevel field decides whether the map is needed.
					JSONObject meta = new JSONObject(cam.assetMeta.Replace("\\\"", "\""));
					if(meta.GetField("StartLevel").n <= GameDirector.instance.configurations.TotalLevels)
					{
						if(cam.assetBundle == null)
						{
							// A map is loaded now if its first level is already unlocked, or if
							// this version is already in the cache so no download is needed; other
							// maps are left for the background pass.
							if(meta.GetField("StartLevel").n <= GameDirector.instance.userModel.GetLevelsUnlocked() || Caching.IsVersionCached(cam.assetUrl,cam.version))
							{
								using (www = WWW.LoadFromCacheOrDownload(cam.assetUrl, cam.version))
								{
									yield return www;
									if(string.IsNullOrEmpty(www.error))
									{
										if(GameDirector.instance.gameConstants.DEBUG) Debug.Log("Load successful");
										cam.assetBundle = www.assetBundle;
									}else
									{
										// A failure leaves this entry without a bundle and sets
										// retry, so the pass still runs to the end but is not
										// reported as complete.
										AskToRetryNewContent();
									}
								}
							}
						}
					}
				}
			}
				
			if(cam.characterType == "Background")
			{
				// Same split as for maps, but the two built-in names are tested by separate
				// checks; the second is skipped once the first has filled the bundle.
				if(cam.modifiedDate.CompareTo(GameDirector.instance.configurations.GameVersionUpdateTime)<0 && (cam.fileName.Contains("Background0") || cam.fileName.Contains("Background1")))
				{
					if(cam.fileName.Contains("Background0") && cam.assetBundle == null)
					{
						TextAsset background0 = Resources.Load("Background0GreenAndroid.unity3d") as TextAsset;
						if(GameDirector.instance.gameConstants.DEBUG) Debug.Log("Background 0 + "+ background0);
						AssetBundleCreateRequest background0Request = AssetBundle.CreateFromMemory(background0.bytes);
						while (!background0Request.isDone) {
							yield return null;
						} 
						cam.assetBundle = background0Request.assetBundle;
					}
					if(cam.fileName.Contains("Background1") && cam.assetBundle == null)
					{
						TextAsset background1 = Resources.Load("Background1DarkAndroid.unity3d") as TextAsset;
						if(GameDirector.instance.gameConstants.DEBUG) Debug.Log("Background 1 + "+ background1);
						AssetBundleCreateRequest background1Request = AssetBundle.CreateFromMemory(background1.bytes);
						while (!background1Request.isDone) {
							yield return null;
						} 
						cam.assetBundle = background1Request.assetBundle;
					}
				}
				else
				{
					JSONObject meta = new JSONObject(cam.assetMeta.Replace("\\\"", "\""));
					
					// Backgrounds use the look-ahead window rather than the unlocked count alone,
					// and they are downloaded even when not cached.
					if(meta.GetField("StartLevel").n <= Mathf.Min(GameDirector.instance.userModel.GetLevelsUnlocked() + GameDirector.instance.gameConstants.NEXT_N_LEVELS_TO_LOAD,GameDirector.instance.configurations.TotalLevels))
					{
						if(cam.assetBundle == null)
						{
							using (www = WWW.LoadFromCacheOrDownload(cam.assetUrl, cam.version))
							{
								yield return www;
								if(string.IsNullOrEmpty(www.error))
								{
									cam.assetBundle = www.assetBundle;
								}else
								{
									AskToRetryNewContent();
								}
							}
						}
					}
				}
			}
			
			if(cam.characterType == "MapMeta")
			{
				// The map metadata entry has one built-in copy; a newer entry, or one whose name
				// lacks MapMeta, is loaded from the cache or network.
				if(cam.modifiedDate.CompareTo(GameDirector.instance.configurations.GameVersionUpdateTime)<0 && cam.fileName.Contains("MapMeta") && cam.assetBundle == null)
				{
					TextAsset mapText = Resources.Load("MapsAndroid.unity3d") as TextAsset;
					if(GameDirector.instance.gameConstants.DEBUG) Debug.Log("Map 1 + "+ mapText);
					AssetBundleCreateRequest mapTextRequest = AssetBundle.CreateFromMemory(mapText.bytes);
					while (!mapTextRequest.isDone) {
						yield return null;
					} 
					cam.assetBundle = mapTextRequest.assetBundle;
				}
				else if(cam.assetBundle == null)
				{
					using (www = WWW.LoadFromCacheOrDownload(cam.assetUrl, cam.version))
					{
						yield return www;
						if(string.IsNullOrEmpty(www.error))
						{
							cam.assetBundle = www.assetBundle;
						}else
						{
							AskToRetryNewContent();
						}
					}
				}
			}
				
			// Heroes are always loaded; enemies are loaded only when their id is among the enemies
			// of the levels in the window computed above.
			if(enemyIds.Contains(cam.id) || cam.characterType == "Hero")
			{
				if(cam.modifiedDate.CompareTo(GameDirector.instance.configurations.GameVersionUpdateTime)<0)
				{
					// Heroes are matched to built-in copies by file name, each tied to a fixed
					// hero id in metaManager (Strength to 1, Agility to 0, Mage to 2); the
					// Resources name is that hero's codeName followed by Android.unity3d.
					if(cam.fileName.Contains("Strength") || cam.fileName.Contains("Agility") || cam.fileName.Contains("Mage") || cam.characterType == "Enemy")
					{
						if(cam.fileName.Contains("Strength"))
						{
							HeroModel strength = GameDirector.instance.networkManager.metaManager.GetHeroWithHeroId(1);
							TextAsset strengthText = Resources.Load(strength.codeName+"Android.unity3d") as TextAsset;
							if(GameDirector.instance.gameConstants.DEBUG) Debug.Log("StrengthText + "+ strengthText);
							AssetBundleCreateRequest strengthRequest = AssetBundle.CreateFromMemory(strengthText.bytes);
							while (!strengthRequest.isDone) {
								yield return null;
							} 
							cam.assetBundle = strengthRequest.assetBundle;
						}else if(cam.fileName.Contains("Agility"))
						{
							HeroModel agility = GameDirector.instance.networkManager.metaManager.GetHeroWithHeroId(0);
							TextAsset agilityText = Resources.Load(agility.codeName+"Android.unity3d") as TextAsset;
							if(GameDirector.instance.gameConstants.DEBUG) Debug.Log("AgilityText + "+ agilityText);
							AssetBundleCreateRequest agilityRequest = AssetBundle.CreateFromMemory(agilityText.bytes);
							while (!agilityRequest.isDone) {
								yield return null;
							} 
							cam.assetBundle = agilityRequest.assetBundle;
						}else if(cam.fileName.Contains("Mage"))
						{
							HeroModel mage = GameDirector.instance.networkManager.metaManager.GetHeroWithHeroId(2);
							TextAsset mageText = Resources.Load(mage.codeName+"Android.unity3d") as TextAsset;
							if(GameDirector.instance.gameConstants.DEBUG) Debug.Log("MageText + "+ mageText);
							AssetBundleCreateRequest mageRequest = AssetBundle.CreateFromMemory(mageText.bytes);
							while (!mageRequest.isDone) {
								yield return null;
							} 
							cam.assetBundle = mageRequest.assetBundle;
						}
						else if(cam.modifiedDate.CompareTo(GameDirector.instance.configurations.GameVersionUpdateTime)<0)	
						{
							// Only enemy ids strictly between 1 and 2, 2 and 3, or 3 and 4 have a
							// built-in copy. Whole ids such as 2.0 get no bundle here and are
							// downloaded below.
							if((cam.id > 1.0f && cam.id < 2.0f) || (cam.id > 2.0f && cam.id < 3.0f) || (cam.id > 3.0f && cam.id < 4.0f))
							{
								EnemyModel enemy = GameDirector.instance.networkManager.metaManager.GetEnemyWithCodeName(cam.fileName);
								TextAsset txt = Resources.Load(enemy.codeName+"Android.unity3d") as TextAsset;
								if(GameDirector.instance.gameConstants.DEBUG) Debug.Log("Enemy + "+ enemy.codeName);
								AssetBundleCreateRequest request = AssetBundle.CreateFromMemory(txt.bytes);
								while (!request.isDone) {
									yield return null;
								} 
								cam.assetBundle = request.assetBundle;
							}
						}
						// Built-in entries skip the download below; one that no built-in copy
						// matched is downloaded like a newer entry.
						if(cam.assetBundle != null)
							continue;
					}
				}
				// Reached by newer entries and by older ones that no built-in copy matched.
				if(cam.assetBundle == null)
				{
					if(GameDirector.instance.gameConstants.DEBUG) Debug.Log("Loading from cache or download");
					using (www = WWW.LoadFromCacheOrDownload(cam.assetUrl, cam.version))
					{
						yield return www;
						if(string.IsNullOrEmpty(www.error))
						{
							cam.assetBundle = www.assetBundle;
						}else
						{
							AskToRetryNewContent();
						}
					}
				}
			}
		}

		// Bundles are distributed even when retry is set, so the entries that did load still reach
		// their models.
		AssignAssetBundlesToRespectiveModels();
		if(!retry)
		{
			if(GameDirector.instance.gameConstants.DEBUG) Debug.Log("Step Completed Load Locally");
			isAssetbundleLoaded = true;
			GameDirector.instance.networkManager.metaManager.stepCompleted++;

		}
		// The background pass runs after the completion step, so the game can proceed while the
		// rest downloads.
		if(GameDirector.instance.networkManager.isConnected)
		{
			if(GameDirector.instance.gameConstants.DEBUG) Debug.Log("Downloading in background");
			foreach(CharacterAssetsModel cam in characterAssetsModels)
			{
				if(cam.assetBundle != null)
					continue;
				// Enemies inside the window were already tried in the first pass and are not tried
				// again here; every other entry still without a bundle is fetched.
				if(enemyIds.Contains(cam.id) && cam.characterType != "Hero" && cam.characterType != "MapMeta" && cam.characterType != "Map" && cam.characterType != "Background")
					continue;
				if(cam.assetBundle == null)
				{
					www = WWW.LoadFromCacheOrDownload(cam.assetUrl,cam.version);
					yield return www;
					if(GameDirector.instance.gameConstants.DEBUG) Debug.Log("Asset undle downloaded in background " + (www.assetBundle != null ? www.assetBundle.name : www.error) + "Camname " + cam.fileName);
					cam.assetBundle = www.assetBundle;

					// AssignAssetBundlesToRespectiveModels has already run, so each bundle fetched
					// here is handed to its model or list slot directly.
					if(cam.assetBundle != null)
					{
						if(cam.characterType == "Hero")
						{
							GameDirector.instance.networkManager.metaManager.GetHeroWithHeroId((int)cam.id).assetBundle = cam.assetBundle;
						}else if(cam.characterType == "Enemy")
						{
							GameDirector.instance.networkManager.metaManager.GetEnemyWithEnemyId(cam.id).assetBundle = cam.assetBundle;
						}else if(cam.characterType == "Background")
						{
							// The id's invariant-culture text must start with 20000. That prefix
							// and the decimal point are stripped and the rest is the slot, so
							// 20000.5 gives slot 5, and 20000 leaves an empty string and gives
							// slot 0.
							if(cam.id.ToString(CultureInfo.InvariantCulture).StartsWith("20000"))
							{
								int index = 0;
								string camString = cam.id.ToString(CultureInfo.InvariantCulture).Replace("20000",string.Empty).Replace(".",string.Empty);
								if(camString != string.Empty)
								{
									index = int.Parse(camString);
								}else
								{
									index = 0;
								}
								// Grows the list with placeholder bundles until the slot exists,
								// so the indexing below stays in range.
								while(backgroundBundles.Count <= index)
								{
									backgroundBundles.Add(new AssetBundle());
								}
								backgroundBundles[index] = cam.assetBundle;
							}
						}else if(cam.characterType == "Map")
						{
							// Same slot rule with the 10000 prefix; for example, 10000.2 goes to
							// mapBundles[2].
							if(cam.id.ToString(CultureInfo.InvariantCulture).StartsWith("10000"))
							{
								int index = 0;
								string camString = cam.id.ToString(CultureInfo.InvariantCulture).Replace("10000",string.Empty).Replace(".",string.Empty);
								if(camString != string.Empty)
								{
									index = int.Parse(camString);
								}else
								{
									index = 0;
								}
								while(mapBundles.Count <= index)
								{
									mapBundles.Add(new AssetBundle());
								}
								mapBundles[index] = cam.assetBundle;
							}
						}else if(cam.characterType == "MapMeta")
						{
							MapTextMetaFileBundle = cam.assetBundle;
						}
					}
				}
			}
		}
		yield return null;
	}

	void internetCheckOK()
	{
		GenericPopupController.instance.PopupComplete();
	}
	#endregion
	#region Load From Cache Or Download
	/// <summary>
	/// Server-side loading pass that waits until DownloadFromServer has settled the list. When the
	/// window of unlocked plus look-ahead levels stays below LEVELS_SAVED_IN_RESOURCES, the
	/// built-in copies cover it and the work is handed to LoadLocally. Otherwise it reads the saved
	/// list, fetches the needed entries from the cache or network, and distributes them.
	/// </summary>
	IEnumerator load()														//We downloading assetBundle is happening on load
	{
		if(GameDirector.instance.gameConstants.DEBUG) Debug.Log("Load assets from server");
		while(!isAssetDownloadingDone)
		{
			yield return null;
		}

		List<float> enemyIds = GameDirector.instance.networkManager.metaManager.ListOfEnemyIdsInLevels(Mathf.Min(GameDirector.instance.userModel.GetLevelsUnlocked() + GameDirector.instance.gameConstants.NEXT_N_LEVELS_TO_LOAD,GameDirector.instance.configurations.TotalLevels));
		
		// For example, 2 unlocked levels plus a look-ahead of 3 gives 5, so with 10 levels saved
		// in Resources LoadLocally takes over and this coroutine ends without a pass of its own.
		if(GameDirector.instance.userModel.GetLevelsUnlocked() + GameDirector.instance.gameConstants.NEXT_N_LEVELS_TO_LOAD < GameDirector.instance.gameConstants.LEVELS_SAVED_IN_RESOURCES)
		{
			StartCoroutine("LoadLocally");
			startLoadingLocally = true;
		}
		else
		{
			PopuplateAllCharacterAssetModels();
			
			if(GameDirector.instance.gameConstants.DEBUG) Debug.Log("Cam Count "+characterAssetsModels.Count);
			
			foreach(CharacterAssetsModel cam in characterAssetsModels)
			{
				if(cam.assetBundle != null)
					continue;
				if(cam.characterType == "Map" && cam.assetBundle == null)
				{
					JSONObject meta = new JSONObject(cam.assetMeta.Replace("\\\"", "\""));
					if(meta.GetField("StartLevel").n <= Mathf.Min(GameDirector.instance.userModel.GetLevelsUnlocked() + GameDirector.instance.gameConstants.NEXT_N_LEVELS_TO_LOAD,GameDirector.instance.configurations.TotalLevels))
					{
						using(www = WWW.LoadFromCacheOrDownload(cam.assetUrl,cam.version))
						{
							if(GameDirector.instance.gameConstants.DEBUG) Debug.Log("file" +cam.fileName);
							yield return www;
							// The bundle is stored before the error check, and a failure sets
							// retry through the popup.
							cam.assetBundle = www.assetBundle;
							if(!string.IsNullOrEmpty(www.error)) AskToRetryNewContent();
						}
					}
				}
				if(cam.characterType == "Background" && cam.assetBundle == null)
				{
					JSONObject meta = new JSONObject(cam.assetMeta.Replace("\\\"", "\""));
					if(meta.GetField("StartLevel").n <= Mathf.Min(GameDirector.instance.userModel.GetLevelsUnlocked() + GameDirector.instance.gameConstants.NEXT_N_LEVELS_TO_LOAD,GameDirector.instance.configurations.TotalLevels))
					{
						using(www = WWW.LoadFromCacheOrDownload(cam.assetUrl,cam.version))
						{
							if(GameDirector.instance.gameConstants.DEBUG) Debug.Log("file" +cam.fileName);
							yield return www;
							cam.assetBundle = www.assetBundle;
							if(!string.IsNullOrEmpty(www.error)) AskToRetryNewContent();
						}
					}
				}
				if(cam.characterType == "MapMeta" && cam.assetBundle == null)
				{
					// Map metadata is fetched regardless of level.
					using(www = WWW.LoadFromCacheOrDownload(cam.assetUrl,cam.version))
					{
						if(GameDirector.instance.gameConstants.DEBUG) Debug.Log("file" +cam.fileName);
						yield return www;
						cam.assetBundle = www.assetBundle;
						if(!string.IsNullOrEmpty(www.error)) AskToRetryNewContent();
					}
				}
				if(cam.assetBundle == null)
				{
					// Ids 0, 1 and 2 are the hero ids that LoadLocally passes to
					// GetHeroWithHeroId, so heroes are fetched along with the window's enemies;
					// this check does not look at the entry type.
					if(enemyIds.Contains(cam.id) || cam.id == 1.0f || cam.id == 0.0f || cam.id == 2.0f)
					{
						using(www = WWW.LoadFromCacheOrDownload(cam.assetUrl,cam.version))
						{
							if(GameDirector.instance.gameConstants.DEBUG) Debug.Log("file" +cam.fileName);
							yield return www;
							cam.assetBundle = www.assetBundle;
							if(!string.IsNullOrEmpty(www.error)) AskToRetryNewContent();
						}
					}
				}
			}
			AssignAssetBundlesToRespectiveModels();
			
			// As in LoadLocally, the step counts only when no download failed.
			if(!retry)
			{
				if(GameDirector.instance.gameConstants.DEBUG) Debug.Log("Bundles loaded");
				isAssetbundleLoaded = true;
				GameDirector.instance.networkManager.metaManager.stepCompleted++;
			}
			
			if(GameDirector.instance.gameConstants.DEBUG) Debug.Log("Loading rest from server or cache");
			// The background pass needs both networkManager's connection flag and a local area
			// network connection, so it does not run over a carrier data link.
			if(GameDirector.instance.networkManager.isConnected && Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
			{
				foreach(CharacterAssetsModel cam in characterAssetsModels)
				{
					if(cam.assetBundle != null)
						continue;
					if(enemyIds.Contains(cam.id) && cam.characterType != "Hero" && cam.characterType != "MapMeta" && cam.characterType != "Map" && cam.characterType != "Background")
						continue;
					if(cam.assetBundle == null)
					{
						using(www = WWW.LoadFromCacheOrDownload(cam.assetUrl,cam.version))
						{
							yield return www;
							if(GameDirector.instance.gameConstants.DEBUG) Debug.Log("Asset bundle downloaded in background " + (www.assetBundle != null ? www.assetBundle.name : www.error) + " Camname " + cam.fileName);
							cam.assetBundle = www.assetBundle;
						}
						if(cam.assetBundle != null)
						{
							if(cam.characterType == "Hero")
							{
								GameDirector.instance.networkManager.metaManager.GetHeroWithHeroId((int)cam.id).assetBundle = cam.assetBundle;
							}else if(cam.characterType == "Enemy")
							{
								GameDirector.instance.networkManager.metaManager.GetEnemyWithEnemyId(cam.id).assetBundle = cam.assetBundle;
							}else if(cam.characterType == "Background")
							{
								if(cam.id.ToString(CultureInfo.InvariantCulture).StartsWith("20000"))
								{
									int index = 0;
									string camString = cam.id.ToString(CultureInfo.InvariantCulture).Replace("20000",string.Empty).Replace(".",string.Empty);
									if(camString != string.Empty)
									{
										index = int.Parse(camString);
									}else
									{
										index = 0;
									}
									while(backgroundBundles.Count <= index)
									{
										backgroundBundles.Add(new AssetBundle());
									}
									backgroundBundles[index] = cam.assetBundle;
								}
							}else if(cam.characterType == "Map")
							{
								if(cam.id.ToString(CultureInfo.InvariantCulture).StartsWith("10000"))
								{
									int index = 0;
									string camString = cam.id.ToString(CultureInfo.InvariantCulture).Replace("10000",string.Empty).Replace(".",string.Empty);
									if(camString != string.Empty)
									{
										index = int.Parse(camString);
									}else
									{
										index = 0;
									}
									while(mapBundles.Count <= index)
									{
										mapBundles.Add(new AssetBundle());
									}
									mapBundles[index] = cam.assetBundle;
								}
							}else if(cam.characterType == "MapMeta")
							{
								MapTextMetaFileBundle = cam.assetBundle;
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Pushes each hero and enemy entry's bundle, null or not, to the matching model in
	/// metaManager, and stores the map metadata bundle. The map and background lists are rebuilt
	/// with one placeholder per entry of that type, then filled by the slot taken from each id.
	/// Each slot must be below that count: three backgrounds with ids 20000, 20000.1 and 20000.2
	/// fill slots 0 to 2, but an id giving slot 3 would fall outside the list and make the indexer
	/// throw.
	/// </summary>
	void AssignAssetBundlesToRespectiveModels()
	{
		int backgroundCount = 0;
		int mapCount = 0;
		foreach(CharacterAssetsModel cam in characterAssetsModels)
		{
			if(cam.characterType == "Hero")
			{
				GameDirector.instance.networkManager.metaManager.GetHeroWithHeroId((int)cam.id).assetBundle = cam.assetBundle;
			}else if(cam.characterType == "Enemy")
			{
				GameDirector.instance.networkManager.metaManager.GetEnemyWithEnemyId(cam.id).assetBundle = cam.assetBundle;
			}else if(cam.characterType == "Background")
			{
				backgroundCount = backgroundCount + 1;
			}else if(cam.characterType == "Map")
			{
				mapCount = mapCount + 1;
			}
			else if(cam.characterType == "MapMeta")
			{
				MapTextMetaFileBundle = cam.assetBundle;
			}
		}
		// Replaces the list, so slots filled by an earlier background pass are dropped and
		// refilled from the entries.
		backgroundBundles = new List<AssetBundle>();
		for(int i = 0; i < backgroundCount;i++)
		{
			backgroundBundles.Add(new AssetBundle());
		}
		foreach(CharacterAssetsModel cam in characterAssetsModels)
		{
			// Only the id prefix is checked here, not characterType, so any entry whose id text
			// starts with 20000 takes a slot.
			if(cam.id.ToString(CultureInfo.InvariantCulture).StartsWith("20000"))
			{
				int index = 0;
				string camString = cam.id.ToString(CultureInfo.InvariantCulture).Replace("20000",string.Empty).Replace(".",string.Empty);
				if(camString != string.Empty)
				{
					index = int.Parse(camString);
				}else
				{
					index = 0;
				}
				backgroundBundles[index] = cam.assetBundle;
			}
		}
		
		mapBundles = new List<AssetBundle>();
		for(int i = 0; i < mapCount;i++)
		{
			mapBundles.Add(new AssetBundle());
		}
		foreach(CharacterAssetsModel cam in characterAssetsModels)
		{
			if(cam.id.ToString(CultureInfo.InvariantCulture).StartsWith("10000"))
			{
				int index = 0;
				string camString = cam.id.ToString(CultureInfo.InvariantCulture).Replace("10000",string.Empty).Replace(".",string.Empty);
				if(camString != string.Empty)
				{
					index = int.Parse(camString);
				}else
				{
					index = 0;
				}
				mapBundles[index] = cam.assetBundle;
			}
		}
	}
	#endregion
	#region Save and Download CharacterAssetsModels
	/// <summary>
	/// Content counts as current only when the version stored under the contentVersion key equals
	/// configurations.ContentVersion; with no stored key, the default of -1 is compared.
	/// </summary>
	bool IsContentUptodate()
	{
		if(GameDirector.instance.configurations.ContentVersion != PlayerPrefs.GetInt("contentVersion",-1))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Refreshes the entry list from the CharacterAssets class on Parse when the stored content
	/// version differs, then releases load by setting isAssetDownloadingDone. It does nothing while
	/// offline, so load keeps waiting.
	/// </summary>
	public IEnumerator DownloadFromServer()
	{
		if(GameDirector.instance.networkManager.isConnected)
		{
			if(!IsContentUptodate())
			{
				if(GameDirector.instance.gameConstants.DEBUG) Debug.Log("Downloading cam file");
				List<string> filenames = new List<string> ();

				Task<System.Collections.Generic.IEnumerable<ParseObject>> t = ParseObject.GetQuery("CharacterAssets").OrderByDescending("GameVersion").FindAsync();
				// Polls the task each frame until it completes or reports an exception.
				while(t.Exception == null && !t.IsCompleted)
				{
					yield return null;
				}
				if(!t.IsFaulted && !t.IsCanceled)
				{
					System.Collections.Generic.IEnumerable<ParseObject> parseObjects = t.Result;
					characterAssetsModels = new List<CharacterAssetsModel>();
					foreach(ParseObject obj in parseObjects)
					{
						// Rows arrive newest game version first, so the first row for each file
						// name that this build's GAME_VERSION allows wins. For example, with rows
						// at 1.2, 1.1 and 1.0 for one file and GAME_VERSION 1.1, the 1.2 row is
						// skipped, 1.1 is kept and 1.0 is dropped as a duplicate name.
						if(float.Parse(obj["GameVersion"].ToString(), CultureInfo.InvariantCulture) <= GameDirector.instance.gameConstants.GAME_VERSION && !filenames.Contains(obj["FileName"].ToString()))
						{
							CharacterAssetsModel asset = new CharacterAssetsModel();
							asset.id = obj.Get<float>("Id");
							asset.characterType = (string)obj["CharacterType"];
							asset.assetMeta = obj["AssetMeta"].ToString();
							ParseFile file = obj.Get<ParseFile>("AssetBundleAndroid");
							asset.assetUrl = file.Url.ToString();
							asset.fileName = obj["FileName"].ToString();
							asset.gameVersion = float.Parse(obj["GameVersion"].ToString(), CultureInfo.InvariantCulture);
							asset.version = int.Parse(obj["Version"].ToString());
							asset.modifiedDate = DateTime.Parse(obj.UpdatedAt.ToString());
							characterAssetsModels.Add(asset);
							filenames.Add(obj["FileName"].ToString());
						}
					}
					if(GameDirector.instance.gameConstants.DEBUG) Debug.Log("CAM file saving locally...");
					SaveCharacterAssetModelsJson();
					// The version is recorded only after the list is saved, so a failed query is
					// tried again on the next round.
					PlayerPrefs.SetInt("contentVersion", GameDirector.instance.configurations.ContentVersion);
					isAssetDownloadingDone = true;
				}else if(t.IsFaulted)
				{
					// A failed query still releases load, which then works from the list already
					// on disk.
					isAssetDownloadingDone = true;
					if(GameDirector.instance.gameConstants.DEBUG) Debug.Log("Using old CAM file");
				}else if(t.IsCanceled)
				{
					// A cancelled query leaves isAssetDownloadingDone false, so load keeps
					// waiting.
					if(GameDirector.instance.gameConstants.DEBUG) Debug.Log("Cancel");
				}
			}
			else
			{
				isAssetDownloadingDone = true;
			}
		}
		yield return null;
	}

	/// <summary>
	/// Replaces characterAssetsModels with entries parsed from the persistent file's
	/// CharacterAssetsModels array; an empty file, or one without that field, yields an empty list.
	/// </summary>
	private void PopuplateAllCharacterAssetModels()
	{
		if(GameDirector.instance.gameConstants.DEBUG) Debug.Log("Populating cams. . . ");
		characterAssetsModels = new List<CharacterAssetsModel> ();
		string  filePath = (GameDirector.instance.gameConstants.PERSISTENT_DATA_PATH+"/"+GameDirector.instance.gameConstants.CHARACTER_ASSETS_MODEL_FILENAME);
		FileStream fileStream = File.Open(filePath, FileMode.OpenOrCreate);                                                           
		fileStream.Close ();
		string text = Utility.ReadAllText(filePath);
		JSONObject jsonCAM = null;
		if(text != string.Empty)
		{
			jsonCAM = new JSONObject(text);
			JSONObject cams = null;
			if(jsonCAM.HasField("CharacterAssetsModels"))
			{
				cams = jsonCAM.GetField("CharacterAssetsModels");
				for(int i = 0;i < cams.list.Count; i++)
				{
					CharacterAssetsModel cam = new CharacterAssetsModel();
					cam.PopulateCharacterAssetsModel(cams[i]);
					characterAssetsModels.Add(cam);
				}
			}
		}else
		{
			if(GameDirector.instance.gameConstants.DEBUG) Debug.Log("Empty file");
		}
	}

	/// <summary>
	/// Writes the list as an object holding one CharacterAssetsModels array, the layout that
	/// PopuplateAllCharacterAssetModels reads back; the OpenOrCreate call makes sure the file
	/// exists before the write.
	/// </summary>
	private void SaveCharacterAssetModelsJson()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		JSONObject jsonFileList = new JSONObject(JSONObject.Type.ARRAY);
		for(int i = 0; i < characterAssetsModels.Count; i++)
		{
			JSONObject j = characterAssetsModels[i].CreateJsonObject();
			jsonFileList.Add(j);
		}
		json.AddField("CharacterAssetsModels",jsonFileList);
		string filePath = (GameDirector.instance.gameConstants.PERSISTENT_DATA_PATH+"/"+GameDirector.instance.gameConstants.CHARACTER_ASSETS_MODEL_FILENAME);
		FileStream fileStream = File.Open(filePath, FileMode.OpenOrCreate);                                                           
		fileStream.Close ();
		Utility.WriteAllText(filePath, json.ToString());
	}
	#endregion
}
