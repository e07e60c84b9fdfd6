// Stand-in for the One Store billing SDK: connect, then purchase by product id. A purchase answers
// unpaid unless a test's own call (FakeBilling.SetPaidForTest) set it paid; a paid one returns its
// purchase id. Each purchase is printed "[Billing] ...".
using System;

namespace Platform
{
    public static class StoreBilling
    {
        public static bool Connect()
        {
            Console.WriteLine("[Billing] store connected");
            return true;
        }

        // The purchase id, or null when unpaid.
        public static string Purchase(string productId)
        {
            if (!FakeBilling.Paid)
            {
                Console.WriteLine("[Billing] " + productId + ": unpaid");
                return null;
            }
            string purchaseId = FakeBilling.NextTransactionId();
            Console.WriteLine("[Billing] " + productId + ": paid (" + purchaseId + ")");
            return purchaseId;
        }
    }
}
