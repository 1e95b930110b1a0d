using System.Linq;
using UnityEngine;
using Xunit;

public class MapTests
{
	static MapController OpenMap(int levelsUnlocked, int beforeFight)
	{
		BootScene boot = Host.Launch();
		boot.director.userModel.SetLevelsUnlocked(levelsUnlocked);
		boot.director.userModel.SetLevelsUnlockedBeforeFight(beforeFight);
		return MapScene.Play(boot);
	}

	static string Texture(string name)
	{
		return GameObject.Find(name).GetComponent<SpriteRenderer>().sprite.texture.name;
	}

	/// <summary>
	/// The page numbers the buffered map pages show, bottom to top.
	/// </summary>
	static string Pages()
	{
		return string.Join(",", GameObject.Find("Map").GetComponentsInChildren<BoxCollider2D>().Select(c => c.gameObject)
			.Where(g => g.name.StartsWith("MapObject")).OrderBy(g => g.transform.position.y).Select(g => g.GetComponent<SpriteRenderer>().sprite.texture.name));
	}

	[Fact]
	public void BrowsingTheMapBuildsPagesAroundTheCurrentLevelDragsRecyclesAndThePointerReturns()
	{
		Host.Run(() => {
			MapController map = OpenMap(1, 1);
			MapHUDController hud = map.GetComponent<MapHUDController>();
			Assert.Equal("0,1,2", Pages());
			Assert.Equal("LevelButtonCompleted", Texture("LevelObject0Page1"));
			Assert.Equal("LevelButton", Texture("LevelObject1Page1"));
			Assert.Equal("LevelButtonGrey", Texture("LevelObject3Page2"));
			Assert.Equal("Green Forest", hud.themeNameLabel.text);
			Assert.Equal(0, map.overallDrag);

			FingerGestures.SimulateDrag(new Vector2(320, 900), new Vector2(320, 300));
			FingerGestures.SimulateDrag(new Vector2(320, 900), new Vector2(320, 300));
			EngineHost.Frame();
			Assert.Equal(-1200, map.overallDrag, 3);
			Assert.Equal("1,2,3", Pages());
			Assert.NotNull(GameObject.Find("LevelObject4Page3"));
			Assert.Null(GameObject.Find("LevelObject0Page0"));
			Assert.Equal("Dark Woods", hud.themeNameLabel.text);
			Assert.True(hud.pointerButton.gameObject.activeSelf);

			hud.pointerButton.SendMessage("OnPress", true);
			Assert.True(EngineHost.RunUntil(() => !map.IsPointerCoroutineRunning, 200));
			EngineHost.Frame();
			Assert.Equal(0, map.overallDrag, 3);
			Assert.False(hud.pointerButton.gameObject.activeSelf);
			Assert.True(map.IsMapTouchEnabled);
		});
	}
}
