using UnityEngine;

/// <summary>
/// The game's wrapper over store billing; the shop buys crystals through PurchaseProduct with
/// the in-app item's identifier. Reached through instance.
/// </summary>
public class KCStoreKitHandler : MonoBehaviour
{
	public static KCStoreKitHandler instance = null;

	void Awake()
	{
		instance = this;
	}

	public void PurchaseProduct(string productId)
	{
	}
}
