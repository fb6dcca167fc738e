/*
 * Tracks which of the 52 cards are still left, and keeps each client's copy in step through
 * buffered Photon RPCs. ResetDeck refills every slot, and GetCard draws a random remaining card
 * and clears it on all clients.
 */
using UnityEngine;

public class Deck : MonoBehaviour
{
    int[] deck = new int[52];

    void Start()
    {
        ResetDeck();
    }

    public void ResetDeck()
    {
        GetComponent<PhotonView>().RPC("ResetDeck_RPC", PhotonTargets.AllBuffered);
    }

    [PunRPC]
    public void ResetDeck_RPC()
    {
        for (int i = 1; i <= 52; i++)
        {
            deck[i - 1] = i;
        }
    }

    public int GetCard()
    {
        // The int upper bound is exclusive, so card is 1 to 52.
        int card = Random.Range(1, 53);
        // A slot of zero marks a drawn card, so this retries until it finds one still present.
        while (deck[card - 1] == 0)
        {
            card = Random.Range(1, 53);
        }
        GetComponent<PhotonView>().RPC("RemoveCardFromDeck_RPC", PhotonTargets.AllBuffered, card);
        return card;
    }

    [PunRPC]
    public void RemoveCardFromDeck_RPC(int card)
    {
        deck[card - 1] = 0;
    }
}
