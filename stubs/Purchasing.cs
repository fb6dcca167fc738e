// Stand-in for Unity IAP's codeless IAPButton and the app store behind it: the store answers
// unpaid unless a test's own call has set it to pay.
using UnityEngine.Events;

namespace UnityEngine.Purchasing
{
    public static class AppStore
    {
        // Not Unity API: only a test sets this, to have the store pay.
        public static bool paysForTest;

        internal static bool Purchase(string productId) { return paysForTest; }
    }

    public class IAPButton : MonoBehaviour
    {
        public string productId;
        public UnityEvent onPurchaseComplete = new UnityEvent();
        public UnityEvent onPurchaseFailed = new UnityEvent();

        public void PurchaseProduct()
        {
            if (AppStore.Purchase(productId)) onPurchaseComplete.Invoke();
            else onPurchaseFailed.Invoke();
        }
    }
}
