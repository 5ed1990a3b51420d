/// <summary>
/// Base for a store biller: SfLibBillerManager keeps one instance in _biller, and callers such as
/// Program's buy and restore commands use its Do and Get methods directly, by SfPurchase or by id.
/// Subclasses report outcomes through the protected On methods, each forwarding to the matching
/// SfLibBillerManager callback only when one is set, so an outcome raised before the host sets it
/// is dropped without a trace.
/// </summary>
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
		if(SfLibBillerManager.onBillerReady != null) SfLibBillerManager.onBillerReady(result);
	}

	protected void OnPurchaseComplete(string id, string receipt) {
		if(SfLibBillerManager.onPurchaseComplete != null) SfLibBillerManager.onPurchaseComplete(id, receipt);
	}

	protected void OnPurchaseFailed(string id) {
		if(SfLibBillerManager.onPurchaseFailed != null) SfLibBillerManager.onPurchaseFailed(id);
	}

	protected void OnPurchaseCancelled(string id) {
		if(SfLibBillerManager.onPurchaseCancelled != null) SfLibBillerManager.onPurchaseCancelled(id);
	}

	protected void OnPurchaseRefunded(string id) {
		if(SfLibBillerManager.onPurchaseRefunded != null) SfLibBillerManager.onPurchaseRefunded(id);
	}

	protected void OnTransactionsRestored(bool success) {
		if(SfLibBillerManager.onTransactionsRestored != null) SfLibBillerManager.onTransactionsRestored(success);
	}
}
