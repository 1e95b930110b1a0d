using System;
using UnityEngine;

/// <summary>
/// The lives and Facebook screens as the Map scene holds them: the HUD's lives and Facebook buttons, the prefabs
/// AddLivesScreen, AskLivesFacebook, AcceptLivesFacebook and SendLivesFacebook with their friend cells, and the
/// Game scene's WinPopUp (WinController) whose share button offers the Facebook connect.
/// </summary>
public static class LivesScreens
{
	public static void Build(MapScenePrefabs prefabs)
	{
		prefabs.AddLivesScreen = AddLivesScreen();
		GameObject cell = Cell();

		prefabs.AskLivesFacebook = BootScene.Prefab("AskLivesFacebook");
		AskLivesController ask = prefabs.AskLivesFacebook.AddComponent<AskLivesController>();
		ask.ParentObject = prefabs.AskLivesFacebook;
		ask.friendOffset = FriendList(ask.gameObject, typeof(AskLivesListViewController), cell);
		ask.SendRequestButton = MapScene.Button(ask.gameObject, "AskSendButton", ask.gameObject, "SendRequest").AddComponent<UIButton>();
		ask.InviteButton = MapScene.Button(ask.gameObject, "InviteButton", ask.gameObject, "InviteFriends");
		Wire(ask, ask.friendOffset);

		prefabs.AcceptLivesFacebook = BootScene.Prefab("AcceptLivesFacebook");
		AcceptLivesController accept = prefabs.AcceptLivesFacebook.AddComponent<AcceptLivesController>();
		accept.ParentObject = prefabs.AcceptLivesFacebook;
		accept.friendOffset = FriendList(accept.gameObject, typeof(SendLivesListViewController), cell);
		MapScene.Button(accept.gameObject, "AcceptButton", accept.gameObject, "SendRequest");
		Wire(accept, accept.friendOffset);

		prefabs.SendLivesFacebook = BootScene.Prefab("SendLivesFacebook");
		SendLivesController send = prefabs.SendLivesFacebook.AddComponent<SendLivesController>();
		send.ParentObject = prefabs.SendLivesFacebook;
		send.friendOffset = FriendList(send.gameObject, typeof(SendLivesListViewController), cell);
		send.CheckAll = MapScene.Button(send.gameObject, "CheckAll", send.gameObject, "CheckAllItems");
		send.UnCheckAll = MapScene.Button(send.gameObject, "UnCheckAll", send.gameObject, "UnCheckAllItems");
		MapScene.Button(send.gameObject, "SendLivesButton", send.gameObject, "SendRequest");
		MapScene.Button(send.gameObject, "SendLivesCloseButton", send.gameObject, "onClose");
		Wire(send, send.friendOffset);
	}

	/// <summary>
	/// Presses the button of that name as a tap does.
	/// </summary>
	public static void Press(string button)
	{
		GameObject.Find(button).SendMessage("OnPress", true);
	}

	/// <summary>
	/// The open GenericPopupController popup, or null.
	/// </summary>
	public static GenericPopupViewController Popup()
	{
		GameObject popup = GameObject.Find("GenericPopUp(Clone)");
		return popup == null ? null : popup.GetComponent<GenericPopupViewController>();
	}

	/// <summary>
	/// The HUD's buttons that open the lives screen and the Facebook features.
	/// </summary>
	public static void Hud(GameObject ui, GameObject main)
	{
		MapScene.Button(ui, "AddLivesButton", main, "OnAddLivesClick");
		MapScene.Button(ui, "FacebookButton", main, "OnFacebookClick");
	}

	/// <summary>
	/// The panel KCLevelSelectionController raises; LivesController sits on its child, whose parent it destroys.
	/// </summary>
	public static GameObject AddLivesScreen()
	{
		GameObject screen = BootScene.Prefab("AddLivesScreen", typeof(UIPanel));
		GameObject panel = BootScene.Child(screen, "LivesPanel");
		LivesController lives = MapScene.Wire(panel.AddComponent<LivesController>(), panel);
		MapScene.Button(lives.Lives, "BuyALifeButton", panel, "BuyALife");
		MapScene.Button(lives.Lives, "RefillButton", panel, "RefillAllLives");
		MapScene.Button(lives.Lives, "AskFriendsButton", panel, "AskFriendsForLife");
		MapScene.Button(lives.Lives, "LivesCloseButton", panel, "OnCLose");
		return screen;
	}

	/// <summary>
	/// The victory popup with its tally labels and the share and OK buttons (their first child is the caption).
	/// </summary>
	public static GameObject WinPopUp()
	{
		GameObject popup = BootScene.Prefab("WinPopUp");
		WinController win = popup.AddComponent<WinController>();
		win.Popup = popup;
		win.shareButton = MapScene.Button(popup, "ShareButton", popup, "onShareClick").AddComponent<UIButton>();
		win.okButton = MapScene.Button(popup, "OkButton", popup, "onButtonClick").AddComponent<UIButton>();
		MapScene.Wire(win, popup);
		BootScene.Child(win.shareButton.gameObject, "Label").AddComponent<UILabel>().text = "SHARE";
		return popup;
	}

	/// <summary>
	/// A friend row: a button (ticked shows hoverSprite) that the list's draggable camera scrolls.
	/// </summary>
	static GameObject Cell()
	{
		GameObject cell = BootScene.Prefab("CellFriend", typeof(UISprite), typeof(UIDragCamera));
		UIButton button = cell.AddComponent<UIButton>();
		button.hoverSprite = "ticked";
		button.disabledSprite = "unticked";
		MapScene.Wire(cell.AddComponent<CellFriend>(), cell);
		return cell;
	}

	/// <summary>
	/// The friend table (friendOffset) under its draggable camera (friendCamera), listing cells.
	/// </summary>
	static GameObject FriendList(GameObject popup, Type listType, GameObject cell)
	{
		GameObject camera = BootScene.Child(popup, "friendCamera");
		camera.AddComponent<Camera>();
		camera.AddComponent<UIDraggableCamera>();
		GameObject list = BootScene.Child(camera, "friendOffset");
		list.AddComponent<UITable>();
		Component view = list.AddComponent(listType);
		listType.GetField("_cellPrefab").SetValue(view, cell);
		return list;
	}

	static void Wire<T>(T controller, GameObject list) where T : Component
	{
		typeof(T).GetField("friendCamera").SetValue(controller, list.transform.parent.gameObject);
		MapScene.Wire(controller, controller.gameObject);
	}
}
