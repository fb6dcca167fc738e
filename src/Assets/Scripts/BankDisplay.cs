/*
 * Shows the saved bank total in this object's Text, refreshed each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class BankDisplay : MonoBehaviour
{
    void Update()
    {
        GetComponent<Text>().text = SavedDataManager.GetBank().ToString();
    }
}
