/*
 * Sends a Check press to the local player: every PlayerAI flagged local in AI mode, otherwise
 * every networked Player whose PhotonView belongs to this client.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CheckButton : MonoBehaviour
{
    public bool AI;

    public void Check()
    {
        if (AI)
        {
            PlayerAI[] players = FindObjectsOfType<PlayerAI>();

            foreach (PlayerAI ai in players)
            {
                if (ai.isLocal)
                {
                    ai.Check();
                }
            }
        }
        else
        {
            Player[] players = FindObjectsOfType<Player>();

            foreach (Player player in players)
            {
                // isMine filters out the copies of other clients' players, so only the local
                // player checks.
                if (player.GetComponent<PhotonView>().isMine)
                {
                    player.Check();
                }
            }
        }
    }
}
