/*
 * Handles the login screen. Start hides the menu and fills in the last saved username, and
 * LoginToMaster saves the entered name and hands it to NetworkManager to connect.
 */
using UnityEngine;
using UnityEngine.UI;

public class Login : MonoBehaviour
{
    public Canvas loginMenu;
    public InputField usernameInput;

    NetworkManager networkManager;

    const string USERNAME_KEY = "USERNAME";
    const string FIRST_TIME_LOGIN_KEY = "FIRST_TIME_LOGIN";

    void Start()
    {
        DisableLoginMenu();
        networkManager = FindObjectOfType<NetworkManager>();
        usernameInput.text = PlayerPrefs.GetString(USERNAME_KEY);
        AdsManager.instance.ShowInterstitial();
    }

    public void EnableLoginMenu()
    {
        loginMenu.enabled = true;
    }

    public void DisableLoginMenu()
    {
        loginMenu.enabled = false;
    }

    public void LoginToMaster()
    {
        // A missing flag reads as 0, so the first login with a non-empty name seeds the bank with
        // 2,000,000. It then sets the flag to 1, so later logins take the else branch without
        // reseeding.
        if (PlayerPrefs.GetInt(FIRST_TIME_LOGIN_KEY) == 0)
        {
            if (usernameInput.text != string.Empty)
            {
                Debug.LogError("Saving to bank");
                var firstTimePay = 2000000;
                Debug.LogError("FristTimePay" + firstTimePay);
                SavedDataManager.SaveBank(firstTimePay);
                PlayerPrefs.SetInt(FIRST_TIME_LOGIN_KEY, 1);
                PlayerPrefs.SetString(USERNAME_KEY, usernameInput.text);
                networkManager.LoginToMaster(usernameInput.text);
            }
        }
        else
        {
            // An empty name does nothing in either branch, and no message is shown.
            if (usernameInput.text != string.Empty)
            {
                PlayerPrefs.SetString(USERNAME_KEY, usernameInput.text);
                networkManager.LoginToMaster(usernameInput.text);
            }
        }
    }
}
