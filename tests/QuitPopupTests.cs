/*
 * Covers the back key: PressBack holds Escape for one frame and returns every
 * GenericPopupViewController, so tests see whether the quit popup opened and how many exist.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class QuitPopupTests
{
	static GenericPopupViewController[] PressBack()
	{
		Input.PressKey(KeyCode.Escape);
		EngineHost.Frame();
		Input.ReleaseKey(KeyCode.Escape);
		return Object.FindObjectsOfType<GenericPopupViewController>();
	}

	[Fact]
	public void OutsideTheGameBackAsksOnceToQuitCancelClosesAndOkSchedulesTheRemindersAndQuits()
	{
		Host.Run(() => {
			Host.Launch();
			GenericPopupViewController popup = PressBack().Single();
			Assert.Equal(new[] { "QUIT GAME", "Do you wish to quit this game?" }, new[] { popup._popupTitle.text, popup._popupMessage.text });
			// A second back press while the popup is open adds no second popup.
			Assert.Single(PressBack());
			popup.OnCancelButtonClick();
			Assert.Empty(Object.FindObjectsOfType<GenericPopupViewController>());

			// OK quits the application once and schedules the week reminder.
			PressBack().Single().OnOkButtonClick();
			Assert.Equal(1, Application.QuitCount);
			Assert.Contains(LocalNotification.Scheduled, n => n.id == GameDirector.instance.gameConstants.WEEK_ID);
		});
	}

	[Fact]
	public void InTheGameBackIsIgnoredOnTheTrainingLevelAndElsewhereOkLeavesForTheMap()
	{
		Host.Run(() => {
			Host.Launch().director.userModel.SetLevelsUnlocked(3);
			Application.LoadLevel("Game");
			EngineHost.Frame();
			// At the launch value of currentLevel back opens nothing; at level 3 it opens the
			// popup, whose OK loads the Map through MapScene without quitting.
			Assert.Empty(PressBack());

			GameDirector.instance.currentLevel = 3;
			EngineHost.SceneBuilder = MapScene.Build;
			PressBack().Single().OnOkButtonClick();
			Assert.True(EngineHost.RunUntil(() => EngineHost.LoadedLevelName == "Map", 300));
			Assert.Equal(0, Application.QuitCount);
			// Back on the Map, the quit popup is offered again.
			Assert.Single(PressBack());
		});
	}
}
