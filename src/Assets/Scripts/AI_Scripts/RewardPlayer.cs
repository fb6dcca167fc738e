using UnityEngine;

public class RewardPlayer : MonoBehaviour
{
    //Pays the pot amounts saved by PotAI to the local player when it wins, then clears them
    public void GiveRewardToPlayer(){
        foreach(PlayerAI p in FindObjectsOfType<PlayerAI>()){
            if(p.isLocal && p.isWinner){
                // The saved pot is counted in thousands, so a pot of 50 adds 50000 to the saved
                // bank.
                SavedDataManager.SaveBank(SavedDataManager.GetBank() + PlayerPrefs.GetInt("POT-Ammount") * 1000);
            }
        }
        PlayerPrefs.SetInt("POT-Ammount", 0);
    }
}
