#if UNITY_ANDROID

using System.Collections.Generic;
using UnityEngine;
using OnePF;

public class SfBillerIntegrationNokia : SfLibBillerIntegration
{
	enum enNokiaBillerStates
	{
		LIMBO,						// Nothing is happening 
		INITIALIZING_FOR_PURCHASE,	// Initializing biller. on completion, go to PURCHASING
		INITIALIZING_FOR_RESTORE,	// Initializting biller. on completion, go to RESTORING
		INITIALIZED,	            // Biller is up, idle
		QUERYING_INVENTORY,			// Querying for inventory, after consuming a transaction, to retain consumability
		QUERYING_INVENTORY_FOR_RESTORE, // Querying for inventory before completing everything
		PURCHASING,					// Purchase in progress
		RESTORING,					// Restoring transactions in progress
		CONSUMING					// Consuming a purchase
	}

	static string _lastPurchaseAttemptID = null;

	enNokiaBillerStates _integrationState = enNokiaBillerStates.LIMBO;
	bool _billerInitialized = false;
	bool _lastConsumeFailed = false;
	List<string> _ownedSkus = null;
	
	public SfBillerIntegrationNokia() {}
	override public bool DoInitialise() {
		Debug.Log("NokiaX hooking");
		OpenIABEventManager.billingSupportedEvent += OnBillerSupported;
		OpenIABEventManager.billingNotSupportedEvent += OnBillerNotSupported;
		OpenIABEventManager.purchaseSucceededEvent += OnPurchaseCompleteEvent;
		OpenIABEventManager.purchaseFailedEvent += OnPurchaseFailedEvent;
		OpenIABEventManager.restoreFailedEvent += OnRestoreFailedEvent;
		OpenIABEventManager.restoreSucceededEvent += OnTransactionsRestoredEvent;
		OpenIABEventManager.queryInventorySucceededEvent += OnQueryInventorySucceededEvent;
		OpenIABEventManager.queryInventoryFailedEvent += OnQueryInventoryFailedEvent;
		OpenIABEventManager.consumePurchaseSucceededEvent += OnConsumePurchaseSucceededEvent;
		OpenIABEventManager.consumePurchaseFailedEvent += OnConsumePurchaseFailedEvent;
		OnBillerReadyEvent();//Debug only		
		return true;
	}
	
	override public bool DoInitiatePurchase(SfPurchase item) {
		return DoInitiatePurchase(item._id);
	}
	
	override public bool DoInitiatePurchase(string purchaseId) {
		bool result;
		switch(_integrationState)
		{
		case enNokiaBillerStates.LIMBO:
			_lastPurchaseAttemptID = purchaseId;
			_integrationState = enNokiaBillerStates.INITIALIZING_FOR_PURCHASE;
			InitOpenIAB();
			result = true;
			break;
		case enNokiaBillerStates.INITIALIZED:
			_lastPurchaseAttemptID = purchaseId;
			_integrationState = enNokiaBillerStates.PURCHASING;
			OnePF.OpenIAB.purchaseProduct(purchaseId);		
			result = true;
			break;
		default:
			result = false;
			break;
		}
		Debug.Log("NokiaX - Initiate purchase:" + result);
		return result;
	}
	
	override public string GetPurchasePrice(string purchaseId) {
		return string.Empty;
	}
	
	override public string GetPurchaseTitle(string purchaseId) {
		return string.Empty;
	}
	
	override public int GetPurchaseCount(SfPurchase item) {					
		return GetPurchaseCount(item._id);
	}
	
	override public int GetPurchaseCount(string purchaseId) {
		int count = 0;
		if(_ownedSkus!=null)
		{
			foreach(string sku in _ownedSkus)
			{
				if (sku.Equals(purchaseId)) {
					count = 1;
				}	
			}
		}
		return count;
	}

	override public bool DoRestoreTransactions()
	{
		bool result;
		switch(_integrationState)
		{
		case enNokiaBillerStates.LIMBO:			
			_integrationState = enNokiaBillerStates.INITIALIZING_FOR_RESTORE;
			InitOpenIAB();
			result = true;
			break;
		case enNokiaBillerStates.INITIALIZED:
			_integrationState = enNokiaBillerStates.RESTORING;
			OnePF.OpenIAB.restoreTransactions();
			result = true;
			break;
		default:
			result = false;
			break;
		}
		return result;
	}

	void OnBillerReadyEvent() {
		OnBillerReady(enSfBillerResult.SUCCESS);
	}

	void OnBillerFailedEvent() {
		OnBillerReady(enSfBillerResult.CRITICAL_ERROR);
	}
	
	void OnPurchaseCompleteEvent(OnePF.Purchase item) {		
		Debug.Log("NokiaX - Purchase success");
		OnPurchaseComplete(item.Sku,string.Empty);
		SfPurchase purchase = SfLibBillerManager._purchases.Find(p=>p._id.Equals(item.Sku));
		if(purchase._consumable)
		{
			_integrationState =  enNokiaBillerStates.CONSUMING;
			OpenIAB.consumeProduct(item);
		}
		else
		{
			_integrationState = enNokiaBillerStates.QUERYING_INVENTORY;
			OpenIAB.queryInventory();
		}	
	}
	
	void OnPurchaseFailedEvent(string error) {
		Debug.Log("NokiaX - Purchase failed:"+error);
		OnPurchaseFailed(_lastPurchaseAttemptID);
		//consume
		//basically some transactions can fail due to network issues
		//according to stackoverflow, there is actually no way to cancel 
		//these failed transactions
		//so this is a feeble attempt	
		_integrationState = enNokiaBillerStates.QUERYING_INVENTORY;
		OpenIAB.queryInventory();
	}
	
	void OnConsumePurchaseSucceededEvent(Purchase item)
	{
		Debug.Log("NokiaX - Consume succeeded");
		_integrationState = enNokiaBillerStates.QUERYING_INVENTORY;
		OpenIAB.queryInventory();
	}	
	
	void OnConsumePurchaseFailedEvent(string error)	{
		Debug.Log("NokiaX - Consume failed: "+error);
		_lastConsumeFailed = true;
		_integrationState = enNokiaBillerStates.QUERYING_INVENTORY;
		OpenIAB.queryInventory();
	}
	
	void OnTransactionsRestoredEvent()	{
		_integrationState = enNokiaBillerStates.QUERYING_INVENTORY_FOR_RESTORE;
		OpenIAB.queryInventory();
	}
	
	void OnRestoreFailedEvent(string error) {
		_integrationState = enNokiaBillerStates.QUERYING_INVENTORY;
		OpenIAB.queryInventory();
		OnTransactionsRestored(false);
	}

	void InitOpenIAB() {
		string key="key";
		Dictionary<string, string> storeKeys = new Dictionary<string, string>();
		storeKeys.Add(OnePF.OpenIAB_Android.STORE_NOKIA, key);
		OnePF.OpenIAB.init(storeKeys);		
		Debug.Log("NokiaX - Init open iab");
	}
	
	void OnQueryInventorySucceededEvent(Inventory inventory) {			
		//Enumerate	all skus and update available skus
		_ownedSkus = inventory.GetAllOwnedSkus();
		switch(_integrationState)
		{
		case enNokiaBillerStates.QUERYING_INVENTORY:
			break;
		case enNokiaBillerStates.QUERYING_INVENTORY_FOR_RESTORE:
			OnTransactionsRestored(true);
			break;
		}
		//Let's check for consumables
		if(_lastConsumeFailed)
		{
			_lastConsumeFailed = false;
			_integrationState = enNokiaBillerStates.INITIALIZED;
		}
		else
		{
			bool _foundConsumable=false;
			List<OnePF.Purchase> purchases=inventory.GetAllPurchases();
			for(int i =0;i<purchases.Count && !_foundConsumable;++i)
			{
				SfPurchase purchase = SfLibBillerManager._purchases.Find(p=>p._id.Equals(purchases[i].Sku));
				if(purchase!= null && purchase._consumable)
				{
					_foundConsumable = true;
					_integrationState = enNokiaBillerStates.CONSUMING;
					OpenIAB.consumeProduct(purchases[i]);
				}
			}
			if(!_foundConsumable)
				_integrationState = enNokiaBillerStates.INITIALIZED;
		}
		Debug.Log("NokiaX - Query succceded");
	}
	
	void OnQueryInventoryFailedEvent(string error) {
		switch(_integrationState)
		{
		case enNokiaBillerStates.QUERYING_INVENTORY:
			_integrationState = enNokiaBillerStates.INITIALIZED;
			break;
		case enNokiaBillerStates.QUERYING_INVENTORY_FOR_RESTORE:
			OnTransactionsRestored(true);
			_integrationState = enNokiaBillerStates.INITIALIZED;
			break;
		}
		Debug.Log("NokiaX - Query failed:"+error);
	}	

	void OnBillerSupported() {
		switch(_integrationState)
		{
		case enNokiaBillerStates.INITIALIZING_FOR_PURCHASE:
			_integrationState = enNokiaBillerStates.PURCHASING;
			OnePF.OpenIAB.purchaseProduct(_lastPurchaseAttemptID);		
			break;
		case enNokiaBillerStates.INITIALIZING_FOR_RESTORE:
			_integrationState = enNokiaBillerStates.RESTORING;
			OnePF.OpenIAB.restoreTransactions();
			break;
		}
		Debug.Log("NokiaX - biller supported");
	}

	void OnBillerNotSupported(string error) {
		bool restoring = _integrationState == enNokiaBillerStates.INITIALIZING_FOR_RESTORE;
		_integrationState  = enNokiaBillerStates.LIMBO;
		if(restoring)
			OnTransactionsRestored(false);
		else
			OnPurchaseFailed(_lastPurchaseAttemptID);
		Debug.Log("NokiaX - biller not supported");
	}
}
#endif
