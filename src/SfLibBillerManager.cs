using System;
using System.Collections.Generic;
using UnityEngine;

public static class SfLibBillerManager
{
	public static List<SfPurchase> _purchases;
	public static SfLibBillerIntegration _biller;

	public static event Action<enSfBillerResult> onBillerReady;
	public static event Action<string, string> onPurchaseComplete;
	public static event Action<string> onPurchaseFailed;
	public static event Action<string> onPurchaseCancelled;
	public static event Action<string> onPurchaseRefunded;
	public static event Action<bool> onTransactionsRestored;

	public static void Initialise(Sparrow sparrow) {
		_purchases = new List<SfPurchase>(sparrow.GetComponentsInChildren<SfPurchase>(true));
		if(sparrow.androidStore == Sparrow.AndroidStore.NokiaStore)
			_biller = sparrow.GetComponentInChildren<SfNokiaBillerConfig>().Initialize();
		else
			_biller = sparrow.GetComponentInChildren<SfUnibillConfig>().Initialize();
		_biller.DoInitialise();
	}

	internal static void FireBillerReady(enSfBillerResult result) {
		Debug.Log("Biller ready: " + result);
		if(onBillerReady != null) onBillerReady(result);
	}

	internal static void FirePurchaseComplete(string id, string receipt) {
		Debug.Log("Purchase complete: " + id);
		if(onPurchaseComplete != null) onPurchaseComplete(id, receipt);
	}

	internal static void FirePurchaseFailed(string id) {
		Debug.Log("Purchase failed: " + id);
		if(onPurchaseFailed != null) onPurchaseFailed(id);
	}

	internal static void FirePurchaseCancelled(string id) {
		Debug.Log("Purchase cancelled: " + id);
		if(onPurchaseCancelled != null) onPurchaseCancelled(id);
	}

	internal static void FirePurchaseRefunded(string id) {
		Debug.Log("Purchase refunded: " + id);
		if(onPurchaseRefunded != null) onPurchaseRefunded(id);
	}

	internal static void FireTransactionsRestored(bool success) {
		Debug.Log("Transactions restored: " + success);
		if(onTransactionsRestored != null) onTransactionsRestored(success);
	}
}
