/*
 * Credits purchased chips to the saved bank, and clears or sets the error label depending on the
 * purchase outcome.
 */
using UnityEngine;
using UnityEngine.UI;

public class IAPManager : MonoBehaviour
{
    public Text errorUI;

    public void AddChips(int chips)
    {

        SavedDataManager.SaveBank(SavedDataManager.GetBank() + chips);
        errorUI.text = string.Empty;
    }

    public void OnPurchaseFailed()
    {
        errorUI.text = "Purchase cancelled or failed.";
    }
}
