using UnityEngine;
using System.Collections;

/// <summary>
/// One HTTP request whose JSON answer goes by SendMessage to a method named with SetCallBack
/// (NetworkManager's in-app verification). A request that fails answers no one: it is logged and
/// its object destroyed, so a later request's callback does not find and destroy it instead.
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

	/// <summary>
	/// GET is the only RequestType, so postData is not sent.
	/// </summary>
	public void ExecuteRequest(string url, RequestType requestType, string postData)
	{
		StartCoroutine(Request(url));
	}

	IEnumerator Request(string url)
	{
		WWW www = new WWW(url);
		yield return www;
		if(www.error != null)
		{
			Debug.Log("RawJSONRequest " + url + " failed: " + www.error);
			Destroy(gameObject);
		}
		else
		{
			callbackObject.SendMessage(callbackMethodName, new JSONObject(www.text));
		}
	}
}
