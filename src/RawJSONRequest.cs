using UnityEngine;

/// <summary>
/// One HTTP request whose JSON answer goes by SendMessage to a method named with SetCallBack
/// (NetworkManager's in-app verification).
/// </summary>
public class RawJSONRequest : MonoBehaviour
{
	private GameObject callbackObject;
	private string callbackMethodName;

	public void SetCallBack(GameObject callbackObject, string callbackMethodName)
	{
		this.callbackObject = callbackObject;
		this.callbackMethodName = callbackMethodName;
	}

	public void ExecuteRequest(string url, RequestType requestType, string postData)
	{
	}
}
