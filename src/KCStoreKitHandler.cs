using UnityEngine;
using System.Collections;

/// <summary>
/// The game's wrapper over store billing; the shop buys crystals through PurchaseProduct with
/// the in-app item's identifier. Reached through instance. It sits beside NetworkManager in the
/// boot scene and lives as long. Once the meta is loaded it tells the store the in-app product
/// identifiers. A paid purchase is saved to the local transaction file, verified and consumed
/// through NetworkManager, and only then are its crystals credited and the transaction removed
/// from the file. One transaction is verified at a time, oldest first; one that fails
/// verification or consumption stays saved and is tried again before the next purchase's.
/// </summary>
public class KCStoreKitHandler : MonoBehaviour, InAppVerifyRequestDelegate
{
	public static KCStoreKitHandler instance = null;

	/// <summary>
	/// The saved transaction now being verified or consumed, the first in the file; null when none is.
	/// </summary>
	private KCTransactionModel currentTransaction = null;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		StartCoroutine(RequestProductData());
	}

	/// <summary>
	/// Waits, as the splash does, until the meta with the in-app items is loaded; the first wait
	/// also lets NetworkManager's Start set its metaManager.
	/// </summary>
	IEnumerator RequestProductData()
	{
		do
		{
			yield return new WaitForSeconds(0.02f);
		}
		while(GameDirector.instance.networkManager.metaManager.stepCompleted < (int)StepCompletionMeta.ContentComplete);
		StoreBilling.SetProductIds(GameDirector.instance.networkManager.metaManager.GetInappProductIdientifiers());
		// Purchases paid in an earlier run but not yet claimed are verified now.
		VerifyNextTransaction();
	}

	public void PurchaseProduct(string productId)
	{
		StoreBilling.Purchase(productId, OnPurchaseFinished);
	}

	void OnPurchaseFinished(string productId, bool paid, string error)
	{
		if(!paid)
		{
			ShowMessage("Your purchase was not completed (" + error + ").", "PURCHASE FAILED", 1);
			return;
		}
		KCTransactionModel transaction = new KCTransactionModel();
		transaction.SetProductIdentifier(productId);
		transaction.SetTransactionId(StoreBilling.LastTransactionId);
		transaction.SetBase64EncodedTransactionReceipt(StoreBilling.LastReceipt);
		transaction.SetRewardAmount(GameDirector.instance.networkManager.metaManager.GetCoinsForIdentifier(productId));
		ArrayList transactions = Utility.GetLocalTransactions();
		transactions.Add(transaction);
		Utility.SaveTransactionsLocally(Utility.PrepareTransactionJson(transactions));
		VerifyNextTransaction();
	}

	void VerifyNextTransaction()
	{
		if(currentTransaction != null)
		{
			return;
		}
		ArrayList transactions = Utility.GetLocalTransactions();
		if(transactions.Count > 0)
		{
			currentTransaction = (KCTransactionModel)transactions[0];
			GameDirector.instance.networkManager.VerifyInAppRequest(GameDirector.instance.networkManager.metaManager.deviceId, currentTransaction.GetBase64EncodedTransactionReceipt(), CurrentInAppType(), currentTransaction.GetTransactionId(), this);
		}
	}

	string CurrentInAppType()
	{
		return GameDirector.instance.networkManager.metaManager.getInappModel(currentTransaction.GetProductIdentifier()).inAppType.ToString();
	}

	/// <summary>
	/// Drops the current transaction, the first in the file, and frees the handler for the next.
	/// </summary>
	void RemoveCurrentTransaction()
	{
		ArrayList transactions = Utility.GetLocalTransactions();
		transactions.RemoveAt(0);
		Utility.SaveTransactionsLocally(Utility.PrepareTransactionJson(transactions));
		currentTransaction = null;
	}

	public void OnVerifyInAppSuccess()
	{
		GameDirector.instance.networkManager.VerifyInAppConsumeRequest(GameDirector.instance.networkManager.metaManager.deviceId, CurrentInAppType(), currentTransaction.GetTransactionId(), this);
	}

	public void OnVerifyInAppFraud()
	{
		RemoveCurrentTransaction();
		ShowMessage("Your purchase could not be verified. No crystals were added.", "PURCHASE REJECTED", 1);
		VerifyNextTransaction();
	}

	public void OnVerifyInAppFailure()
	{
		currentTransaction = null;
		ShowMessage("Your purchase could not be verified now. It will be tried again later.", "PURCHASE PENDING", 1);
	}

	public void OnInAppConsumeSuccess()
	{
		int reward = currentTransaction.GetRewardAmount();
		RemoveCurrentTransaction();
		GameDirector.instance.userModel.AddCrystals(reward);
		ShowMessage(reward + " Crystals have been added to your account.", "HURRAY!", 2);
		VerifyNextTransaction();
	}

	public void OnInAppConsumeFailure()
	{
		currentTransaction = null;
		ShowMessage("Your crystals could not be claimed now. It will be tried again later.", "PURCHASE PENDING", 1);
	}

	void ShowMessage(string message, string title, int popupType)
	{
		GenericPopupController.instance.ShowSingleButtonPopup(new PopupCallback(gameObject, "ClosePopup", "ClosePopup", "ClosePopup"), message, title, "OK", false, popupType, true);
	}

	void ClosePopup()
	{
		GenericPopupController.instance.PopupComplete();
	}
}
