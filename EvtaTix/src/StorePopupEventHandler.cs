/// <summary>
/// What opened the store hears how it ended: gold bought, or not.
/// </summary>
public interface StorePopupEventHandler
{
    void StorePopupPurchaseCanceled();

    void StorePopupPurchaseSucceeded();
}
