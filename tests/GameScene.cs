using System.Reflection;
using UnityEngine;

/// <summary>
/// Unity's part for the Game scene: its objects as the scene holds them, built beside the boot
/// objects that persist. Load starts a fight (or set EngineHost.SceneBuilder = GameScene.Build
/// before loading "Game"); it also builds the IntermediateScene that GameDirector.LoadLevel goes
/// through from Game.
/// </summary>
public class GameScene
{
	public static GameScene Last;

	public GameObject attach;
	public GameScenePrefabs prefabs;
	public GameObject enemies;
	public GameObject top;
	public GameObject wavesUI;
	public GameObject uiRoot;
	public GameObject panelGameUI;
	public GameObject panelLose;
	public GameObject panelSkip;
	public GameObject master;
	public GameTouchHandler touch;
	public GameObject board;

	public GameManager Manager { get { return GameDirector.instance.GetManager(); } }
	public CombatManager Combat { get { return GameDirector.instance.GetManager().combatManager; } }

	/// <summary>
	/// After a real launch and setUp of the player's data (levels unlocked: level), loads the Game
	/// scene for a fight on level with the knight (hero 1) unless setUp picks another hero, Single
	/// unless mode says otherwise; the scene is built, not yet started.
	/// </summary>
	public static GameScene Load(int level, System.Action<UserModel> setUp = null, PlayingMode mode = PlayingMode.Single)
	{
		Host.Launch();
		GameDirector.instance.userModel.SetLevelsUnlocked(level);
		GameDirector.instance.currentHero = 1;
		if(setUp != null)
		{
			setUp(GameDirector.instance.userModel);
		}
		GameDirector.instance.currentLevel = level;
		GameDirector.instance.playingMode = mode;
		EngineHost.SceneBuilder = Build;
		Application.LoadLevel("Game");
		EngineHost.Frame();
		return Last;
	}

	public static void Build(string name)
	{
		if(name == "Game")
		{
			Last = BuildGame();
		}
		else if(name == "IntermediateScene")
		{
			new GameObject("IntermediateScene").AddComponent<IntermediateSceneScript>();
		}
	}

	/// <summary>
	/// In scene order: what the manager's Awake finds ("Enemies", "HeroPosition", the prefab
	/// registry), the AttachManager object, then the scenery, the UI and the board, whose scripts
	/// start after the fight is loaded.
	/// </summary>
	public static GameScene BuildGame()
	{
		GameScene scene = new GameScene();
		GameObject mainCamera = new GameObject("Main Camera");
		mainCamera.tag = "MainCamera";
		mainCamera.AddComponent<Camera>();
		mainCamera.transform.position = new Vector3(0, 0, -10);
		new GameObject("LWF Camera").AddComponent<Camera>();
		scene.prefabs = new GameObject("GameScenePrefabs").AddComponent<GameScenePrefabs>();
		FillPrefabs(scene.prefabs);
		// The lives screen opens the Map's shop and Facebook screens from here too.
		MapScenePrefabs mapPrefabs = new GameObject("MapScenePrefabs").AddComponent<MapScenePrefabs>();
		LivesScreens.Build(mapPrefabs);
		mapPrefabs.ShopPopup = ShopScreens.ShopPopup();
		// "Enemies" and "Top" stand where the cut scenes' skips put them less the walk-in (2.5 in
		// Single; 8 in Training, whose enemies start 5 further), so the enemies end on their slots.
		scene.enemies = new GameObject("Enemies");
		scene.enemies.transform.position = new Vector3(6.608f, 1.87f, -11.5775f);
		new GameObject("HeroPosition").transform.position = new Vector3(-1.458714f, 2.07f, -10f);
		GameObject frame = new GameObject("Frame");
		scene.top = BootScene.Child(BootScene.Child(frame, "Background"), "Top");
		scene.top.transform.position = new Vector3(8.71f, 3.77f, -10.5f);

		scene.attach = new GameObject("AttachManager");
		scene.attach.AddComponent<GameButtonEvents>();
		scene.attach.AddComponent<AttachManager>();

		scene.wavesUI = new GameObject("WavesUI");
		scene.wavesUI.AddComponent<WaveUIAnimations>();
		foreach(string part in new[] { "WaveHero", "WaveHeroPlatform", "2Waves1", "2Waves2", "3Waves1", "3Waves2", "3Waves3" })
		{
			BootScene.Child(scene.wavesUI, part);
		}
		BuildUI(scene);
		GameObject loading = new GameObject("LoadingScreen");
		BootScene.Child(loading, "Logo");
		scene.touch = new GameObject("GameTouchHandler").AddComponent<GameTouchHandler>();
		BuildBoard(scene);
		return scene;
	}

	/// <summary>
	/// "UI Root (2D)/Camera": the game panel with the enemy and hero health bars, the lose and skip
	/// panels, and the tutorial master (its dialog and the collider that takes taps), hidden.
	/// </summary>
	static void BuildUI(GameScene scene)
	{
		scene.uiRoot = new GameObject("UI Root (2D)");
		scene.uiRoot.AddComponent<GameUIAnimations>();
		GameObject camera = BootScene.Child(scene.uiRoot, "Camera");
		camera.AddComponent<Camera>();
		scene.panelGameUI = BootScene.Child(camera, "PanelGameUI");
		HealthBar(BootScene.Child(scene.panelGameUI, "EnemyHealthbar"), "EnemyProgress", "EnemyHealthLabel");
		HealthBar(BootScene.Child(scene.panelGameUI, "HeroHealthbar"), "HeroProgress", "HeroHealthLabel");
		BootScene.Child(scene.panelGameUI, "BossFight").SetActive(false);
		scene.panelLose = BootScene.Child(camera, "PanelLose");
		scene.panelLose.SetActive(false);
		scene.panelSkip = BootScene.Child(camera, "PanelSkip");
		scene.master = BootScene.Child(camera, "Master");
		scene.master.SetActive(false);
		GameObject dialog = BootScene.Child(scene.master, "Dialog");
		BootScene.Child(dialog, "Label").AddComponent<UILabel>();
		foreach(string part in new[] { "Callout", "Avatar", "OkTutorial", "OkArmory" })
		{
			BootScene.Child(dialog, part);
		}
		BootScene.Child(BootScene.Child(dialog, "Scroll"), "Ribbon");
		dialog.AddComponent<IntroTutorialDialog>();
		// The tutorial is shown over the board: its collider stands in front of the greyout's.
		GameObject tutorialCollider = BootScene.Child(scene.master, "TutorialCollider");
		tutorialCollider.transform.position = new Vector3(0f, 0f, -9.95f);
		tutorialCollider.AddComponent<BoxCollider2D>();
	}

	/// <summary>
	/// A bar as KeepHealthBarUpdated reads it: the slider named barName (thumb, foreground with the
	/// thumb's start and end) and its label beside it.
	/// </summary>
	public static GameObject HealthBar(GameObject parent, string barName, string labelName)
	{
		GameObject bar = BootScene.Child(parent, barName);
		bar.AddComponent<UISlider>().value = 1f;
		BootScene.Child(bar, "Thumb").AddComponent<UISprite>();
		GameObject foreground = BootScene.Child(bar, "Foreground");
		foreground.AddComponent<UISprite>();
		BootScene.Child(foreground, "ThumbStartPos");
		BootScene.Child(foreground, "ThumbEndPos").transform.localPosition = new Vector3(4f, 0f, 0f);
		BootScene.Child(parent, labelName).AddComponent<UILabel>();
		bar.AddComponent<KeepHealthBarUpdated>();
		return bar;
	}

	/// <summary>
	/// Every prefab field gets a plain prefab of its name (arrays three), every sprite a sprite and
	/// every font a font; the prefabs the fight uses get the parts and components their users
	/// read.
	/// </summary>
	static void FillPrefabs(GameScenePrefabs prefabs)
	{
		foreach(FieldInfo field in typeof(GameScenePrefabs).GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if(field.FieldType == typeof(GameObject))
			{
				field.SetValue(prefabs, BootScene.Prefab(field.Name));
			}
			else if(field.FieldType == typeof(GameObject[]))
			{
				field.SetValue(prefabs, new GameObject[] { BootScene.Prefab(field.Name + 0), BootScene.Prefab(field.Name + 1), BootScene.Prefab(field.Name + 2) });
			}
			else if(field.FieldType == typeof(Sprite))
			{
				field.SetValue(prefabs, new Sprite { name = field.Name });
			}
			else if(field.FieldType == typeof(Sprite[]))
			{
				field.SetValue(prefabs, new Sprite[] { new Sprite(), new Sprite(), new Sprite() });
			}
			else if(field.FieldType == typeof(UIFont))
			{
				field.SetValue(prefabs, BootScene.Prefab(field.Name, typeof(UIFont)).GetComponent<UIFont>());
			}
		}
		prefabs.transparentOverlay = BootScene.Prefab("TransparentOverlay", typeof(OverlayAlphaAnimation));
		BootScene.Child(prefabs.transparentOverlay, "Sprite").AddComponent<SpriteRenderer>();
		// The greyout's collider lies over the board (the overlay stands at GREYOUT_COLLIDER_POS).
		BoxCollider2D greyout = prefabs.transparentOverlay.AddComponent<BoxCollider2D>();
		greyout.center = new Vector2(-0.22f, -5.8f);
		greyout.size = new Vector2(6f, 7f);
		prefabs.enemyStats = InfoPopup("CharacterInfoPopUp", typeof(PopUpController));
		prefabs.HeroInfoPopup = InfoPopup("HeroInfoPopUp", typeof(HeroPopUpController));

		Lightning(prefabs.MageChainLightning, typeof(ChainLightning));
		Lightning(prefabs.MageMegaLightning, typeof(MegaLightning));
		prefabs.Hero = BootScene.Prefab("Hero", typeof(Hero));
		// The hero's LWF holder takes taps as the enemies' do; a double tap there shows its stats.
		BootScene.Child(prefabs.Hero, "knight1").AddComponent<BoxCollider2D>();
		prefabs.Enemy = EnemyPrefab("Enemy", typeof(Enemy));
		prefabs.EnemyTraining = EnemyPrefab("EnemyTraining", typeof(EnemyTraining));
		prefabs.arrow.AddComponent<SpriteRenderer>();
		prefabs.thunderClouds.AddComponent<SpriteRenderer>();
		prefabs.MissText.AddComponent<SpriteRenderer>();
		prefabs.colliderObstructor.AddComponent<MeshRenderer>();
		prefabs.waveEnemyIcon.AddComponent<UISprite>();
		prefabs.earthquake.AddComponent<EarthquakeSpell>();
		prefabs.PowerUpUI.AddComponent<PowerUpController>();
		BootScene.Child(prefabs.PowerupText, "ScoreBlue").AddComponent<UILabel>();
		GameObject helpText = BootScene.Child(prefabs.PowerupHelpText, "HelpText");
		helpText.AddComponent<UILabel>();
		helpText.AddComponent<PowerupHelpTextController>();
		SerpentsSpitController serpent = prefabs.serpentsSpit.AddComponent<SerpentsSpitController>();
		serpent.serpent = BootScene.Child(prefabs.serpentsSpit, "Serpent");
		serpent.spitStartObject = BootScene.Child(prefabs.serpentsSpit, "SpitStart");
		serpent.spitPrefab = BootScene.Prefab("Spit");
		ZzzAnimation zzz = prefabs.zzzAnimation.AddComponent<ZzzAnimation>();
		zzz.Zzz1 = BootScene.Child(prefabs.zzzAnimation, "Zzz1");
		zzz.Zzz2 = BootScene.Child(prefabs.zzzAnimation, "Zzz2");
		zzz.Zzz3 = BootScene.Child(prefabs.zzzAnimation, "Zzz3");
		// Three tiles, as many as a background bundle holds.
		for(int i = 0; i < 3; i++)
		{
			BootScene.Child(prefabs.darkForestPrefab, "Tile" + i).AddComponent<SpriteRenderer>();
		}
		// The lose screen is found by its clone's name, "LosePopUp(Clone)".
		prefabs.LosePopup = BootScene.Prefab("LosePopUp");
		prefabs.WinPopUp = WinPopup();
		prefabs.RevivePopup = RevivePopup();
		prefabs.ShopPopup = ShopPopup();
		prefabs.AddLivesScreen = LivesScreens.AddLivesScreen();
		prefabs.TrainingWinPopup.AddComponent<TrainingWinController>().MainObject = prefabs.TrainingWinPopup;
	}

	/// <summary>
	/// The mage's chain or mega lightning: its beams and hurt effects, each of these with its
	/// after-smoke.
	/// </summary>
	static void Lightning(GameObject prefab, System.Type effect)
	{
		Component lightning = prefab.AddComponent(effect);
		foreach(FieldInfo field in effect.GetFields())
		{
			if(field.FieldType == typeof(GameObject) && field.Name != "callbackTarget")
			{
				GameObject part = BootScene.Child(prefab, field.Name);
				BootScene.Child(part, "afterSmoke");
				field.SetValue(lightning, part);
			}
		}
	}

	static GameObject InfoPopup(string name, System.Type controller)
	{
		GameObject popup = BootScene.Prefab(name);
		GameObject animation = BootScene.Child(popup, "Animation-CharcterInfoPopUp");
		Component view = animation.AddComponent(controller);
		foreach(FieldInfo field in controller.GetFields())
		{
			if(typeof(Component).IsAssignableFrom(field.FieldType))
			{
				field.SetValue(view, BootScene.Child(animation, field.Name).AddComponent(field.FieldType));
			}
			else if(field.FieldType == typeof(GameObject))
			{
				field.SetValue(view, BootScene.Child(animation, field.Name));
			}
		}
		// The popup's own button, whose Close squashes the popup and hides it.
		MapScene.Button(animation, "CloseButton", animation, "Close");
		PopUpController enemyView = view as PopUpController;
		if(enemyView != null)
		{
			enemyView.SpriteEnemy.AddComponent<UITexture>();
			UIAtlas atlas = BootScene.Prefab("Atlas", typeof(UIAtlas)).GetComponent<UIAtlas>();
			foreach(string sprite in new[] { "s0", "s1", "s2" })
			{
				atlas.spriteList.Add(new UISpriteData { name = sprite });
			}
			enemyView.SpriteWeakagainst.AddComponent<UISprite>().atlas = atlas;
		}
		return popup;
	}

	/// <summary>
	/// An enemy: the LWF holder "knight1" and the health bar ("Slider" with its "HealthText")
	/// two levels under the Enemy.
	/// </summary>
	static GameObject EnemyPrefab(string name, System.Type enemy)
	{
		GameObject prefab = BootScene.Prefab(name, enemy);
		// The LWF holder takes the taps: GameTouchHandler hands it on and CombatManager reads its parent.
		BootScene.Child(prefab, "knight1").AddComponent<BoxCollider2D>();
		HealthBar(BootScene.Child(prefab, "HealthBar"), "Slider", "HealthText");
		return prefab;
	}

	static GameObject WinPopup()
	{
		GameObject popup = BootScene.Prefab("WinPopUp");
		GameObject animation = BootScene.Child(popup, "PopupAnimation");
		WinController win = animation.AddComponent<WinController>();
		foreach(FieldInfo field in typeof(WinController).GetFields())
		{
			if(typeof(Component).IsAssignableFrom(field.FieldType))
			{
				GameObject part = BootScene.Child(animation, field.Name);
				if(field.FieldType == typeof(UIButton))
				{
					BootScene.Child(part, "Label").AddComponent<UILabel>();
				}
				field.SetValue(win, part.AddComponent(field.FieldType));
			}
		}
		win.PopupAnimation = animation;
		win.Popup = popup;
		win.EndingAnimation = BootScene.Child(animation, "EndingAnimation");
		win.EndingAnimation.SetActive(false);
		return popup;
	}

	static GameObject RevivePopup()
	{
		GameObject popup = BootScene.Prefab("RevivePopup");
		GameObject parent = BootScene.Child(popup, "Animation");
		RevivePopUpController revive = parent.AddComponent<RevivePopUpController>();
		revive.Crystals = BootScene.Child(parent, "Crystals").AddComponent<UILabel>();
		revive.ReviveAmount = BootScene.Child(parent, "ReviveAmount").AddComponent<UILabel>();
		revive.FillValue = BootScene.Child(parent, "FillValue").AddComponent<UISprite>();
		revive.Dialer = BootScene.Child(parent, "Dialer");
		revive.ParentObject = parent;
		revive.RevivePopUp = popup;
		return popup;
	}

	/// <summary>
	/// The shop as the revive flow opens it: ShopController on its child "ShopController", the
	/// crystal and coin lists under their draggable cameras (crystal cells), the tab buttons and
	/// the animation.
	/// </summary>
	static GameObject ShopPopup()
	{
		GameObject popup = BootScene.Prefab("ShopPopup");
		GameObject holder = BootScene.Child(popup, "ShopController");
		ShopController shop = holder.AddComponent<ShopController>();
		shop.ParentObject = holder;
		shop.CoinsButton = BootScene.Child(holder, "CoinsButton");
		shop.CoinsButton.AddComponent<UIButton>();
		shop.CrystalsButton = BootScene.Child(holder, "CrystalsButton");
		shop.CrystalsButton.AddComponent<UIButton>();
		shop.AnimationObj = BootScene.Child(holder, "Animation");
		shop.AnimationObj.AddComponent<Animation>();
		shop.ShopAnimation = shop.AnimationObj;
		shop.CrystalCamera = BootScene.Child(holder, "CrystalCamera");
		shop.CrystalCamera.AddComponent<Camera>();
		shop.dragCameraCrystal = shop.CrystalCamera.AddComponent<UIDraggableCamera>();
		shop.CoinCamera = BootScene.Child(holder, "CoinCamera");
		shop.CoinCamera.AddComponent<Camera>();
		shop.dragCameraCoin = shop.CoinCamera.AddComponent<UIDraggableCamera>();
		shop.ShopCrystal = shop.CrystalOffset = BootScene.Child(shop.CrystalCamera, "CrystalOffset");
		shop.ShopCoin = shop.CoinOffset = BootScene.Child(shop.CoinCamera, "CoinOffset");
		shop.CrystalOffset.AddComponent<UITable>();
		GameObject cell = BootScene.Prefab("CellCrystal", typeof(UIDragCamera));
		cell.AddComponent<CellCrystal>().CrystalAmount = BootScene.Child(cell, "CrystalAmount").AddComponent<UILabel>();
		shop.CrystalOffset.AddComponent<ShopListViewController>()._cellPrefab = cell;
		return popup;
	}

	/// <summary>
	/// The board's objects: the hosts of BoardOperations (with its DifficultyManager, PegDestroyer
	/// and BlockersManager) and ColumnsManager, six columns a gap apart under it, LevelStructure with
	/// six ColumnStructures of seven rows, SwapTwoObject with SwapSpecialObjects, "ScoreTip", and
	/// the peg prefabs: six colours, each name with its colour digit at character 15 and its
	/// sprite named by it, as PegDestroyer and BlockersManager read them.
	/// </summary>
	static void BuildBoard(GameScene scene)
	{
		scene.board = new GameObject("Board");
		scene.board.transform.position = new Vector3(0f, 1f, 0f);
		BoardOperations operations = scene.board.AddComponent<BoardOperations>();
		operations.difficultyManager = scene.board.AddComponent<DifficultyManager>();
		operations.pegDestroyer = scene.board.AddComponent<PegDestroyer>();
		operations.blockersManager = scene.board.AddComponent<BlockersManager>();
		ColumnsManager columns = scene.board.AddComponent<ColumnsManager>();
		columns.gameColumns = new ColumnScript[6];
		GameObject structure = new GameObject("LevelStructure");
		for(int i = 0; i < 6; i++)
		{
			columns.gameColumns[i] = BootScene.Child(scene.board, "Column" + i).AddComponent<ColumnScript>();
			columns.gameColumns[i].columnIndex = i;
			columns.gameColumns[i].transform.localPosition = new Vector3(i - 2.5f, 0f, 0f);
			// Hidden until GameManager.DisplayColumns shows the board after the cut scene.
			columns.gameColumns[i].gameObject.SetActive(false);
			BootScene.Child(structure, "ColumnStructure" + i).AddComponent<ColumnStructure>().itemAvailability = new int[7];
		}
		structure.AddComponent<LevelStructure>().numberOfRows = 7;
		GameObject swap = new GameObject("SwapTwoObject");
		swap.AddComponent<SwapTwoObject>();
		swap.AddComponent<SwapSpecialObjects>();
		new GameObject("ScoreTip").transform.position = new Vector3(-2.4f, 4.44f, -11.25f);

		GameScenePrefabs prefabs = scene.prefabs;
		prefabs.playingObjectPrefabs = Pegs("PlayingObject");
		prefabs.horizontalPrefabs = Pegs("HorizontalPeg");
		prefabs.verticalPrefabs = Pegs("VerticalPeg");
		prefabs.blastPrefabs = Pegs("BlastPeg");
		prefabs.universalPlayingObjectPrefab = Pegs("UniversalPeg")[0];
		prefabs.playingObjectSprites = Sprites();
		prefabs.disabledSprites = Sprites();
		prefabs.hauntedSprites = Sprites();
		prefabs.thugSprites = Sprites();
		prefabs.pegExplosion = Prefabs("PegExplosion");
		prefabs.blastPegExplosion = Prefabs("BlastPegExplosion");
		prefabs.linePegExplosion = Prefabs("LinePegExplosion");
		prefabs.scoreFont = Prefabs("ScoreFont");
		foreach(GameObject font in prefabs.scoreFont)
		{
			BootScene.Child(font, "Label").AddComponent<UILabel>();
		}
		// The arrows fly along the world axes (their sprites are turned to face the way).
		SM_MoveThisCS arrow = prefabs.lineDestroyerArrow.AddComponent<SM_MoveThisCS>();
		arrow.local = false;
		arrow.translationSpeedY = 0f;
		prefabs.pegMovesLeft = BootScene.Prefab("MovesLeftHaunted");
		BootScene.Child(prefabs.pegMovesLeft, "Label").AddComponent<UILabel>();
	}

	/// <summary>
	/// A peg prefab per colour: "kind___n" (n at character 15) with its collider and its sprite
	/// "n" on the first child.
	/// </summary>
	static GameObject[] Pegs(string kind)
	{
		GameObject[] pegs = Prefabs(kind.PadRight(15, '_'));
		for(int i = 0; i < pegs.Length; i++)
		{
			pegs[i].AddComponent<PlayingObject>();
			pegs[i].AddComponent<BoxCollider2D>();
			BootScene.Child(pegs[i], "Sprite").AddComponent<SpriteRenderer>().sprite = Sprites()[i];
		}
		return pegs;
	}

	static GameObject[] Prefabs(string name)
	{
		GameObject[] prefabs = new GameObject[6];
		for(int i = 0; i < 6; i++)
		{
			prefabs[i] = BootScene.Prefab(name + (i + 1));
		}
		return prefabs;
	}

	static Sprite[] Sprites()
	{
		Sprite[] sprites = new Sprite[6];
		for(int i = 0; i < 6; i++)
		{
			sprites[i] = new Sprite { name = (i + 1).ToString() };
		}
		return sprites;
	}
}
