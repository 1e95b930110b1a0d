/*
 * Holds a receiver GameObject and the method names for a popup's ok, cancel and close outcomes,
 * all set by the constructor.
 */
using UnityEngine;

public class PopupCallback {
	public string okMethodName, cancelMethodName, closeMethodName;
	public GameObject recieverObject;

	public PopupCallback(GameObject recieverObject, string okMethodName,string cancelMethodName, string closeMethodName){
		this.okMethodName = okMethodName;
		this.cancelMethodName = cancelMethodName;
		this.closeMethodName = closeMethodName;
		this.recieverObject = recieverObject;
	}
}
