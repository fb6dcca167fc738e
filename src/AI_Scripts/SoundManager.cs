/*
 * Plays randomly chosen clips for table events on one AudioSource. For the drop card, check and
 * bet sounds, the clip index is drawn once. Unless AI is set, that index is sent through the
 * PhotonView as an RPC to all clients so each one plays the same clip; with AI set, the RPC method
 * runs only locally. The deal and collect chips sounds always play locally.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public bool AI;
    public AudioClip[] dealCards;
    public AudioClip[] dropCard;
    public AudioClip[] check;
    public AudioClip[] bet;
    public AudioClip[] collectChips;

    private AudioSource audioSource;

    /// <summary>
    /// Every sound uses this single source, so starting a new clip stops the one playing.
    /// </summary>
    private void Start(){
        audioSource = GetComponent<AudioSource>();
    }

    public void PlayDealCardsSound(){
        // Random.Range with ints excludes the upper bound, so i is a valid index as long as the
        // array is not empty.
        int i = Random.Range(0, dealCards.Length);
        audioSource.clip = dealCards[i];
        audioSource.Play();
    }

    public void PlayDropCardSound(){
        int i = Random.Range(0, dropCard.Length);
        if(AI){
            PlayDropCardSound_RPC(i);
        }
        else{
			GetComponent<PhotonView>().RPC("PlayDropCardSound_RPC", PhotonTargets.All, i);
        }
    }

    [PunRPC]
    public void PlayDropCardSound_RPC(int soundIndex){
        audioSource.clip = dropCard[soundIndex];
        audioSource.Play();
    }

    public void PlayCheckSound(){
        int i = Random.Range(0, check.Length);
        if(AI){
            PlayCheckSound_RPC(i);
        }
        else{
			GetComponent<PhotonView>().RPC("PlayCheckSound_RPC", PhotonTargets.All, i);
        }
    }

    [PunRPC]
    public void PlayCheckSound_RPC(int soundIndex){
        audioSource.clip = check[soundIndex];
        audioSource.Play();
    }

    public void PlayBetSound(){
        int i = Random.Range(0, bet.Length);
        if(AI){
            PlayBetSound_RPC(i);
        }
        else{
			GetComponent<PhotonView>().RPC("PlayBetSound_RPC", PhotonTargets.All, i);
        }
    }

    [PunRPC]
    public void PlayBetSound_RPC(int soundIndex){
        audioSource.clip = bet[soundIndex];
        audioSource.Play();
    }

    public void PlayCollectChipsSound(){
        int i = Random.Range(0, collectChips.Length);
        audioSource.clip = collectChips[i];
        audioSource.Play();
    }
}
