/*
 * Drives one seat at a poker table against computer players: it holds the seat's two cards, chip
 * bank and current bet, keeps its UI up to date, and makes timed random moves for seats that are
 * not local. The game manager hands out turns through TakeCallTurn or TakeCheckTurn. A local seat
 * answers through the enabled buttons, while Update spots the turn flag on other seats and starts
 * RandomCall or RandomCheck. Every bet goes through Raise_RPC, which copies this seat's running
 * bet into every seat's previousBet, so previousBet - bet is what a seat still owes. Call and
 * Raise then pass the turn on unless the game manager reports that all players have called.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PlayerAI : MonoBehaviour
{
    public bool isLocal;
    public PlayerGender gender;
    [Tooltip("The seat that the player is currently sitting")]
    public int seatId;

    public Image rightCard, leftCard;
    /// <summary>
    /// Card sprites indexed by card number minus one, so card 1 shows cards[0].
    /// </summary>
    public Sprite[] cards;
    /// <summary>
    /// Display text for each combination value from 0 to 9, read by ShowCardCombination.
    /// </summary>
    public string[] cardCombinationStrings;
    public Image currentChipsDisplay;
    public Image avatarImage;
    public Text usernameUI;
    public Text bankUI;
    public Text betUI;
    public GameObject statusBar;
    public Slider betSlider;

    //Buttons
    public Button foldButton, checkButton, callButton, raiseButton;

    //Other
    public int card1, card2, cardCombinationValue, card1Value, card2Value;
    /// <summary>
    /// bet is what this seat has put in so far; previousBet is the running bet of whichever seat
    /// last went through Raise_RPC.
    /// </summary>
    public int bet, previousBet;

    //Bools
    public bool call, check, fold, isWinner, leavingRoom, checkTurn, callTurn;

    //Others
    private GameManagerAI gameManager;
    /// <summary>
    /// Grows only on the local seat, by each raise amount times 1000, in Raise.
    /// </summary>
    public int totalBet;

    //Sync Variables
    public string username = "Default";
    public int bank = 400;

    /// <summary>
    /// Cards are drawn before the game manager is looked up. A local seat takes its name from
    /// Photon, falling back to "Local Player" when that is empty, and uses its saved avatar. Other
    /// seats get a random avatar and keep the username field as set.
    /// </summary>
    private void Start(){
        GetTwoCards();
        gameManager = FindObjectOfType<GameManagerAI>();

        if(isLocal){
            username = PhotonNetwork.playerName;
            if(username == string.Empty){
                username = "Local Player";
            }            
            SyncUsername(username);
            SetAvatar(SavedDataManager.GetAvatar());
            
            // Needs the four button fields to be assigned already, since GetButtons is not called
            // here.
            DisableAllButtons();
        }
        else{
			SetRandomAvatar();
            SyncUsername(username);
        }

        statusBar.SetActive(false);
    }

    /// <summary>
    /// Runs every frame: looks up the game manager again, refreshes the bank text and, on the local
    /// seat, the slider limits.
    /// </summary>
    private void Update(){
        gameManager = FindObjectOfType<GameManagerAI>();
        UpdateBank();
        if(isLocal){
            UpdateSliderValues();
        }
        // Once the phase is 5 or more, a seat with less than 4 (the amount AssignBigBlind posts)
        // leaves. The local seat starts LeaveRoom once, guarded by leavingRoom, and any other seat
        // is destroyed.
        if(bank < 4 && FindObjectOfType<GameManagerAI>().phase >= 5){
            if(isLocal && !leavingRoom){
                leavingRoom = true;
                StartCoroutine(LeaveRoom());
            }
            else if(!isLocal){
                Destroy(gameObject);
            }
        }
        // With a single player left, this seat leaves the room whether it is local or not;
        // leavingRoom stops the coroutine from starting again every frame.
        if(FindObjectOfType<PlayerCounter>().GetPlayerCount() == 1 && !leavingRoom){
            leavingRoom = true;
            StartCoroutine(LeaveRoom());
        }

        // The turn flag is cleared before the coroutine starts, so a computer seat acts only once
        // per turn.
        if(checkTurn && !isLocal){
            checkTurn = false;
            StartCoroutine(RandomCheck());
        }
        else if(callTurn && !isLocal){
            callTurn = false;
            StartCoroutine(RandomCall());
        }
    }

    public void EnableChipsDisplay(){
        currentChipsDisplay.enabled = true;
    }

    public void DisableChipsDisplay(){
        currentChipsDisplay.enabled = false;
    }

	/// <summary>
	/// Maps a random draw to a fixed avatar index that depends on the seat's gender; a gender other
	/// than Male or Female sets no avatar.
	/// </summary>
	private void SetRandomAvatar(){
        int randomIndex = Random.Range(0, 6);

        if(gender == PlayerGender.Male){
            if(randomIndex == 0){
                SetAvatar(0);
            }
            else if(randomIndex == 1){
                SetAvatar(5);
            }
            else if(randomIndex ==2){
                SetAvatar(10);
            }
            else if(randomIndex == 3){
                SetAvatar(7);
            }
            else if(randomIndex == 4){
                SetAvatar(8);
            }
            else if(randomIndex == 5){
                SetAvatar(15);
            }
            else if(randomIndex == 6){
                SetAvatar(2);
            }
        }
        else if(gender == PlayerGender.Female){
            if(randomIndex == 0){
                SetAvatar(4);
            }
            else if(randomIndex == 1){
                SetAvatar(6);
            }
            else if(randomIndex ==2){
                SetAvatar(9);
            }
            else if(randomIndex == 3){
                SetAvatar(11);
            }
            else if(randomIndex == 4){
                SetAvatar(12);
            }
            else if(randomIndex == 5){
                SetAvatar(14);
            }
            else if(randomIndex == 6){
                SetAvatar(1);
            }
        }
    }

    /// <summary>
    /// Waits three seconds, then asks the game manager to leave the room.
    /// </summary>
    public IEnumerator LeaveRoom(){
        yield return new WaitForSeconds(3f);
        FindObjectOfType<GameManagerAI>().LeaveRoom();
    }

    /// <summary>
    /// After a three second pause, a computer seat with nothing to call picks 1 (check) or 2
    /// (raise) with equal odds.
    /// </summary>
    public IEnumerator RandomCheck(){
        yield return new WaitForSeconds(3f);

        int randomChoice = Random.Range(1,3); //1 for check, 2 for raise

        //Check if another player is all in
        foreach(PlayerAI p in FindObjectsOfType<PlayerAI>()){
            if(p.bank == 0){
                Check();
                randomChoice = 100;
                break;
            }
        }

        if(randomChoice == 1 || randomChoice == 3){
            Check();
        }
        else if(randomChoice == 2){
            // Tries bank divided by a random divisor from 2 to 9 first, then divisors 2 through 9
            // in order, and raises the first share that is positive and covers the amount owed.
            // Example: bank 30, owed 12, first divisor 5 gives 6, too small, so amount becomes 2
            // and 30/2 = 15 is raised.
            bool raise = false;
            int amount = Random.Range(2, 10);

            for(int i = 2; i <= 10; i++){
                if(bank / amount >= previousBet - bet && bank / amount > 0 && !raise){
                    Raise(bank / amount);
                    raise = true;
                    break;
                }
                else{
                    amount = i;
                }   
            } 
            // If no share fits, the seat calls instead.
            if(!raise){
                Call();
            }  
        }
    }

    /// <summary>
    /// After three seconds, the seat calls on two of the three possible draws and folds on the
    /// third.
    /// </summary>
    public IEnumerator RandomCall(){
        yield return new WaitForSeconds(3f);

        int randomChoice = Random.Range(1,4); //1 or 2 for call, 3 for fold

        if(randomChoice == 1 || randomChoice == 2 || randomChoice == 4){
            Call();
        }
        else if(randomChoice == 3){
            Fold();
        }
    }

    /// <summary>
    /// The slider is found by tag each frame. Its minimum is the amount owed, previousBet - bet,
    /// but becomes the whole bank when previousBet is above the bank; the maximum is the bank.
    /// Example: previousBet 10, bet 4, bank 50 gives a range of 6 to 50.
    /// </summary>
    private void UpdateSliderValues(){
        if(isLocal){
            betSlider = GameObject.FindGameObjectWithTag("Bet Slider").GetComponent<Slider>();
            if(previousBet > bank){
                betSlider.minValue = bank;
            }
            else{
                betSlider.minValue = previousBet - bet;
            }
            betSlider.maxValue = bank;
        }
    }

    /// <summary>
    /// Indexes AvatarManager's avatars, so avatarIndex must be within that array.
    /// </summary>
    public void SetAvatar(int avatarIndex){
        avatarImage.sprite = FindObjectOfType<AvatarManager>().avatars[avatarIndex];
    }

    public void SetSeatId(int id){
        seatId = id;
    }

    /// <summary>
    /// Clears the combination text from the last hand, draws two cards from DeckAI and reveals them
    /// only on the local seat.
    /// </summary>
    public void GetTwoCards(){
        FindObjectOfType<CardCombinationUI>().DisableUI();
        FindObjectOfType<CardCombinationUI>().ui.text = string.Empty;
        int rCard1 = FindObjectOfType<DeckAI>().GetCard();
        int rCard2 = FindObjectOfType<DeckAI>().GetCard();
        if(isLocal){
            ShowCards();
        }

        SetTwoCards(rCard1, rCard2);
    }

    /// <summary>
    /// Card numbers start at 1: card n shows sprite cards[n-1].
    /// </summary>
    public void SetTwoCards(int rcard1, int rcard2){
        card1 = rcard1;
        card2 = rcard2;
        rightCard.sprite = cards[rcard1-1];
        leftCard.sprite = cards[rcard2-1];
    }

    /// <summary>
    /// Scores the two hole cards with each of the ten ways to pick three of the five table cards
    /// and keeps the highest score. The running maximum starts at 0, so the stored result is never
    /// below 0. Needs gameManager to be set by Start or Update first.
    /// </summary>
    public void CalculateCardCombination(){
        SetCardsValue();
        TableCardsAI t = FindObjectOfType<TableCardsAI>();
        int value1 = gameManager.CardCombination(card1, card2, t.card1, t.card2, t.card3);
        int value2 = gameManager.CardCombination(card1, card2, t.card1, t.card3, t.card4);
        int value3 = gameManager.CardCombination(card1, card2, t.card1, t.card4, t.card5);
        int value4 = gameManager.CardCombination(card1, card2, t.card1, t.card2, t.card4);
        int value5 = gameManager.CardCombination(card1, card2, t.card1, t.card2, t.card5);
        int value6 = gameManager.CardCombination(card1, card2, t.card2, t.card3, t.card4);
        int value7 = gameManager.CardCombination(card1, card2, t.card2, t.card4, t.card5);
        int value8 = gameManager.CardCombination(card1, card2, t.card2, t.card3, t.card5);
        int value9 = gameManager.CardCombination(card1, card2, t.card3, t.card4, t.card5);
        int value10 = gameManager.CardCombination(card1, card2, t.card1, t.card3, t.card5);
        int[] arrayOfValues = {value1, value2, value3, value4, value5, value6, value7, value8, value9, value10};
        int combinationValue = 0;
        for(int i = 0; i < arrayOfValues.Length; i++){
            if(arrayOfValues[i] > combinationValue){
                combinationValue = arrayOfValues[i];
            }
        }
        SetCardCombinationValue(combinationValue);
    }

    public void SetWinner(bool boolean){
        isWinner = boolean;
    }

    public void SetCardsValue(){
        card1Value = gameManager.ValueOfCard(card1);
        card2Value = gameManager.ValueOfCard(card2);
    }

    [PunRPC]
    public void SetCardCombinationValue(int value){
        cardCombinationValue = value;
    }

    /// <summary>
    /// Plays the collect chips sound, then shows the winner's name with the text for
    /// cardCombinationValue. A value outside 0 to 9 leaves the panel unchanged.
    /// </summary>
    public void ShowCardCombination(){
        FindObjectOfType<SoundManager>().PlayCollectChipsSound();
        for(int i = 0; i <= 9; i++){
            if(cardCombinationValue == i){
                FindObjectOfType<CardCombinationUI>().EnableUI();
                FindObjectOfType<CardCombinationUI>().ui.text = "Winner "+usernameUI.text + "\n" + cardCombinationStrings[i];
            }
        }
    }

    public void ShowCards(){
        rightCard.enabled = true;
        leftCard.enabled = true;
    }

    public void HideCards(){
        rightCard.enabled = false;
        leftCard.enabled = false;
    }

    public void AddToBank(int money){
        bank += money;
        UpdateBank();
    }

    public void RemoveFromBank(int money){
        bank -= money;
        UpdateBank();
    }

    public void UpdateBank(){
        // Shows the bank with a K suffix, e.g. 400 as 400K.
        bankUI.text = bank.ToString() + "K";
    }

    public void UpdateWholeBank(){
    }

    /// <summary>
    /// Skipped after a fold so the FOLD label set by Fold stays visible.
    /// </summary>
    public void UpdateBet(){
        if(!fold){
            betUI.text = bet.ToString();
        }
    }

    public void SyncUsername(string name){
        usernameUI.text = name;
    }

    /// <summary>
    /// Pays the amount owed, previousBet - bet, capped at the bank; e.g. owing 10 with a bank of 3
    /// pays 3.
    /// </summary>
    public void Call(){
        FindObjectOfType<SoundManager>().PlayBetSound();
        
        if(previousBet - bet > bank){
            Raise_RPC(bank);
        }
        else{
            Raise_RPC(previousBet-bet);
        }
        SetCallBool(true);
        EnableChipsDisplay();

        // Passes the turn on unless every player has now called.
        if(!FindObjectOfType<GameManagerAI>().AllPlayersCalled()){
            FindObjectOfType<GameManagerAI>().GiveNextTurn();
        }
    }

    /// <summary>
    /// A zero raise returns at once and does not pass the turn.
    /// </summary>
    public void Raise(int money){
        if(money == 0){
            return;
        }

        foreach(PlayerAI p in FindObjectsOfType<PlayerAI>()){
            if(p.isLocal && p == this){
                totalBet += money * 1000;
            }
        }

        FindObjectOfType<SoundManager>().PlayBetSound();
        
        // A raise larger than the bank puts in the whole bank.
        if(money > bank){
            Raise_RPC(bank);
        }
        else{
            Raise_RPC(money); 
        }

        // All calls are reset before this seat marks itself called, so every other seat must
        // answer the raise again.
        FindObjectOfType<GameManagerAI>().ResetAllCalls();
        SetCallBool(true);
        EnableChipsDisplay();

        if(!FindObjectOfType<GameManagerAI>().AllPlayersCalled()){
            FindObjectOfType<GameManagerAI>().GiveNextTurn();
        }

	}

    /// <summary>
    /// Adds money to this seat's bet and sets every seat's previousBet to that total, making it the
    /// amount the others must match. It is called directly, not sent over the network.
    /// </summary>
    public void Raise_RPC(int money){
        bet += money;
        foreach(PlayerAI p in FindObjectsOfType<PlayerAI>()){
            p.SetPreviousBet(bet);
        }
        bank -= money;
        UpdateBank();
        UpdateBet();
    }

    /// <summary>
    /// Passes the turn without checking whether all players have acted.
    /// </summary>
    public void Check(){
        FindObjectOfType<SoundManager>().PlayCheckSound();
        SetCheckBool(true);
        FindObjectOfType<GameManagerAI>().GiveNextTurn();
    }

    public void Fold(){
        SetFoldBool(true);
        betUI.text = "FOLD";
        FindObjectOfType<GameManagerAI>().GiveNextTurn();
    }

    public void SetCallBool(bool boolean){
        call = boolean;
    }

    public void SetCheckBool(bool boolean){
        check = boolean;
    }

    public void SetFoldBool(bool boolean){
        fold = boolean;
    }

    /// <summary>
    /// Clears call and check for a new betting round but keeps the fold flag; ResetCallAndFold also
    /// clears fold.
    /// </summary>
    public void ResetCall(){
        SetCallBool(false);
        SetCheckBool(false);
        DisableChipsDisplay();
    }

    public void ResetCallAndFold(){
        SetCallBool(false);
        SetCheckBool(false);
        SetFoldBool(false);
        DisableChipsDisplay();
    }

    public void SetPreviousBet(int prevBet){
        previousBet = prevBet;
    }

    public void ResetBet(){
        bet = 0;
        UpdateBet();
        DisableChipsDisplay();
    }

    /// <summary>
    /// Posts 2 as the small blind; unlike AssignBigBlind, it does not turn on the chips display.
    /// </summary>
    public void AssignSmallBlind(){
        int money = 2;
        Raise_RPC(money);
    }

    public void AssignBigBlind(){
        int money = 4;
        EnableChipsDisplay();
        Raise_RPC(money);
    }

    /// <summary>
    /// A local seat gets its fold, call and raise buttons; on other seats Update reads callTurn to
    /// start RandomCall.
    /// </summary>
    public void TakeCallTurn(){
        statusBar.SetActive(true);
        if(isLocal){
            EnableCallButtons();
        }
        callTurn = true;
    }

    /// <summary>
    /// A local seat gets its fold, check and raise buttons; on other seats Update reads checkTurn
    /// to start RandomCheck.
    /// </summary>
    public void TakeCheckTurn(){
        statusBar.SetActive(true);
        if(isLocal){
            EnableCheckButtons();
        }
        checkTurn = true;       
    }

    /// <summary>
    /// Clearing both flags stops a computer move from starting if Update has not yet seen the turn.
    /// </summary>
    public void RemoveTurn(){
        statusBar.SetActive(false);
        if(isLocal){
            DisableAllButtons();
        }
        callTurn = false;
        checkTurn = false;       
    }

    /// <summary>
    /// Finds the shared table buttons by their marker components; it must run before the enable and
    /// disable methods are used.
    /// </summary>
    public void GetButtons(){
        foldButton = FindObjectOfType<FoldButton>().GetComponent<Button>();
        checkButton = FindObjectOfType<CheckButton>().GetComponent<Button>();
        callButton = FindObjectOfType<CallButton>().GetComponent<Button>();
        raiseButton = FindObjectOfType<RaiseButton>().GetComponent<Button>();
    }

    public void DisableAllButtons(){
        foldButton.interactable = false;
        checkButton.interactable = false;
        callButton.interactable = false;
        raiseButton.interactable = false;
    }

    public void EnableCallButtons(){
        foldButton.interactable = true;
        checkButton.interactable = false;
        callButton.interactable = true;
        raiseButton.interactable = true;
    }

    public void EnableCheckButtons(){
        foldButton.interactable = true;
        checkButton.interactable = true;
        callButton.interactable = false;
        raiseButton.interactable = true;
    }
}
