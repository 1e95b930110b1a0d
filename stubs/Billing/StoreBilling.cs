// Stand-in for the platform billing store (Google Play / App Store purchase flow) that KCStoreKitHandler talks to.
using System;
using System.Collections.Generic;

/// <summary>
/// No money moves: every purchase answers unpaid (the user cancelled) unless a test's own call to
/// <see cref="MakeNextPurchaseSucceed"/> made the next one succeed. Answers come at once, inside Purchase.
/// </summary>
public static class StoreBilling
{
	public class Attempt
	{
		public string productId;
		public bool paid;
		public string error;
		public string transactionId;
		public string receipt;
	}

	private static string[] productIds = new string[0];
	private static string nextReceipt;
	private static int transactionCounter;

	/// <summary>The product ids the store knows (set by the game through SetProductIds). Empty: every id is accepted.</summary>
	public static string[] ProductIds {
		get { return productIds; }
	}

	/// <summary>Every purchase asked for, in order.</summary>
	public static List<Attempt> Attempts = new List<Attempt>();

	/// <summary>Transaction id and receipt of the last paid purchase (null before any).</summary>
	public static string LastTransactionId;
	public static string LastReceipt;

	public static void SetProductIds(string[] ids) {
		productIds = ids == null ? new string[0] : (string[])ids.Clone();
	}

	/// <summary>
	/// Answers done(productId, paid, error). Unpaid answers carry an error text: "cancelled" normally,
	/// "unknown product" when the id is not among ProductIds.
	/// </summary>
	public static void Purchase(string productId, Action<string, bool, string> done) {
		Attempt attempt = new Attempt();
		attempt.productId = productId;
		if (productIds.Length > 0 && Array.IndexOf(productIds, productId) < 0) {
			attempt.error = "unknown product";
		} else if (nextReceipt != null) {
			transactionCounter++;
			attempt.paid = true;
			attempt.receipt = nextReceipt;
			attempt.transactionId = "TEST-" + transactionCounter;
			LastTransactionId = attempt.transactionId;
			LastReceipt = attempt.receipt;
			nextReceipt = null;
		} else {
			attempt.error = "cancelled";
		}
		Attempts.Add(attempt);
		Console.WriteLine("[StoreBilling] purchase " + productId + ": " + (attempt.paid ? "paid" : "not paid (" + attempt.error + ")"));
		if (done != null)
			done(productId, attempt.paid, attempt.error);
	}

	/// <summary>Test-only: the next purchase of a known product is paid, with this receipt.</summary>
	public static void MakeNextPurchaseSucceed(string receipt) {
		nextReceipt = receipt ?? string.Empty;
	}

	/// <summary>Host/test reset.</summary>
	public static void Reset() {
		productIds = new string[0];
		nextReceipt = null;
		transactionCounter = 0;
		Attempts.Clear();
		LastTransactionId = null;
		LastReceipt = null;
	}
}
