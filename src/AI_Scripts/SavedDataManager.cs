/*
 * Stores and reads the player's persistent integers under fixed PlayerPrefs keys: bank, avatar
 * index, the day numbers of the last reward and the last wheel spin, and a load count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class SavedDataManager {
    const string BANK_KEY = "BANK";
    const string LAST_DAY_REWARDED_KEY = "LAST_DAY_REWARDED";
    const string LAST_DAY_WHEEL_KEY = "LAST_DAY_WHEEL_REWARDED";
    const string AVATAR_KEY = "AVATAR";
    const string LOADS_COUNT_KEY = "LOADS_COUNT";

    /// <summary>
    /// Logs each bank save to the console.
    /// </summary>
    public static void SaveBank(int money){
        PlayerPrefs.SetInt(BANK_KEY, money);
        Debug.Log("SavingBank");
    }

    /// <summary>
    /// PlayerPrefs.GetInt returns 0 for a key never saved, so a first run reads an empty bank and
    /// avatar index 0.
    /// </summary>
    public static int GetBank(){
        return PlayerPrefs.GetInt(BANK_KEY);
    }

    /// <summary>
    /// Days are whole day numbers; Wheel passes the days since DateTime.MinValue.
    /// </summary>
    public static void SaveLastDayWheel(int day){
        PlayerPrefs.SetInt(LAST_DAY_WHEEL_KEY, day);
    }

    public static int GetLastDayWheel(){
        return PlayerPrefs.GetInt(LAST_DAY_WHEEL_KEY);
    }

    public static void SaveLastDayRewarded(int day){
        PlayerPrefs.SetInt(LAST_DAY_REWARDED_KEY, day);
    }

    public static int GetLastDayRewarded(){
        return PlayerPrefs.GetInt(LAST_DAY_REWARDED_KEY);
    }

    public static void SaveAvatar(int avatarIndex){
        PlayerPrefs.SetInt(AVATAR_KEY, avatarIndex);
    }

    public static int GetAvatar(){
        return PlayerPrefs.GetInt(AVATAR_KEY);
    }

    public static void SaveLoadsCount(int loads){
        PlayerPrefs.SetInt(LOADS_COUNT_KEY, loads);
    }

    public static int GetLoadsCount(){
        return PlayerPrefs.GetInt(LOADS_COUNT_KEY);
    }


}
