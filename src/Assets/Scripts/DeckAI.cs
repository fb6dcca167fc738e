/*
 * A local 52-card deck, refilled on Awake. GetCard picks random numbers 1 to 52 until it finds a
 * card still present, then zeroes that slot.
 */
using UnityEngine;

public class DeckAI : MonoBehaviour
{
    int[] deck = new int[52];

    void Awake()
    {
        ResetDeck();
    }

    public void ResetDeck()
    {
        for (int i = 1; i <= 52; i++)
        {
            deck[i - 1] = i;
        }
    }

    public int GetCard()
    {
        int card = Random.Range(1, 53);
        while (deck[card - 1] == 0)
        {
            card = Random.Range(1, 53);
        }
        RemoveCardFromDeck(card);
        return card;
    }

    public void RemoveCardFromDeck(int card)
    {
        deck[card - 1] = 0;
    }
}
