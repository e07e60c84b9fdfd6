// Stand-in switch shared by the billing stand-ins (Unity IAP, One Store billing): every purchase answers
// unpaid. Only a test's own call to SetPaidForTest(true) makes purchases paid; nothing in the game calls it.
namespace Platform
{
    public static class FakeBilling
    {
        private static int s_lastTransaction;

        internal static bool Paid { get; private set; }

        public static void SetPaidForTest(bool paid)
        {
            Paid = paid;
        }

        internal static string NextTransactionId()
        {
            return "DW." + (++s_lastTransaction).ToString("D6");
        }
    }
}
