using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Unity's part for the Map scene and the IntermediateScene that leaving it goes through: builds their objects
/// with their real components, and the prefabs MapScenePrefabs holds, as the scenes hold them. Set Build as
/// EngineHost.SceneBuilder after a real launch; other scenes are left empty.
/// </summary>
public static class MapScene
{
	public static void Build(string scene)
	{
		if(scene == "IntermediateScene")
		{
			new GameObject("IntermediateScene").AddComponent<IntermediateSceneScript>();
		}
		if(scene != "Map")
		{
			return;
		}
		// The cover GameDirector.RemoveLoadingScreen slides away (child 0 is the logo).
		BootScene.Child(new GameObject("LoadingScreen"), "Logo");
		Prefabs(new GameObject("MapScenePrefabs").AddComponent<MapScenePrefabs>());

		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0f, 0f, -10f);
		camera.AddComponent<Camera>().orthographicSize = 5.68f;
		new GameObject("Map");
		new GameObject("LWF Camera").AddComponent<Camera>();
		new GameObject("HeroPosition");

		// The HUD: its own camera beside the crystal counter the chest crystals fly to.
		GameObject ui = new GameObject("UI Root (2D)");
		BootScene.Child(ui, "Camera").AddComponent<Camera>().orthographicSize = 1f;
		BootScene.Child(ui, "Sprite-CrystalBG").transform.localPosition = new Vector3(0.4f, 0.9f, 0f);

		GameObject main = new GameObject("Main");
		main.AddComponent<MapController>();
		MapHUDController hud = main.AddComponent<MapHUDController>();
		hud._activityIndicator = BootScene.Child(ui, "ActivityIndicator");
		hud.pointerButton = Button(ui, "PointerButton", main, "PointerButtonPressed").AddComponent<UIButton>();
		hud.footer = BootScene.Child(ui, "Footer");
		hud.footer.AddComponent<Animation>();
		hud.footer.SetActive(false);
		Wire(hud, ui);
		ShopScreens.HudButtons(ui, main);
		LivesScreens.Hud(ui, main);
		main.AddComponent<MapTouchEventHandler>();
	}

	/// <summary>
	/// Presses the splash's Play (the player has unlocked levels) and runs until the Map shows with its loading
	/// screen gone.
	/// </summary>
	public static MapController Play(BootScene boot)
	{
		EngineHost.SceneBuilder = Build;
		boot.splash.LoadLevel();
		Assert.True(EngineHost.RunUntil(() => EngineHost.LoadedLevelName == "Map" && !GameDirector.instance.LoadingScreenInFront, 300));
		return GameObject.Find("Main").GetComponent<MapController>();
	}

	/// <summary>
	/// The screen point (pixels) over an object, seen by the main camera.
	/// </summary>
	public static Vector2 ScreenPoint(GameObject target)
	{
		Vector3 point = Camera.main.WorldToScreenPoint(target.transform.position);
		return new Vector2(point.x, point.y);
	}

	static void Prefabs(MapScenePrefabs prefabs)
	{
		UIAtlas atlas = BootScene.Prefab("MapAtlas").AddComponent<UIAtlas>();
		foreach(string sprite in new[] { "s0", "s1", "s2" })
		{
			atlas.spriteList.Add(new UISpriteData { name = sprite });
		}
		prefabs.HeroSelectionScreen = HeroSelectionScreen(EnemyCell(atlas));
		prefabs.Hero = BootScene.Prefab("Hero", typeof(Hero));
		BootScene.Child(prefabs.Hero, "knight1");
		LivesScreens.Build(prefabs);
		prefabs.InventoryScreen = ShopScreens.InventoryScreen();
		prefabs.ShopPopup = ShopScreens.ShopPopup();

		prefabs.WinPopUpExtended = BootScene.Prefab("WinPopUpExtended");
		WinExtController win = prefabs.WinPopUpExtended.AddComponent<WinExtController>();
		win.Popup = prefabs.WinPopUpExtended;
		Wire(win, prefabs.WinPopUpExtended);
		Button(prefabs.WinPopUpExtended, "InventoryButton", prefabs.WinPopUpExtended, "InventoryButtonPressed");

		prefabs.TreasureCrystal = BootScene.Prefab("TreasureCrystal", typeof(SpriteRenderer));
		prefabs.TreasureBoxSparkle = BootScene.Prefab("TreasureBoxSparkle");
		prefabs.TreasureBoxText = BootScene.Prefab("TreasureBoxText");
		BootScene.Child(prefabs.TreasureBoxText, "Label").AddComponent<UILabel>();
		// The open chest is as big as the closed one, so it stays where a tap finds it.
		Texture2D chest = Resources.Load("TreasureBox") as Texture2D;
		prefabs.TreasureBoxOpen = Sprite.Create(chest, new Rect(0, 0, chest.width, chest.height), new Vector2(0.5f, 0.5f));
		prefabs.TreasureBoxOpen.name = "TreasureBoxOpen";
		prefabs.TreasureBoxEmpty = new Sprite { name = "TreasureBoxEmpty" };
		SettingsScreens.Add(prefabs);
	}

	/// <summary>
	/// The level's hero selection: the wave list under its draggable camera (the "Offset" object's controller
	/// scrolls it), the three-hero carousel "Animation-Warrior" with its slots tagged hero0..hero2, and the
	/// colliders the swipe and tap gestures pick, in front of the map.
	/// </summary>
	static GameObject HeroSelectionScreen(GameObject cell)
	{
		GameObject screen = BootScene.Prefab("HeroSelectionScreen");
		GameObject open = BootScene.Child(screen, "LevelOpen");
		open.AddComponent<Animation>();
		KCLevelSelectionController level = BootScene.Child(open, "Offset").AddComponent<KCLevelSelectionController>();
		level.MainObject = screen;
		level.levelOpen = open;
		level.AnimationObj = open;
		level.Offset = BootScene.Child(open, "WavesCamera");
		level.Offset.AddComponent<Camera>();
		level.Offset.AddComponent<UIDraggableCamera>();
		level._listViewController = BootScene.Child(level.Offset, "Waves");
		level._listViewController.AddComponent<UITable>();
		level._listViewController.AddComponent<KCListViewController>()._cellPrefab = cell;

		WarriorAnimationController warriors = BootScene.Child(open, "Animation-Warrior").AddComponent<WarriorAnimationController>();
		warriors.Offset = level.gameObject;
		warriors.LeftWarrior = Slot(warriors, "hero0", -3.5f, 0.7f);
		warriors.CenterWarrior = Slot(warriors, "hero1", 0f, 1f);
		warriors.RightWarrior = Slot(warriors, "hero2", 3.5f, 0.7f);
		Wire(warriors, warriors.gameObject);
		level.AnimationController = warriors;
		Wire(level, open);
		Button(open, "FightButton", level.gameObject, "startFight");
		Button(open, "CloseButton", level.gameObject, "close");

		LevelSelectionFingerGesture gestures = open.AddComponent<LevelSelectionFingerGesture>();
		gestures.tapObject = Collider(open, "WavesCollider", -2.5f);
		Collider(open, "AnimationWarriorCollider", 2f);
		return screen;
	}

	/// <summary>
	/// A button as the game wires them: its ButtonListener broadcasts method to target when pressed
	/// (a test presses it with SendMessage("OnPress", true)).
	/// </summary>
	public static GameObject Button(GameObject parent, string name, GameObject target, string method)
	{
		GameObject button = BootScene.Child(parent, name);
		ButtonListener listener = button.AddComponent<ButtonListener>();
		listener.target = button.AddComponent<UISprite>();
		listener.targetScript = target;
		listener.methodName = method;
		return button;
	}

	static GameObject Slot(WarriorAnimationController warriors, string tag, float x, float scale)
	{
		GameObject slot = BootScene.Child(warriors.gameObject, tag);
		slot.tag = tag;
		slot.transform.localPosition = new Vector3(x, 0f, 0f);
		slot.transform.localScale = new Vector3(scale, scale, 1f);
		return slot;
	}

	public static GameObject Collider(GameObject parent, string name, float y)
	{
		GameObject area = BootScene.Child(parent, name);
		area.transform.localPosition = new Vector3(0f, y, -9f);
		area.AddComponent<BoxCollider2D>().size = new Vector2(7f, 3f);
		return area;
	}

	/// <summary>
	/// One wave row: its labels and the one-, two- and three-enemy layouts, hidden until Populate shows one.
	/// </summary>
	static GameObject EnemyCell(UIAtlas atlas)
	{
		GameObject cell = BootScene.Prefab("EnemyCell", typeof(UIDragCamera));
		EnemyCell enemyCell = cell.AddComponent<EnemyCell>();
		enemyCell.OneEnemy = Enemies<OneEnemy>(cell, atlas);
		enemyCell.TwoEnemies = Enemies<TwoEnemies>(cell, atlas);
		enemyCell.ThreeEnemies = Enemies<ThreeEnemies>(cell, atlas);
		Wire(enemyCell, cell).EnemyWaveLabels.SetActive(false);
		return cell;
	}

	static GameObject Enemies<T>(GameObject cell, UIAtlas atlas) where T : Component
	{
		GameObject group = BootScene.Child(cell, typeof(T).Name);
		T layout = group.AddComponent<T>();
		foreach(FieldInfo field in typeof(T).GetFields())
		{
			if(field.FieldType == typeof(GameObject))
			{
				GameObject part = BootScene.Child(group, field.Name);
				if(field.Name.Contains("Image"))
				{
					part.AddComponent<UITexture>();
				}
				else
				{
					part.AddComponent<UISprite>().atlas = atlas;
				}
				field.SetValue(layout, part);
			}
		}
		Wire(layout, group);
		group.SetActive(false);
		return group;
	}

	/// <summary>
	/// Points every inspector field still unset (a GameObject or an NGUI widget) at a new child of parent named
	/// after the field, holding that widget.
	/// </summary>
	public static T Wire<T>(T component, GameObject parent) where T : Component
	{
		foreach(FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
		{
			if(field.GetValue(component) != null)
			{
				continue;
			}
			if(field.FieldType == typeof(GameObject))
			{
				field.SetValue(component, BootScene.Child(parent, field.Name));
			}
			else if(typeof(UIWidget).IsAssignableFrom(field.FieldType) || field.FieldType == typeof(UIButton))
			{
				field.SetValue(component, BootScene.Child(parent, field.Name).AddComponent(field.FieldType));
			}
		}
		return component;
	}
}
