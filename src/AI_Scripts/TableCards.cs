/*
 * Deals and reveals the five shared table cards over Photon. GetFiveCards draws five numbers from
 * Deck and sends them in one buffered RPC, so every client, including ones that join later, stores
 * the same numbers and sprites. The reveal methods play the drop sound and send buffered RPCs that
 * show the first three cards, then the fourth, then the fifth. ResetTable hides all five in the
 * same buffered way.
 */
using UnityEngine;
using UnityEngine.UI;

public class TableCards : MonoBehaviour
{
    public Image card1Image, card2Image, card3Image, card4Image, card5Image;
    public int card1, card2, card3, card4, card5;
    /// <summary>
    /// Filled from Player's card sprites in each GetFiveCards_RPC; card n uses element n-1.
    /// </summary>
    private Sprite[] cards;

    public void GetFiveCards(){
        int rcard1 = FindObjectOfType<Deck>().GetCard();
        int rcard2 = FindObjectOfType<Deck>().GetCard();
        int rcard3 = FindObjectOfType<Deck>().GetCard();
        int rcard4 = FindObjectOfType<Deck>().GetCard();
        int rcard5 = FindObjectOfType<Deck>().GetCard();
		// AllBuffered also runs the call on the sender and replays it to clients that join later.
		GetComponent<PhotonView>().RPC("GetFiveCards_RPC", PhotonTargets.AllBuffered, rcard1, rcard2, rcard3, rcard4, rcard5);
    }

    [PunRPC]
    public void GetFiveCards_RPC(int rcard1, int rcard2, int rcard3, int rcard4, int rcard5){
        card1 = rcard1;
        card2 = rcard2;
        card3 = rcard3;
        card4 = rcard4;
        card5 = rcard5;
        cards = FindObjectOfType<Player>().cards;
        card1Image.sprite = cards[rcard1-1];
        card2Image.sprite = cards[rcard2-1];
        card3Image.sprite = cards[rcard3-1];
        card4Image.sprite = cards[rcard4-1];
        card5Image.sprite = cards[rcard5-1];
    }

    /// <summary>
    /// Needs GetFiveCards to have run first so the images already hold the dealt sprites.
    /// </summary>
    public void ShowThreeCards(){
        FindObjectOfType<SoundManager>().PlayDropCardSound();
		GetComponent<PhotonView>().RPC("ShowThreeCards_RPC", PhotonTargets.AllBuffered);
    }

    [PunRPC]
    public void ShowThreeCards_RPC(){
        card1Image.enabled = true;
        card2Image.enabled = true;
        card3Image.enabled = true;
    }

    public void ShowFourthCard(){
        FindObjectOfType<SoundManager>().PlayDropCardSound();
		GetComponent<PhotonView>().RPC("ShowFourthCard_RPC", PhotonTargets.AllBuffered);
    }

    [PunRPC]
    public void ShowFourthCard_RPC(){
        card4Image.enabled = true;
    }

    public void ShowFifthCard(){
        FindObjectOfType<SoundManager>().PlayDropCardSound();
		GetComponent<PhotonView>().RPC("ShowFifthCard_RPC", PhotonTargets.AllBuffered);
    }

    [PunRPC]
    public void ShowFifthCard_RPC(){
        card5Image.enabled = true;
    }

    [PunRPC]
    public void HideAllCards_RPC(){
        card1Image.enabled = false;
        card2Image.enabled = false;
        card3Image.enabled = false;
        card4Image.enabled = false;
        card5Image.enabled = false;
    }

    public void ResetTable(){
		GetComponent<PhotonView>().RPC("HideAllCards_RPC", PhotonTargets.AllBuffered);
    }
}
