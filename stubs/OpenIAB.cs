// Stand-in for the OpenIAB in-app billing plugin (OnePF.OpenIAB and its OpenIABEventManager):
// every call queues its answer, and OpenIABEventManager's Update raises it on a later frame, as the
// native plugin's answers arrive. Purchases answer unpaid (purchaseFailedEvent) unless a test has
// called OpenIAB.PayNextPurchase(); a paid purchase stays owned until it is consumed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace OnePF
{
	public class OpenIAB_Android
	{
		public const string STORE_NOKIA = "com.nokia.nstore";
	}

	public class Purchase
	{
		public string Sku;

		internal Purchase(string sku) {
			Sku = sku;
		}
	}

	public class Inventory
	{
		List<Purchase> _purchases;

		internal Inventory(List<Purchase> purchases) {
			_purchases = purchases;
		}

		public List<string> GetAllOwnedSkus() {
			List<string> skus = new List<string>();
			foreach (Purchase p in _purchases)
				skus.Add(p.Sku);
			return skus;
		}

		public List<Purchase> GetAllPurchases() {
			return new List<Purchase>(_purchases);
		}
	}

	public static class OpenIAB
	{
		static Dictionary<string, string> _storeSkus = new Dictionary<string, string>();
		static List<Purchase> _owned = new List<Purchase>();
		static bool _payNext;

		// Test hook: the next purchaseProduct is paid. Only tests call this.
		public static void PayNextPurchase() {
			_payNext = true;
		}

		/// <summary>
		/// Billing counts as supported only when the keys include the Nokia store key, unlike
		/// OpenIAB, which checks the store on the device.
		/// </summary>
		public static void init(Dictionary<string, string> storeKeys) {
			if (storeKeys.ContainsKey(OpenIAB_Android.STORE_NOKIA))
				OpenIABEventManager.QueueEvent("billingSupportedEvent", null, "");
			else
				OpenIABEventManager.QueueEvent("billingNotSupportedEvent", "no key for " + OpenIAB_Android.STORE_NOKIA, "");
		}

		/// <summary>
		/// The store argument is ignored: one store sku is kept per sku, where OpenIAB keeps a
		/// mapping for each store.
		/// </summary>
		public static void mapSku(string sku, string store, string storeSku) {
			_storeSkus[sku] = storeSku;
			Debug.Log("OpenIAB: " + sku + " is " + storeSku + " in " + store);
		}

		public static void purchaseProduct(string sku) {
			string storeSku;
			if (!_storeSkus.TryGetValue(sku, out storeSku))
				storeSku = sku;
			if (!_payNext) {
				OpenIABEventManager.QueueEvent("purchaseFailedEvent", "purchase of " + storeSku + " not paid", "");
				return;
			}
			_payNext = false;
			Purchase purchase = new Purchase(sku);
			_owned.Add(purchase);
			OpenIABEventManager.QueueEvent("purchaseSucceededEvent", purchase, sku + " (" + storeSku + ")");
		}

		/// <summary>
		/// Lists only purchases made and not consumed in this process, and never fails, unlike
		/// OpenIAB, which asks the store.
		/// </summary>
		public static void queryInventory() {
			Inventory inventory = new Inventory(new List<Purchase>(_owned));
			OpenIABEventManager.QueueEvent("queryInventorySucceededEvent", inventory, "owned: " + string.Join(",", inventory.GetAllOwnedSkus()));
		}

		public static void consumeProduct(Purchase purchase) {
			_owned.Remove(purchase);
			OpenIABEventManager.QueueEvent("consumePurchaseSucceededEvent", purchase, purchase.Sku);
		}

		public static void restoreTransactions() {
			OpenIABEventManager.QueueEvent("restoreSucceededEvent", null, "");
		}
	}
}

public class OpenIABEventManager : MonoBehaviour
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<OnePF.Purchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<OnePF.Inventory> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<OnePF.Purchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;
	public static event Action restoreSucceededEvent;
	public static event Action<string> restoreFailedEvent;

	class QueuedEvent
	{
		public int frame;
		public string name;
		public object arg;
		public string detail;
	}

	static Queue<QueuedEvent> _queue = new Queue<QueuedEvent>();

	// detail is the log text for an argument that is not a string.
	internal static void QueueEvent(string name, object arg, string detail) {
		QueuedEvent e = new QueuedEvent();
		e.frame = Time.frameCount;
		e.name = name;
		e.arg = arg;
		e.detail = arg is string ? (string)arg : detail;
		_queue.Enqueue(e);
	}

	void Update() {
		while (_queue.Count > 0 && _queue.Peek().frame < Time.frameCount) {
			QueuedEvent e = _queue.Dequeue();
			Debug.Log("OpenIABEventManager: " + e.name + " " + e.detail);
			// The failure events for inventory queries, consumes and restores are never raised
			// here.
			switch (e.name) {
			case "billingSupportedEvent": if (billingSupportedEvent != null) billingSupportedEvent(); break;
			case "billingNotSupportedEvent": if (billingNotSupportedEvent != null) billingNotSupportedEvent((string)e.arg); break;
			case "purchaseSucceededEvent": if (purchaseSucceededEvent != null) purchaseSucceededEvent((OnePF.Purchase)e.arg); break;
			case "purchaseFailedEvent": if (purchaseFailedEvent != null) purchaseFailedEvent((string)e.arg); break;
			case "queryInventorySucceededEvent": if (queryInventorySucceededEvent != null) queryInventorySucceededEvent((OnePF.Inventory)e.arg); break;
			case "consumePurchaseSucceededEvent": if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent((OnePF.Purchase)e.arg); break;
			case "restoreSucceededEvent": if (restoreSucceededEvent != null) restoreSucceededEvent(); break;
			}
		}
	}
}
