using UnityEngine;

public class InventoryAnimationController : MonoBehaviour 
{
    public GameObject InventoryController;
    // Use this for initialization
    void Start () 
	{

    }

    // Update is called once per frame
    void Update()
    {
    }

    public void SwitchScrollView()
    {
        // Sends a message named "SendMessage", so only a method with that name on
        // InventoryController receives it.
        InventoryController.SendMessage("SendMessage");
    }
}
