// Stand-in for Plugin.InAppBilling, the app store's billing service. It answers unpaid: no purchase is
// made and none is found, unless a test's own call has recorded one.
namespace Plugin.InAppBilling.Abstractions
{
    public enum ItemType { InAppPurchase, Subscription }

    public interface IInAppBillingVerifyPurchase { }

    public class InAppBillingPurchase
    {
        public string ProductId { get; set; }
    }
}

namespace Plugin.InAppBilling
{
    using Plugin.InAppBilling.Abstractions;

    public static class CrossInAppBilling
    {
        public static InAppBilling Current { get; } = new();
    }

    public class InAppBilling
    {
        readonly List<InAppBillingPurchase> purchases = new();

        // For tests only: records a purchase as if the store had one for this product.
        public void RecordPurchase(string productId) => purchases.Add(new InAppBillingPurchase { ProductId = productId });

        public Task<bool> ConnectAsync() => Task.FromResult(true);

        public Task DisconnectAsync() => Task.CompletedTask;

        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload, IInAppBillingVerifyPurchase verifyPurchase = null) =>
            Task.FromResult(purchases.FirstOrDefault(p => p.ProductId == productId));

        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType, IInAppBillingVerifyPurchase verifyPurchase = null) =>
            Task.FromResult<IEnumerable<InAppBillingPurchase>>(purchases.ToList());
    }
}
