/*
 * Holds one player's saved data: progress, settings, upgrades, lives, coins and crystals, treasure
 * boxes, tutorial flags and experience records. Nearly every setter changes a field and then calls
 * SaveJson. SaveJson bumps Version, serialises the whole model with CreateJsonString, pushes it to
 * the Parse user when online, writes the local file and broadcasts UserModelUpdated to registered
 * GameObjects. PopulateUserModel goes the other way: it reads a JSON object back into the fields
 * and writes only the local file. Defaults and array sizes come from
 * GameDirector.instance.gameConstants, so that singleton must be ready before a model is built or
 * loaded.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UserModel {
	private int LevelsUnlocked;
	private int LevelsUnlockedBeforeFight;
	/// <summary>
	/// One entry per hero, indexed by hero id; both constructors leave these arrays with three
	/// entries.
	/// </summary>
	private int[] EquippedSwordUpgradeID;
	private int[] EquippedArmorUpgradeID;
	/// <summary>
	/// Rows are hero ids and columns are 50 purchase slots. A 0 marks an empty slot, which is how
	/// the Add methods find where to append.
	/// </summary>
	private int[,] PurchasedSwordUpgradeID;
	private int[,] PurchasedArmorUpgradeID;
	/// <summary>
	/// Indexed by the integer value of a TutorialsEnum and sized to TUTORIAL_ENUM_COUNT.
	/// </summary>
	private bool[] tutorialCompleted;
	private bool IsCutScenesPlayed;
	private int LevelsReady;
	private bool IsFbLogin;
	private bool IsSfxActive;
	private bool IsMusicActive;
	private bool IsPushActive;
	private int LivesRemaining;
	private DateTime LastLifeUpdateTime;
	private DateTime LastLevelCompletionTime;
	private int Coins;
	private int Crystals;
	/// <summary>
	/// Parallel with TreasureBoxPositionsY and TreasureBoxPages: index i in all three lists
	/// describes one box, so the lists must grow and shrink together.
	/// </summary>
	private List<float> TreasureBoxPositionsX;
	private List<float> TreasureBoxPositionsY;
	private List<int> TreasureBoxPages;
	private DateTime LastLoadingTime;
	private int TreasureBoxesAvailedPerDay;
	private DateTime TreasureBoxLastAvailTime;
	private List<float> CurrentLevelExperience;
	private List<GameExperienceModel> GameExperience;
	/// <summary>
	/// Incremented by every SaveJson call and written into the JSON, so it grows with each save
	/// rather than marking a data format.
	/// </summary>
	private int Version;
	/// <summary>
	/// GameObjects that receive a UserModelUpdated broadcast after each SaveJson; this list is not
	/// serialised.
	/// </summary>
	private List<GameObject> subscribers;

	/// <summary>
	/// Builds a first-run profile with 250 coins, five lives, and sound, music and push all on. It
	/// equips fixed starting sword and armor IDs per hero and stores each hero's default IDs from
	/// the constants in purchase slot 0. Nothing is saved here. int.Parse throws if a default ID
	/// constant is not a whole number.
	/// </summary>
	public UserModel() {
		this.LevelsUnlocked = 0;
		this.LevelsUnlockedBeforeFight = 0;
		this.IsCutScenesPlayed = false;
		this.Version = 0;
		this.IsFbLogin = false;
		IsSfxActive = true;
        IsMusicActive = true;
        IsPushActive = true;

		this.EquippedSwordUpgradeID = new int[3];
		this.EquippedArmorUpgradeID = new int[3];
		this.EquippedSwordUpgradeID [0] = 1;
		this.EquippedArmorUpgradeID [0] = 51;
		this.EquippedSwordUpgradeID [1] = 101;
		this.EquippedArmorUpgradeID [1] = 151;
		this.EquippedSwordUpgradeID [2] = 201;
		this.EquippedArmorUpgradeID [2] = 251;
		
		this.PurchasedSwordUpgradeID = new int[3, 50];
		this.PurchasedArmorUpgradeID = new int[3, 50];
		this.PurchasedArmorUpgradeID [0, 0] = int.Parse(GameDirector.instance.gameConstants.AGILITY_HERO_DEFAULT_ARMOR_ID);
		this.PurchasedSwordUpgradeID [0, 0] = int.Parse(GameDirector.instance.gameConstants.AGILITY_HERO_DEFAULT_SWORD_ID);
		this.PurchasedArmorUpgradeID [1, 0] = int.Parse(GameDirector.instance.gameConstants.STRENGTH_HERO_DEFAULT_ARMOR_ID);
		this.PurchasedSwordUpgradeID [1, 0] = int.Parse(GameDirector.instance.gameConstants.STRENGTH_HERO_DEFAULT_SWORD_ID);
		this.PurchasedArmorUpgradeID [2, 0] = int.Parse(GameDirector.instance.gameConstants.MAGE_HERO_DEFAULT_ARMOR_ID);
		this.PurchasedSwordUpgradeID [2, 0] = int.Parse(GameDirector.instance.gameConstants.MAGE_HERO_DEFAULT_SWORD_ID);
		
		// All flags start false, one per tutorial.
		this.tutorialCompleted = new bool[GameDirector.instance.gameConstants.TUTORIAL_ENUM_COUNT];
		
		CurrentLevelExperience = new List<float>();
		GameExperience = new List<GameExperienceModel>();
		
		this.LevelsReady = 0;

		this.LivesRemaining = 5;
		// The life regeneration timer and the completion time both start at creation.
		this.LastLifeUpdateTime = DateTime.Now;
		this.LastLevelCompletionTime = DateTime.Now;
		this.Coins = 250;
		this.Crystals = 0;
		subscribers = new List<GameObject>();
		
		this.TreasureBoxPositionsX = new List<float>();
		this.TreasureBoxPages = new List<int>();
		this.TreasureBoxPositionsY = new List<float>();
		this.TreasureBoxesAvailedPerDay = 0;
		this.LastLoadingTime = DateTime.Now;
		// A date far in the past, so the last treasure box claim reads as long ago on a new
		// profile.
		this.TreasureBoxLastAvailTime = new DateTime(1971, 1, 1);
	}

	/// <summary>
	/// Copies scalars and tutorial flags by value. The upgrade arrays, experience lists and
	/// treasure box lists are assigned by reference, so edits through either model show in both.
	/// Assumes u.tutorialCompleted has at least TUTORIAL_ENUM_COUNT entries.
	/// </summary>
	public UserModel(UserModel u) {
		this.LevelsUnlocked = u.LevelsUnlocked;
		this.LevelsUnlockedBeforeFight = u.LevelsUnlockedBeforeFight;
		this.IsCutScenesPlayed = u.IsCutScenesPlayed;
		this.Version = u.Version;
		this.IsFbLogin = u.IsFbLogin;
		this.IsMusicActive = u.IsMusicActive;
		this.IsSfxActive = u.IsSfxActive;
		this.IsPushActive = u.IsPushActive;

		this.EquippedSwordUpgradeID = u.EquippedSwordUpgradeID;
		this.EquippedArmorUpgradeID = u.EquippedArmorUpgradeID;
		this.PurchasedSwordUpgradeID = u.PurchasedSwordUpgradeID;
		this.PurchasedArmorUpgradeID = u.PurchasedArmorUpgradeID;
		this.tutorialCompleted = new bool[GameDirector.instance.gameConstants.TUTORIAL_ENUM_COUNT];
		for (int i = 0; i < GameDirector.instance.gameConstants.TUTORIAL_ENUM_COUNT; i++) {
			this.tutorialCompleted [i] = u.tutorialCompleted [i];
		}
		this.CurrentLevelExperience = u.CurrentLevelExperience;
		this.GameExperience = u.GameExperience;
		
		this.LevelsReady = u.LevelsReady;

		this.LivesRemaining = u.LivesRemaining;
		this.LastLifeUpdateTime = u.LastLifeUpdateTime;
		this.LastLevelCompletionTime = u.LastLevelCompletionTime;
		this.Coins = u.Coins;
		this.Crystals = u.Crystals;
		
		this.TreasureBoxPositionsX = u.TreasureBoxPositionsX;
		this.TreasureBoxPositionsY = u.TreasureBoxPositionsY;
		this.TreasureBoxPages = u.TreasureBoxPages;
		this.LastLoadingTime = u.LastLoadingTime;
		this.TreasureBoxesAvailedPerDay = u.TreasureBoxesAvailedPerDay;
		this.TreasureBoxLastAvailTime = u.TreasureBoxLastAvailTime;
	}

	// LevelsUnlocked
	public void SetLevelsUnlocked(int LevelsUnlocked) {
		// Setters like this one save at once, so each call bumps Version, may start a server save
		// and rewrites the local file.
		this.LevelsUnlocked = LevelsUnlocked;
		SaveJson();
	}
	
	public int GetLevelsUnlocked() {
		return LevelsUnlocked;
	}

	// LevelsUnlockedBeforeFight
	public void  SetLevelsUnlockedBeforeFight(int LevelsUnlockedBeforeFight) {
		this.LevelsUnlockedBeforeFight = LevelsUnlockedBeforeFight;
		SaveJson();
	}
	
	public int GetLevelsUnlockedBeforeFight() {
		return LevelsUnlockedBeforeFight;
	}
	
	// IsCutScenesPlayed
	public void SetIsCutScenesPlayed(bool isCutScenesPlayed) {
		this.IsCutScenesPlayed = isCutScenesPlayed;
		SaveJson();
	}
	
	public bool GetIsCutScenesPlayed() {
		return IsCutScenesPlayed;
	}

	public int GetVersion() {
		return Version;
	}

	public void SetIsFbLogin(bool IsFbLogin) {
		this.IsFbLogin = IsFbLogin;
		SaveJson ();
	}

	public void SetIsSfxActive(bool IsSfxActive) {
		this.IsSfxActive = IsSfxActive;
		SaveJson ();
	}

	public void SetIsMusicActive(bool IsMusicActive) {
		this.IsMusicActive = IsMusicActive;
		SaveJson ();
	}

	public void SetIsPushActive(bool IsPushActive) {
		this.IsPushActive = IsPushActive;
		SaveJson ();
	}

	public bool GetIsSfxActive() {
		return IsSfxActive;
	}

	public bool GetIsMusicActive() {
		return IsMusicActive;
	}

	public bool GetIsPushActive() {
		return IsPushActive;
	}

	public bool GetIsFbLogin() {
		return IsFbLogin;
	}
	
	// PurchasedSwordUpgradeID
	public void SetPurchasedSwordUpgradeID(int[,] PurchasedSwordUpgradeID) {
		this.PurchasedSwordUpgradeID = PurchasedSwordUpgradeID;
		SaveJson();
	}
	
	/// <summary>
	/// Writes the ID into the first zero slot of the hero's row. Duplicates are not checked. When
	/// all 50 slots are filled nothing is stored, yet SaveJson still runs. A heroId outside the row
	/// range throws IndexOutOfRangeException on the first read.
	/// </summary>
	public void AddPurchasedSwordUpgradeID(int _PurchasedSwordUpgradeID, int heroId) {
		for (int i = 0; i < PurchasedSwordUpgradeID.GetLength(1); i++) {
			if (PurchasedSwordUpgradeID [heroId, i] == 0) {
				PurchasedSwordUpgradeID [heroId, i] = _PurchasedSwordUpgradeID;
				break;
			}
		}
		SaveJson();
	}
	
	public int[,] GetPurchasedSwordUpgradeID() {
		// Returns the live array, so edits made through it are not saved until some other call
		// saves.
		return PurchasedSwordUpgradeID;
	}
	
	// PurchasedArmorUpgradeID
	public void SetPurchasedArmorUpgradeID(int[,] PurchasedArmorUpgradeID) {
		this.PurchasedArmorUpgradeID = PurchasedArmorUpgradeID;
		SaveJson();
	}
	
	public void AddSubscribers(GameObject go)
	{
		// Objects are only ever added. Destroyed or inactive ones are skipped when broadcasting,
		// and an object added twice is messaged twice.
		subscribers.Add(go);
	}
	
	/// <summary>
	/// Same first-empty-slot rule as AddPurchasedSwordUpgradeID, applied to the armor grid.
	/// </summary>
	public void AddPurchasedArmorUpgradeID(int _PurchasedArmorUpgradeID, int heroId) {
		for (int i = 0; i < PurchasedArmorUpgradeID.GetLength(1); i++) {
			if (PurchasedArmorUpgradeID [heroId, i] == 0) {
				PurchasedArmorUpgradeID [heroId, i] = _PurchasedArmorUpgradeID;
				break;
			}
		}
		SaveJson();
	}
	
	public int[,] GetPurchasedArmorUpgradeID() {
		return PurchasedArmorUpgradeID;
	}
	
	// EquippedSwordUpgradeID
	public void SetEquippedSwordUpgradeID(int[] EquippedSwordUpgradeID) {
		// Replaces the array reference. CreateJsonString walks both equipped arrays by this
		// array's length, so the armor array must be at least as long.
		this.EquippedSwordUpgradeID = EquippedSwordUpgradeID;
		SaveJson();
	}

	public void SetEquippedSwordUpgradeID(int EquippedSwordUpgradeID, int heroId) {
		// Overwrites the hero's equipped sword without checking that the ID is among that hero's
		// purchases.
		this.EquippedSwordUpgradeID [heroId] = EquippedSwordUpgradeID;
		SaveJson();
	}
	
	public int[] GetEquippedSwordUpgradeID() {
		return EquippedSwordUpgradeID;
	}

	// EquippedArmorUpgradeID
	public void SetEquippedArmorUpgradeID(int[] EquippedArmorUpgradeID) {
		this.EquippedArmorUpgradeID = EquippedArmorUpgradeID;
		SaveJson();
	}

	public void SetEquippedArmorUpgradeID(int EquippedArmorUpgradeID, int heroId) {
		this.EquippedArmorUpgradeID [heroId] = EquippedArmorUpgradeID;
		SaveJson();
	}

	public int[] GetEquippedArmorUpgradeID() {
		return EquippedArmorUpgradeID;
	}
	// LevelsReady
	public void SetLevelsReady(int LevelsReady) {
		this.LevelsReady = LevelsReady;
		SaveJson();
	}

	public int GetLevelsReady() {
		return LevelsReady;
	}
	
	// LivesRemaining
	public void UpdateLivesRemaining(int livesToAdd, bool shouldSetLifeUpdateTime) {

		// Adds or removes lives, clamped to 0..LIFE_REGEN_CAP, and keeps the regeneration timer in
		// LastLifeUpdateTime consistent. It then saves and reschedules local notifications. A zero
		// argument changes nothing but still saves and reschedules.
		GameConstants gc = GameDirector.instance.gameConstants;
		
		// On a gain, reaching the cap restarts the timer at now. Otherwise, when the caller asks,
		// the timer moves forward by one regeneration period per life gained so leftover time
		// carries over. Example: LIFE_REGEN_TIME 600 with the timer at 10:00; adding 2 lives moves
		// it to 10:20.
		if(livesToAdd > 0) {
			this.LivesRemaining = Mathf.Clamp(this.LivesRemaining + livesToAdd, 0, gc.LIFE_REGEN_CAP);
			if(this.LivesRemaining == gc.LIFE_REGEN_CAP) {
				this.SetLastLifeUpdateTime(System.DateTime.Now);
			} else if(shouldSetLifeUpdateTime) {
				this.SetLastLifeUpdateTime(this.GetLastLifeUpdateTime().Add(new TimeSpan(TimeSpan.TicksPerSecond * livesToAdd * gc.LIFE_REGEN_TIME)));
			}
		}

		// On a loss from a full count, the timer starts now, before the count drops. Regeneration
		// is then measured from this first loss rather than from an old timestamp.
		if(livesToAdd < 0) {
			if(this.LivesRemaining == gc.LIFE_REGEN_CAP) {
				this.SetLastLifeUpdateTime(System.DateTime.Now);
			}
			this.LivesRemaining = Mathf.Clamp(this.LivesRemaining + livesToAdd, 0, gc.LIFE_REGEN_CAP);
		}
		
		// SetLastLifeUpdateTime above also saves, so one call can bump Version twice.
		SaveJson();
		
		// Seconds since the current regeneration period began, read through the shared
		// GameDirector user model. This value feeds the notification delays below.
		TimeSpan elapsedSinceTime = System.DateTime.Now.Subtract(GameDirector.instance.userModel.GetLastLifeUpdateTime());
		double elapsedTime = elapsedSinceTime.TotalSeconds;
		
		// At five lives, any pending lives-full notification is withdrawn.
		if(this.LivesRemaining == 5) {
			GameDirector.instance.localNotificationsController.cancelNotification(gc.LIVES_FULL_ID, gc.LIVES_FULL_TEXT);
		}
		
		// With at least one life, the one-life notification is no longer needed and is withdrawn.
		if(this.LivesRemaining > 0) {
			GameDirector.instance.localNotificationsController.cancelNotification(gc.ONE_LIFE_ID, gc.ONE_LIFE_ADDED_TEXT);
		}
		
		// At four lives or fewer, the lives-full notification is replaced. Its delay is the time
		// left in the current period plus 15 seconds, plus one full period for each further
		// missing life. Example: regen 600, cap 5, 2 lives, 100 seconds elapsed gives (600 - 100 +
		// 15) + 600 * (5 - 2 - 1) = 515 + 1200 = 1715 seconds.
		if(this.LivesRemaining <= 4) {
			GameDirector.instance.localNotificationsController.cancelNotification(gc.LIVES_FULL_ID, gc.LIVES_FULL_TEXT);
			GameDirector.instance.localNotificationsController.sendNotification(
				((int)(GameDirector.instance.gameConstants.LIFE_REGEN_TIME - elapsedTime + 15d))
				+ (GameDirector.instance.gameConstants.LIFE_REGEN_TIME * (GameDirector.instance.gameConstants.LIFE_REGEN_CAP - this.LivesRemaining - 1)), 
				gc.LIVES_FULL_ID, gc.LIVES_FULL_TITLE, gc.LIVES_FULL_TEXT);
		}
		
		// With no lives, a one-life notification is scheduled for the end of the current period
		// plus 15 seconds; 600 regen with 100 seconds elapsed gives 515 seconds. It is cancelled
		// first so only one stays pending.
		if(this.LivesRemaining == 0) {
			GameDirector.instance.localNotificationsController.cancelNotification(gc.ONE_LIFE_ID, gc.ONE_LIFE_ADDED_TEXT);
			GameDirector.instance.localNotificationsController.sendNotification((int)(GameDirector.instance.gameConstants.LIFE_REGEN_TIME - elapsedTime + 15d), 
				gc.ONE_LIFE_ID, gc.ONE_LIFE_ADDED_TITLE, gc.ONE_LIFE_ADDED_TEXT);
		}
	}

	public int GetLivesRemaining() {
		return LivesRemaining;
	}

	// LastLifeUpdateTime
	public void SetLastLifeUpdateTime(DateTime LastLifeUpdateTime) {
		this.LastLifeUpdateTime = LastLifeUpdateTime;
		SaveJson();
	}

	public DateTime GetLastLifeUpdateTime() {
		return LastLifeUpdateTime;
	}
	
	// LastLevelCompletionTime
	public void SetLastLevelCompletionTime(DateTime LastLevelCompletionTime) {
		this.LastLevelCompletionTime = LastLevelCompletionTime;
		SaveJson();
	}
	
	public DateTime GetLastLevelCompletionTime() {
		return LastLevelCompletionTime;
	}

	// Coins
	public void SetCoins(int Coins) {
		// Takes the new total, not a delta; no lower bound is applied.
		this.Coins = Coins;
		SaveJson();
	}

	public int GetCoins() {
		return Coins;
	}
	
	// Crystals
	public void AddCrystals(int Crystals) {
		// Adds a delta, which may be negative; nothing keeps the total at or above zero.
		this.Crystals = this.Crystals + Crystals;
		SaveJson();
	}

	public void SetCrystals(int Crystals) {
		this.Crystals = Crystals;
		SaveJson();
	}

	public int GetCrystals() {
		return Crystals;
	}
	
	// TreasureBox_Position
	public void SetTreasureBoxPosition(float X, float Y) {
		// Appends X and Y but not the page, so SetTreasureBoxPage must follow to keep the three
		// lists the same length. Each call saves, so the first save holds the position without its
		// page.
		this.TreasureBoxPositionsX.Add(X);
		this.TreasureBoxPositionsY.Add(Y);
		SaveJson();
	}
	
	public Vector2 GetTreasureBoxPosition(int index) {
		// An index past the end returns (0, 0) instead of throwing; a negative index still throws.
		if (index < this.TreasureBoxPositionsX.Count) {
			return new Vector2(this.TreasureBoxPositionsX [index], this.TreasureBoxPositionsY [index]);
		}
		return new Vector2 (0, 0);
	}
	
	public void RemoveTreasureBox(Vector2 BoxPosition) {
		// This goes through the shared GameDirector instance rather than this object. When no box
		// matches, the lookup returns -1 and nothing is removed.
		int index = GameDirector.instance.userModel.GetTreasureBoxIndexForPosition(BoxPosition);
		if (index >= 0 && index < this.TreasureBoxPositionsX.Count) {
			// All three parallel lists drop the same index to stay aligned. No save follows, so
			// the removal persists only when a later call saves.
			this.TreasureBoxPositionsX.RemoveAt(index);
			this.TreasureBoxPositionsY.RemoveAt(index);
			this.TreasureBoxPages.RemoveAt(index);
			if (GameDirector.instance.gameConstants.DEBUG) {
				Debug.Log ("Treasure Box Removed... New Count = " + this.TreasureBoxPages.Count);
			}
		}
	}
	
	/// <summary>
	/// Returns -1 when no box matches. Positions are compared with exact float equality.
	/// </summary>
	public int GetTreasureBoxIndexForPosition(Vector2 BoxPosition) {
		// Loops by the page count but reads the X and Y lists, so all three lists must be the same
		// length. When two boxes share a position, the first one wins.
		for (int i = 0; i < this.GetCurrentTreasureBoxCount(); i++) {
			if (BoxPosition.x == TreasureBoxPositionsX [i] && BoxPosition.y == TreasureBoxPositionsY [i]) {
				if (GameDirector.instance.gameConstants.DEBUG) {
					Debug.Log ("Treasure Box Found For Position");
				}
				return i;
			}
		}
		if (GameDirector.instance.gameConstants.DEBUG) {
			Debug.Log ("Treasure Box Not Found For Position");
		}
		return -1;
	}

	public List<Vector2> GetTreasureBoxPoisitionsAvailableAtMapPage(int MapPage) {
		// Returns a new list, empty when no box is on that page, in the order the boxes were
		// added.
		List<Vector2> BoxPositions = new List<Vector2>();
		for (int i = 0; i < TreasureBoxPages.Count; i++) {
			if (MapPage == TreasureBoxPages [i]) {
				BoxPositions.Add(new Vector2(this.TreasureBoxPositionsX [i], this.TreasureBoxPositionsY [i]));
			}
		}
		return BoxPositions;
	}

	public void SetTreasureBoxPage(int _TreasureBoxPage) {
		TreasureBoxPages.Add(_TreasureBoxPage);
		SaveJson();
	}

	public int GetTreasureBoxPage(int index) {
		// -999 marks an index past the end; a negative index still throws.
		if (index < TreasureBoxPages.Count) {
			return TreasureBoxPages [index];
		}
		return -999;
	}

	public int GetCurrentTreasureBoxCount() {
		return TreasureBoxPages.Count;
	}

	// LastLoadingTime
	public void SetLastLoadingTime(DateTime _LastLoadingTime) {
		LastLoadingTime = _LastLoadingTime;
		SaveJson();
	}

	public DateTime GetLastLoadingTime() {
		return LastLoadingTime;
	}

	public void SetTreasureBoxesAvailedPerDay(int _TreasureBoxesAvailedPerDay) {
		this.TreasureBoxesAvailedPerDay = _TreasureBoxesAvailedPerDay;
		SaveJson();
	}
	
	public int GetTreasureBoxesAvailedPerDay() {
		return TreasureBoxesAvailedPerDay;
	}
	
	public void SetTreasureBoxLastAvailTime(DateTime _TreasureBoxLastAvailTime) {
		TreasureBoxLastAvailTime = _TreasureBoxLastAvailTime;
		SaveJson();
	}
	
	public DateTime GetTreasureBoxLastAvailTime() {
		return TreasureBoxLastAvailTime;
	}

	// Tutorial
	public void SetTutorialCompleted(TutorialsEnum tutorial) {
		// The enum's integer value is the array index, so it must be below TUTORIAL_ENUM_COUNT.
		tutorialCompleted [(int)tutorial] = true;
		SaveJson();
	}
	
	public void SetTutorialCompletedForTutorialReplay() {
		// Clears only indices 0 through 5 and leaves every later flag as it is.
		for (int i = 0; i < 6; i++) {
			tutorialCompleted [i] = false;
		}
		SaveJson();
	}
	
	public void SetTrainingTutorialsIncompleted() {
		// Each of these reset helpers clears a fixed group of flags and saves once; flags outside
		// the group keep their state.
		tutorialCompleted [(int)TutorialsEnum.Tutorial_Target_Beggar] = false;
		tutorialCompleted [(int)TutorialsEnum.Tutorial_Target_Crystal] = false;
		tutorialCompleted [(int)TutorialsEnum.Tutorial_Cleave_Beggars] = false;
		tutorialCompleted [(int)TutorialsEnum.Tutorial_Target_Child] = false;
		tutorialCompleted [(int)TutorialsEnum.Tutorial_Leap] = false;
		tutorialCompleted [(int)TutorialsEnum.Torch_Lighting] = false;
		SaveJson();
	}

	public void SetMultipleEnemiesTutorialsIncompleted() {
		tutorialCompleted [(int)TutorialsEnum.Level_1_Multiple_Enemies_Swirl] = false;
		tutorialCompleted [(int)TutorialsEnum.Level_1_Multiple_Enemies_Leap] = false;
		SaveJson();
	}

	public void SetLevel1TutorialsIncompleted() {
		tutorialCompleted [(int)TutorialsEnum.Level_1_Woman_And_Truck] = false;
		tutorialCompleted [(int)TutorialsEnum.Level_1_Pistol] = false;
		tutorialCompleted [(int)TutorialsEnum.Level_1_Crystal] = false;
		tutorialCompleted [(int)TutorialsEnum.Level_1_Beggar_And_Bat] = false;
		SaveJson();
	}

	public void SetLevel2TutorialsIncompleted() {
		tutorialCompleted [(int)TutorialsEnum.Level_2_Boss_Tutorial] = false;
		tutorialCompleted [(int)TutorialsEnum.Trap_Door] = false;
		tutorialCompleted [(int)TutorialsEnum.Boss_Stunning] = false;
		SaveJson();
	}
	
	public bool GetTutorialCompleted(TutorialsEnum tutorial) {
		return this.tutorialCompleted [(int)tutorial];
	}

	public void SetCurrentLevelExperience(float LevelExperience) {
		// Appends a sample rather than replacing, and each sample triggers a save.
		CurrentLevelExperience.Add(LevelExperience);
		SaveJson();
	}

	public List<float> GetCurrentLevelExperience() {
		return CurrentLevelExperience;
	}
	
	public void FlushCurrentLevelExperience() {
		// Clears without saving, so the saved file keeps the old samples until the next save.
		CurrentLevelExperience.Clear();
	}
	
	public void SetGameExperience(GameExperienceModel gameExperience) {
		// Appends a record. A null record is accepted here but skipped by CreateJsonString.
		GameExperience.Add(gameExperience);
		SaveJson();
	}

	public List<GameExperienceModel> GetGameExperience() {
		return GameExperience;
	}
	
	public string CreateJsonString() {
		// Every value is written as a string, including numbers, booleans and dates. This is why
		// PopulateUserModel reads .str and parses each one. Booleans become True or False, which
		// bool.Parse accepts.
		JSONObject data = new JSONObject(JSONObject.Type.OBJECT);
		data.AddField("LevelsUnlocked", this.LevelsUnlocked.ToString());
		data.AddField("LevelsUnlockedBeforeFight", this.LevelsUnlockedBeforeFight.ToString());
		data.AddField("Version", this.Version.ToString());
		data.AddField("IsCutScenesPlayed", this.IsCutScenesPlayed.ToString());
		data.AddField("IsFbLogin", this.IsFbLogin.ToString());
		data.AddField("IsMusicActive", this.IsMusicActive.ToString());
		data.AddField("IsSfxActive", this.IsSfxActive.ToString());
		data.AddField("IsPushActive", this.IsPushActive.ToString());

		JSONObject EquippedSwordUpgradeIDJSON = new JSONObject(JSONObject.Type.ARRAY);
		JSONObject EquippedArmorUpgradeIDJSON = new JSONObject(JSONObject.Type.ARRAY);
		// Walks both equipped arrays with the sword array's length, so the armor array must be at
		// least as long.
		for (int i = 0; i < this.EquippedSwordUpgradeID.Length; i++) {
			EquippedSwordUpgradeIDJSON.Add(this.EquippedSwordUpgradeID [i].ToString());
			EquippedArmorUpgradeIDJSON.Add(this.EquippedArmorUpgradeID [i].ToString());
		}
		data.AddField("EquippedSwordUpgradeID", EquippedSwordUpgradeIDJSON);
		data.AddField("EquippedArmorUpgradeID", EquippedArmorUpgradeIDJSON);

		JSONObject PurchasedSwordUpgradeIDJSON = new JSONObject(JSONObject.Type.ARRAY);
		// Writes every slot, zeros included, giving one array of 50 strings per hero row.
		for (int j = 0; j < PurchasedSwordUpgradeID.GetLength(0); j++) {
			JSONObject heroUpgradeIDsJSON = new JSONObject(JSONObject.Type.ARRAY);
			for (int i = 0; i < PurchasedSwordUpgradeID.GetLength(1); i++) {
				heroUpgradeIDsJSON.Add(this.PurchasedSwordUpgradeID [j, i].ToString());
			}
			PurchasedSwordUpgradeIDJSON.Add(heroUpgradeIDsJSON);
		}
		data.AddField("PurchasedSwordUpgradeID", PurchasedSwordUpgradeIDJSON);
		
		JSONObject PurchasedArmorUpgradeIDJSON = new JSONObject(JSONObject.Type.ARRAY);
		for (int j = 0; j < PurchasedArmorUpgradeID.GetLength(0); j++) {
			JSONObject heroUpgradeIDsJSON = new JSONObject(JSONObject.Type.ARRAY);
			for (int i = 0; i < PurchasedArmorUpgradeID.GetLength(1); i++) {
				heroUpgradeIDsJSON.Add(this.PurchasedArmorUpgradeID [j, i].ToString());
			}
			PurchasedArmorUpgradeIDJSON.Add(heroUpgradeIDsJSON);
		}
		data.AddField("PurchasedArmorUpgradeID", PurchasedArmorUpgradeIDJSON);

		data.AddField("LevelsReady", this.LevelsReady.ToString());

		data.AddField("LivesRemaining", this.LivesRemaining.ToString());
		// DateTime.ToString uses the current culture's format, and PopulateUserModel reads it back
		// with DateTime.Parse. A round trip therefore depends on the same culture being in effect
		// on both sides.
		data.AddField("LastLifeUpdateTime", this.LastLifeUpdateTime.ToString());
		data.AddField("LastLevelCompletionTime", this.LastLevelCompletionTime.ToString());
		
		data.AddField("Coins", this.Coins.ToString());
		data.AddField("Crystals", this.Crystals.ToString());

		JSONObject TreasureBoxPositionsXJSON = new JSONObject(JSONObject.Type.ARRAY);
		for (int i = 0; i < TreasureBoxPositionsX.Count; i++) {
			TreasureBoxPositionsXJSON.Add(TreasureBoxPositionsX [i].ToString());
		}
		data.AddField("TreasureBoxPositionsX", TreasureBoxPositionsXJSON);
		JSONObject TreasureBoxPositionsYJSON = new JSONObject(JSONObject.Type.ARRAY);
		for (int i = 0; i < TreasureBoxPositionsY.Count; i++) {
			TreasureBoxPositionsYJSON.Add(TreasureBoxPositionsY [i].ToString());
		}
		data.AddField("TreasureBoxPositionsY", TreasureBoxPositionsYJSON);
		
		JSONObject TreasureBoxPagesJSON = new JSONObject(JSONObject.Type.ARRAY);
		for (int i = 0; i < TreasureBoxPages.Count; i++) {
			TreasureBoxPagesJSON.Add(TreasureBoxPages [i].ToString());
		}
		data.AddField("TreasureBoxPages", TreasureBoxPagesJSON);
		
		data.AddField("LastLoadingTime", LastLoadingTime.ToString());
		data.AddField("TreasureBoxesAvailedPerDay", TreasureBoxesAvailedPerDay.ToString());
		data.AddField("TreasureBoxLastAvailTime", TreasureBoxLastAvailTime.ToString());


		JSONObject TutorialCompletedJSON = new JSONObject(JSONObject.Type.ARRAY);
		// Writes exactly TUTORIAL_ENUM_COUNT flags, matching the array size set in the
		// constructors.
		for (int i = 0; i < GameDirector.instance.gameConstants.TUTORIAL_ENUM_COUNT; i++) {
			TutorialCompletedJSON.Add(this.tutorialCompleted [i].ToString());
		}
		data.AddField("TutorialCompleted", TutorialCompletedJSON);

		JSONObject CurrentLevelExperienceJSON = new JSONObject(JSONObject.Type.ARRAY);
		for (int i = 0; i < this.CurrentLevelExperience.Count; i++) {
			CurrentLevelExperienceJSON.Add(this.CurrentLevelExperience [i].ToString());
		}
		data.AddField("CurrentLevelExperience", CurrentLevelExperienceJSON);
		
		JSONObject GameExperienceJSON = new JSONObject(JSONObject.Type.ARRAY);
		for (int i = 0; i < this.GameExperience.Count; i++) {
			// Null records are skipped, so the saved array can be shorter than GameExperience.
			if (this.GameExperience [i] != null) {
				JSONObject gameExperienceJSONItem = new JSONObject(JSONObject.Type.OBJECT);
				gameExperienceJSONItem.AddField("level", this.GameExperience [i].level.ToString());
				gameExperienceJSONItem.AddField("totalAttempts", this.GameExperience [i].totalAttempts.ToString());
				gameExperienceJSONItem.AddField("meanLevelExperience", this.GameExperience [i].meanLevelExperience.ToString());
				gameExperienceJSONItem.AddField("completionTime", this.GameExperience [i].completionTime.ToString());
				gameExperienceJSONItem.AddField("revivalCount", this.GameExperience [i].revivalCount.ToString());
				GameExperienceJSON.Add(gameExperienceJSONItem);
			}
		}
		data.AddField("GameExperience", GameExperienceJSON);
		
		return data.ToString();
	}
	
	public void SaveJson() {
		// Version rises before serialising, so the written data carries the new number.
		this.Version += 1;
		string path = GameDirector.instance.gameConstants.PERSISTENT_DATA_PATH + "/" + GameDirector.instance.gameConstants.LOCAL_USER_FILENAME;
		string data = CreateJsonString();

		// The server copy is updated only when online with a signed-in Parse user. SaveAsync is
		// started without waiting, so the local write below runs whatever that save's outcome.
		if (GameDirector.instance.networkManager.isConnected && Parse.ParseUser.CurrentUser != null) {
			Debug.Log("Saving to server");
			Parse.ParseUser.CurrentUser["userData"] = data;
			Parse.ParseUser.CurrentUser.SaveAsync();
		}

		Utility.WriteAllText(path, data);

		// Subscribers are told only after the local file write.
		UpdateSubscribers();
	}
	
	public void SaveJsonLocally() {
		// Writes the same JSON to the same file as SaveJson, but leaves Version alone, skips the
		// server and notifies no subscribers.
		string path = GameDirector.instance.gameConstants.PERSISTENT_DATA_PATH + "/" + GameDirector.instance.gameConstants.LOCAL_USER_FILENAME;
		string data = CreateJsonString();
		
		Utility.WriteAllText(path, data);
	}

	private void UpdateSubscribers()
	{
		foreach(GameObject go in subscribers)
		{
			// BroadcastMessage reaches the object and all of its children.
			if (go != null && go.activeSelf)
				go.BroadcastMessage("UserModelUpdated");
		}
	}
	
	public void PopulateUserModel(JSONObject selectedUser) {
		// Loads JSON in the CreateJsonString layout into this model. A missing field keeps its
		// current value; a present field that fails to parse throws. Scalars and fixed arrays are
		// overwritten, but the treasure box and experience lists are appended to. Loading into a
		// model that already holds entries therefore duplicates them.
		if (selectedUser.HasField("LevelsUnlocked")) {
			this.LevelsUnlocked = int.Parse(selectedUser ["LevelsUnlocked"].str);
		} else {
		}
		if (selectedUser.HasField("LevelsUnlockedBeforeFight")) {
			this.LevelsUnlockedBeforeFight = int.Parse(selectedUser ["LevelsUnlockedBeforeFight"].str);
		} else {
		}
		if (selectedUser.HasField("IsCutScenesPlayed")) {
			this.IsCutScenesPlayed = bool.Parse(selectedUser ["IsCutScenesPlayed"].str);
		} else {
		}
		if (selectedUser.HasField("Version")) {
			this.Version = int.Parse(selectedUser ["Version"].str);
		} else {
		}
		if (selectedUser.HasField("IsFbLogin")) {
			this.IsFbLogin = bool.Parse(selectedUser ["IsFbLogin"].str);
		} else {
		}

		if (selectedUser.HasField("IsMusicActive")) {
			this.IsMusicActive = bool.Parse(selectedUser ["IsMusicActive"].str);
		} else {
		}

		if (selectedUser.HasField("IsSfxActive")) {
			this.IsSfxActive = bool.Parse(selectedUser ["IsSfxActive"].str);
		} else {
		}

		if (selectedUser.HasField("IsPushActive")) {
			this.IsPushActive = bool.Parse(selectedUser ["IsPushActive"].str);
		} else {
		}

		if (selectedUser.HasField("EquippedSwordUpgradeID")) {
			List<JSONObject> tempJsonList = selectedUser ["EquippedSwordUpgradeID"].list;
			// Fills by position: a stored list longer than the array throws, and a shorter one
			// leaves the remaining entries unchanged.
			for (int i = 0; i < tempJsonList.Count; i++) {
				this.EquippedSwordUpgradeID [i] = int.Parse(tempJsonList [i].str);
			}
		} else {
		}
		if (selectedUser.HasField("EquippedArmorUpgradeID")) {
			List<JSONObject> tempJsonList = selectedUser ["EquippedArmorUpgradeID"].list;
			for (int i = 0; i < tempJsonList.Count; i++) {
				this.EquippedArmorUpgradeID [i] = int.Parse(tempJsonList [i].str);
			}
		} else {
		}
		if (selectedUser.HasField("PurchasedSwordUpgradeID")) {
			List<JSONObject> tempJsonList = selectedUser ["PurchasedSwordUpgradeID"].list;
			for (int j = 0; j < tempJsonList.Count; j++) {
				List<JSONObject> tempJsonList2 = tempJsonList [j].list;
				for (int i = 0; i < tempJsonList2.Count; i++) {
					// Row j and slot i map straight into the grid, so the stored data must fit its
					// rows and 50 slots.
					this.PurchasedSwordUpgradeID [j, i] = int.Parse(tempJsonList2 [i].str);
				}
			}
		} else {
		}
		if (selectedUser.HasField("PurchasedArmorUpgradeID")) {
			List<JSONObject> tempJsonList = selectedUser ["PurchasedArmorUpgradeID"].list;
			for (int j = 0; j < tempJsonList.Count; j++) {
				List<JSONObject> tempJsonList2 = tempJsonList [j].list;
				for (int i = 0; i < tempJsonList2.Count; i++) {
					this.PurchasedArmorUpgradeID [j, i] = int.Parse(tempJsonList2 [i].str);
				}
			}
		} else {
		}
		if (selectedUser.HasField("LevelsReady")) {
			LevelsReady = int.Parse(selectedUser ["LevelsReady"].str);
		}

		if (selectedUser.HasField("LivesRemaining")) {
			this.LivesRemaining = int.Parse(selectedUser ["LivesRemaining"].str);
		}
		if (selectedUser.HasField("LastLifeUpdateTime")) {
			this.LastLifeUpdateTime = System.DateTime.Parse(selectedUser ["LastLifeUpdateTime"].str);
		}
		if (selectedUser.HasField("LastLevelCompletionTime")) {
			this.LastLevelCompletionTime = System.DateTime.Parse(selectedUser ["LastLevelCompletionTime"].str);
		}
		if (selectedUser.HasField("Coins")) {
			this.Coins = int.Parse(selectedUser ["Coins"].str);
		}
		if (selectedUser.HasField("Crystals")) {
			this.Crystals = int.Parse(selectedUser ["Crystals"].str);
		}
		if (selectedUser.HasField("TreasureBoxPositionsX")) {
			List<JSONObject> tempJsonList = selectedUser ["TreasureBoxPositionsX"].list;
			for (int i = 0; i < tempJsonList.Count; i++) {
				// Appends to the existing list. X, Y and pages are read independently, so the
				// saved lists must have matching lengths for the boxes to line up.
				this.TreasureBoxPositionsX.Add(float.Parse(tempJsonList [i].str));
			}
		} else {
		}
		if (selectedUser.HasField("TreasureBoxPositionsY")) {
			List<JSONObject> tempJsonList = selectedUser ["TreasureBoxPositionsY"].list;
			for (int i = 0; i < tempJsonList.Count; i++) {
				this.TreasureBoxPositionsY.Add(float.Parse(tempJsonList [i].str));
			}
		} else {
		}
		if (selectedUser.HasField("TreasureBoxPages")) {
			List<JSONObject> tempJsonList = selectedUser ["TreasureBoxPages"].list;
			for (int i = 0; i < tempJsonList.Count; i++) {
				this.TreasureBoxPages.Add(int.Parse(tempJsonList [i].str));
			}
		} else {
		}
		if (selectedUser.HasField("LastLoadingTime")) {
			this.LastLoadingTime = System.DateTime.Parse(selectedUser ["LastLoadingTime"].str);
		}
		if (selectedUser.HasField("TreasureBoxesAvailedPerDay")) {
			this.TreasureBoxesAvailedPerDay = int.Parse(selectedUser ["TreasureBoxesAvailedPerDay"].str);
		}
		if (selectedUser.HasField("TreasureBoxLastAvailTime")) {
			this.TreasureBoxLastAvailTime = System.DateTime.Parse(selectedUser ["TreasureBoxLastAvailTime"].str);
		}

		if (selectedUser.HasField("TutorialCompleted")) {
			List<JSONObject> tempJsonList = selectedUser ["TutorialCompleted"].list;
			for (int i = 0; i < tempJsonList.Count; i++) {
				// Stored flags beyond the array length throw; fewer flags leave the remaining ones
				// as they are.
				this.tutorialCompleted [i] = bool.Parse(tempJsonList [i].str);
			}
		} else {
		}
		if (selectedUser.HasField("CurrentLevelExperience")) {
			List<JSONObject> tempJsonList = selectedUser ["CurrentLevelExperience"].list;
			for (int i = 0; i < tempJsonList.Count; i++) {
				this.CurrentLevelExperience.Add(float.Parse(tempJsonList [i].str));
			}
		} else {
		}
		if (selectedUser.HasField("GameExperience")) {
			List<JSONObject> tempList = selectedUser ["GameExperience"].list;
			for (int i = 0; i < tempList.Count; i++) {
				// Each record starts from a fresh GameExperienceModel, so fields missing from a
				// record keep that model's defaults.
				GameExperienceModel gameExperienceModel = new GameExperienceModel();
				JSONObject tempModel = tempList [i];
				if (tempModel.HasField("level")) {
					gameExperienceModel.level = int.Parse(tempList [i].GetField("level").str);
				}
				if (tempModel.HasField("totalAttempts")) {
					gameExperienceModel.totalAttempts = int.Parse(tempList [i].GetField("totalAttempts").str);
				}
				if (tempModel.HasField("meanLevelExperience")) {
					gameExperienceModel.meanLevelExperience = float.Parse(tempList [i].GetField("meanLevelExperience").str);
				}
				if (tempModel.HasField("completionTime")) {
					gameExperienceModel.completionTime = System.DateTime.Parse(tempList [i].GetField("completionTime").str);
				}
				if (tempModel.HasField("revivalCount")) {
					gameExperienceModel.revivalCount = int.Parse(tempList [i].GetField("revivalCount").str);
				}
				GameExperience.Add(gameExperienceModel);
			}
		} else {
		}
		// Writes the merged result to the local file only; Version and the server copy are
		// untouched.
		this.SaveJsonLocally();
	}
}
