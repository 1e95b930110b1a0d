using UnityEngine;

/// <summary>
/// Registry of the Map scene's prefabs and sprites, reached through the static instance rather
/// than by searching the scene. The Map-scene twin of GameScenePrefabs.
/// </summary>
public class MapScenePrefabs : MonoBehaviour {

	/// <summary>
	/// Set in Awake and cleared when this object is disabled, so it is null before this object
	/// wakes and after it is disabled or destroyed. The boot scene (SplashController's settings
	/// button) and the Map scene each need one.
	/// </summary>
	public static MapScenePrefabs instance;

	public GameObject ShopPopup;
	public GameObject AddLivesScreen;
	public GameObject AskLivesFacebook;
	public GameObject AcceptLivesFacebook;
	public GameObject SendLivesFacebook;
	public GameObject SettingsPopup;
	public GameObject InventoryScreen;
	public GameObject HeroSelectionScreen;
	public GameObject RecoverPopup;
	public GameObject SendEmailPopup;
	public GameObject WinPopUpExtended;
	public GameObject Hero;

	public GameObject TreasureCrystal;
	public GameObject TreasureBoxSparkle;
	public GameObject TreasureBoxText;
	public Sprite TreasureBoxOpen;
	public Sprite TreasureBoxEmpty;

	void Awake(){
		// If a second copy wakes, it replaces the first.
		instance = this;
	}

	void OnDisable(){
		// Only its own registration is cleared, so a copy that already replaced it stays.
		if(instance == this){
			instance = null;
		}
	}
}
