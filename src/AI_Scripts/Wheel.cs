/*
 * Spins a reward wheel from a random starting angle and slows it each frame until it stops. It
 * then adds the fixed reward to the saved bank, saves today's day number, shows a message, and
 * loads the Lobby scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Wheel : MonoBehaviour
{
    public GameObject wheel;
    public GameObject pointer;
    public GameObject rewardGO;
    public Text rewardText;
    /// <summary>
    /// Added as set on the component; the angle where the wheel stops does not change it.
    /// </summary>
    public int reward;
    public float rotationSpeed = 1.0f;
    public float rotationDecreasePerSecond = 0.05f;
    bool gaveReward;
    private void Start()
    {
        RandomInitialRotation();
    }

    void Update()
    {
        if (rotationSpeed > 0)
        {
            // Turns rotationSpeed degrees per frame while the slowdown is scaled by time; with the
            // defaults of 1.0 and 0.05 the wheel stops after about 20 seconds.
            wheel.transform.Rotate(new Vector3(0, 0, rotationSpeed));
            rotationSpeed -= rotationDecreasePerSecond * Time.deltaTime;
        }
        else if(rotationSpeed <= 0 && !gaveReward){
            rotationSpeed = 0;
            StartCoroutine(GiveReward());
            gaveReward = true;
        }
    }

    void RandomInitialRotation(){
        float rotation = Random.Range(0f, 360f);
        wheel.transform.eulerAngles = new Vector3(0, 0, rotation);
    }

    IEnumerator GiveReward(){
        float delayOfRewardAnimation = 2f;
        SavedDataManager.SaveBank(SavedDataManager.GetBank() + reward);
        rewardText.text = ("You earned " + reward + " coins");
        rewardGO.SetActive(true);
        // The day number is the count of days since DateTime.MinValue, stored through
        // SavedDataManager.
        SavedDataManager.SaveLastDayWheel((System.DateTime.Today - System.DateTime.MinValue).Days);
        yield return new WaitForSeconds(delayOfRewardAnimation);
        rewardGO.SetActive(false);
        // The lobby loads about four seconds after the stop: two for the message and two more
        // here.
        StartCoroutine(LoadLobbyLevelInSeconds());
    }

    IEnumerator LoadLobbyLevelInSeconds(){
        float delay = 2f;
        yield return new WaitForSeconds(delay);
        SceneManager.LoadScene("Lobby");
    }
}
