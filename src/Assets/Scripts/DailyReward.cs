/*
 * Grants coinReward once per day, storing the claimed day through SavedDataManager; a repeat claim
 * shows a brief error instead.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class DailyReward : MonoBehaviour
{
    public GameObject rewardGO;
    public Text rewardText;
    public Text errorUI;
    public float delayOfRewardAnimation = 5f;
    public int coinReward = 50000;

    private int lastHour;
    private int lastDay;

    public void GetDailyReward()
    {
        lastDay = SavedDataManager.GetLastDayRewarded();

        //If today is not rewarded then
        if((DateTime.Today - DateTime.MinValue).Days != lastDay)
        {
            StartCoroutine(GetReward());
        }
        else
        {
            errorUI.enabled = true;
            errorUI.text = "You got daily reward today.";
            // DisableText is found by name, so renaming it breaks hiding the message.
            Invoke("DisableText", 2);
        }
    }

    IEnumerator GetReward()
    {
        SavedDataManager.SaveBank(SavedDataManager.GetBank() + coinReward);
        rewardText.text = "You earned " + coinReward.ToString() + " coins";
        rewardGO.SetActive(true);
        // Coins and day are saved before the wait, so the claim is recorded before the animation
        // ends.
        SavedDataManager.SaveLastDayRewarded((DateTime.Today - DateTime.MinValue).Days);
        yield return new WaitForSeconds(delayOfRewardAnimation);
        rewardGO.SetActive(false);
    }

    void DisableText()
    {
        errorUI.enabled = false;
    }
}
