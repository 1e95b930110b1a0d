using UnityEngine;

/// <summary>
/// Unity's part for the developer scenes: MainMenu (MainMenuController with its name field, Play and
/// Challenge buttons and the level field) and MetaScene (MetaSceneScript with its input panel: three
/// waves of three enemy pop-ups, the level and difficulty fields; the output panel hidden). Set Build
/// as EngineHost.SceneBuilder after a real launch; the Game scene is built by GameScene.Build.
/// </summary>
public static class DevScenes
{
	public static void Build(string name)
	{
		if(name == "MainMenu")
		{
			new GameObject("MainMenu").AddComponent<MainMenuController>();
			new GameObject("NameInput").AddComponent<UIInput>();
			new GameObject("Play");
			new GameObject("Challenge");
			BootScene.Child(new GameObject("LevelInput"), "Input").AddComponent<UIInput>();
		}
		else if(name == "MetaScene")
		{
			MetaSceneScript meta = new GameObject("MetaScene").AddComponent<MetaSceneScript>();
			meta.panelInput = new GameObject("PanelInput");
			for(int wave = 1; wave <= 3; wave++)
			{
				GameObject waveObject = BootScene.Child(meta.panelInput, "Wave" + wave);
				for(int enemy = 1; enemy <= 3; enemy++)
				{
					BootScene.Child(waveObject, "Enemy" + enemy).AddComponent<UIPopupList>().items.AddRange(new[] { "0", "1.1", "2.1", "3.1" });
				}
			}
			BootScene.Child(meta.panelInput, "LevelNumber").AddComponent<UIInput>();
			BootScene.Child(meta.panelInput, "Difficulty").AddComponent<UIInput>();
			meta.panelOutput = new GameObject("PanelOutput");
			meta.panelOutput.SetActive(false);
		}
		else
		{
			GameScene.Build(name);
		}
	}

	/// <summary>
	/// After a real launch, loads the developer scene name and runs its Start.
	/// </summary>
	public static GameObject Open(string name)
	{
		Host.Launch();
		EngineHost.SceneBuilder = Build;
		Application.LoadLevel(name);
		EngineHost.RunFrames(2);
		return GameObject.Find(name);
	}
}
