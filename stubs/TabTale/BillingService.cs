// Stand-in for the publisher SDK's billing (in-app purchases): there is no store here, so every purchase
// ends unpaid and fails, and restoring finds nothing. Only a test's own call may set PaidForTests, which
// makes purchases succeed. Prices come from the in-app purchase table.
using System;
using strange.extensions.signal.impl;

namespace TabTale
{
    public class PurchaseIAPResult
    {
        public string iapConfigId = "";
        public bool success;
    }

    public interface IBillingService
    {
        Signal<bool> purchasesRestoredSignal { get; }

        string GetLocalizedPriceString(string iapConfigId);

        void PurchaseItem(string iapConfigId, Action<PurchaseIAPResult> done);

        void RestorePurchases();
    }

    public class BillingService : IBillingService
    {
        /// <summary>Never set by the game: only a test sets it, to see paid purchases go through.</summary>
        public static bool PaidForTests { get; set; }

        [Inject]
        public IAPConfigModel iapConfigModel { get; set; }

        public Signal<bool> purchasesRestoredSignal { get; } = new Signal<bool>();

        public string GetLocalizedPriceString(string iapConfigId)
        {
            IAPConfigData iap = iapConfigModel.GetConfig(iapConfigId);
            return iap == null ? "" : iap.price;
        }

        public void PurchaseItem(string iapConfigId, Action<PurchaseIAPResult> done)
        {
            bool paid = PaidForTests && iapConfigModel.GetConfig(iapConfigId) != null;
            UnityEngine.Debug.Log("Billing stand-in: purchase of " + iapConfigId + (paid ? " paid (test)" : " not paid"));
            done(new PurchaseIAPResult { iapConfigId = iapConfigId, success = paid });
        }

        /// <summary>Nothing was ever paid, so nothing is restored.</summary>
        public void RestorePurchases()
        {
            purchasesRestoredSignal.Dispatch(false);
        }
    }
}
