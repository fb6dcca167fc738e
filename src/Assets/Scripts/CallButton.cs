/*
 * Sends a Call press to the local player. In AI mode that is each PlayerAI marked local; otherwise
 * it is each networked Player whose PhotonView this client owns.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CallButton : MonoBehaviour
{
    public bool AI;

    public void Call()
    {
        if (AI)
        {
            PlayerAI[] players = FindObjectsOfType<PlayerAI>();

            foreach (PlayerAI ai in players)
            {
                if (ai.isLocal)
                {
                    ai.Call();
                }
            }
        }
        else
        {
            Player[] players = FindObjectsOfType<Player>();

            foreach (Player player in players)
            {
                // Only this client's own Player acts, so the copies of other players in the scene
                // are skipped.
                if (player.GetComponent<PhotonView>().isMine)
                {
                    player.Call();
                }
            }
        }
    }
}
