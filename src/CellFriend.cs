/*
 * Shows one friend row in a scrolling list and tracks whether the row is ticked. populateCell
 * takes the name and id string fields from a JSON friend object, and getId hands that id back.
 */
using UnityEngine;

public class CellFriend : MonoBehaviour
{
	public UILabel FriendName;

	public string id=string.Empty;
	public bool tick=false;
	
	// Use this for initialization
	void Start ()
	{
		GameObject parent = transform.parent.gameObject;
		while(parent.camera == null)
			parent = parent.transform.parent.gameObject;
		gameObject.GetComponent<UIDragCamera>().draggableCamera = parent.GetComponent<UIDraggableCamera>();
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void populateCell(JSONObject friend)
	{
		FriendName.text = friend.GetField("name").str;	
		id = friend.GetField("id").str;

	}

	public string getId()
	{
		return (id);
	}

	public void OnClick()
	{
	}

	void ClosePopup()
	{
		GenericPopupController.instance.PopupComplete();
	}

	public void Check(){
		tick = true;
	}
	
	public void UnCheck(){
		tick = false;
	}
	
	/// <summary>
	/// Flips tick and swaps the normal sprite: becoming ticked shows hoverSprite, and becoming
	/// unticked shows disabledSprite. tick starts false.
	/// </summary>
	public void OnChange()
	{
		UIButton button = gameObject.GetComponent<UIButton>();

		if (tick==true) {
			button.normalSprite = button.disabledSprite;
			UnCheck();
		} else if (tick==false) {
			button.normalSprite = button.hoverSprite;
			Check();
		}
	}


}
