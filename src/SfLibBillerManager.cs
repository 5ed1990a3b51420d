/*
 * Initialise, given the Sparrow object, collects every SfPurchase under it, inactive ones
 * included, picks the Nokia biller config when androidStore is NokiaStore and the Unibill one
 * otherwise, and calls DoInitialise on the biller that config returns. The callbacks are static
 * fields the host sets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds Sparrow's purchases and the active biller, and raises the biller's outcomes to the game.
/// </summary>
public static class SfLibBillerManager
{
	public static List<SfPurchase> _purchases;
	public static SfLibBillerIntegration _biller;

	public static Action<enSfBillerResult> onBillerReady;
	public static Action<string, string> onPurchaseComplete;
	public static Action<string> onPurchaseFailed;
	public static Action<string> onPurchaseCancelled;
	public static Action<string> onPurchaseRefunded;
	public static Action<bool> onTransactionsRestored;

	public static void Initialise(Sparrow sparrow) {
		_purchases = new List<SfPurchase>(sparrow.GetComponentsInChildren<SfPurchase>(true));
		if(sparrow.androidStore == Sparrow.AndroidStore.NokiaStore)
			_biller = sparrow.GetComponentInChildren<SfNokiaBillerConfig>().Initialize();
		else
			_biller = sparrow.GetComponentInChildren<SfUnibillConfig>().Initialize();
		_biller.DoInitialise();
	}
}
