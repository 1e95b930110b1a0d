/*
 * Holds one purchase transaction: product id, transaction id, base64 receipt and reward amount,
 * plus a signature and raw JSON string that are only set through setters. It can be filled from a
 * JSONObject or through the setters, and written back to a JSONObject using the same four keys the
 * JSON constructor reads.
 */
using UnityEngine;
using System.Linq;

public class KCTransactionModel : MonoBehaviour
{
	//store values from JSON in these variables
	private	string _productIdentifier;
	private string _transactionId;
	private string _base64EncodedTransactionReceipt;
	private int _rewardAmount;
	/// <summary>
	/// The JSON constructor never assigns this field or the next, so they stay null there; only the
	/// blank constructor sets them to empty strings.
	/// </summary>
	private string _googleSignature;
	private string _jsonData;

	//construct transaction object from JSON
	public KCTransactionModel (JSONObject transactionJson) 
	{
		_productIdentifier = transactionJson.GetField("productId").str;
		_transactionId = transactionJson.GetField("transactionId").str;
		_base64EncodedTransactionReceipt = transactionJson.GetField("receipt").str;
		// The JSON number is cast to int, which truncates toward zero, so a reward of 2.9 becomes
		// 2.
		_rewardAmount = (int)transactionJson.GetField("reward").n;
	}

	//blank constructor
	public KCTransactionModel() 
	{
		_googleSignature = string.Empty;
		_jsonData = string.Empty;
	}

	//write out transaction to JSON
	public JSONObject ToJsonString()
	{
		// Signature and raw JSON data are not written, so a round trip through this method and the
		// JSON constructor drops them.
		JSONObject jsonObject = new JSONObject(JSONObject.Type.OBJECT);
		jsonObject.AddField("productId", this.GetProductIdentifier());
		jsonObject.AddField("transactionId", this.GetTransactionId());
		jsonObject.AddField("receipt", this.GetBase64EncodedTransactionReceipt());
		jsonObject.AddField("reward", this.GetRewardAmount());
		return jsonObject;
	}

	//setters
	public void SetGoogleSignature(string signature)
	{
		_googleSignature = signature;
	}
	public void SetJsonData(string GoogleJsonData)
	{
		_jsonData = GoogleJsonData;
	}
	public void SetProductIdentifier(string productIdentifier)
	{
		_productIdentifier = productIdentifier;
	}
	public void SetTransactionId(string transactionId)
	{
		_transactionId = transactionId;
	}
	public void SetBase64EncodedTransactionReceipt(string base64EncodedTransactionReceipt)
	{
		_base64EncodedTransactionReceipt = base64EncodedTransactionReceipt;
	}
	public void SetRewardAmount(int reward)
	{
		_rewardAmount = reward;
	}
	//getters
	public string GetGoogleSignature()
	{
		return _googleSignature;
	}
	public string GetProductIdentifier()
	{
		return _productIdentifier;
	}
	public string GetJsonData()
	{
		return _jsonData;
	}
	public string GetTransactionId()
	{
		return _transactionId;
	}
	public string GetBase64EncodedTransactionReceipt()
	{
		return _base64EncodedTransactionReceipt;
	}
	public int GetRewardAmount()
	{
		return _rewardAmount;
	}
}
