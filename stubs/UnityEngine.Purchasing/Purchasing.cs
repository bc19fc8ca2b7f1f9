// Stand-in for Unity IAP (UnityEngine.Purchasing), the billing service: a product, the failure
// reasons and the store. The store answers every purchase unpaid; only a test's own call
// (Store.AnswerPaid = true) makes it answer paid.
using System;

namespace UnityEngine.Purchasing
{
    public class Product
    {
        public Product(string id) { this.id = id; }
        public string id { get; }
    }

    public enum PurchaseFailureReason { PaymentDeclined }

    public static class Store
    {
        /// <summary>Set only by a test: the store then answers paid.</summary>
        public static bool AnswerPaid;

        public static void InitiatePurchase(Product product, Action<Product> onCompleted, Action<Product, PurchaseFailureReason> onFailed)
        {
            if (AnswerPaid) onCompleted(product);
            else onFailed(product, PurchaseFailureReason.PaymentDeclined);
        }
    }
}
