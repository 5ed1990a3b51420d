/*
 * Adapts the Unibiller API to SfLibBillerIntegration. Requests for purchase, restore, price, title
 * and count go straight to Unibiller with the purchase id, and Unibiller's events are routed back
 * into the base-class callbacks. DoInitialise must run first, since it subscribes the handlers and
 * starts Unibiller.
 */
using UnityEngine;
using Unibill.Impl;

public class SfBillerIntegrationUnibill : SfLibBillerIntegration
{
	
	public SfBillerIntegrationUnibill() {}	
	override public bool DoInitialise() {
		// The handlers are subscribed before Unibiller.Initialise, so they are in place for any
		// event raised once initialisation starts.
		Unibiller.onBillerReady += this.OnBillerReadyEvent;
		Unibiller.onPurchaseCancelled += this.OnPurchaseCancelledEvent;
		Unibiller.onPurchaseComplete += this.OnPurchaseCompleteEvent;
		Unibiller.onPurchaseFailed += this.OnPurchaseFailedEvent;
		Unibiller.onPurchaseRefunded += this.OnPurchaseRefundedEvent;
		Unibiller.onTransactionsRestored += this.OnTransactionsRestoredEvent;
		Unibiller.Initialise(null);
		return true;
	}
	
	override public bool DoInitiatePurchase(SfPurchase item) {
		// Always reports true; success or failure arrives later through OnPurchaseCompleteEvent or
		// OnPurchaseFailedEvent.
		Unibiller.initiatePurchase(item._id);
		return true;
	}
	
	override public bool DoInitiatePurchase(string purchaseId) {
		Unibiller.initiatePurchase(purchaseId);
		return true;
	}

	override public string GetPurchasePrice(string purchaseId) {
		return Unibiller.GetPurchasableItemById(purchaseId).localizedPriceString;
	}

	override public string GetPurchaseTitle(string purchaseId) {
		return Unibiller.GetPurchasableItemById(purchaseId).localizedTitle;
	}

	override public int GetPurchaseCount(SfPurchase item) {
		return Unibiller.GetPurchaseCount(item._id);
	}

	override public int GetPurchaseCount(string purchaseId) {
		return Unibiller.GetPurchaseCount(purchaseId);
	}
	
	override public bool DoRestoreTransactions() {
		Unibiller.restoreTransactions();
		return true;
	}
	
	/// <summary>
	/// Maps each of the three UnibillState values to the matching enSfBillerResult; any other value
	/// produces no OnBillerReady call.
	/// </summary>
	public void OnBillerReadyEvent(UnibillState state) {
		switch(state)
		{
			case UnibillState.SUCCESS:
			OnBillerReady(enSfBillerResult.SUCCESS);
			break;
			case UnibillState.SUCCESS_WITH_ERRORS:
			OnBillerReady(enSfBillerResult.SUCCESS_WITH_ERRORS);
			break;
			case UnibillState.CRITICAL_ERROR:
			OnBillerReady(enSfBillerResult.CRITICAL_ERROR);
			break;
		}
	}
	public void OnPurchaseCancelledEvent(PurchasableItem item) {
		OnPurchaseCancelled(item.Id);
	}
	
	public void OnPurchaseCompleteEvent(PurchasableItem item) {
		Debug.Log("Unibill Complete");
		// Unlike the Nokia path, which passes an empty receipt, this forwards the item's receipt.
		OnPurchaseComplete(item.Id, item.receipt);
	}
	
	public void OnPurchaseFailedEvent(PurchasableItem item) {
		OnPurchaseFailed(item.Id);
	}
	
	public void OnPurchaseRefundedEvent(PurchasableItem item) {
		OnPurchaseRefunded(item.Id);
	}
	
	public void OnTransactionsRestoredEvent(bool success) {
		OnTransactionsRestored(success);
	}	
}
