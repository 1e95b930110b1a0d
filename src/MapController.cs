/*
 * Drives a vertically scrolling level map built from three recycled page sprites. The "Maps" JSON
 * lists each page's level, avatar, treasure and decoration positions, and the "themes" JSON groups
 * pages into themes. Start reads that data, works out how many pages can be shown, builds pages 0
 * to 2 and scrolls to the current level. After that, every scroll goes through MoveMapWithDelta,
 * which clamps the shared overallDrag and moves a page from one end of the buffer to the other for
 * each full page scrolled. Update then runs the animations in order: the theme-unlock clouds, then
 * the avatar walking one level per path, then the idle bob.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class MapController : MonoBehaviour
{
	/// <summary>
	/// Page textures are cut at 852x1136 pixels and made into sprites at 100 pixels per unit, so
	/// one page is 11.36 world units tall. overallDrag and every drag delta are counted in these
	/// pixel units and divided by 100 only when the map transform moves.
	/// </summary>
	const float PageHeight = 1136;
	const float PageWidth = 852;
	/// <summary>
	/// Number of page objects kept alive in mapBufferList. The integer PagesInMemory / 2 (= 1) is
	/// added as an extra page of margin to the highest page that gets level objects.
	/// </summary>
	const int PagesInMemory = 3;
	/// <summary>
	/// Every page object always gets this many level button objects. Slots with no JSON position
	/// are parked at InvalidAvatarPostionValue instead of being left out, so that renaming on
	/// recycle always finds all of them.
	/// </summary>
	const int MaxLevelsPerPage = 15;
	/// <summary>
	/// Returned when a level or page number can't be found. Callers use it as a page number, so it
	/// never matches a page object.
	/// </summary>
	const int InvalidMapObjectNumber = -999;
	/// <summary>
	/// Used as x, y and z to park level slots, clouds and labels far off the visible map without
	/// destroying them. GetAvatarPositionForLeveNumber also returns it when the avatar's page isn't
	/// loaded.
	/// </summary>
	const float InvalidAvatarPostionValue = 9999;
	public bool IsMapTouchEnabled = true;

	/// <summary>
	/// Page objects in ascending page order: the head is the lowest page and the tail the highest.
	/// The RemoveLowerPage and RemoveUpperPage methods rotate pages between the two ends.
	/// </summary>
	DoublyCircularLinkedList<GameObject> mapBufferList;
	GameObject mapObject;
	/// <summary>
	/// Total scroll offset in page pixels. It is 0 with page 1 at the origin and grows more
	/// negative as higher pages come into view. MoveMapWithDelta keeps it between
	/// -(MaxPagesOverallDownloaded - 1) * PageHeight and 0.
	/// </summary>
	public double overallDrag = 0.0;
	/// <summary>
	/// Scroll since the last page recycle. Once it passes one PageHeight in either direction, a
	/// page is moved and the value is rebased to the offset within the current page.
	/// </summary>
	public double subOverallDrag = 0.0;
	float MaxPages;
	int newPageNumber;
	Texture2D emptyTex;
	/// <summary>
	/// Texture names waiting for TexturesForcedUnloading. Names that match no loaded texture stay
	/// in the list until a later call finds a match.
	/// </summary>
	List<string> texturesNamesToUnloading_;

	Texture2D[] texArray = null;

	/// <summary>
	/// mapsJson is keyed by page number as a string, starting at "-1". Each entry holds
	/// startingLevel, endingLevel, levelPositions, avatarPositions, treasureBoxPositions and
	/// mapEnvironmentElements. themesJson is keyed "1", "2", and so on, with level and page ranges
	/// and a display name per theme.
	/// </summary>
	JSONObject mapsJson = null;
	JSONObject themesJson = null;

	/// <summary>
	/// Set when a level button is pressed, so that ChangeButtonToOriginal can restore that same
	/// object's sprite later.
	/// </summary>
	int lastLevelLoaded;
	GameObject lastLevelObjectLoaded;
	public UIFont labelFont;
	public GameObject labelTest;
	Sprite levelButtonSpriteNormal;
	Sprite levelButtonSpriteBoss;
	Sprite levelButtonSpriteGrey;
	Sprite levelButtonSpriteBossGrey;
	Sprite levelButtonSpritePressed;
	Sprite levelButtonSpriteBossPressed;
	Sprite levelButtonSpriteCompleted;
	Sprite levelButtonSpriteBossCompleted;
	Sprite cloudsSprite;
	Sprite treasureSprite;

	bool isAvatarMoving = false;
	bool isAvatarOscillating = false;
	bool isMapLoaded = false;
	// Avatar
	int AvatarMapPageNumber;
	/// <summary>
	/// AvatarMapPageNumber holds the page of the last level looked up for the avatar.
	/// AvatarMapPageObject holds the buffered page object with that number, or null when that page
	/// is not in memory.
	/// </summary>
	GameObject AvatarMapPageObject;
	bool isAvatarLoaded = false;
	GameObject avatar;
	GameObject avatarGlow;
	Sprite avatarSprite;
	Sprite avatarGlowSprite;

	// Clouds
	public bool stopAvatar = true;
	GameObject clouds;
	/// <summary>
	/// Theme counts and the page and level limits read from themesJson. The "BeforeFight" values
	/// come from the level the avatar stands on, and the others from the highest unlocked level.
	/// When they differ by a theme, the cloud unlock sequence can run.
	/// </summary>
	int themesUnlocked;
	int themesUnlockedBeforeFight;
	int currentThemeEndingLevel;
	int secondLastThemeEndingLevel;
	bool isCloudLoaded = false;
	bool isCloudMoving = false;
	bool isCloudMoved = false;
	bool isCloudReachedOnTop = false;
	/// <summary>
	/// Page limits are floats because endingMapPageNumber can be fractional. Code that needs a
	/// whole page rounds up with Mathf.CeilToInt.
	/// </summary>
	float MaxPagesBeforeFight;
	public bool isNewThemeUnlocked;
	bool isMapAtActualPosition = false;
	bool isThemeUnlockFeatureApproved;
	Vector3 cloudLowestThresholdPosition;
	Vector3 cloudLowestThresholdLocalPosition;
	/// <summary>
	/// MaxPagesOverall is the last page of the unlocked theme. MaxPagesOverallDownloaded may be
	/// lowered in SetMapStateVariables to the last page whose textures exist in the loaded bundles.
	/// Scrolling is clamped to MaxPagesOverallDownloaded.
	/// </summary>
	float MaxPagesOverall;
	float MaxPagesOverallDownloaded;
	GameObject CloudMapPageObject;

	AudioSource avatarMovingMusic;
	public bool isMapSwiped = false;
	public bool IsPointerCoroutineRunning = false;
	/// <summary>
	/// The overallDrag value that centres the current unlocked level. Update compares it with
	/// overallDrag to decide whether to show the pointer button.
	/// </summary>
	public float currentLevelOverallDrag = 0;
	/// <summary>
	/// Path progress gained per second. MoveAvatarToNextLevel recomputes it as 1.252 / pathLength,
	/// so the avatar travels at a constant 1.252 world units per second whatever the path length.
	/// </summary>
	float speed = 0.36f;
	float treasureZIndex = -7;
	GameObject cloudsLabel;
	GameObject anotherCloudsLabel;
	GameObject panelCloudsLabelParent;
	UILabel levelLabel;
	public bool isCloudLabelMoving = false;
	public bool isCloudLabelMoved = false;
	/// <summary>
	/// pathSegments and progress track the avatar walk, where progress runs from 0 to 1 along
	/// avatarGlobalPosition. FixedUpdate drops each segment from the queue once progress passes its
	/// EndPercentage, and the walk ends when the queue is empty.
	/// </summary>
	Queue<SplineSegment> pathSegments;
	float progress;
	Transform[] avatarGlobalPosition;

	void Awake ()
	{
		// Runs before Start, so the loading screen is removed as soon as the map scene's objects
		// wake.
		GameDirector.instance.RemoveLoadingScreen();
	}

	// Use this for initialization
	void Start ()
	{
		// The order of setup matters. The JSON must be read before any page lookup. The sprites,
		// the buffer list and the "Map" root must exist before pages are built.
		// SetMapStateVariables must run before the pages are built, because page building reads
		// the downloaded-page limit, the theme ending level and the cloud page.
		GameDirector.instance.SchedualeRateUsPopup();
		ReadMapFile();
		InitializeLevelObjectSprites();

		mapBufferList = new DoublyCircularLinkedList<GameObject>();

		emptyTex = new Texture2D(2, 2); //Empty Texture2D

		texturesNamesToUnloading_ = new List<string>();

		mapObject = GameObject.Find("Map");

		SetMapStateVariables();

		// Pages 0, 1 and 2 sit at world y -11.36, 0 and 11.36, so the buffer starts with page 1 at
		// the origin and overallDrag at 0.
		AddMapObjectsForMapPage(0);
		AddMapObjectsForMapPage(1);
		AddMapObjectsForMapPage(2);


		// Runs after the pages exist because it scrolls through MoveMapWithDelta, which may
		// recycle pages on the way.
		SetMapInitialView();

		isMapLoaded = true;
		// A player with no levels unlocked either before or after a fight is sent into the
		// training level 2.5 seconds after the map appears.
		if ((GameDirector.instance.userModel.GetLevelsUnlockedBeforeFight() == 0) && (GameDirector.instance.userModel.GetLevelsUnlocked() == 0))
		{
			GameDirector.instance.playingMode = PlayingMode.Training;
			Invoke ("LoadLevelTraining", 2.5f);
		}

		SoundFxManager.instance.PlayMusic(SoundFxManager.instance.mapThemeMusic2);
		// Write upgrade unlock if any
		if (!isNewThemeUnlocked)
		{
			ShowAvailableUpgrades();
		}
		else
		{
			stopAvatar = false;
		}
	}

	/// <summary>
	/// Shows the upgrade popup only when returning from the level whose win just unlocked the next
	/// one. That is the case when the level the avatar stands on equals GameDirector.currentLevel
	/// and is still below the unlocked level. When there is nothing to show or no such win, it
	/// clears stopAvatar so that Update may start the avatar walk.
	/// </summary>
	void ShowAvailableUpgrades ()
	{
		GameObject winPopExtended;
		WinExtController winPopExtController = null;

		int currentLevel = GameDirector.instance.userModel.GetLevelsUnlocked();
		if ((GameDirector.instance.userModel.GetLevelsUnlockedBeforeFight() == GameDirector.instance.currentLevel)
			&& (GameDirector.instance.userModel.GetLevelsUnlockedBeforeFight() < GameDirector.instance.userModel.GetLevelsUnlocked()))
		{
			List<UpgradeModel> upgradesUnlockedThisLevel = new List<UpgradeModel>();
			// Levels 10 and 30 also unlock a hero. Each is wrapped in an UpgradeModel with a
			// negative upgradeId (-10 or -30) and inserted at the front of the list, so heroes are
			// shown before the regular upgrades.
			if (GameDirector.instance.userModel.GetLevelsUnlockedBeforeFight() == 10)
			{
				UpgradeModel linaModel = new UpgradeModel();
				linaModel.upgradeId = -10;
				linaModel.upgradeName = GameDirector.instance.networkManager.metaManager.GetHeroWithHeroId(0).heroName;
				linaModel.heroId = 0;
				upgradesUnlockedThisLevel.Insert(0, linaModel);
			}
			if (GameDirector.instance.userModel.GetLevelsUnlockedBeforeFight() == 30)
			{
				UpgradeModel linaModel = new UpgradeModel();
				linaModel.upgradeId = -30;
				linaModel.upgradeName = GameDirector.instance.networkManager.metaManager.GetHeroWithHeroId(2).heroName;
				linaModel.heroId = 2;
				upgradesUnlockedThisLevel.Insert(0, linaModel);
			}
			// Regular upgrades are matched against the newly unlocked level, not the level just
			// played. For example, winning level 7 selects upgrades whose unlockLevel is 8.
			foreach (UpgradeModel itemUpgrade in GameDirector.instance.networkManager.metaManager.Upgrades)
			{
				if (itemUpgrade.unlockLevel == currentLevel)
				{
					upgradesUnlockedThisLevel.Add(itemUpgrade);
				}
			}
			if (upgradesUnlockedThisLevel.Count > 0)
			{
				winPopExtended = (GameObject)Instantiate(MapScenePrefabs.instance.WinPopUpExtended, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity);
				winPopExtController = winPopExtended.GetComponentInChildren<WinExtController>();
				winPopExtController.FillItemsSprites(upgradesUnlockedThisLevel);
			}
			else
			{
				stopAvatar = false;
			}
		}
		else
		{
			stopAvatar = false;
		}
	}

	/// <summary>
	/// Scrolls straight to the level the player should see. This is the level the avatar stands on
	/// during a theme unlock, so the clouds can be animated from there, and otherwise the highest
	/// unlocked level.
	/// </summary>
	void SetMapInitialView ()
	{
		int mapPageNumberToView;
		if (isNewThemeUnlocked)
		{
			mapPageNumberToView = GetMapPageNumberForLevelNumber(GameDirector.instance.userModel.GetLevelsUnlockedBeforeFight());
		}
		else
		{
			mapPageNumberToView = GetMapPageNumberForLevelNumber(GameDirector.instance.userModel.GetLevelsUnlocked());
		}

		JSONObject mapJson = mapsJson[mapPageNumberToView.ToString()];
		JSONObject mapLevelPositionsJson = mapJson["levelPositions"];
		List<JSONObject> mapLevelPositionsList = new List<JSONObject>();
		mapLevelPositionsList = mapLevelPositionsJson.list;
		int mapStartingLevel = (int)mapJson["startingLevel"].n;
		JSONObject levelPositionJson;
		if (isNewThemeUnlocked)
		{
			levelPositionJson = mapLevelPositionsList[GameDirector.instance.userModel.GetLevelsUnlockedBeforeFight() - mapStartingLevel];
		}
		else
		{
			levelPositionJson = mapLevelPositionsList[GameDirector.instance.userModel.GetLevelsUnlocked() - mapStartingLevel];
		}
		// Level positions are stored in world units local to the page, so multiplying by 100 turns
		// them into the page pixel units used by overallDrag.
		float levelLocalPositionDelta = levelPositionJson["y"].n * 100;

		// Example: a level on page 3 at local y 2.0 gives -(1136 * 2 + 200) = -2472. The result is
		// clamped so that it is never above 0 and never below the last downloaded page.
		float totalDelta = -(PageHeight * (mapPageNumberToView - 1) + levelLocalPositionDelta);
		if (totalDelta > 0)
		{
			totalDelta = 0;
		}
		else if (totalDelta < -((MaxPagesOverallDownloaded - 1) * PageHeight))
		{
			totalDelta = -((MaxPagesOverallDownloaded - 1) * PageHeight);
		}

		currentLevelOverallDrag = totalDelta;

		// The scroll is applied one full page at a time so that MoveMapWithDelta recycles a page
		// at each page boundary. For -2472 this is two steps of -1136 and then a final step of
		// -(2472 % 1136) = -200.
		int loopCounts = (int) (-totalDelta / PageHeight);
		for (int i = 0; i < loopCounts; i++)
		{
			MoveMapWithDelta(new Vector2(0.0f, -PageHeight));
		}
		MoveMapWithDelta(new Vector2(0.0f, -(-totalDelta % PageHeight)));
	}

	/// <summary>
	/// Fills the theme and page limits from the levels before and after the last fight, checks
	/// which map pages are actually present in the asset bundles, decides whether the theme-unlock
	/// sequence should run, and places up to two treasure boxes.
	/// </summary>
	void SetMapStateVariables ()
	{
		themesUnlockedBeforeFight = GetNumberOfThemesUnlockedForLevelNumber(GameDirector.instance.userModel.GetLevelsUnlockedBeforeFight());
		JSONObject themeJsonBeforeFight = themesJson[themesUnlockedBeforeFight.ToString()];
		MaxPagesBeforeFight = themeJsonBeforeFight["endingMapPageNumber"].n;
		secondLastThemeEndingLevel = (int)themeJsonBeforeFight["themeEndingLevel"].n;

		themesUnlocked = GetNumberOfThemesUnlockedForLevelNumber(Mathf.Min(GameDirector.instance.userModel.GetLevelsUnlocked(),
			GameDirector.instance.configurations.TotalLevels));
		JSONObject themeJson = themesJson[themesUnlocked.ToString()];
		MaxPages = themeJson["endingMapPageNumber"].n;
		currentThemeEndingLevel = (int)themeJson["themeEndingLevel"].n;

		// At least theme 1 counts as downloaded even when no theme has been unlocked yet.
		int themesDownloaded = Mathf.Max(1, themesUnlocked);
		JSONObject themedDownloadedJson = themesJson[themesDownloaded.ToString()];
		MaxPagesOverall = themedDownloadedJson["endingMapPageNumber"].n;

		MaxPagesOverallDownloaded = MaxPagesOverall;

		// Map page textures are named by page number, and i runs from 0. The first missing bundle
		// above page 1 caps the scroll: page i - 1's starting level selects a theme, and that
		// theme's endingMapPageNumber becomes the limit. For example, if no bundle holds "5", the
		// limit becomes the ending page of the theme that contains page 4's first level.
		for (int i = 0; i < mapsJson.Count; i ++)
		{
			AssetBundle mapBundle = GetAssetBundleForTexture(i.ToString());
			if (mapBundle == null && i > 1)
			{
				MaxPagesOverallDownloaded = i - 1;
				if (GameDirector.instance.gameConstants.DEBUG)
				{
					Debug.Log(" MaxPagesOverallDownloaded " + MaxPagesOverallDownloaded);
				}
				JSONObject mapJsonDownloaded = mapsJson.GetField(MaxPagesOverallDownloaded.ToString());
				int mapStartingLevel = (int)mapJsonDownloaded["startingLevel"].n;
				int themesDownloaded1 = GetNumberOfThemesUnlockedForLevelNumber(mapStartingLevel);
				JSONObject themedDownloadedJson1 = themesJson[themesDownloaded1.ToString()];
				MaxPagesOverallDownloaded = themedDownloadedJson1["endingMapPageNumber"].n;
				if (GameDirector.instance.gameConstants.DEBUG)
				{
					Debug.Log(" MaxPagesOverallDownloaded " + MaxPagesOverallDownloaded + " mapStartingLevel " + mapStartingLevel + " themesDownloaded " + themesDownloaded1);
				}
				break;
			}
		}

		// A theme was just crossed when the avatar stands on the last level of the previous theme
		// while the unlocked level already lies in a newer theme. The unlocked level must also
		// still be a real level, not beyond TotalLevels.
		if ((GameDirector.instance.userModel.GetLevelsUnlockedBeforeFight() == secondLastThemeEndingLevel) &&
		    (currentThemeEndingLevel != secondLastThemeEndingLevel) &&
		    (GameDirector.instance.userModel.GetLevelsUnlocked() <= GameDirector.instance.configurations.TotalLevels))
		{
			// The animated unlock also needs more than two themes downloaded. When that check
			// fails, the "before fight" limits are reset to the new theme at once, so that the
			// clouds are placed at the end of the new theme instead.
			if(isThemeUnlockFeatureApproved && (themesDownloaded > 2)){
				isNewThemeUnlocked = true;
				IsMapTouchEnabled = false;
			}else{
				// show first page of latest theme only
				themesUnlockedBeforeFight = GetNumberOfThemesUnlockedForLevelNumber(GameDirector.instance.userModel.GetLevelsUnlocked());
				JSONObject themeJsonBeforeFight1 = themesJson[themesUnlockedBeforeFight.ToString()];
				MaxPagesBeforeFight = themeJsonBeforeFight1["endingMapPageNumber"].n;
				secondLastThemeEndingLevel = (int)themeJsonBeforeFight1["themeEndingLevel"].n;

				isNewThemeUnlocked = false;
			}
		}
		else
		{
			isNewThemeUnlocked = false;
		}
		
		// One or two placement attempts are made, with the second one gated by
		// Utility.GetTrueWithProbability(90). Each attempt is still checked against
		// isTreasureBoxAvailable, so the daily limit and the in-play limit still apply.
		int maxTreasureInPlay =1;
		if(Utility.GetTrueWithProbability(90)){
			maxTreasureInPlay = 2;
		}
		for (int i =0; i < maxTreasureInPlay; i++)
		{
			if(isTreasureBoxAvailable())
			{
				SetTreasureBoxState();
			}
		}
	}

	/// <summary>
	/// Chooses a free treasure box spot near the current level and saves it to the user model.
	/// Candidates come from the JSON treasureBoxPositions of the level's page and its two
	/// neighbours. A candidate is kept when its height is within 5.68 world units (half of the
	/// 11.36-unit page height) of the level and it is not already in use.
	/// </summary>
	void SetTreasureBoxState ()
	{
		Debug.Log("Set treasure Box state");

		int currentLevelNumberForTreasureBox = 0;
		int mapPageNumberForTreasureBox = 0;

		// Players beyond the last level are treated as standing on level TotalLevels, so the page
		// lookup still finds a page.
		if (GameDirector.instance.userModel.GetLevelsUnlocked() > GameDirector.instance.configurations.TotalLevels) {
				currentLevelNumberForTreasureBox = GameDirector.instance.configurations.TotalLevels;
		} else {
				currentLevelNumberForTreasureBox = GameDirector.instance.userModel.GetLevelsUnlocked();
		}

		mapPageNumberForTreasureBox = GetMapPageNumberForLevelNumber (
			currentLevelNumberForTreasureBox);
		JSONObject mapJson = mapsJson[mapPageNumberForTreasureBox.ToString ()];
		JSONObject mapLevelPositionsJson = mapJson ["levelPositions"];
		List<JSONObject> mapLevelPositionsList = new List<JSONObject> ();
		mapLevelPositionsList = mapLevelPositionsJson.list;
		int mapStartingLevel = (int)mapJson ["startingLevel"].n;
		Vector2 currentLevelPosition = new Vector2 (
		                                   mapLevelPositionsList [currentLevelNumberForTreasureBox - mapStartingLevel].GetField ("x").n,
		                                   mapLevelPositionsList [currentLevelNumberForTreasureBox - mapStartingLevel].GetField ("y").n);

		List<Vector3> allMapTreasureBoxPositionsList = new List<Vector3>();
		Vector2 treasurePosition = Vector2.zero;
		for (int i=mapPageNumberForTreasureBox-1; i<=mapPageNumberForTreasureBox+1; i++) {
			// Pages -1 and 0 are skipped, and so is any index past the last JSON key "Count - 2".
			if (i<(mapsJson.Count-1) && i>0) {
					var treasurePositionsJsonList1 = mapsJson[i.ToString ()].GetField ("treasureBoxPositions").list;
					foreach (JSONObject tpos in treasurePositionsJsonList1) {
							treasurePosition = new Vector2 (tpos.GetField ("x").n, tpos.GetField ("y").n);
							// Neighbour pages are moved into the current page's frame by adding (i
							// - page) * 11.36. For example, a box at y -2.5 on the next page is
							// compared as 8.86 against a level at 2.0, which gives 6.86 and
							// rejects it. A box at y 5.0 on the same page is 3.0 away and is
							// accepted.
							if (Mathf.Abs (treasurePosition.y + (i - mapPageNumberForTreasureBox) * (PageHeight / 100) -
						currentLevelPosition.y) < 5.68f) {
									bool isTreasureTakenAtThisPosition = false;
									// Stored boxes are matched by exact float equality of x and y.
									// This works because both values come from the same JSON
									// numbers.
									for (int j=0; j<GameDirector.instance.userModel.GetCurrentTreasureBoxCount (); j++) {
											if (treasurePosition.x == GameDirector.instance.userModel.GetTreasureBoxPosition (j).x) {
													if (treasurePosition.y == GameDirector.instance.userModel.GetTreasureBoxPosition (j).y) {
															Debug.Log ("Treasure box position taken... Finding new one");
															isTreasureTakenAtThisPosition = true;
															break;
													}
											}
									}
									if (!isTreasureTakenAtThisPosition) {
											Debug.Log ("Treasure box added" + new Vector3 (tpos.GetField ("x").n, tpos.GetField ("y").n, i).ToString ());
											// The page number is carried in z so that the chosen
											// entry can be saved together with its page.
											allMapTreasureBoxPositionsList.Add (new Vector3 (tpos.GetField ("x").n, tpos.GetField ("y").n, i));
									}
							}
					}
			}
		}

		Debug.Log("allMapTreasureBoxPositionsListCount = " + allMapTreasureBoxPositionsList.Count);
		int randomPostion = -1;

		// When no candidate survives, nothing is written, so the number of boxes in play does not
		// grow.
		if (allMapTreasureBoxPositionsList.Count > 0) {
				randomPostion = Random.Range (0, allMapTreasureBoxPositionsList.Count);
				Debug.Log ("Treasure box position" + allMapTreasureBoxPositionsList [randomPostion].x + " " + allMapTreasureBoxPositionsList [randomPostion].y
				+ " at Page " + allMapTreasureBoxPositionsList [randomPostion].z);
				GameDirector.instance.userModel.SetTreasureBoxPosition (allMapTreasureBoxPositionsList [randomPostion].x,
			allMapTreasureBoxPositionsList [randomPostion].y);
				GameDirector.instance.userModel.SetTreasureBoxPage ((int)allMapTreasureBoxPositionsList [randomPostion].z);
		} else {
				Debug.Log ("Either set or no place available, Treasure Box Page");
		}
	}

	/// <summary>
	/// Handles a tap on a treasure box. It hands the collection animation to the box's
	/// WobbleAfterInterval, which calls removeTreasureBoxSpritesFromJSON by name when it finishes.
	/// It then removes the box from the user model and updates the daily count and time checked by
	/// isTreasureBoxAvailable.
	/// </summary>
	public void TreasureBoxTapped( GameObject TreasureBoxObject)
	{
		Vector2 treasureboxPosition = TreasureBoxObject.GetComponent<WobbleAfterInterval> ().position;
		Debug.Log ("Treasure tapped");
		int randomCrystalCount = 1;
		if(Utility.GetTrueWithProbability(10)){
			randomCrystalCount =2;
		}
		WobbleAfterInterval wbScript = TreasureBoxObject.GetComponent<WobbleAfterInterval> ();
		// The stopAnimation flag makes repeat taps on a box that is already opening return early,
		// so a box is counted only once.
		if(wbScript != null && !wbScript.stopAnimation){
			wbScript.crystalCount = randomCrystalCount;
			wbScript.stopAnimation = true;
			wbScript.callbackObject = this.gameObject;
			wbScript.callbackMethod = "removeTreasureBoxSpritesFromJSON";
			// Setting a component's name renames its GameObject. The name is rebuilt from the box
			// position and treasureZIndex so that it matches the string the callback and the
			// page-recycle code pass to GameObject.Find.
			wbScript.name = "TreasureBox" + treasureboxPosition.x + "" + treasureboxPosition.y + "" + treasureZIndex;
		}else{
			Debug.Log("TreausreBoxComponent Not found");
			return;
		}
		GameDirector.instance.userModel.RemoveTreasureBox (treasureboxPosition);
		GameDirector.instance.isTreasureAvailed = true;
		// Only DayOfYear is compared. The first box of a new day resets the counter to 1, and
		// later boxes on the same day add one.
		if (System.DateTime.Now.DayOfYear == GameDirector.instance.userModel.GetTreasureBoxLastAvailTime ().DayOfYear)
		{
		GameDirector.instance.userModel.SetTreasureBoxesAvailedPerDay (GameDirector.instance.userModel.GetTreasureBoxesAvailedPerDay () + 1);
		} 
		else 
		{
		GameDirector.instance.userModel.SetTreasureBoxesAvailedPerDay (1);
		}
		GameDirector.instance.userModel.SetTreasureBoxLastAvailTime (System.DateTime.Now);
		GameDirector.instance.localNotificationsController.dailyNotifications ();
	}

	/// <summary>
	/// Slides the clouds up by their own texture height in world units over 0.65 seconds. When the
	/// tween ends, ReloadAndMoveMap runs. While the tween runs, Update scrolls the map upward every
	/// frame.
	/// </summary>
	void MoveCloudsToNextTheme ()
	{
		Debug.Log("Moving Clouds");
		isCloudMoving = true;
		float time = 0.65f;
		Hashtable hash = new Hashtable();
		hash.Add("time", time);
		hash.Add("amount", new Vector3(0, cloudsSprite.texture.height / 100f, 0));
		hash.Add("easetype", iTween.EaseType.linear);
		hash.Add("oncompletetarget", gameObject);
		hash.Add("oncomplete", "ReloadAndMoveMap");
		// Writing iTween.Defaults changes the default ease for every later tween in the scene, not
		// just this one.
		iTween.Defaults.easeType = iTween.EaseType.linear;
    	iTween.MoveBy(clouds, hash);
	}

	/// <summary>
	/// Runs when the cloud tween ends. It parks the clouds and recomputes the "before fight" theme
	/// from the unlocked level, so the lower scroll limit in MoveMapWithDelta moves to the new
	/// theme's end. Setting isCloudReachedOnTop makes Update start scrolling back to the current
	/// level.
	/// </summary>
	void ReloadAndMoveMap ()
	{
		Debug.Log("Reloading and moving map");
		isCloudMoved = true;
		removeClouds();
		isCloudLoaded = false;

		themesUnlockedBeforeFight = GetNumberOfThemesUnlockedForLevelNumber(GameDirector.instance.userModel.GetLevelsUnlocked());
		JSONObject themeJsonBeforeFight = themesJson[themesUnlockedBeforeFight.ToString()];
		MaxPagesBeforeFight = themeJsonBeforeFight["endingMapPageNumber"].n;
		secondLastThemeEndingLevel = (int)themeJsonBeforeFight["themeEndingLevel"].n;

		isCloudReachedOnTop = true;
	}

	// Update is called once per frame
	void Update ()
	{
		// Map animations run only while the avatar is standing still and the map has been built.
		// Each frame does at most one step of the theme-unlock sequence, the avatar walk or the
		// idle bob.
		if ((!isAvatarMoving) && isMapLoaded)
		{
			// load avatar for the 1st time
			if (!isAvatarLoaded)
			{
				// This is retried each frame because LoadAvatarAtLevel does nothing until the
				// avatar's page is one of the buffered pages.
				LoadAvatarAtLevel(GameDirector.instance.userModel.GetLevelsUnlockedBeforeFight());
			}

        	// Move avatar to next level if current level is unlocked
			if (GameDirector.instance.userModel.GetLevelsUnlockedBeforeFight() < GameDirector.instance.userModel.GetLevelsUnlocked() 
				&& GameDirector.instance.userModel.GetLevelsUnlocked() <= GameDirector.instance.configurations.TotalLevels)
			{
				// The avatar is behind the unlocked level. If a new theme was unlocked, the clouds
				// are animated first. Otherwise the avatar walks one level, and it walks again on
				// the following frames until it catches up.
				if (isAvatarLoaded || isNewThemeUnlocked)
				{
					if (isNewThemeUnlocked && gameObject.GetComponent<MapHUDController>().isFooterAnimationCompleted)
					{
                   		// Clouds Animation
						if (!isCloudMoving)
						{
							// Step 1 of the unlock: the clouds start tweening upward, and
							// isCloudMoving stops this branch from starting the tween again.
							MoveCloudsToNextTheme();
						}
						else if (!isCloudReachedOnTop)
						{
							if(GameDirector.instance.gameConstants.DEBUG){
								Debug.Log("Going to move map upward");
							}
							// Step 2: while the clouds rise, the map scrolls toward higher pages
							// by 10 per frame. MoveMapWithDelta keeps it clamped at the old
							// theme's last page until the clouds have moved.
							MoveMapWithDelta(new Vector2(0.0f, -10.0f));
						}
						else if (!isMapAtActualPosition)
						{
							if(GameDirector.instance.gameConstants.DEBUG){
								Debug.Log("Going to move map downward");
							}
							// Step 3: the map moves 10 per frame back toward the offset that
							// centres the unlocked level, using the same target formula as
							// SetMapInitialView. When it is within 10 it snaps there and ends the
							// unlock. From there, ShowAvailableUpgrades decides whether the avatar
							// is released or the popup is shown.
							int mapPageNumberToView = GetMapPageNumberForLevelNumber(GameDirector.instance.userModel.GetLevelsUnlocked());
							JSONObject mapJson = mapsJson[mapPageNumberToView.ToString()];
							JSONObject mapLevelPositionsJson = mapJson["levelPositions"];
							List<JSONObject> mapLevelPositionsList = new List<JSONObject>();
							mapLevelPositionsList = mapLevelPositionsJson.list;
							int mapStartingLevel = (int)mapJson["startingLevel"].n;
							JSONObject levelPositionJson = mapLevelPositionsList[GameDirector.instance.userModel.GetLevelsUnlocked() - mapStartingLevel];
							float levelLocalPositionDelta = levelPositionJson["y"].n * 100;

							float totalDelta = -(PageHeight * (mapPageNumberToView - 1) + levelLocalPositionDelta);

							if (totalDelta > 0)
							{
								totalDelta = 0;
							}
							else if (totalDelta < -((MaxPagesOverallDownloaded - 1) * PageHeight))
							{
								totalDelta = -((MaxPagesOverallDownloaded - 1) * PageHeight);
							}

							if (overallDrag < totalDelta)
							{
								if ((float)(totalDelta-overallDrag) > 10.0f)
								{
									MoveMapWithDelta(new Vector2(0.0f, 10.0f));
								}
								else
								{
									MoveMapWithDelta(new Vector2(0.0f, (float)(totalDelta-overallDrag)));
									isMapAtActualPosition = true;
									isNewThemeUnlocked = false;
									IsMapTouchEnabled = false;
									stopAvatar = true;
                           			ShowAvailableUpgrades();
									currentLevelOverallDrag = totalDelta;
								}
							}
							else if (overallDrag >= totalDelta)
							{
								if ((float)(overallDrag-totalDelta) > 10.0f)
								{
									MoveMapWithDelta(new Vector2(0.0f, -10.0f));
								}
								else
								{
									MoveMapWithDelta(new Vector2(0.0f, (float)(totalDelta-overallDrag)));
									isMapAtActualPosition = true;
									isNewThemeUnlocked = false;
									IsMapTouchEnabled = false;
									stopAvatar = true;
                           			ShowAvailableUpgrades();
									currentLevelOverallDrag = totalDelta;
								}
							}
						}
					}
					else if(isAvatarLoaded)
					{
                   		// Avatar Animation
						if(GameDirector.instance.gameConstants.DEBUG){
							Debug.Log("Going to move avatar");
						}
						// stopAvatar holds the walk back while the win or upgrade popup is
						// pending, and the footer animation must have finished. UpdateAvatarStatus
						// later increments the level the avatar stands on, so the next walk
						// targets the following level.
						if (!stopAvatar && gameObject.GetComponent<MapHUDController>().isFooterAnimationCompleted)
						{
							MoveAvatarToNextLevel(GameDirector.instance.userModel.GetLevelsUnlockedBeforeFight() + 1);
						}
					}
				}
			}
			else if ((GameDirector.instance.userModel.GetLevelsUnlockedBeforeFight() == GameDirector.instance.userModel.GetLevelsUnlocked())
            	||(GameDirector.instance.userModel.GetLevelsUnlocked() > GameDirector.instance.configurations.TotalLevels))
			{
				if (isAvatarLoaded)
				{
                   // Beyond the last level, the cloud page gets a "More Levels Coming Soon" label
                   // once. It hangs under two parent objects placed at the page origin, so its
                   // local position can be copied from the clouds' local position. The clouds'
                   // sorting order is dropped to 0 at the same time.
                   if(GameDirector.instance.userModel.GetLevelsUnlocked() > GameDirector.instance.configurations.TotalLevels){
                    	if(!cloudsLabel){
                    		if(clouds){
                    			cloudsLabel = new GameObject("cloudsLabel");
                    			anotherCloudsLabel = new GameObject("parentCloudsLabel");
                    			panelCloudsLabelParent = new GameObject("parentParentCloudsLabel");

                            	levelLabel = cloudsLabel.AddComponent<UILabel>();
                            	levelLabel.text = "More Levels Coming Soon";
                            	levelLabel.font = labelFont;
                            	levelLabel.fontSize = 2;
                            	levelLabel.width = 4;
                            	levelLabel.height = 4;
                            	levelLabel.color = new Color(94/255.0f, 239/255.0f, 69/255.0f);
		                        cloudsLabel.transform.parent = anotherCloudsLabel.transform;
		                        anotherCloudsLabel.transform.parent = panelCloudsLabelParent.transform;
		                        panelCloudsLabelParent.transform.parent = CloudMapPageObject.transform;
		                        panelCloudsLabelParent.transform.localPosition = new Vector3(0,0,0);

		                        anotherCloudsLabel.transform.localPosition = Vector3.zero;
		                        cloudsLabel.transform.localPosition = new Vector3(clouds.transform.localPosition.x,
		                            clouds.transform.localPosition.y - 4.53f,
		                            clouds.transform.localPosition.z);
			                   	cloudsLabel.gameObject.transform.localScale = new Vector3(0.2331f * 2, 0.2331f * 2);
			                    SpriteRenderer cloudsSprite = clouds.GetComponent<SpriteRenderer>();
		                    cloudsSprite.sortingOrder = 0;
                    		}
                    	}
                    	// The label drops from 4.53 below the clouds to 0.03 below them over 1.5
                    	// seconds, after a 2.5-second delay. isCloudLabelMoving blocks map
                    	// scrolling until UpdateCloudLabelStatus clears it. After that, the label
                    	// is pinned under the clouds every frame.
                    	if(!isCloudLabelMoved && !isCloudLabelMoving){
                    		isCloudLabelMoving = true;
                    		isCloudLabelMoved = true;
							float time = 1.5f;
							Hashtable hash = new Hashtable();
							hash.Add("time", time);
				    		hash.Add("delay", 2.5f);
							hash.Add("islocal", true);
							hash.Add("position", new Vector3(clouds.transform.localPosition.x, clouds.transform.localPosition.y - 0.03f, clouds.transform.localPosition.z));
							hash.Add("easetype", iTween.EaseType.linear);
							hash.Add("oncompletetarget", gameObject);
							hash.Add("oncomplete", "UpdateCloudLabelStatus");
							iTween.Defaults.easeType = iTween.EaseType.linear;
					    	iTween.MoveTo(cloudsLabel, hash);
                    	}else if(isCloudLabelMoved && !isCloudLabelMoving){
                    		cloudsLabel.transform.localPosition = new Vector3(clouds.transform.localPosition.x, clouds.transform.localPosition.y - 0.03f, clouds.transform.localPosition.z);
                    	}
                   }
					RunAvatarOscillation();
				}
			}
		}


		if (isAvatarMoving)
		{
			// The loop is started only while the stored AudioSource is null. It is stopped, but
			// not released, once the avatar stops.
			if (avatarMovingMusic == null)
			{
				avatarMovingMusic = SoundFxManager.instance.PlayMusic(SoundFxManager.instance.outgameAvatarMovesLoop);
			}
		}
		else
		{
			if (avatarMovingMusic != null && avatarMovingMusic.isPlaying)
			{
				avatarMovingMusic.Stop();
			}
		}
		UpdateThemeName();
		// The pointer button appears when the view is more than 568 (half a page) away from the
		// current level. It stays hidden while the return coroutine runs or during a theme unlock.
		if (Mathf.Abs((float)(-currentLevelOverallDrag - -overallDrag)) > (568f)
			&& !IsPointerCoroutineRunning && !isNewThemeUnlocked) {
				gameObject.GetComponent<MapHUDController>().pointerButton.gameObject.SetActive(true);
		} else {
				gameObject.GetComponent<MapHUDController>().pointerButton.gameObject.SetActive(false);
		}
	}

	public void UpdateCloudLabelStatus()
	{
		isCloudLabelMoving = false;
	}

	/// <summary>
	/// Starts the return to the current level from the pointer button. Touch stays off until the
	/// coroutine arrives, and the flag keeps a second tap from starting another run.
	/// </summary>
	public void MoveMapToCurrentLevel ()
	{
		IsMapTouchEnabled = false;
		if (!IsPointerCoroutineRunning) {
			IsPointerCoroutineRunning = true;
			StartCoroutine ("MoveMapToCurrentLevelCoroutine");
		}
	}

	/// <summary>
	/// Moves the map 20 units per frame toward the offset that centres the unlocked level, which is
	/// clamped the same way as in SetMapInitialView. When less than 20 remain it snaps to the
	/// target, turns touch back on and stops itself by name. This works because
	/// MoveMapToCurrentLevel started it by name.
	/// </summary>
	IEnumerator MoveMapToCurrentLevelCoroutine ()
	{
		SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameButtonClick);
		int mapPageNumberToView = GetMapPageNumberForLevelNumber (GameDirector.instance.userModel.GetLevelsUnlocked ());
		JSONObject mapJson = mapsJson[mapPageNumberToView.ToString ()];
		JSONObject mapLevelPositionsJson = mapJson ["levelPositions"];
		List<JSONObject> mapLevelPositionsList = new List<JSONObject> ();
		mapLevelPositionsList = mapLevelPositionsJson.list;
		int mapStartingLevel = (int)mapJson ["startingLevel"].n;
		JSONObject levelPositionJson = mapLevelPositionsList [GameDirector.instance.userModel.GetLevelsUnlocked () - mapStartingLevel];
		float levelLocalPositionDelta = levelPositionJson ["y"].n * 100;

		float totalDelta = -(PageHeight * (mapPageNumberToView - 1) + levelLocalPositionDelta);

		if (totalDelta > 0)
		{
			totalDelta = 0;
		}
		else if (totalDelta < -((MaxPagesOverallDownloaded - 1) * PageHeight))
		{
			totalDelta = -((MaxPagesOverallDownloaded - 1) * PageHeight);
		}

		if (overallDrag < totalDelta)
		{
			while (overallDrag < totalDelta)
			{
				if ((float)(totalDelta-overallDrag) > 20.0f)
				{
					MoveMapWithDelta(new Vector2(0.0f, 20.0f));
					yield return null;
				}
				else
				{
					MoveMapWithDelta(new Vector2(0.0f, (float)(totalDelta-overallDrag)));
					IsMapTouchEnabled = true;
					IsPointerCoroutineRunning = false;
					StopCoroutine ("MoveMapToCurrentLevelCoroutine");
					yield return null;
				}
			}
		}
		else if (overallDrag > totalDelta)
		{
			while (overallDrag > totalDelta)
			{
				if ((float)(overallDrag-totalDelta) > 20.0f)
				{
					MoveMapWithDelta(new Vector2(0.0f, -20.0f));
					yield return null;
				}
				else
				{
					MoveMapWithDelta(new Vector2(0.0f, (float)(totalDelta-overallDrag)));
					IsMapTouchEnabled = true;
					IsPointerCoroutineRunning = false;
					StopCoroutine ("MoveMapToCurrentLevelCoroutine");
					yield return null;
				}
			}
		}
		yield return null;
	}

	void UpdateThemeName()
	{
		gameObject.GetComponent<MapHUDController>().themeNameLabel.text = GetThemeName();
	}

	/// <summary>
	/// Returns the name of the theme that contains the current scroll position. Theme k matches
	/// when -overallDrag is at most (its endingMapPageNumber - 1) * PageHeight and, for k above 1,
	/// above the same bound of theme k - 1. For example, with themes ending on pages 4 and 8, an
	/// overallDrag of -4000 fails theme 1 (bound 3408) and matches theme 2 (bound 7952). It returns
	/// an empty string when no theme matches.
	/// </summary>
	string GetThemeName()
	{
		JSONObject themeBufferJson;
		float themeEndingMapPageNumber;
		for (int i = 0; i < themesJson.Count; i ++)
		{
				int themeKey = i + 1;
				themeBufferJson = themesJson.GetField(themeKey.ToString());
				themeEndingMapPageNumber = themeBufferJson["endingMapPageNumber"].n;

		if(-overallDrag <= ((themeEndingMapPageNumber-1) * PageHeight)){
			if(themeKey == 1){
				return themeBufferJson["name"].str;
			}else{
				JSONObject themePrevBufferJson = themesJson.GetField(i.ToString());
				if(-overallDrag > ((themePrevBufferJson["endingMapPageNumber"].n-1) * PageHeight)){
					return themeBufferJson["name"].str;
				}
			}
		}
		}

		return string.Empty;
	}

	/// <summary>
	/// Starts an endless ping-pong bob of 0.25 units over 0.4 seconds on the avatar. It runs once
	/// per avatar: the flag is reset only when the avatar is destroyed during page recycling.
	/// </summary>
	void RunAvatarOscillation ()
	{
		if (!isAvatarMoving && !isAvatarOscillating)
		{
			Hashtable hash = new Hashtable();
			iTween.Defaults.easeType = iTween.EaseType.linear;

			hash.Add("time", 0.4f);
			hash.Add("position", new Vector3(avatar.transform.localPosition.x, avatar.transform.localPosition.y + 0.25f, avatar.transform.localPosition.z));
			hash.Add("islocal", true);
			hash.Add("looptype", iTween.LoopType.pingPong);
			iTween.MoveTo(avatar, hash);
			isAvatarOscillating = true;
		}
	}

	void HideAvatar ()
	{
		avatar.gameObject.GetComponent<SpriteRenderer>().enabled = false;
	}

	public void ShowAvatar()
	{
		if(avatar)
		{
		avatar.gameObject.GetComponent<SpriteRenderer>().enabled = true;
		}
	}

	/// <summary>
	/// Places the avatar at the last point of the level's avatar path, offset by the position of
	/// the page object that holds that level. If that page isn't buffered, the path list is empty
	/// and nothing is created, so Update tries again on the next frame.
	/// </summary>
	void LoadAvatarAtLevel (int levelNumber)
	{
		List<Transform> avatarLocalPosition = GetAvatarLocalPathPostionsForLevelNumber (levelNumber);
		if (avatarLocalPosition.Count != 0)
		{
			Debug.Log("Loading" + "---" + "avatarLocalPosition is " + avatarLocalPosition.ToString() +
				" MapPageNumber is " + AvatarMapPageNumber +
				" level is " + levelNumber);

			avatar = new GameObject("Avatar");
			avatar.transform.parent = AvatarMapPageObject.transform;
			avatar.transform.position = AvatarMapPageObject.transform.position + avatarLocalPosition[avatarLocalPosition.Count-1].position;
			// The path's points were made only to hold its positions.
			foreach (Transform point in avatarLocalPosition)
			{
				Destroy(point.gameObject);
			}

			Debug.Log("Loading" + "---" + "avatarGlobalPosition is " + avatar.transform.position.ToString() +
				" MapPageNumber is " + AvatarMapPageNumber +
				" level is " + levelNumber);

		    SpriteRenderer avatarSpriteRenderer = avatar.AddComponent<SpriteRenderer>();
		    avatarSpriteRenderer.sortingOrder = 1;
		    avatarSpriteRenderer.sprite = avatarSprite;

		    isAvatarLoaded = true;
		}
	}

	/// <summary>
	/// Both lookups must set the page number before the page object, because SetAvatarMapPageObject
	/// searches for the number that was just stored.
	/// </summary>
	Vector3 GetAvatarLocalPostionForLevelNumber (int levelNumber)
	{
		SetAvatarMapPageNumberForLevelNumber(levelNumber);
		SetAvatarMapPageObject();
		return GetAvatarPositionForLeveNumber(levelNumber);
	}

	List<Transform> GetAvatarLocalPathPostionsForLevelNumber (int levelNumber)
	{
		SetAvatarMapPageNumberForLevelNumber(levelNumber);
		SetAvatarMapPageObject();
		return GetAvatarPathPositionsForLeveNumber(levelNumber);
	}

	/// <summary>
	/// Prepares a walk to nextLevel. It turns the level's JSON path points into world positions,
	/// resamples them into a smooth spline, and queues one segment per pair of neighbouring points.
	/// It then sets isAvatarMoving, which hands the walk to FixedUpdate and blocks map scrolling.
	/// </summary>
	void MoveAvatarToNextLevel (int nextLevel)
	{
		List<Transform> avatarLocalPosition = GetAvatarLocalPathPostionsForLevelNumber (nextLevel);

		// The array holds the same Transform objects as the list, so shifting them into world
		// space by the page position changes the list's points too.
		avatarGlobalPosition = new Transform[avatarLocalPosition.Count];
		avatarLocalPosition.CopyTo(avatarGlobalPosition);
		for(int i=0; i<avatarLocalPosition.Count; i++)
		{
			avatarGlobalPosition[i].position = AvatarMapPageObject.transform.position + avatarLocalPosition[i].position;
		}

		float pathLength = iTween.PathLength(avatarGlobalPosition);
		if(GameDirector.instance.gameConstants.DEBUG){
			Debug.Log("path Length = " + pathLength);
		}
		// Spline point count grows with path length and has a floor of 50. For example, a path of
		// 8 units gives 125 points, and a path of 2 units gives 31.25, which is raised to 50.
		InterpolatePathPoints ((int)Mathf.Max(50, 15.625f * pathLength));
		Debug.Log("No of interpolated points are " + avatarGlobalPosition.Length + " for reaching level " + nextLevel);

		pathLength = iTween.PathLength(avatarGlobalPosition);
		// Example: for a resampled path of 10 units the speed is 0.1252 per second, so progress
		// reaches 1 in about 8 seconds.
		speed = 1.252f / pathLength;
		if(GameDirector.instance.gameConstants.DEBUG){
			Debug.Log("path Length = " + pathLength + " & speed = " + speed);
		}
		float pieceLength = pathLength / (avatarGlobalPosition.Length-1);
		pathSegments = new Queue<SplineSegment>();

		for (int i = 0; i < avatarGlobalPosition.Length-1; i++)
		{
			if(GameDirector.instance.gameConstants.DEBUG){
				Debug.Log("going to Enqueue object #" + i);
			}
			float currentPathIndex = i;

			// Each segment covers an equal share of progress between neighbouring points:
			// StartPercentage i / (n - 1) and EndPercentage (i + 1) / (n - 1). Distortion compares
			// an equal-sized piece of the path with the segment's real length.
			float length = iTween.PathLength(new Transform[] {avatarGlobalPosition[i], avatarGlobalPosition[i+1]});
			pathSegments.Enqueue(new SplineSegment
			{
				Length = length,
				StartPercentage = currentPathIndex / (avatarGlobalPosition.Length-1),
				EndPercentage = (currentPathIndex+1) / (avatarGlobalPosition.Length-1),
				Distortion = pieceLength / length
			});
		}

		progress = 0;
		isAvatarMoving = true;
		IsMapTouchEnabled = false;
		SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameAvatarMovesStart);
		Debug.Log("Moving" + "---" + "avatarGlobalPosition is " + avatarGlobalPosition.ToString() +
			" MapPageNumber is " + AvatarMapPageNumber +
			" old level is " + nextLevel);
	}

	/// <summary>
	/// Advances the walk on the physics tick, where Time.deltaTime gives the fixed step. At most
	/// one segment is removed from the queue per tick. When the last segment is removed,
	/// UpdateAvatarStatus ends the walk. pathSegments is read only when isAvatarMoving is set, so
	/// it may still be null before the first walk.
	/// </summary>
	void FixedUpdate()
	{
		if (isAvatarMoving && pathSegments.Count > 0) {

			if (progress > pathSegments.Peek().EndPercentage)
			{
				if(GameDirector.instance.gameConstants.DEBUG){
					Debug.Log("progress " + progress + " pathSegments.Peek().Length " + pathSegments.Peek().Length
						+ " pathSegments.Peek().StartPercentage " + pathSegments.Peek().StartPercentage
						+ " pathSegments.Peek().EndPercentag " + pathSegments.Peek().EndPercentage
						+ " pathSegments.Peek().Distortion " + pathSegments.Peek().Distortion);
				}
				pathSegments.Dequeue();
			}

			if (pathSegments.Count > 0)
			{
				progress += Time.deltaTime * speed;
				iTween.PutOnPath(avatar, avatarGlobalPosition, progress);
			}
			else
			{
				UpdateAvatarStatus();
			}
		}
	}

	/// <summary>
	/// Replaces avatarGlobalPosition with points new GameObjects spread along a geometric cubic
	/// spline through the old points. The old point objects are destroyed, and their x and y are
	/// kept in arrays; Unity destroys them only at the end of the frame, so the z of the first old
	/// point can still be read afterward. Every new point gets that same z.
	/// </summary>
	void InterpolatePathPoints (int points)
	{
		int inputLength = this.avatarGlobalPosition.Length;
		int outputLength = points;

		float[] inputPosX = new float [inputLength];
		float[] inputPosY = new float [inputLength];
		float[] outputPosX = new float[outputLength];
		float[] outputPosY = new float[outputLength];

		for (int i = 0; i < this.avatarGlobalPosition.Length; i++)
	    {
    		inputPosX [i] = this.avatarGlobalPosition[i].position.x;
    		inputPosY [i] = this.avatarGlobalPosition[i].position.y;
    		Destroy(this.avatarGlobalPosition[i].gameObject);
	    }
	    float newZpos =this.avatarGlobalPosition[0].position.z;
		
		TestMySpline.CubicSpline.FitGeometric(inputPosX, inputPosY, outputLength, out outputPosX, out outputPosY);

	    this.avatarGlobalPosition = new Transform[outputPosX.Length];
		for (int j = 0; j < outputPosX.Length; j++)
		{
	    	this.avatarGlobalPosition[j] = new GameObject().transform;
			if(GameDirector.instance.gameConstants.DEBUG){
				Debug.Log("j = " + j + " where output length = " + outputPosY.Length);
			}

			this.avatarGlobalPosition[j].position = new Vector3(outputPosX[j], outputPosY[j], newZpos);
		}
	}

	/// <summary>
	/// Ends a walk. It records that the avatar now stands one level higher, turns touch back on,
	/// and parents the avatar to the page of the level it just reached. MoveAvatarToNextLevel
	/// stored that page in AvatarMapPageObject, so the avatar then scrolls and recycles with that
	/// page.
	/// </summary>
	void UpdateAvatarStatus ()
	{
		SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameAvatarMovesEnd);
		GameDirector.instance.userModel.SetLevelsUnlockedBeforeFight(GameDirector.instance.userModel.GetLevelsUnlockedBeforeFight() + 1);
		IsMapTouchEnabled = true;
		isAvatarMoving = false;
		avatar.transform.parent = AvatarMapPageObject.transform;
		foreach (Transform point in avatarGlobalPosition)
		{
			Destroy(point.gameObject);
		}
	}

	/// <summary>
	/// Returns the JSON avatar point for the level at z -4, or the parked sentinel when the level's
	/// page is not buffered. The JSON is read only when that page object is present.
	/// </summary>
	Vector3 GetAvatarPositionForLeveNumber (int levelNumber)
	{
		Vector3 avatarLocalLevelPosition = new Vector3(InvalidAvatarPostionValue, InvalidAvatarPostionValue, InvalidAvatarPostionValue);
		if (AvatarMapPageObject)
		{
			JSONObject mapJson = mapsJson[AvatarMapPageNumber.ToString()];
			JSONObject mapLevelPositionsJson = mapJson["avatarPositions"];
			List<JSONObject> mapLevelPositionsList = new List<JSONObject>();
			mapLevelPositionsList = mapLevelPositionsJson.list;
			int mapStartingLevel = (int)mapJson["startingLevel"].n;
			JSONObject levelPositionJson = mapLevelPositionsList[levelNumber - mapStartingLevel];
			avatarLocalLevelPosition = new Vector3(levelPositionJson["x"].n, levelPositionJson["y"].n, -4f);
		}
		return avatarLocalLevelPosition;
	}

	/// <summary>
	/// Each avatarPositions entry is an array of path points. Every point becomes a new scene
	/// GameObject whose position holds page-local x and y at z -4. The caller must add the page
	/// position and destroy these objects.
	/// </summary>
	List<Transform> GetAvatarPathPositionsForLeveNumber (int levelNumber)
	{
		List<Transform> AvatarPath = new List<Transform>();
		if (AvatarMapPageObject)
		{
			AvatarPath.Clear();
			JSONObject mapJson = mapsJson[AvatarMapPageNumber.ToString()];
			JSONObject mapLevelPositionsJson = mapJson["avatarPositions"];
			List<JSONObject> mapLevelPositionsList = new List<JSONObject>();
			mapLevelPositionsList = mapLevelPositionsJson.list;
			int mapStartingLevel = (int)mapJson["startingLevel"].n;
			JSONObject levelPositionJson = mapLevelPositionsList[levelNumber - mapStartingLevel];

			List<JSONObject> path = levelPositionJson.list;
			JSONObject bufferLevelPositionJson;
			Vector3 avatarLocalLevelPosition = new Vector3();
			foreach (var element in path)
			{
				bufferLevelPositionJson = element;
				avatarLocalLevelPosition = new Vector3(bufferLevelPositionJson["x"].n, bufferLevelPositionJson["y"].n, -4f);
				Transform avatarLocalLevelPositionTransform = new GameObject().transform;
				avatarLocalLevelPositionTransform.position = avatarLocalLevelPosition;
				AvatarPath.Add(avatarLocalLevelPositionTransform);
			}
		}
		return AvatarPath;
	}

	/// <summary>
	/// Looks through the direct children of "Map" for the page object whose stored number equals
	/// AvatarMapPageNumber. It leaves the field null when the page is not currently buffered.
	/// </summary>
	void SetAvatarMapPageObject()
	{
		for (int i=0; i<mapObject.transform.childCount; i++)
		{
			GameObject mapPage = mapObject.transform.GetChild(i).gameObject;
			if (GetMapPageNumberStoredInMapObject(mapPage) == AvatarMapPageNumber)
			{
				AvatarMapPageObject = mapPage;
				return;
			}
		}
		AvatarMapPageObject = null;
	}

	/// <summary>
	/// Reads a page's number from the first child whose name contains "Page". It takes the text
	/// after the last 'P' plus the four letters of "Page", so "LevelObject12Page3" gives 3. A page
	/// with no such child returns InvalidMapObjectNumber.
	/// </summary>
	int GetMapPageNumberStoredInMapObject (GameObject mapObject)
	{
		for (int i=0; i<mapObject.transform.childCount; i++)
		{
			string mapName = mapObject.transform.GetChild(i).name;
			if (mapName.Contains("Page"))
			{
				mapName = mapName.Substring(mapName.LastIndexOf('P') + 4);
				return int.Parse(mapName);
			}
		}
		return InvalidMapObjectNumber;
	}

	/// <summary>
	/// Returns the key of the first theme whose level range contains the level. For example, with
	/// theme 1 covering levels 0 to 20 and theme 2 covering 21 to 45, level 25 gives 2. Any level
	/// outside every range falls back to theme 1.
	/// </summary>
	int GetNumberOfThemesUnlockedForLevelNumber (int levelNumber)
	{
		JSONObject themeBufferJson;
		int themeStartingLevel;
		int themeEndingLevel;

		for (int i = 0; i < themesJson.Count; i ++)
		{
				int themeKey = i + 1;
				themeBufferJson = themesJson[themeKey.ToString()];
				themeStartingLevel = (int)themeBufferJson["themeStartingLevel"].n;
				themeEndingLevel = (int)themeBufferJson["themeEndingLevel"].n;

				if (levelNumber >= themeStartingLevel && levelNumber <= themeEndingLevel)
				{
					return themeKey;
				}
		}
		return 1;
	}

	/// <summary>
	/// Page keys start at "-1", so loop index i maps to page i - 1. The first page whose
	/// startingLevel to endingLevel range holds the level is returned, or InvalidMapObjectNumber if
	/// none does.
	/// </summary>
	int GetMapPageNumberForLevelNumber (int levelNumber)
	{
		JSONObject mapBufferJson;
		int mapPageStartingLevel;
		int mapPageEndingLevel;

		for (int i = 0; i < mapsJson.Count; i ++)
		{
				int mapPageNumber = i - 1;
				mapBufferJson = mapsJson.GetField(mapPageNumber.ToString());
				mapPageStartingLevel = (int)mapBufferJson["startingLevel"].n;
				mapPageEndingLevel = (int)mapBufferJson["endingLevel"].n;

				if (levelNumber >= mapPageStartingLevel && levelNumber <= mapPageEndingLevel)
				{
					return mapPageNumber;
				}
		}
		return InvalidMapObjectNumber;
	}

	void SetAvatarMapPageNumberForLevelNumber(int levelNumber)
	{
		AvatarMapPageNumber = GetMapPageNumberForLevelNumber(levelNumber);
	}

	void ReadMapFile()
	{
		// The asset is loaded outside the try block. Only the text and JSON parsing are covered,
		// and a failure there only logs, leaving both JSON fields null.
		TextAsset textFile = (TextAsset)GameDirector.instance.networkManager.contentManager.MapTextMetaFileBundle.Load("Maps", typeof(TextAsset));
		try
		{
			string sContents = textFile.text;
			JSONObject json  = new JSONObject(sContents);
			mapsJson = json["maps"];
			themesJson = json["themes"];
		}
		catch (System.Exception)
		{
			if(GameDirector.instance.gameConstants.DEBUG){
				Debug.Log("File not Found --> Maps");
			}
		}
	}

	//Load Level objects
	void InitializeLevelObjectSprites()
	{
		// Builds every button, avatar, cloud and treasure sprite once from Resources at 100 pixels
		// per unit with a centred pivot. The button and avatar images are cut from a fixed 168x227
		// rectangle at the texture's origin, and the clouds use the full page width and a height
		// of 218.
		levelButtonSpriteNormal = new Sprite();
		levelButtonSpriteBoss = new Sprite();
		levelButtonSpriteGrey = new Sprite();
		levelButtonSpriteBossGrey = new Sprite();
		levelButtonSpritePressed = new Sprite();
		levelButtonSpriteBossPressed = new Sprite();
		levelButtonSpriteCompleted = new Sprite();
		levelButtonSpriteBossCompleted = new Sprite();
		avatarSprite = new Sprite();
		avatarGlowSprite = new Sprite();
		Texture2D texture = Resources.Load("LevelButton") as Texture2D;
		levelButtonSpriteNormal = Sprite.Create(texture, new Rect(0, 0, 168, 227), new Vector2(0.5f, 0.5f), 100.0f);
		texture = Resources.Load("LevelButtonBoss") as Texture2D;
		levelButtonSpriteBoss = Sprite.Create(texture, new Rect(0, 0, 168, 227), new Vector2(0.5f, 0.5f), 100.0f);

		texture = Resources.Load("LevelButtonGrey") as Texture2D;
		levelButtonSpriteGrey = Sprite.Create(texture, new Rect(0, 0, 168, 227), new Vector2(0.5f, 0.5f), 100.0f);
		
		texture = Resources.Load("LevelBossGrey") as Texture2D;
		levelButtonSpriteBossGrey = Sprite.Create(texture, new Rect(0, 0, 168, 227), new Vector2(0.5f, 0.5f), 100.0f);
		
		

		texture = Resources.Load("LevelButtonPressed") as Texture2D;
		levelButtonSpritePressed = Sprite.Create(texture, new Rect(0, 0, 168, 227), new Vector2(0.5f, 0.5f), 100.0f);

		texture = Resources.Load("LevelBossPressed") as Texture2D;
		levelButtonSpriteBossPressed = Sprite.Create(texture, new Rect(0, 0, 168, 227), new Vector2(0.5f, 0.5f), 100.0f);
		
		
		texture = Resources.Load("LevelButtonCompleted") as Texture2D;
		levelButtonSpriteCompleted = Sprite.Create(texture, new Rect(0, 0, 168, 227), new Vector2(0.5f, 0.5f), 100.0f);

		texture = Resources.Load("LevelBossCompleted") as Texture2D;
		levelButtonSpriteBossCompleted = Sprite.Create(texture, new Rect(0, 0, 168, 227), new Vector2(0.5f, 0.5f), 100.0f);
		
		texture = Resources.Load("avatar") as Texture2D;
		avatarSprite = Sprite.Create(texture, new Rect(0, 0, 168, 227), new Vector2(0.5f, 0.5f), 100.0f);

		texture = Resources.Load("glow") as Texture2D;
		avatarGlowSprite = Sprite.Create(texture, new Rect(0, 0, 168, 227), new Vector2(0.5f, 0.5f), 100.0f);

		texture = Resources.Load("clouds") as Texture2D;
		cloudsSprite = Sprite.Create(texture, new Rect(0, 0, PageWidth, 218), new Vector2(0.5f, 0.5f), 100.0f);

		texture = Resources.Load("TreasureBox") as Texture2D;
		treasureSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100.0f);
	}

	void AddMapObjectsForMapPage(int mapPageNumber)
	{
		// Builds one page: a sprite from Resources "Sprites/<page>", placed at (page - 1) * 11.36
		// and appended to the buffer tail. The page's texture name must be its page number,
		// because the recycle methods parse it back with int.Parse.
		string mapSheetName = "MapObject" + mapPageNumber;
		GameObject sheetObject = new GameObject(mapSheetName);

		//Ged map texture
		Texture2D texture = Resources.Load("Sprites/" + mapPageNumber) as Texture2D;
		Sprite mapSprite = new Sprite();
		mapSprite = Sprite.Create(texture, new Rect(0, 0, PageWidth, PageHeight), new Vector2(0.5f, 0.5f), 100.0f);

		//Add sprite to specific page game object
		SpriteRenderer spriteRenderer = sheetObject.AddComponent<SpriteRenderer>();
		spriteRenderer.sprite = mapSprite;
		sheetObject.transform.position = new Vector3(0.0f, (mapPageNumber - 1) * PageHeight / 100.0f, 0.0f);
		sheetObject.AddComponent<BoxCollider2D>();
		sheetObject.transform.parent = mapObject.transform;
		mapBufferList.AddLast(sheetObject);

		// Only pages from -1 up to the downloaded limit plus one get level buttons, decorations,
		// treasures and clouds. Pages outside that range are bare sprites.
		if (mapPageNumber >= -1 && mapPageNumber <= Mathf.CeilToInt(MaxPagesOverallDownloaded) + PagesInMemory / 2)
		{
			JSONObject mapJson = mapsJson[mapPageNumber.ToString()];
			JSONObject mapLevelPositionsJson = mapJson["levelPositions"];
			List<JSONObject> mapLevelPositionsList = new List<JSONObject>();
			mapLevelPositionsList = mapLevelPositionsJson.list;
			JSONObject mapAvatarLevelPositionsJson = mapJson["avatarPositions"];
			List<JSONObject> mapAvatarLevelPositionsList = new List<JSONObject>();
			mapAvatarLevelPositionsList = mapAvatarLevelPositionsJson.list;

			int mapStartingLevel = (int)mapJson["startingLevel"].n;
			int mapEndingLevel = (int)mapJson["endingLevel"].n;

			JSONObject levelPositionJson;

			//Level numbers, levels and their buttons
			for (int i = 0; i < MaxLevelsPerPage; i++)
			{
				// The "LevelObject<level>Page<page>" name is what LoadLevelWithLevelGameObject
				// parses and what RepositionAndRenameChildObjects searches for, so all three must
				// keep the same format.
				string levelSpriteName = "LevelObject" + (mapStartingLevel + i) + "Page" + mapPageNumber;

				GameObject levelSpriteObject = new GameObject(levelSpriteName);
				levelSpriteObject.transform.parent = sheetObject.transform;
				if ((i < mapLevelPositionsList.Count) && (mapStartingLevel+i <= currentThemeEndingLevel) && isThemeUnlockFeatureApproved)
				{
					levelPositionJson = mapLevelPositionsList[i];
				    levelSpriteObject.transform.localPosition = new Vector3(levelPositionJson["x"].n, levelPositionJson["y"].n, -2.0f);
				}
				else if (i < mapLevelPositionsList.Count)
				{
					levelPositionJson = mapLevelPositionsList[i];
				    levelSpriteObject.transform.localPosition = new Vector3(levelPositionJson["x"].n, levelPositionJson["y"].n, -2.0f);
				}
				else
				{
					levelSpriteObject.transform.localPosition = new Vector3(InvalidAvatarPostionValue, InvalidAvatarPostionValue, InvalidAvatarPostionValue);
				}

				Sprite levelButtonSprite;
				// Levels below the unlocked level use the completed sprite, the unlocked level
				// itself uses the normal sprite, and later levels use the grey sprite. Each has a
				// boss version chosen through IsBossLevel.
				if (i + mapStartingLevel < GameDirector.instance.userModel.GetLevelsUnlocked())
				{
					if (GameDirector.instance.networkManager.metaManager.IsBossLevel(mapStartingLevel + i))
					{
						levelButtonSprite = levelButtonSpriteBossCompleted;
					}
					else
					{
						levelButtonSprite = levelButtonSpriteCompleted;
					}
				}
				else if (i + mapStartingLevel == GameDirector.instance.userModel.GetLevelsUnlocked())
				{
					if (GameDirector.instance.networkManager.metaManager.IsBossLevel(mapStartingLevel + i))
					{
						levelButtonSprite = levelButtonSpriteBoss;
					}
					else
					{
						levelButtonSprite = levelButtonSpriteNormal;
					}
				}
				else
				{
					if (GameDirector.instance.networkManager.metaManager.IsBossLevel(mapStartingLevel + i))
					{
						levelButtonSprite = levelButtonSpriteBossGrey;
					}
					else
					{
						levelButtonSprite = levelButtonSpriteGrey;
					}
				}
				SpriteRenderer levelSpriteRenderer = levelSpriteObject.AddComponent<SpriteRenderer>();
				levelSpriteRenderer.sprite = levelButtonSprite;
				levelSpriteObject.AddComponent<BoxCollider2D>();

				//Add Label
				string levelLabelName = "Label" + levelSpriteObject.name;
				string levelParentLabelName = "ParentLabel" + levelSpriteObject.name;
				GameObject labelObject = new GameObject(levelLabelName);
				GameObject parentLabelObject = new GameObject(levelParentLabelName);
				labelObject.transform.parent = parentLabelObject.transform;
				parentLabelObject.transform.parent = sheetObject.transform;
				parentLabelObject.transform.localPosition = Vector3.zero;
				labelObject.transform.localPosition = new Vector3(levelSpriteObject.transform.localPosition.x,
				                                  levelSpriteObject.transform.localPosition.y - 0.93f,
				                                  levelSpriteObject.transform.localPosition.z - 1.0f);
				

				GameObject panelParentLabelObject = new GameObject("PanelParentLabel" + levelSpriteObject.name);
				panelParentLabelObject.transform.parent = parentLabelObject.transform.parent;
				panelParentLabelObject.transform.localPosition = new Vector3(0,0,0);
				parentLabelObject.transform.parent = panelParentLabelObject.transform;

				UILabel levelLabel = labelObject.AddComponent<UILabel>();
				levelLabel.text = (mapStartingLevel + i).ToString();
				levelLabel.font = labelFont;
				levelLabel.fontSize = 2;
				levelLabel.width = 4;
				levelLabel.height = 4;
				labelObject.transform.localScale = new Vector3(0.1486742f, 0.1486742f);
				// Level 0 is the one LoadLevel starts as training, and its number label is scaled
				// to zero so it doesn't show.
				if((mapStartingLevel + i) == 0){
					labelObject.transform.localScale = new Vector3(0, 0);
				}
			}

			// Map Environment Sprites
			addEnvironmentElementSpritesToMapFromJSON(sheetObject, mapJson);
			

			// Boxes come from the user model's saved positions for this page. The index looked up
			// from each position is used again inside addTreasureBox to read that position.
			List<Vector2> treasurePositions = GameDirector.instance.userModel.GetTreasureBoxPoisitionsAvailableAtMapPage(mapPageNumber);
			Debug.Log("AvailableTreasureBoxPositionsCount " + treasurePositions.Count);
			for(int i = 0; i < treasurePositions.Count; i ++){
				int treasureBoxIndexInJson = GameDirector.instance.userModel.GetTreasureBoxIndexForPosition(treasurePositions[i]);
				addTreasureBox(sheetObject, mapJson, treasureBoxIndexInJson);
			}

			// The clouds cover the end of the visible content. During a theme unlock this is the
			// old theme's last page, otherwise the unlocked theme's last page. The clouds exist
			// once, so only the first matching page gets them.
			if (isNewThemeUnlocked)
			{
				if (mapPageNumber == Mathf.CeilToInt(MaxPagesBeforeFight) && !isCloudLoaded)
				{
					Debug.Log("mapPageNumberForCloud (incase of isNewThemeUnlocked) = " + mapPageNumber);
					addClouds(sheetObject);
				}
			}
			else
			{
				if (mapPageNumber == Mathf.CeilToInt(MaxPagesOverall) && !isCloudLoaded)
				{
					Debug.Log("mapPageNumberForCloud = " + mapPageNumber);
					addClouds(sheetObject);
				}
			}
		}
	}

	/// <summary>
	/// Creates the cloud object on first use, then moves it onto the given page. Its local y is
	/// 4.67 minus 11.36 for every fraction of a page the theme ends short. For example, an ending
	/// page of 6.5 lowers it by 5.68, to -1.01.
	/// </summary>
	void addClouds (GameObject mapObject)
	{
		if(!clouds)
		{
		clouds = new GameObject("clouds");
		SpriteRenderer cloudSprite = clouds.AddComponent<SpriteRenderer>();
        cloudSprite.sprite = cloudsSprite;
        cloudSprite.sortingOrder = 3;
		}
		CloudMapPageObject = mapObject;
        clouds.transform.parent = mapObject.transform;
        float extraWidth = 11.36f * (Mathf.CeilToInt(MaxPagesOverall) - MaxPagesOverall);
        clouds.transform.localPosition = new Vector3(0, 4.67f - extraWidth, -7);
		cloudLowestThresholdPosition = clouds.transform.position;
		cloudLowestThresholdLocalPosition = clouds.transform.localPosition;

		isCloudLoaded = true;
	}

	/// <summary>
	/// Clouds and their label are parked far away rather than destroyed, so that addClouds can
	/// reuse the same object.
	/// </summary>
	void removeClouds()
	{
		if (isCloudLoaded)
		{
			clouds.transform.localPosition = new Vector3(InvalidAvatarPostionValue, InvalidAvatarPostionValue, InvalidAvatarPostionValue);
            if(cloudsLabel){
                cloudsLabel.transform.localPosition = new Vector3(InvalidAvatarPostionValue, InvalidAvatarPostionValue, InvalidAvatarPostionValue);
            }
			isCloudLoaded = false;
		}
	}

	/// <summary>
	/// Builds a treasure box with a sparkle and a text child (scaled to zero) at the user model's
	/// saved position for index. Its name encodes x, y and treasureZIndex so that later lookups by
	/// name can find it.
	/// </summary>
	void addTreasureBox(GameObject mapObject, JSONObject mapJson, int index)
	{
			string treasureBoxName = "TreasureBox";
			GameObject treasureBox = new GameObject(treasureBoxName);
			treasureBox.transform.parent = mapObject.transform;
			
			GameObject sparkleStar = (GameObject)Instantiate(MapScenePrefabs.instance.TreasureBoxSparkle);
			sparkleStar.transform.parent = treasureBox.transform;
			sparkleStar.transform.localPosition = new Vector3(0, 0, -2);
			
			GameObject textForTreasureBox = (GameObject)Instantiate(MapScenePrefabs.instance.TreasureBoxText);
            textForTreasureBox.name = "TreasureBoxText";
			textForTreasureBox.transform.parent = treasureBox.transform;
			textForTreasureBox.transform.localPosition = Vector3.zero;
			textForTreasureBox.transform.localScale = Vector3.zero;

			Debug.Log("Addint reasure box with wobbale after interval ");
			treasureBox.transform.localPosition = new Vector3(GameDirector.instance.userModel.GetTreasureBoxPosition(index).x,
			                                                  GameDirector.instance.userModel.GetTreasureBoxPosition(index).y, treasureZIndex);
			treasureBox.AddComponent<WobbleAfterInterval>();
			treasureBox.name = "TreasureBox" + treasureBox.transform.localPosition.x + "" + treasureBox.transform.localPosition.y + "" + treasureBox.transform.localPosition.z;
			SpriteRenderer treasureSpriteRenderer = treasureBox.AddComponent<SpriteRenderer>();
			treasureSpriteRenderer.sprite = treasureSprite;
			BoxCollider2D box2DCollider = treasureBox.AddComponent<BoxCollider2D>();
	}

	/// <summary>
	/// Decides whether one more box may be placed. Before any box is opened this session, the daily
	/// limit is checked only when the last opening was today. After a box is opened, the
	/// regeneration time must also have passed, and the daily limit is checked whatever the day. In
	/// both cases no more than two boxes may be in play at once.
	/// </summary>
	bool isTreasureBoxAvailable()
	{
		if (!GameDirector.instance.isTreasureAvailed)
		{
			if (GameDirector.instance.gameConstants.DEBUG)
			{
                Debug.Log("GameDirector.instance.userModel.GetTreasureBoxesAvailedPerDay() " + GameDirector.instance.userModel.GetTreasureBoxesAvailedPerDay()
                    + " GameDirector.instance.userModel.GetCurrentTreasureBoxCount()) " + GameDirector.instance.userModel.GetCurrentTreasureBoxCount());
			}
			// Example: with TreasureBoxLimitPerDay 5, three boxes opened today and two in play, 3
			// + 2 >= 5 and no new box is placed.
			if (((GameDirector.instance.userModel.GetTreasureBoxesAvailedPerDay() +
			      GameDirector.instance.userModel.GetCurrentTreasureBoxCount()) >= GameDirector.instance.networkManager.metaManager.BalancingKnobs.TreasureBoxLimitPerDay &&
			    GameDirector.instance.userModel.GetTreasureBoxLastAvailTime().DayOfYear == System.DateTime.Now.DayOfYear) ||
				GameDirector.instance.userModel.GetCurrentTreasureBoxCount() >= 2) 
			{
				Debug.Log("Treasure Box Limit reached");
				return false;
			}
			Debug.Log("Treasure Box Available");
			return true;
		} 
		else
		{
			System.TimeSpan differenceForRegen = System.DateTime.Now.Subtract(GameDirector.instance.userModel.GetTreasureBoxLastAvailTime());
            // A last-open time in the future gives a negative difference. The time is reset to
            // now, so the regeneration wait starts again from zero.
            if (differenceForRegen.Ticks < 0)
            {
                GameDirector.instance.userModel.SetTreasureBoxLastAvailTime(System.DateTime.Now);
                differenceForRegen = System.DateTime.Now.Subtract(GameDirector.instance.userModel.GetTreasureBoxLastAvailTime());
            }
            if (differenceForRegen.TotalSeconds < GameDirector.instance.networkManager.metaManager.BalancingKnobs.TreasureBoxRegenDuration || 
				GameDirector.instance.userModel.GetTreasureBoxesAvailedPerDay() + GameDirector.instance.userModel.GetCurrentTreasureBoxCount() >= GameDirector.instance.networkManager.metaManager.BalancingKnobs.TreasureBoxLimitPerDay ||
				GameDirector.instance.userModel.GetCurrentTreasureBoxCount() >= 2) 
			{
				Debug.Log("Treasure Box Regen duration not fulfilled" + System.DateTime.Now.Subtract (GameDirector.instance.userModel.GetTreasureBoxLastAvailTime()).TotalSeconds);
				return false;
			}
			Debug.Log("Treasure Box ReAvailable");
			return true;
		}
	}

	void addEnvironmentElementSpritesToMapFromJSON (GameObject mapObject, JSONObject mapJson)
	{
			// Creates one sprite object per decoration entry, named after its texture. The texture
			// is loaded from whichever map bundle contains that name. The JSON width and height
			// cut the sprite, and entries with isTouchable equal to 1 get a collider with their
			// own size and centre.
			List<JSONObject> environmentElementJsonList = mapJson["mapEnvironmentElements"].list;
			Texture2D textureForEnvironmentElement = null;

			JSONObject environmentElementJson;
			Sprite spriteForEnvironmentElement = new Sprite();
			for (int i = 0; i < environmentElementJsonList.Count; i++)
			{
				environmentElementJson = environmentElementJsonList[i];

				GameObject environmentElementSpriteObject = new GameObject(environmentElementJson["name"].str);
				environmentElementSpriteObject.transform.parent = mapObject.transform;

				JSONObject environmentElementPositionJson = environmentElementJson["position"];

				environmentElementSpriteObject.transform.localPosition = new Vector3(environmentElementPositionJson["x"].n,
			                                                             environmentElementPositionJson["y"].n, environmentElementPositionJson["z"].n);

				AssetBundle mapBundle = GetAssetBundleForTexture(environmentElementJson["name"].str);

				if(mapBundle != null)
				{
					textureForEnvironmentElement = mapBundle.Load(environmentElementJson["name"].str) as Texture2D;
				}
				else
				{
					Debug.Log("Error loading asset");
				}

				spriteForEnvironmentElement = Sprite.Create(textureForEnvironmentElement, new Rect(0f, 0f, environmentElementJson["width"].n, environmentElementJson["height"].n), new Vector2(0.5f, 0.5f), 100.0f);
				SpriteRenderer spriteRendererForEnvironmentElement = environmentElementSpriteObject.AddComponent<SpriteRenderer>();
			    spriteRendererForEnvironmentElement.sprite = spriteForEnvironmentElement;
				spriteRendererForEnvironmentElement.sortingOrder = (int) environmentElementJson["sortingOrder"].n;
				if (environmentElementJson["isTouchable"].n == 1)
				{
					BoxCollider2D box2DCollider = environmentElementSpriteObject.AddComponent<BoxCollider2D>();
					box2DCollider.size = new Vector2(environmentElementJson["sizeX"].n, environmentElementJson["sizeY"].n);
					box2DCollider.center = new Vector2(environmentElementJson["centerX"].n, environmentElementJson["centerY"].n);
				}
			}
	}

	/// <summary>
	/// Also used as the callback that TreasureBoxTapped hands to the box's WobbleAfterInterval.
	/// GameObject.Find returns the first active object with that name anywhere in the scene.
	/// </summary>
	public void removeTreasureBoxSpritesFromJSON( string TreasureBoxName){

		GameObject treasureBoxSpriteObject = GameObject.Find(TreasureBoxName);
		Destroy(treasureBoxSpriteObject);
	}

	void removeEnvironmentElementSpritesToMapFromJSON (GameObject mapObject, JSONObject mapJson)
	{
			// Queues each decoration's texture name for TexturesForcedUnloading, then destroys the
			// first scene object found with that name.
			List<JSONObject> environmentElementJsonList = mapJson["mapEnvironmentElements"].list;

			JSONObject environmentElementJson;
			for (int i = 0; i < environmentElementJsonList.Count; i++)
			{
				environmentElementJson = environmentElementJsonList[i];
				texturesNamesToUnloading_.Add(environmentElementJson["name"].str);
				GameObject environmentElementSpriteObject = GameObject.Find(environmentElementJson["name"].str);
				Destroy(environmentElementSpriteObject);
			}

	}

	//Level button touch
	public void LoadLevelWithLevelGameObject (GameObject levelObject)
	{
		// Strips the 11 letters of "LevelObject" and then everything from the first 'P'. For
		// example, "LevelObject12Page3" becomes "12Page3" and then "12".
		string levelNumber = levelObject.name.Remove(0, 11);
		levelNumber = levelNumber.Remove(levelNumber.IndexOf('P'));

		if (int.Parse(levelNumber) <= GameDirector.instance.userModel.GetLevelsUnlocked())
		{
			if(GameDirector.instance.gameConstants.DEBUG){
				Debug.Log("Changing To pressed State");
			}
			lastLevelLoaded = int.Parse(levelNumber);
			lastLevelObjectLoaded = levelObject;
			if (GameDirector.instance.networkManager.metaManager.IsBossLevel(lastLevelLoaded))
			{
				levelObject.GetComponent<SpriteRenderer>().sprite = levelButtonSpriteBossPressed;
			}
			else
			{
				levelObject.GetComponent<SpriteRenderer>().sprite = levelButtonSpritePressed;
			}
			// The avatar is hidden for a real level. For level 0 it stays visible, because that
			// choice may only open the replay popup.
			if (avatar && lastLevelLoaded != 0)
			{
				HideAvatar();
			}

			// A player who has unlocked levels is asked before replaying the tutorial. The popup's
			// black overlay is moved to z -8 so it covers the map objects.
			if ((GameDirector.instance.userModel.GetLevelsUnlocked() > 0) && (lastLevelLoaded == 0))
			{
				GenericPopupController.instance.ShowTwoButtonPopup(new PopupCallback(gameObject, "LoadLevelTrainingAgain", "ClosePopup", "ClosePopup"), "Do you want to play tutorial again?",
				                                                   "PLAY TUTORIAL", "Yes", "No", 2, true);
				
				Vector3 blackOverlayPosition =  GameObject.Find("GenericPopUp(Clone)")
					.transform.FindChild("TransparentOverlay").FindChild("transparentBlackOverlay").transform.position;
				GameObject.Find("GenericPopUp(Clone)")
					.transform.FindChild("TransparentOverlay").FindChild("transparentBlackOverlay").transform.position =
					new Vector3(blackOverlayPosition.x, blackOverlayPosition.y, -8);
				SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameSelectArea);
			}
			else
			{

				LoadLevel(lastLevelLoaded);
				SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameSelectArea);
			}
		}
		else
		{
			SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameSelectLockedLevel);
		}
	}

	void LoadLevelTraining ()
	{
		LoadLevel(0);
	}

	public void ClosePopup ()
	{
		GenericPopupController.instance.PopupComplete();
	}

	public void LoadLevelTrainingAgain()
	{
		LoadLevel(0);
		ClosePopup();
	}

	/// <summary>
	/// Clamps the level into 0 to TotalLevels. Level 0 loads the "Game" scene straight away in
	/// training mode with hero 1. Other levels open the hero selection screen after 0.05 seconds.
	/// </summary>
	void LoadLevel (int levelNumber)
	{
		levelNumber = Mathf.Clamp(levelNumber, 0, GameDirector.instance.configurations.TotalLevels); 
		GameDirector.instance.currentLevel = levelNumber;
		if (levelNumber == 0)
		{
			// Replaying the tutorial with levels already unlocked is recorded through the user
			// model before the training scene loads.
			if ((GameDirector.instance.userModel.GetLevelsUnlocked() > 0))
			{
				GameDirector.instance.userModel.SetTutorialCompletedForTutorialReplay();
			}

			GameDirector.instance.playingMode = PlayingMode.Training;
			GameDirector.instance.currentHero = 1;
			GameDirector.instance.LoadLevel("Game");
		}
		else
		{
			GameDirector.instance.playingMode = PlayingMode.Single;
			Invoke("ShowLevelSelectionScreen", 0.05f);
		}
	}

	void ShowLevelSelectionScreen ()
	{
		// The selection screen gets the wave list for GameDirector.currentLevel, which LoadLevel
		// set just before this was invoked.
		GameObject heroSelectionScreen = (GameObject) Instantiate(MapScenePrefabs.instance.HeroSelectionScreen);
		KCLevelSelectionController kCLevelSelectionController = heroSelectionScreen.GetComponentInChildren<KCLevelSelectionController>();
		kCLevelSelectionController.waveModelsList = GameDirector.instance.networkManager.metaManager.GetLevelWaveWithLevelNumber(GameDirector.instance.currentLevel);
	}

	/// <summary>
	/// Undoes the pressed sprite on the last tapped button, using the same completed and current
	/// rules that page building uses. Locked levels can't be pressed, so they have no case here.
	/// </summary>
	public void ChangeButtonToOriginal ()
	{
		if(GameDirector.instance.gameConstants.DEBUG){
			Debug.Log("Changing Back To Normal State");
		}
		if (lastLevelLoaded < GameDirector.instance.userModel.GetLevelsUnlocked())
		{
			if (GameDirector.instance.networkManager.metaManager.IsBossLevel(lastLevelLoaded))
			{
				if(GameDirector.instance.gameConstants.DEBUG){
					Debug.Log("Changing To Boss State");
				}
				lastLevelObjectLoaded.GetComponent<SpriteRenderer>().sprite = levelButtonSpriteBossCompleted;
			}
			else
			{
				lastLevelObjectLoaded.GetComponent<SpriteRenderer>().sprite = levelButtonSpriteCompleted;
			}
		}
		else if (lastLevelLoaded == GameDirector.instance.userModel.GetLevelsUnlocked())
		{
			if (GameDirector.instance.networkManager.metaManager.IsBossLevel(lastLevelLoaded))
			{
				lastLevelObjectLoaded.GetComponent<SpriteRenderer>().sprite = levelButtonSpriteBoss;
			}
			else
			{
				lastLevelObjectLoaded.GetComponent<SpriteRenderer>().sprite = levelButtonSpriteNormal;
			}
		}
	}

	//Map Touch
	public void MoveMapOnSwipe (FingerGestures.SwipeDirection direction, float velocity)
	{
		// The drag starts at velocity / 30 and is negative for a downward swipe. A negative drag
		// makes overallDrag more negative and scrolls toward higher pages.
		float delta = velocity / 30.0f;
		float deltaSign = 1.0f;
		if (direction == FingerGestures.SwipeDirection.Down)
		{
			deltaSign = -1;
		}

		delta *= deltaSign;
		StartCoroutine("MoveMapOnSwipeCoroutine", delta);
	}

	IEnumerator MoveMapOnSwipeCoroutine (object _delta)
	{
		// Each frame moves the map by delta, capped at 50, and then divides delta by 1.28 until
		// its size drops to 0.25 or below. A capped start of 50 stops after about 22 frames and
		// scrolls at most about 228 units in total.
		float delta = (float) _delta;
		while (delta > 0.25f || delta < -0.25f)
		{
			if (Mathf.Abs(delta) > 50.0f)
			{
				delta = 50.0f * delta / Mathf.Abs(delta);
			}
			MoveMapWithDelta(new Vector2(0.0f, delta));
			delta /= 1.28f;
			yield return null;
		}
		isMapSwiped = false;
		yield return null;
	}

	public void MoveMapWithDelta (Vector2 delta)
	{
		// Scrolling is ignored while the avatar walks, while the cloud label tweens, or in
		// training mode. All automatic scrolling passes through here, so these conditions also
		// pause the theme and pointer animations.
		if (!isAvatarMoving && !isCloudLabelMoving && GameDirector.instance.playingMode != PlayingMode.Training)
		{
			float realMaxPagesOverallDownloaded = MaxPagesOverallDownloaded;
			// Until the clouds have moved, a theme unlock may scroll only to the old theme's last
			// page. The real limit is put back just below, before the page-recycle check reads it.
			if (isNewThemeUnlocked && !isCloudMoved)
			{
				MaxPagesOverallDownloaded = MaxPagesBeforeFight;
			}
			if (overallDrag + delta.y > 0)
			{
				// At the bottom the delta is cut to what remains before 0, so the map and
				// subOverallDrag move only as far as overallDrag does.
				delta.y = (float)-overallDrag;
				overallDrag = 0.0;
				subOverallDrag += delta.y;
			}
 			else if (overallDrag + delta.y < -((MaxPagesOverallDownloaded - 1) * PageHeight))
			{
				// At the top the delta is cut in the same way. During an unlock, reaching this
				// bound after the clouds moved also ends Update's upward phase.
				delta.y = (float)(-(MaxPagesOverallDownloaded - 1) * PageHeight - overallDrag);
				overallDrag = -((MaxPagesOverallDownloaded - 1) * PageHeight);
				subOverallDrag += delta.y;

				if (isNewThemeUnlocked && isCloudMoved)
				{
					isCloudReachedOnTop = true;
				}
			}
			else
			{
				overallDrag += delta.y;
				subOverallDrag += delta.y;
			}

			if (isNewThemeUnlocked)
			{
				MaxPagesOverallDownloaded = realMaxPagesOverallDownloaded;
			}

			if (isCloudLoaded)
			{
				// Past the unlocked theme's last page the clouds are detached and pinned at world
				// y 4.67 while the map moves under them. Above that page they are reattached at
				// the offset addClouds uses.
				if (overallDrag < -((MaxPagesOverall - 1) * PageHeight)) {
					clouds.transform.parent = null;
					clouds.transform.localPosition = new Vector3(clouds.transform.localPosition.x, 4.67f, clouds.transform.localPosition.z);
				} else {
					clouds.transform.parent = CloudMapPageObject.transform;
					float extraWidth = 11.36f * (Mathf.CeilToInt(MaxPagesOverall) - MaxPagesOverall);
					clouds.transform.localPosition = new Vector3(0, 4.67f - extraWidth, -7);
				}
			}
			mapObject.transform.position = new Vector3(mapObject.transform.position.x,
				mapObject.transform.position.y + delta.y / 100,
				mapObject.transform.position.z);
			
			// A full page scrolled toward the bottom moves the top page below. subOverallDrag is
			// then rebased to PageHeight minus the offset into the current page. For example,
			// overallDrag -2300 gives 1136 - 28 = 1108.
			if (subOverallDrag > PageHeight && overallDrag != 0)
			{
				Debug.Log("Remove Upper Page");
				subOverallDrag = PageHeight - (-overallDrag % PageHeight);
				RemoveUpperPage();
			}
			
			// A full page scrolled toward the top moves the bottom page above. For example,
			// overallDrag -2300 rebases subOverallDrag to -28. Neither move happens at the
			// matching scroll bound.
			if (subOverallDrag <= -PageHeight && overallDrag != -((MaxPagesOverallDownloaded - 1) * PageHeight))
			{
				Debug.Log("Remove Lower Page");
				subOverallDrag = -((-overallDrag) % PageHeight);
				RemoveLowerPage();
			}
		}
	}

	void RemoveLowerPage ()
	{
		// The page number comes from the head page's texture name, so the new page is that number
		// plus 3. For example, head page 0 is reused as page 3, and texture "0" is queued for
		// unloading.
		GameObject frontPage = mapBufferList.Head.Value;
		GameObject lastPage = mapBufferList.Tail.Value;
		int frontPageNumber = int.Parse(frontPage.GetComponent<SpriteRenderer>().sprite.texture.name);
		newPageNumber = frontPageNumber + PagesInMemory;
		// The head page is re-added at the tail and moved above the current tail, and its old head
		// node is removed whether or not the new texture loads.
		mapBufferList.AddLast(frontPage);
		// The page is placed one page height above the current tail, keeping pages stacked in
		// order.
		frontPage.transform.position = new Vector3(lastPage.transform.position.x, lastPage.transform.position.y + PageHeight / 100.0f, lastPage.transform.position.z);

		Debug.Log("Page to load " + (PagesInMemory + frontPageNumber));
		// Children are renamed and refilled before the new texture is assigned. They work from the
		// page numbers passed in, not from the sprite.
		RepositionAndRenameChildObjects(frontPage, newPageNumber, frontPageNumber);
		texturesNamesToUnloading_.Add((newPageNumber-PagesInMemory).ToString());
		// Unloading is delayed by 0.1 seconds so that it runs after this frame's Destroy calls and
		// sprite swaps.
		Invoke("TexturesForcedUnloading", 0.1f);
		AssetBundle mapBundle = GetAssetBundleForTexture((PagesInMemory + frontPageNumber).ToString());
		if(mapBundle != null)
		{
			frontPage.GetComponent<SpriteRenderer>().sprite = Sprite.Create(mapBundle.Load((PagesInMemory + frontPageNumber).ToString()) as Texture2D,
			                                                                new Rect(0f, 0f, PageWidth, PageHeight),
			                                                                new Vector2(0.5f, 0.5f), 100.0f);
		}
		else
		{
			Debug.Log("Error Loading asset");
		}
		mapBufferList.RemoveHead();
	}

	/// <summary>
	/// Turns a recycled page's children into those of the new page. It finds each level button and
	/// label by its old name, renames it, moves it and updates its sprite. It also removes the
	/// avatar if the avatar stood on the old page and was idle, swaps decorations and treasure
	/// boxes, and moves the clouds. Pages outside the drawable range are left as they were.
	/// </summary>
	void RepositionAndRenameChildObjects (GameObject parentObject, int mapPageNumber, int oldMapPageNumber)
	{
		if (mapPageNumber >= -1 && mapPageNumber <= Mathf.CeilToInt(MaxPagesOverallDownloaded) + PagesInMemory / 2)
		{
			JSONObject mapJson = mapsJson[mapPageNumber.ToString()];
			JSONObject mapLevelPositionsJson = mapJson["levelPositions"];
			List<JSONObject> mapLevelPositionsList = new List<JSONObject>();
			mapLevelPositionsList = mapLevelPositionsJson.list;
			JSONObject mapAvatarLevelPositionsJson = mapJson["avatarPositions"];
			List<JSONObject> mapAvatarLevelPositionsList = new List<JSONObject>();
			mapAvatarLevelPositionsList = mapAvatarLevelPositionsJson.list;

			int mapStartingLevel = (int)mapJson["startingLevel"].n;
			int mapEndingLevel = (int)mapJson["endingLevel"].n;

			JSONObject oldMapJson = mapsJson[oldMapPageNumber.ToString()];
			int mapStartingLevelOld = (int)oldMapJson["startingLevel"].n;

			JSONObject levelPositionJson;
			
			//Level numbers, levels and their buttons
			for (int i = 0; i < MaxLevelsPerPage; i++)
			{
				string oldLevelSpriteName = "LevelObject" + (mapStartingLevelOld + i) + "Page" + oldMapPageNumber;
				GameObject levelSpriteObject = GameObject.Find(oldLevelSpriteName);
				levelSpriteObject.name = "LevelObject" + (mapStartingLevel + i) + "Page" + mapPageNumber;
				
				if ((i < mapLevelPositionsList.Count) && (mapStartingLevel+i <= currentThemeEndingLevel) && isThemeUnlockFeatureApproved)
				{
					levelPositionJson = mapLevelPositionsList[i];
					levelSpriteObject.transform.localPosition = new Vector3(levelPositionJson["x"].n, levelPositionJson["y"].n, -2.0f);
				}
				else if (i < mapLevelPositionsList.Count)
				{
					levelPositionJson = mapLevelPositionsList[i];
					levelSpriteObject.transform.localPosition = new Vector3(levelPositionJson["x"].n, levelPositionJson["y"].n, -2.0f);
				}
				else
				{
					levelSpriteObject.transform.localPosition = new Vector3(InvalidAvatarPostionValue, InvalidAvatarPostionValue, InvalidAvatarPostionValue);
				}
				SpriteRenderer levelSpriteRenderer = levelSpriteObject.GetComponent<SpriteRenderer>();
				// The sprite is reassigned only when its name differs from the target state's base
				// sprite name.
				if (i + mapStartingLevel < GameDirector.instance.userModel.GetLevelsUnlocked() && levelSpriteRenderer.sprite.name != "LevelButtonCompleted")
				{
					if (GameDirector.instance.networkManager.metaManager.IsBossLevel(mapStartingLevel + i))
					{
						levelSpriteRenderer.sprite = levelButtonSpriteBossCompleted;
					}
					else
					{
						levelSpriteRenderer.sprite = levelButtonSpriteCompleted;
					}
				}
				else if (i + mapStartingLevel == GameDirector.instance.userModel.GetLevelsUnlocked() && levelSpriteRenderer.sprite.name != "LevelButton")
				{
					if (GameDirector.instance.networkManager.metaManager.IsBossLevel(mapStartingLevel + i))
					{
						levelSpriteRenderer.sprite = levelButtonSpriteBoss;
					}
					else
					{
						levelSpriteRenderer.sprite = levelButtonSpriteNormal;
					}
				}
				else if (i + mapStartingLevel > GameDirector.instance.userModel.GetLevelsUnlocked() && levelSpriteRenderer.sprite.name != "LevelButtonGrey")
				{
					if (GameDirector.instance.networkManager.metaManager.IsBossLevel(mapStartingLevel + i))
					{
						levelSpriteRenderer.sprite = levelButtonSpriteBossGrey;
					}
					else
					{
						levelSpriteRenderer.sprite = levelButtonSpriteGrey;
					}
				}
				
				//Add Label
				string oldLabelName = "LabelLevelObject" + (mapStartingLevelOld + i) + "Page" + oldMapPageNumber;
				string oldParentLabelName = "ParentLabelLevelObject" + (mapStartingLevelOld + i) + "Page" + oldMapPageNumber;
				GameObject labelObject = GameObject.Find(oldLabelName);
				labelObject.name = "Label" + levelSpriteObject.name;
				GameObject labelParentObject = GameObject.Find(oldParentLabelName);
				labelParentObject.name = "ParentLabel" + levelSpriteObject.name;
				labelParentObject.transform.localPosition = new Vector3(levelSpriteObject.transform.localPosition.x,
				                                  levelSpriteObject.transform.localPosition.y - 0.93f,
				                                  levelSpriteObject.transform.localPosition.z - 1.0f);

				labelObject.transform.localPosition = Vector3.zero;
				
				UILabel levelLabel = labelObject.GetComponent<UILabel>();
				levelLabel.text = (mapStartingLevel + i).ToString();
				levelLabel.fontSize = 2;
				
				labelObject.transform.localScale = new Vector3(0.1486742f, 0.1486742f);
				if((mapStartingLevel + i) == 0){
					labelObject.transform.localScale = new Vector3(0, 0);
				}
			}

			// An idle avatar on the page being recycled is destroyed. Update recreates it once its
			// page is buffered again, and the bob restarts because the oscillation flag is cleared
			// here.
			if (oldMapPageNumber == AvatarMapPageNumber && isAvatarLoaded && !isAvatarMoving)
			{
				Debug.Log("Removing Avatar");
				Destroy(avatar);
				texturesNamesToUnloading_.Add("avatar");
				isAvatarLoaded = false;
				isAvatarMoving = false;
				isAvatarOscillating = false;
			}

			// Map Environment Sprites
			removeEnvironmentElementSpritesToMapFromJSON(parentObject, mapsJson[oldMapPageNumber.ToString()]);
			addEnvironmentElementSpritesToMapFromJSON(parentObject, mapJson);

			//remove old treasures
			List<Vector2> treasurePositions = GameDirector.instance.userModel.GetTreasureBoxPoisitionsAvailableAtMapPage(oldMapPageNumber);
			Debug.Log("AvailableTreasureBoxPositionsCount " + treasurePositions.Count);
			for(int i = 0; i < treasurePositions.Count; i ++){
				removeTreasureBoxSpritesFromJSON("TreasureBox" + treasurePositions[i].x + "" + treasurePositions[i].y + "" + treasureZIndex);
			}

			//add new treasures
			treasurePositions = GameDirector.instance.userModel.GetTreasureBoxPoisitionsAvailableAtMapPage(mapPageNumber);
			for(int i = 0; i < treasurePositions.Count; i ++){
				int treasureBoxIndexInJson = GameDirector.instance.userModel.GetTreasureBoxIndexForPosition(treasurePositions[i]);
				addTreasureBox(parentObject, mapJson, treasureBoxIndexInJson);
			}

			// The clouds leave with their page only while they are attached to it. When they are
			// detached and pinned above the map, they stay.
			if (oldMapPageNumber == Mathf.CeilToInt(MaxPagesOverall) && isCloudLoaded && clouds.transform.parent != null)
			{
				removeClouds();
			}

			if (isNewThemeUnlocked)
			{
				if (mapPageNumber == Mathf.CeilToInt(MaxPagesBeforeFight) && !isCloudLoaded)
				{
					Debug.Log("mapPageNumberForCloudWhileRepositioning (incase of isNewThemeUnlocked) = " + mapPageNumber);
					addClouds(parentObject);
				}
			}
			else
			{
				if (mapPageNumber == Mathf.CeilToInt(MaxPagesOverall) && !isCloudLoaded)
				{
					Debug.Log("mapPageNumberForCloudWhileRepositioning = " + mapPageNumber);
					addClouds(parentObject);
				}
			}
		}
	}

	void RemoveUpperPage ()
	{
		// This mirrors RemoveLowerPage: the tail page becomes the page 3 below it and is placed
		// one page height under the head. For example, tail page 5 becomes page 2, and texture "5"
		// is queued for unloading.
		GameObject lastPage = mapBufferList.Tail.Value;
		GameObject frontPage = mapBufferList.Head.Value;
		int lastPageNumber = int.Parse(lastPage.GetComponent<SpriteRenderer>().sprite.texture.name);
		newPageNumber = lastPageNumber - PagesInMemory;
		mapBufferList.AddFirst(lastPage);
		lastPage.transform.position = new Vector3(frontPage.transform.position.x, frontPage.transform.position.y - PageHeight / 100.0f, frontPage.transform.position.z);

		Debug.Log("Page to load " + (lastPageNumber - PagesInMemory));
		RepositionAndRenameChildObjects(lastPage, newPageNumber, lastPageNumber);
		texturesNamesToUnloading_.Add((newPageNumber+PagesInMemory).ToString());
		Invoke("TexturesForcedUnloading", 0.1f);
		AssetBundle mapBundle = GetAssetBundleForTexture((lastPageNumber - PagesInMemory).ToString());
		if(mapBundle != null)
		{
		lastPage.GetComponent<SpriteRenderer>().sprite = Sprite.Create(mapBundle.Load((lastPageNumber - PagesInMemory).ToString()) as Texture2D,
		                                                               new Rect(0f, 0f, PageWidth, PageHeight), new Vector2(0.5f, 0.5f), 100.0f);
		}
		else
		{
			Debug.Log("Error Loading asset");
		}
		// The old tail node is removed only after AddFirst, so the same page object is never
		// missing from the list.
		mapBufferList.RemoveTail();
	}
	
	/// <summary>
	/// Returns the first non-null bundle in the content manager's map bundles that contains the
	/// named asset, or null when none does. SetMapStateVariables uses that null to find the first
	/// page that isn't downloaded.
	/// </summary>
	AssetBundle GetAssetBundleForTexture (string textureName)
	{
			foreach (AssetBundle bundle in GameDirector.instance.networkManager.contentManager.mapBundles)
			{
				if(bundle != null)
				{
				Debug.Log("Searching in " + bundle.name + " : " + bundle);
				if (bundle.Contains(textureName))
				{
					Debug.Log("Found " + textureName + "  ");
					return bundle;
				}
				}
			}
		return null;
	}

	/// <summary>
	/// Unloads every loaded Texture2D whose name is queued, then asks Unity to unload unused assets
	/// and runs a garbage collection. The queue is cleared only when at least one texture matched,
	/// so names with no match wait for a later call.
	/// </summary>
	public void TexturesForcedUnloading ()
	{
		bool debug = false;

		Texture2D[] arrayTex = Resources.FindObjectsOfTypeAll(typeof(Texture2D)) as Texture2D[];
		if (arrayTex != null)
		{
			List<Texture2D> bufferTexturesToDestroyList = new List<Texture2D>();
			foreach (Texture2D tex in arrayTex)
			{
				if (tex != null && texturesNamesToUnloading_.Contains(tex.name))
				{
					bufferTexturesToDestroyList.Add(tex);
				}
			}

			if (bufferTexturesToDestroyList.Count > 0)
			{
				for (int i = 0; i < bufferTexturesToDestroyList.Count; i++)
				{
					if (bufferTexturesToDestroyList[i] == null)
					{
						continue;
					}
					if (debug && GameDirector.instance.gameConstants.DEBUG)
					{
						Debug.Log(string.Format("Try to unload <Texture2D> '{0}' (as is)", bufferTexturesToDestroyList[i].name));
					}
					Resources.UnloadAsset(bufferTexturesToDestroyList[i]);
					bufferTexturesToDestroyList[i] = null;
				}
				texturesNamesToUnloading_.Clear();
			}
		}
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}
}
