using UnityEngine;

/// <summary>
/// The settings prefabs MapScenePrefabs holds in the boot and Map scenes: the settings popup with its sound, music
/// and notification toggles (disabledSprite "on", hoverSprite "off"), the PIN and the buttons to the PIN e-mail and
/// account recovery popups, each with its typed text and its send button.
/// </summary>
public static class SettingsScreens
{
	public static void Add(MapScenePrefabs prefabs)
	{
		GameObject popup = BootScene.Prefab("SettingsPopup");
		SettingsController settings = popup.AddComponent<SettingsController>();
		settings.ParentObject = popup;
		settings.sfx = Toggle(popup, "SfxButton", "onSfxClick");
		settings.music = Toggle(popup, "MusicButton", "onMusicClick");
		settings.push = Toggle(popup, "PushButton", "onPushClick");
		settings.pincode = BootScene.Child(popup, "PinCodeLabel").AddComponent<UILabel>();
		MapScene.Button(popup, "RecoverAccountButton", popup, "RecoverAccount");
		MapScene.Button(popup, "SendEmailButton", popup, "SendEmail");
		MapScene.Button(popup, "SettingsCloseButton", popup, "onClose");
		prefabs.SettingsPopup = popup;

		prefabs.SendEmailPopup = BootScene.Prefab("SendEmailPopup");
		SendEmailPopUpController email = prefabs.SendEmailPopup.AddComponent<SendEmailPopUpController>();
		email.PopUp = prefabs.SendEmailPopup;
		email.button = MapScene.Button(prefabs.SendEmailPopup, "SendButton", prefabs.SendEmailPopup, "onButtonClick").AddComponent<UIButton>();
		MapScene.Wire(email, prefabs.SendEmailPopup);

		prefabs.RecoverPopup = BootScene.Prefab("RecoverPopup");
		RecoverPopUpController recover = prefabs.RecoverPopup.AddComponent<RecoverPopUpController>();
		recover.PopUp = prefabs.RecoverPopup;
		recover.button = MapScene.Button(prefabs.RecoverPopup, "RecoverButton", prefabs.RecoverPopup, "onButtonClick").AddComponent<UIButton>();
		MapScene.Wire(recover, prefabs.RecoverPopup);
	}

	static UIButton Toggle(GameObject popup, string name, string method)
	{
		UIButton button = MapScene.Button(popup, name, popup, method).AddComponent<UIButton>();
		button.disabledSprite = "on";
		button.hoverSprite = "off";
		return button;
	}
}
