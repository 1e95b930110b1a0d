using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Unity's part for the boot scene: creates the scene's objects with their real components and
/// the objects their inspector fields point at, as the scene holds them.
/// </summary>
public class BootScene
{
	public const string Name = "Splash";
	public static readonly string[] SceneNames = { Name, "Map", "Game", "Cutscenes", "IntermediateScene", "MainMenu", "MetaScene" };

	public GameDirector director;
	public SplashController splash;
	public NetworkManager network;
	public GameObject playButton;
	public GameObject progressBar;
	public GameObject connectButton;
	public MapScenePrefabs prefabs;

	public static BootScene Build()
	{
		EngineHost.SceneNames = SceneNames;
		EngineHost.LoadedLevelName = Name;
		BootScene scene = new BootScene();

		GameObject networkObject = new GameObject("NetworkManager");
		scene.network = networkObject.AddComponent<NetworkManager>();
		networkObject.AddComponent<MetaManager>();
		networkObject.AddComponent<ContentManager>();
		// The store link: tells the store the product ids and verifies paid purchases through NetworkManager.
		networkObject.AddComponent<KCStoreKitHandler>();

		new GameObject("Parse").AddComponent<CustomParseInitializeBehaviour>();

		SoundFxManager sound = new GameObject("SoundFxManager").AddComponent<SoundFxManager>();
		sound.SoundObject = Prefab("SoundObject");
		sound.SoundObject.AddComponent<AudioSource>();
		AssignClips(sound);

		GenericPopupController popups = new GameObject("GenericPopupController").AddComponent<GenericPopupController>();
		popups.popupPrefab = PopupPrefab();

		GameObject progress = new GameObject("Progress Bar");
		progress.AddComponent<UISlider>();
		scene.progressBar = progress;
		scene.playButton = new GameObject("Play");
		scene.playButton.SetActive(false);
		scene.connectButton = new GameObject("Connect");
		// The settings button (SplashController.onSettingsClick) opens MapScenePrefabs' SettingsPopup.
		scene.prefabs = new GameObject("MapScenePrefabs").AddComponent<MapScenePrefabs>();

		GameObject directorObject = new GameObject("GameDirector");
		directorObject.SetActive(false);
		scene.director = directorObject.AddComponent<GameDirector>();
		scene.splash = directorObject.AddComponent<SplashController>();
		directorObject.AddComponent<FacebookController>();
		// The move simulator whose waves rank the heroes (MetaManager.GetScoresForEnemies); its enemy id slots stay
		// empty (0) until a fight sets them.
		scene.director.metaSceneScript = directorObject.AddComponent<MetaSceneScript>();
		scene.director.metaSceneScript.wave1EnemyIds = new float[3];
		scene.director.metaSceneScript.wave2EnemyIds = new float[3];
		scene.director.metaSceneScript.wave3EnemyIds = new float[3];
		scene.director.networkManager = scene.network;
		scene.director.localNotificationsController = new GameObject("LocalNotificationsController").AddComponent<LocalNotificationsController>();
		scene.director.apsalarEvents = new GameObject("ApsalarGameEvents").AddComponent<ApsalarGameEvents>();
		scene.director.LoadingScreen = Prefab("LoadingScreen");
		Child(scene.director.LoadingScreen, "Logo");
		scene.director.managerPrefabs = new GameObject[] {
			Prefab("SingleplayManager", typeof(SingleplayManager), typeof(CombatManager)),
			Prefab("MultiplayManager", typeof(MultiplayManager), typeof(CombatManager)),
			Prefab("TrainingManager", typeof(TrainingManager), typeof(CombatManagerTraining))
		};
		foreach(GameObject manager in scene.director.managerPrefabs)
		{
			manager.GetComponent<GameManager>().combatManager = manager.GetComponent<CombatManager>();
		}
		scene.splash.button = scene.playButton;
		scene.splash.progressBar = progress;
		scene.splash.connect = scene.connectButton;
		directorObject.SetActive(true);
		return scene;
	}

	/// <summary>
	/// The "GenericPopUp" prefab: the view with its labels, buttons and icons, and its dark overlay.
	/// </summary>
	static GameObject PopupPrefab()
	{
		GameObject popup = Prefab("GenericPopUp");
		GenericPopupViewController view = popup.AddComponent<GenericPopupViewController>();
		view._popupTitle = Child(popup, "Title").AddComponent<UILabel>();
		view._popupMessage = Child(popup, "Message").AddComponent<UILabel>();
		view._okBtn = Child(popup, "OkButton");
		view._okBtnText = Child(view._okBtn, "Label").AddComponent<UILabel>();
		view._cancelBtn = Child(popup, "CancelButton");
		view._cancelBtnText = Child(view._cancelBtn, "Label").AddComponent<UILabel>();
		view._closeBtn = Child(popup, "CloseButton");
		view._errorIcon = Child(popup, "ErrorIcon");
		view._messageIcon = Child(popup, "MessageIcon");
		view._tutorialIcon = Child(popup, "TutorialIcon");
		// The Map pulls the overlay in front of its clouds and chests when it asks to replay the training.
		Child(Child(popup, "TransparentOverlay"), "transparentBlackOverlay");
		view._cancelBtn.SetActive(false);
		view._errorIcon.SetActive(false);
		view._messageIcon.SetActive(false);
		view._tutorialIcon.SetActive(false);
		return popup;
	}

	public static GameObject Prefab(string name, params Type[] components)
	{
		GameObject prefab = EngineHost.CreatePrefab(name);
		foreach(Type type in components)
		{
			prefab.AddComponent(type);
		}
		return prefab;
	}

	public static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}

	/// <summary>
	/// The clips the inspector holds: one per AudioClip field, one per hero in the arrays (four per hero in heroHurt).
	/// </summary>
	static void AssignClips(SoundFxManager sound)
	{
		foreach(FieldInfo field in typeof(SoundFxManager).GetFields())
		{
			if(field.FieldType == typeof(AudioClip))
			{
				field.SetValue(sound, new AudioClip { name = field.Name });
			}
			else if(field.FieldType == typeof(AudioClip[]))
			{
				AudioClip[] clips = new AudioClip[field.Name == "heroHurt" ? 12 : 3];
				for(int i = 0; i < clips.Length; i++)
				{
					clips[i] = new AudioClip { name = field.Name + i };
				}
				field.SetValue(sound, clips);
			}
		}
	}
}
