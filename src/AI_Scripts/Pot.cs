/*
 * Keeps the networked pot total. Additions and payouts go out as buffered Photon RPCs, so every
 * client, late joiners included, applies them in order. Each change refreshes the attached Text
 * label.
 */
using UnityEngine;
using UnityEngine.UI;

public class Pot : MonoBehaviour
{
    public int money;

    public void AddToPot(int amount){
		  GetComponent<PhotonView>().RPC("AddToPot_RPC", PhotonTargets.AllBuffered, amount);
    }

    [PunRPC]
    public void AddToPot_RPC(int amount){
      money += amount;
      UpdatePot();
    }

    [PunRPC]
    public void ResetPot_RPC(){
      money = 0;
      UpdatePot();
    }

    public void GivePotToWinner(){
      GetComponent<PhotonView>().RPC("GivePotToWinner_RPC",PhotonTargets.AllBuffered);
    }

    [PunRPC]
    public void GivePotToWinner_RPC(){
      // Credits the Player flagged as winner, or any Player if none is flagged, then zeroes the
      // pot on this client.
      GetWinner().bank += money;
      ResetPot_RPC();
    }

    private Player GetWinner(){
        foreach(Player p in FindObjectsOfType<Player>())
        {
            if(p.isWinner)
            {
                return p;
            }
        }
        return FindObjectOfType<Player>();
    }

    private void UpdatePot(){
      GetComponent<Text>().text = money.ToString() + "K";
    }
}
