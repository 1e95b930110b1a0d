/*
 * Tests for the settings popup, run through the engine host. Each test runs inside Host.Run and
 * launches the boot scene. It opens the settings from the splash or the map and presses buttons by
 * sending "OnPress" to objects found by name. It then checks the user model, the sound manager,
 * the Parse store, the saved files and the generic popup. OpenSettingsOnTheSplash has to set
 * ParseStore.Offline before launching, because the PIN checks compare against the Parse user that
 * the launch signs in.
 */
using System.IO;
using System.Linq;
using Parse;
using UnityEngine;
using Xunit;

public class SettingsTests
{
	/// <summary>
	/// Launches with the server reachable, so the player has a Parse user (its username is the PIN), and opens the
	/// settings from the splash.
	/// </summary>
	static SettingsController OpenSettingsOnTheSplash()
	{
		// Set before Host.Launch, so the launch reaches the server and ParseUser.CurrentUser
		// exists; the PIN label is compared to its username.
		ParseStore.Offline = false;
		BootScene boot = Host.Launch();
		// Registers the settings screens with the boot prefabs before the splash click
		// instantiates the popup.
		SettingsScreens.Add(boot.prefabs);
		boot.splash.onSettingsClick();
		// One frame lets the popup appear, so the lookup by its "(Clone)" name finds it.
		EngineHost.Frame();
		return GameObject.Find("SettingsPopup(Clone)").GetComponent<SettingsController>();
	}

	static void Press(string button)
	{
		// GameObject.Find matches by name, so each pressed button name must be unique among the
		// active objects.
		GameObject.Find(button).SendMessage("OnPress", true);
	}

	static GenericPopupViewController Popup()
	{
		GameObject popup = GameObject.Find("GenericPopUp(Clone)");
		// Returns null when no generic popup is open, which lets the tests assert that one has
		// closed.
		return popup == null ? null : popup.GetComponent<GenericPopupViewController>();
	}

	static string[] Toggles(SettingsController settings)
	{
		// Fixed order of sfx, music, push; each sprite name, "on" or "off", shows that toggle's
		// state.
		return new[] { settings.sfx.normalSprite, settings.music.normalSprite, settings.push.normalSprite };
	}

	[Fact]
	public void SettingsOnTheSplashShowThePinAndTheTogglesSilenceTheSoundAndAreSavedForTheNextLaunch()
	{
		Host.Run(() => {
			SettingsController settings = OpenSettingsOnTheSplash();
			Assert.Equal(ParseUser.CurrentUser.Username, settings.pincode.text);
			Assert.Equal(new[] { "on", "on", "on" }, Toggles(settings));

			Press("SfxButton");
			Press("MusicButton");
			Press("PushButton");
			UserModel user = GameDirector.instance.userModel;
			Assert.Equal(new[] { false, false, false }, new[] { user.GetIsSfxActive(), user.GetIsMusicActive(), user.GetIsPushActive() });
			Assert.Equal(new[] { 0f, 0f }, new[] { SoundFxManager.instance.sfxLevel, SoundFxManager.instance.musicLevel });
			Assert.Equal(new[] { "off", "off", "off" }, Toggles(settings));
			// The push flag is saved into the single Parse user's userData text, with its value as
			// the string "False".
			Assert.Contains("\"IsPushActive\":\"False\"", ParseStore.Users().Single()["userData"].ToString());

			// Resetting the engine and opening the settings again acts as the next launch, so the
			// off states and zero levels must come back from what was saved.
			EngineHost.Reset();
			settings = OpenSettingsOnTheSplash();
			Assert.Equal(new[] { "off", "off", "off" }, Toggles(settings));
			Assert.Equal(new[] { 0f, 0f }, new[] { SoundFxManager.instance.sfxLevel, SoundFxManager.instance.musicLevel });
		});
	}

	[Fact]
	public void OnTheMapTurningMusicBackOnRestartsTheMapThemeAndCloseRemovesTheSettings()
	{
		Host.Run(() => {
			// The player signed up on an earlier launch (the device keeps the Parse user); this launch is offline.
			ParseStore.SeedUser("ab12CD", "pw");
			ParseStore.Offline = false;
			ParseUser.LogInAsync("ab12CD", "pw").Wait();
			ParseStore.Offline = true;
			BootScene boot = Host.Launch();
			// Sets the unlocked level count before the map scene plays.
			boot.director.userModel.SetLevelsUnlocked(1);
			MapScene.Play(boot).GetComponent<MapHUDController>().OnSettingsButtonClick();
			AudioSource theme = SoundFxManager.instance.currentMusic;
			Assert.True(theme.isPlaying);

			Press("MusicButton");
			Assert.False(theme.isPlaying);
			Press("MusicButton");
			Assert.True(GameDirector.instance.userModel.GetIsMusicActive());
			AudioSource restarted = SoundFxManager.instance.currentMusic;
			// Turning music back on creates a new AudioSource playing the map theme at full
			// volume, instead of resuming the stopped one.
			Assert.NotSame(theme, restarted);
			Assert.Equal(SoundFxManager.instance.mapThemeMusic2, restarted.clip);
			Assert.Equal(1f, restarted.volume);
			// The stopped theme's object is gone; only the restarted one is left.
			EngineHost.Frame();
			Assert.Single(Object.FindObjectsOfType<AudioSource>(), source => source.clip == SoundFxManager.instance.mapThemeMusic2);
			Assert.Equal("on", GameObject.Find("SettingsPopup(Clone)").GetComponent<SettingsController>().music.normalSprite);

			Press("SettingsCloseButton");
			// Fifteen frames give the close time to remove the settings popup.
			EngineHost.RunFrames(15);
			Assert.Null(GameObject.Find("SettingsPopup(Clone)"));
		});
	}

	[Fact]
	public void ThePinEMailOpensAMailDraftForAWellFormedAddressOnly()
	{
		Host.Run(() => {
			OpenSettingsOnTheSplash();
			Press("SendEmailButton");
			SendEmailPopUpController email = GameObject.Find("SendEmailPopup(Clone)").GetComponent<SendEmailPopUpController>();
			// An address without '@' gets the format error popup, and no URL is opened.
			email.PinCode.text = "player.example.com";
			Press("SendButton");
			Assert.Equal(new[] { "EMAIL NOT SENT", "Incorrect email format" }, new[] { Popup()._popupTitle.text, Popup()._popupMessage.text });
			Popup().OnOkButtonClick();
			Assert.Null(Popup());
			Assert.Empty(Application.OpenedURLs);

			email.PinCode.text = "player@example.com";
			Press("SendButton");
			// The subject and body are percent-encoded, and the body ends with the player's
			// username, which serves as the PIN.
			Assert.Equal(new[] { "mailto:player@example.com?subject=PIN%20Code%20%7c%20Kingdom%20Come&body=Your%20PIN%20Code%20is%20" + ParseUser.CurrentUser.Username },
				Application.OpenedURLs);
			// After sending, the send button is disabled, and one frame later the email popup is
			// gone.
			Assert.False(email.button.enabled);
			EngineHost.Frame();
			Assert.Null(GameObject.Find("SendEmailPopup(Clone)"));
		});
	}

	[Fact]
	public void RecoveringAnAccountByItsPinMakesItThePlayersUserAndAnUnknownPinTellsError()
	{
		Host.Run(() => {
			OpenSettingsOnTheSplash();
			string pin = ParseUser.CurrentUser.Username;
			// The account to recover is seeded with DEFAULT_PASSWORD and a userData JSON, so
			// typing only its PIN is enough.
			ParseStore.SeedUser("Old123", GameDirector.instance.gameConstants.DEFAULT_PASSWORD,
				new System.Collections.Generic.Dictionary<string, object> { { "userData", "{\"LevelsUnlocked\":\"7\",\"Coins\":\"900\"}" } });
			Press("RecoverAccountButton");
			RecoverPopUpController recover = GameObject.Find("RecoverPopup(Clone)").GetComponent<RecoverPopUpController>();

			// An unknown PIN shows "Error" and leaves the button enabled for another try; the
			// current user and its zero levels are unchanged.
			recover.PinCode.text = "Nobody";
			Press("RecoverButton");
			Assert.Equal("Error", Popup()._popupMessage.text);
			Popup().OnOkButtonClick();
			Assert.True(recover.button.enabled);
			Assert.Equal(pin, ParseUser.CurrentUser.Username);
			Assert.Equal(0, GameDirector.instance.userModel.GetLevelsUnlocked());

			recover.PinCode.text = "Old123";
			Press("RecoverButton");
			Assert.Equal("Done", Popup()._popupMessage.text);
			// After "Done" one frame removes the recover popup. The user model then holds the
			// recovered 7 levels and 900 coins and writes them to the "user" file.
			EngineHost.Frame();
			Assert.Null(GameObject.Find("RecoverPopup(Clone)"));
			Assert.Equal("Old123", ParseUser.CurrentUser.Username);
			Assert.Equal(new[] { 7, 900 }, new[] { GameDirector.instance.userModel.GetLevelsUnlocked(), GameDirector.instance.userModel.GetCoins() });
			Assert.Contains("\"LevelsUnlocked\":\"7\"", File.ReadAllText(Path.Combine(Application.persistentDataPath, "user")));
		});
	}
}
