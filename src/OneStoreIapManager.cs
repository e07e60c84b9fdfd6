/*
 * One Store in-app purchases: Init connects the store; Purchase shows the indicator and buys the product.
 * A paid purchase is granted through SamsungMgr.PurchaseComplete (which closes the indicator); an unpaid
 * one just closes the indicator.
 */
using UnityEngine;
using Platform;

public class OneStoreIapManager : SingletonMono<OneStoreIapManager>
{
    private bool m_isInit;

    public void Init()
    {
        if (m_isInit)
        {
            return;
        }

        m_isInit = StoreBilling.Connect();
    }

    public void Purchase(string sku)
    {
        if (!m_isInit)
        {
            Debug.Log("Purchase FAIL. Not initialized.");
            return;
        }

        SingletonUi<GuiIndicator>.Instance.Open();

        if (StoreBilling.Purchase(sku) != null)
        {
            SingletonMono<SamsungMgr>.Instance.PurchaseComplete(sku);
        }
        else
        {
            SingletonUi<GuiIndicator>.Instance.Close();
        }
    }
}
