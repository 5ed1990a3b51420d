/*
 * A purchasable item under Sparrow: _id names it and _consumable flags it, and each store has an
 * override whose _override switch goes with its own _id, as Levels sets for coins on Google Play
 * and Nokia.
 */
using UnityEngine;

public class SfPurchase : MonoBehaviour
{
	[System.Serializable]
	public class StoreOverride
	{
		public bool _override;
		public string _id;
	}

	public string _id;
	public bool _consumable;

	public StoreOverride _googlePlay = new StoreOverride();
	public StoreOverride _amazonAppStore = new StoreOverride();
	public StoreOverride _appleAppStore = new StoreOverride();
	public StoreOverride _macAppStore = new StoreOverride();
	public StoreOverride _windowsPhone8AppStore = new StoreOverride();
	public StoreOverride _windowsAppStore = new StoreOverride();
	public StoreOverride _nokiaAppStore = new StoreOverride();
}
