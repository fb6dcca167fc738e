/*
 * Reads the slider value, truncated to int, and raises that amount for the local PlayerAI or,
 * online, for the Player whose PhotonView is owned here.
 */
using UnityEngine;
using UnityEngine.UI;

public class RaiseButton : MonoBehaviour
{
    public bool AI;
    public Slider raiseSlider;

    public void Raise(){
		if(AI){
			foreach(PlayerAI p in FindObjectsOfType<PlayerAI>()){
            	if(p.isLocal){
					int money = (int)raiseSlider.value;
					p.Raise(money);
            	}
			}
		}
		else{
			foreach(Player p in FindObjectsOfType<Player>()){
            	if(p.GetComponent<PhotonView>().isMine){
					int money = (int)raiseSlider.value;
					p.Raise(money);
            	}
			}
		}
    }
}
