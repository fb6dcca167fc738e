/*
 * Tracks the offline pot. Each addition updates a running PlayerPrefs total, the shown money and
 * MoneyPrevious; a payout credits the winning PlayerAI and zeroes only money.
 */
using UnityEngine;
using UnityEngine.UI;

public class PotAI : MonoBehaviour
{
    public int MoneyPrevious;
    public int money;


    public void AddToPot(int amount){
      PlayerPrefs.SetInt("POT-Ammount", PlayerPrefs.GetInt("POT-Ammount") + amount);
      money += amount;
      // ResetPot does not clear MoneyPrevious, so it keeps growing across hands.
      MoneyPrevious += amount;
      UpdatePot();
    }

    public void ResetPot(){
      money = 0;
      UpdatePot();
    }

    public void GivePotToWinner(){
      GetWinner().bank += money;
      ResetPot();
    }

    private PlayerAI GetWinner(){
        foreach(PlayerAI p in FindObjectsOfType<PlayerAI>()){
            if(p.isWinner){
                return p;
            }
        }
        
		Debug.Log("Couldn't find the winner. Picking a random player as the winner...");
        return FindObjectOfType<PlayerAI>();
    }

    private void UpdatePot(){
      GetComponent<Text>().text = money.ToString() + "K";
    }
}
