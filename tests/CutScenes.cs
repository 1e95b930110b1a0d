using UnityEngine;

/// <summary>
/// Unity's part for the Cutscenes scene: "Intro Main" with its controller, the four cut scenes and
/// their callouts (each an Animator whose clips call CutSceneEventHandler), and the Skip and Next
/// buttons with their backgrounds. The Animator stand-in runs no state machine, so a test raises the
/// clips' events itself. The scenes the cut scenes lead to (Game, Map) are built by their builders.
/// </summary>
public class CutScenes
{
	public static CutScenes Last;

	public GameObject[] scenes = new GameObject[4];
	public GameObject[] callouts = new GameObject[4];
	public GameObject skip;
	public GameObject next;

	public static void Build(string name)
	{
		if(name == "Game")
		{
			GameScene.Build(name);
		}
		else if(name != "Cutscenes")
		{
			MapScene.Build(name);
		}
		else
		{
			Last = new CutScenes();
			GameObject main = new GameObject("Intro Main");
			main.AddComponent<CutScenesController>();
			for(int i = 0; i < 4; i++)
			{
				Last.scenes[i] = Clip("CutScene" + (i + 1));
				Last.callouts[i] = Clip("CutScene" + (i + 1) + "Callout");
			}
			GameObject camera = BootScene.Child(new GameObject("UI Root (2D)"), "Camera");
			Last.skip = MapScene.Button(camera, "Skip Button", main, "SkipButtonClicked");
			Last.next = MapScene.Button(camera, "Next Button", main, "NextButtonClicked");
			BootScene.Child(Last.skip, "Background").AddComponent<UISprite>();
			BootScene.Child(Last.next, "Background").AddComponent<UISprite>();
		}
	}

	static GameObject Clip(string name)
	{
		GameObject clip = new GameObject(name);
		clip.AddComponent<Animator>();
		clip.AddComponent<CutSceneEventHandler>();
		return clip;
	}

	public static Animator Animator(GameObject clip)
	{
		return clip.GetComponent<Animator>();
	}

	public static float Alpha(GameObject button)
	{
		return button.transform.FindChild("Background").GetComponent<UISprite>().alpha;
	}

	/// <summary>
	/// A new player's Play on the splash: runs until the cut scenes are built and started.
	/// </summary>
	public static CutScenes Play(BootScene boot)
	{
		EngineHost.SceneBuilder = Build;
		boot.splash.LoadLevel();
		EngineHost.RunFrames(2);
		return Last;
	}
}
