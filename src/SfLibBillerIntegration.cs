public abstract class SfLibBillerIntegration
{
	public abstract bool DoInitialise();
	public abstract bool DoInitiatePurchase(SfPurchase item);
	public abstract bool DoInitiatePurchase(string purchaseId);
	public abstract string GetPurchasePrice(string purchaseId);
	public abstract string GetPurchaseTitle(string purchaseId);
	public abstract int GetPurchaseCount(SfPurchase item);
	public abstract int GetPurchaseCount(string purchaseId);
	public abstract bool DoRestoreTransactions();

	protected void OnBillerReady(enSfBillerResult result) {
		SfLibBillerManager.FireBillerReady(result);
	}

	protected void OnPurchaseComplete(string id, string receipt) {
		SfLibBillerManager.FirePurchaseComplete(id, receipt);
	}

	protected void OnPurchaseFailed(string id) {
		SfLibBillerManager.FirePurchaseFailed(id);
	}

	protected void OnPurchaseCancelled(string id) {
		SfLibBillerManager.FirePurchaseCancelled(id);
	}

	protected void OnPurchaseRefunded(string id) {
		SfLibBillerManager.FirePurchaseRefunded(id);
	}

	protected void OnTransactionsRestored(bool success) {
		SfLibBillerManager.FireTransactionsRestored(success);
	}
}
