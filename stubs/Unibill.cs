// Stand-in for the Unibill purchasing plugin (Unibiller): reads the inventory file that
// SfUnibillConfig writes, and answers every purchase unpaid (onPurchaseFailed) unless a test has
// called Unibiller.PayNextPurchase(). Answers are raised at once, inside the call.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Unibill.Impl
{
	public enum UnibillState
	{
		SUCCESS,
		SUCCESS_WITH_ERRORS,
		CRITICAL_ERROR
	}

	public class PurchasableItem
	{
		public string Id;
		public string localizedTitle;
		public string localizedPriceString;
		public string receipt;
		internal bool consumable;
		internal string storeId;
	}

	public static class Unibiller
	{
		public static event Action<UnibillState> onBillerReady;
		/// <summary>
		/// onPurchaseCancelled and onPurchaseRefunded are never raised by this stub.
		/// </summary>
		public static event Action<PurchasableItem> onPurchaseCancelled;
		public static event Action<PurchasableItem> onPurchaseComplete;
		public static event Action<PurchasableItem> onPurchaseFailed;
		public static event Action<PurchasableItem> onPurchaseRefunded;
		public static event Action<bool> onTransactionsRestored;

		static Dictionary<string, PurchasableItem> _items = new Dictionary<string, PurchasableItem>();
		/// <summary>
		/// Purchase counts live only in memory and start at zero each run, unlike Unibill, which
		/// keeps them across runs.
		/// </summary>
		static Dictionary<string, int> _counts = new Dictionary<string, int>();
		static bool _payNext;

		// Test hook: the next initiatePurchase is paid. Only tests call this.
		public static void PayNextPurchase() {
			_payNext = true;
		}

		// The caller passes null: the inventory always comes from the file SfUnibillConfig writes.
		public static void Initialise(object hostedConfig) {
			_items = new Dictionary<string, PurchasableItem>();
			UnibillState state = UnibillState.SUCCESS;
			try {
				JObject inventory = JObject.Parse(File.ReadAllText(Application.persistentDataPath + "/unibillInventory.json.txt"));
				string platform = (string)inventory["androidBillingPlatform"];
				foreach (JProperty entry in ((JObject)inventory["purchasableItems"]).Properties()) {
					JObject def = (JObject)entry.Value;
					JObject platforms = (JObject)def["platforms"];
					PurchasableItem item = new PurchasableItem();
					item.Id = entry.Name;
					item.localizedTitle = (string)def["name"];
					item.localizedPriceString = (string)platforms["GooglePlay"]["priceInLocalCurrency"] ?? string.Empty;
					item.consumable = (string)def["@purchaseType"] == "Consumable";
					item.storeId = (string)platforms[platform][platform + ".Id"] ?? entry.Name;
					_items[item.Id] = item;
				}
			} catch (Exception e) {
				Debug.LogError("Unibill: cannot read the inventory: " + e.Message);
				state = UnibillState.CRITICAL_ERROR;
			}
			Debug.Log("Unibill: ready " + state + ", " + _items.Count + " items");
			if (onBillerReady != null) onBillerReady(state);
		}

		public static PurchasableItem GetPurchasableItemById(string id) {
			PurchasableItem item;
			_items.TryGetValue(id, out item);
			return item;
		}

		public static int GetPurchaseCount(string id) {
			int count;
			_counts.TryGetValue(id, out count);
			return count;
		}

		public static void initiatePurchase(string id) {
			PurchasableItem item = GetPurchasableItemById(id);
			if (item == null) {
				Debug.LogError("Unibill: unknown purchasable item " + id);
				return;
			}
			if (!_payNext) {
				Debug.Log("Unibill: purchase of " + id + " not paid");
				if (onPurchaseFailed != null) onPurchaseFailed(item);
				return;
			}
			_payNext = false;
			_counts[id] = item.consumable ? GetPurchaseCount(id) + 1 : 1;
			// The receipt is built here from a new order id, the store id and the time, not
			// returned by a store.
			Dictionary<string, object> receipt = new Dictionary<string, object>();
			receipt.Add("orderId", Guid.NewGuid().ToString());
			receipt.Add("productId", item.storeId);
			receipt.Add("purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
			item.receipt = JsonConvert.SerializeObject(receipt);
			Debug.Log("Unibill: purchase of " + id + " complete");
			if (onPurchaseComplete != null) onPurchaseComplete(item);
		}

		/// <summary>
		/// Always reports success and re-delivers no owned items, unlike Unibill, which raises
		/// onPurchaseComplete for restored purchases.
		/// </summary>
		public static void restoreTransactions() {
			Debug.Log("Unibill: transactions restored");
			if (onTransactionsRestored != null) onTransactionsRestored(true);
		}
	}
}
