/*
 * Checks the saved bank against a minimum before letting the player create or join a networked
 * table or start an AI game, and writes a message to the error label when the bank is short.
 */
using UnityEngine;
using UnityEngine.UI;

public class LobbyManager : MonoBehaviour
{
    public Text errorUI;

    public void CreateTable()
    {
        if (SavedDataManager.GetBank() >= 500000)
        {
            // Creating a table and starting an AI game show an interstitial first, but joining a
            // random table does not.
            AdsManager.instance.ShowInterstitial();
            FindObjectOfType<NetworkManager>().CreateRoom();
        }
        else
        {
            errorUI.text = "Not enough money to join room. You need at least 500.000";
        }
    }

    public void JoinRandomTable()
    {
        if (SavedDataManager.GetBank() >= 500000)
        {
            FindObjectOfType<NetworkManager>().JoinRandomRoom();
        }
        else
        {
            errorUI.text = "Not enough money to join room. You need at least 500.000";
        }
    }

    public void JoinAI()
    {
        if (SavedDataManager.GetBank() >= 400000)
        {
            AdsManager.instance.ShowInterstitial();
            FindObjectOfType<LevelManager>().LoadLevel("AI");
        } else
        {
            errorUI.text = "Not enough money to join AI. You need at least 400.000";
        }
    }
}
