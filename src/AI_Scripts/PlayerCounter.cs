/*
 * Counts the networked Player or offline PlayerAI objects in the scene, picked by the AI flag, and
 * stores the result in playerCount before returning it.
 */
using UnityEngine;

public class PlayerCounter : MonoBehaviour
{
    public bool AI;
    private int playerCount;

    public int GetPlayerCount(){
        if(!AI){
            int counter = 0;
            foreach(Player p in FindObjectsOfType<Player>()){
                counter++;
            }
            playerCount = counter;
        }
        else if(AI){
            int counter = 0;
            foreach(PlayerAI p in FindObjectsOfType<PlayerAI>()){
                counter++;
            }
            playerCount = counter;
        }

        return playerCount;
    }
}
