/*
 * Deals the five community cards for offline play and reveals them in poker order: three, then the
 * fourth, then the fifth. GetFiveCards must run first, because it draws the values and assigns the
 * sprites. The Show methods only enable the images and play a drop sound each time.
 */
using UnityEngine;
using UnityEngine.UI;

public class TableCardsAI : MonoBehaviour
{
    public Image card1Image, card2Image, card3Image, card4Image, card5Image;
    public int card1, card2, card3, card4, card5;
    private Sprite[] cards;

    public void GetFiveCards(){
        int r1 = FindObjectOfType<DeckAI>().GetCard();
        int r2 = FindObjectOfType<DeckAI>().GetCard();
        int r3 = FindObjectOfType<DeckAI>().GetCard();
        int r4 = FindObjectOfType<DeckAI>().GetCard();
        int r5 = FindObjectOfType<DeckAI>().GetCard();
        card1 = r1;
        card2 = r2;
        card3 = r3;
        card4 = r4;
        card5 = r5;
        // The sprite array comes from a PlayerAI. Card values are 1-based, so value 1 maps to
        // cards[0].
        cards = FindObjectOfType<PlayerAI>().cards;
        card1Image.sprite = cards[r1-1];
        card2Image.sprite = cards[r2-1];
        card3Image.sprite = cards[r3-1];
        card4Image.sprite = cards[r4-1];
        card5Image.sprite = cards[r5-1];
    }

    public void ShowThreeCards(){
        FindObjectOfType<SoundManager>().PlayDropCardSound();
        card1Image.enabled = true;
        card2Image.enabled = true;
        card3Image.enabled = true;
    }

    public void ShowFourthCard(){
        FindObjectOfType<SoundManager>().PlayDropCardSound();
        card4Image.enabled = true;
    }

    public void ShowFifthCard(){
        FindObjectOfType<SoundManager>().PlayDropCardSound();
        card5Image.enabled = true;
    }

    public void HideAllCards(){
        card1Image.enabled = false;
        card2Image.enabled = false;
        card3Image.enabled = false;
        card4Image.enabled = false;
        card5Image.enabled = false;
    }

    /// <summary>
    /// Resetting only hides the images. The stored card values and sprites stay until the next
    /// deal.
    /// </summary>
    public void ResetTable(){
        HideAllCards();
    }
}
