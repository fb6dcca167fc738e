/*
 * Sends a Fold press to the local player. In AI mode that is each PlayerAI whose isLocal is set;
 * otherwise it is each Player whose PhotonView is owned here.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class FoldButton : MonoBehaviour
{
    public bool AI;

    public void Fold()
    {
        if (AI)
        {
            PlayerAI[] players = FindObjectsOfType<PlayerAI>();

            foreach (PlayerAI ai in players)
            {
                if (ai.isLocal)
                {
                    ai.Fold();
                }
            }
        }
        else
        {
            Player[] players = FindObjectsOfType<Player>();

            foreach (Player player in players)
            {
                // Other clients' players are skipped, so only this client's player folds.
                if (player.GetComponent<PhotonView>().isMine)
                {
                    player.Fold();
                }
            }
        }
    }
}
