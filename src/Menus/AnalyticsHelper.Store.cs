// The black market's analytics event: the store closed, with the first real-money offer bought in it or with none.
public partial class AnalyticsHelper
{
    public void LogStoreDialogEvent(GameOffer offer = null)
    {
        // Sends "Store:Closed", or "Store:Bought:" plus the offer's key name, with count 1.
        Send("Store:" + (offer == null ? "Closed" : "Bought:" + offer.KeyName), 1);
    }
}
