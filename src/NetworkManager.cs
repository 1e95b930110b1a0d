using UnityEngine;
using Parse;

/// <summary>
/// NetworkManager is a core script used to control any calls to the network or internet. All scripts wishing to get information from the network are routed through here first. The results are then sent out to each script via delegate functions. Located on the NetworkManager gameobject.
/// </summary>
public class NetworkManager : MonoBehaviour {

	public static NetworkManager instance;			/*!< Singleton. Static reference to the NetworkManager*/
	public bool turnParsingDone=false;				/*!< Whether Turn parsing has been completed*/
	public MetaManager metaManager;					/*!< Reference to the MetaManager script to send events via delegate once verified*/
	public ContentManager contentManager;			/*!< Reference to the ContentManager script to send events via delegate once verified*/
	public bool isConnected=false;					/*!< Whether device is connected to internet*/

	/// <summary>
	/// Holds only the latest caller. A second verify or consume request started before the first
	/// answers replaces it, so both replies go to the newer delegate.
	/// </summary>
	private InAppVerifyRequestDelegate _verifyInAppDelegate;		            /*!< Reference to the delegate */

	/// <summary>
	/// Start is called just before any of the
	/// Update methods is called the first time.
	/// </summary>
	void Start()
	{
		DontDestroyOnLoad(gameObject);
		metaManager = this.gameObject.GetComponent<MetaManager>();
		contentManager = this.gameObject.GetComponent<ContentManager>();
		//Check to see if there is an internet connection
		CheckInternetConnectivity(true);
	}

	/// <summary>
	/// Update is called every frame, if the MonoBehaviour is enabled.
	/// </summary>
	void Update () 
	{
	}
	/// <summary>
	/// Verifies the Inapp purchases of the user based on the transID
	/// </summary>
	/// <param name="userId">User identifier.</param>
	/// <param name="receipt">Transaction receipt</param>
	/// <param name="inAppType">Type of the InApp like currency/Jinx.</param>
	/// <param name="transactionId">Transaction identifier.</param>
	/// <param name="verifyInAppDelegate">Verify inApp delegate.Callback Function.</param>
	public void VerifyInAppRequest(string userId,string receipt,string inAppType,string transactionId,InAppVerifyRequestDelegate verifyInAppDelegate)
	{
		Debug.Log("------> VerifyInAppRequest");
		this._verifyInAppDelegate = verifyInAppDelegate;
		GameObject jsonRequest = new GameObject("VerifyInAppRequest");
		jsonRequest.AddComponent<RawJSONRequest>();
		jsonRequest.transform.parent = this.transform;
		RawJSONRequest request = jsonRequest.GetComponent<RawJSONRequest>();
		// The callback is named by string and invoked on this object, so renaming
		// VerifyInAppCallback breaks the link with no compile error.
		request.SetCallBack(this.gameObject,"VerifyInAppCallback");
		string url=string.Empty;
		if(!GameDirector.instance.isProduction)
		{
			// Values are escaped, so a receipt holding characters such as '&', '+' or '=' reaches the
			// server as it is.
			url = GameDirector.instance.gameConstants.INAPP_DEV_URL+"verifyInapp?userId="+WWW.EscapeURL(userId)+"&receiptData="+WWW.EscapeURL(receipt)+"&inAppType="+WWW.EscapeURL(inAppType)+"&transactionId="+WWW.EscapeURL(transactionId);
		}
		else
		{
			url = GameDirector.instance.gameConstants.INAPP_PROD_URL+"verifyInapp?userId="+WWW.EscapeURL(userId)+"&receiptData="+WWW.EscapeURL(receipt)+"&inAppType="+WWW.EscapeURL(inAppType)+"&transactionId="+WWW.EscapeURL(transactionId);

		}
		request.ExecuteRequest(url,RequestType.GET, null);
	
	}
	/// <summary>
	/// Callback for verification of the Inapp purchases 
	/// </summary>
	/// <param name="jsonNode">Json node.Response Data in Json Object format</param>

	public void VerifyInAppCallback(JSONObject jsonNode)
	{
		// Assumes the reply always has a numeric "status" field; without it GetField gives nothing
		// to read and this line throws before any delegate is told.
		int status=(int)jsonNode.GetField("status").n;
		Debug.Log("------> VerifyInAppCallback status "+status);
		// 2000 means verified, 0 means the server judged the purchase fraudulent, and any other
		// code is a plain failure.
		if(status==2000)
		{
			_verifyInAppDelegate.OnVerifyInAppSuccess();
		}
		else if(status==0)
		{
			_verifyInAppDelegate.OnVerifyInAppFraud();
		}
		else
		{
			_verifyInAppDelegate.OnVerifyInAppFailure();
		}
		// Looks the request object up by name, so with two verify requests alive only the first
		// one found is destroyed.
		Destroy(GameObject.Find("VerifyInAppRequest"));
	}
	/// <summary>
	/// Consumes the InApp request in database , which claims the in apps
	/// </summary>
	/// <param name="userId">User identifier.</param>
	/// <param name="inAppType">In app type.</param>
	/// <param name="transactionId">Transaction identifier.</param>
	/// <param name="verifyInAppDelegate">Verify inApp delegate.Callback Function.</param>

	public void VerifyInAppConsumeRequest(string userId,string inAppType,string transactionId,InAppVerifyRequestDelegate verifyInAppDelegate)
	{
		Debug.Log("------> VerifyInAppConsumeRequest");
		this._verifyInAppDelegate = verifyInAppDelegate;
		GameObject jsonRequest = new GameObject("VerifyInAppConsumeRequest");
		jsonRequest.AddComponent<RawJSONRequest>();
		jsonRequest.transform.parent = this.transform;
		RawJSONRequest request = jsonRequest.GetComponent<RawJSONRequest>();
		// Named by string like the verify callback, so this name must match
		// VerifyInAppConsumeCallback exactly.
		request.SetCallBack(this.gameObject,"VerifyInAppConsumeCallback");
		string url=string.Empty;
		if(!GameDirector.instance.isProduction)
		{
			url = GameDirector.instance.gameConstants.INAPP_DEV_URL+"claimInAppPurchaseReward?userId="+WWW.EscapeURL(userId)+"&inAppType="+WWW.EscapeURL(inAppType)+"&transactionId="+WWW.EscapeURL(transactionId);
		}
		else
		{
			url = GameDirector.instance.gameConstants.INAPP_PROD_URL+"claimInAppPurchaseReward?userId="+WWW.EscapeURL(userId)+"&inAppType="+WWW.EscapeURL(inAppType)+"&transactionId="+WWW.EscapeURL(transactionId);

		}
		request.ExecuteRequest(url,RequestType.GET, null);
	}
	/// <summary>
	/// Callback for InApp consume .If the verification is done, this callback is trigerred to claim the InApp Purchase
	/// </summary>
	/// <param name="jsonNode">Json node.Response Data in Json Object format</param>

	public void VerifyInAppConsumeCallback(JSONObject jsonNode)
	{
		Debug.Log("------> VerifyInAppConsumeCallback");
		int status=(int)jsonNode.GetField("status").n;
		Debug.Log("------> VerifyInAppConsumeCallback status"+status);
		// Only 2000 counts as a successful claim; every other code, 0 included, reports failure.
		if(status==2000)
		{
			_verifyInAppDelegate.OnInAppConsumeSuccess();
		}
		else
		{
			_verifyInAppDelegate.OnInAppConsumeFailure();
		}
		Destroy(GameObject.Find("VerifyInAppConsumeRequest"));
	}

	/// <summary>
	/// Checks if the device is connected to the internet or not 
	/// </summary>
	/// <param name="stepUp">If set to <c>true</c> to indicate it is in the MetaRequest Flow.</param>
	public void CheckInternetConnectivity(bool stepUp){
		
		// The query doubles as the connectivity test: any completed reply counts as connected,
		// even one that finds no rows.
		ParseQuery<ParseObject> query = ParseObject.GetQuery("Configuration")
			.WhereEqualTo("Key", "MetaVersion");
		// The continuation may run off the main thread, so it only sets fields here and does no
		// Unity object work.
		query.FindAsync().ContinueWith(t =>
		{
			if(t.IsFaulted || t.IsCanceled)
			{
				if(GameDirector.instance.gameConstants.DEBUG)
				{
					Debug.Log("Not Connected");
				}
				this.isConnected=false;
			}
			else
			{
				if(GameDirector.instance.gameConstants.DEBUG)
				{
					Debug.Log("Connected");
				}
				this.isConnected=true;
			}
			if(stepUp)
			{
				// Counts as a finished meta step whether the check passed or failed, so the meta
				// flow goes on even when offline.
				this.metaManager.stepCompleted++;
			}

		});

	}

}
