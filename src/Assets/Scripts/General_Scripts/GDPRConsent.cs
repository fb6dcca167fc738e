/*
 * Gates startup on GDPR consent stored in PlayerPrefs. Without consent, the consent menu is shown.
 * A menu choice through SetGdprConsentValue records it and reruns the check, which then spawns the
 * ads manager and loads the next scene in build order.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GDPRConsent : MonoBehaviour
{
    public GameObject adsManager;
    public GameObject gdprMenu;

    public bool resetAll = false;

    void Start()
    {
        if (resetAll)
            PlayerPrefs.DeleteAll();
        InitializationGDPR();
    }

    void InitializationGDPR()
    {
        // A missing key reads as 0, so only the value 3 skips the menu.
        switch (PlayerPrefs.GetInt("GDPR"))
        {
            case 3:
                Instantiate(adsManager);
                SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
                break;
            default:
                gdprMenu.SetActive(true);
                break;
        }
    }

    public void SetGdprConsentValue(int val)
    {
        PlayerPrefs.SetInt("GDPRConsent", val);
        PlayerPrefs.SetInt("GDPR", 3);
        InitializationGDPR();
    }
}
