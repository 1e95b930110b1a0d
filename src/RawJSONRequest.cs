using UnityEngine;
using System.Collections;

/// <summary>
/// One HTTP request whose JSON answer goes by SendMessage to a method named with SetCallBack
/// (NetworkManager's in-app verification). A request that fails is logged and answered with a status
/// no callback accepts (-1), so the caller gets its failure answer; the callback destroys this object.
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
			JSONObject failure = new JSONObject();
			failure.AddField("status", -1);
			callbackObject.SendMessage(callbackMethodName, failure);
		}
		else
		{
			callbackObject.SendMessage(callbackMethodName, new JSONObject(www.text));
		}
	}
}
