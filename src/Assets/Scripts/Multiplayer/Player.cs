/*
 * Drives one seated poker player over Photon, keeping its cards, bank, bet and turn flags mirrored
 * on every client through RPCs. On the owning client, Start broadcasts the name, avatar and two
 * dealt cards as buffered RPCs so players who join later also receive them. Update counts down the
 * turn timer and acts automatically when it runs out. Call, Raise, Check and Fold send RPCs that
 * change bet and bank everywhere and then hand the turn on through GameManager. Raise_RPC writes
 * the new bet into every Player's previousBet, and the call amount and bet slider are derived from
 * that shared value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Player : MonoBehaviour
{
    /// <summary>
    /// Chooses the chip image in SetDefaultChipDisplay_RPC; only seats 1 to 8 are mapped, and any
    /// other value leaves the current choice as it was.
    /// </summary>
    [Tooltip("The seat that the player is currently sitting")]
    public int seatId;

    // Player cards images and sprites
    public Image rightCard;
    public Image leftCard;
    /// <summary>
    /// Indexed by card number minus one, so card numbers start at 1: card 1 shows cards[0].
    /// </summary>
    public Sprite[] cards;
    /// <summary>
    /// Indexed by cardCombinationValue in ShowCardCombination_RPC, which only reads indices 0 to 9.
    /// </summary>
    public string[] cardCombinationStrings;

    // Chips display
    public Image chipsDisplayUp;
    public Image chipsDisplayDown;
    public Image chipsDisplayLeft;
    public Image chipsDisplayRight;

    // Player UI
    public Image avatarImage;
    public Text usernameUI;
    public Text bankUI;
    public Text betUI;
    /// <summary>
    /// Counted in thousands: the label shows "500K" for 500, and UpdateWholeBank_RPC multiplies by
    /// 1000 before saving.
    /// </summary>
    public int bank = 500;
    int savedBank = 500; // the bank last written to the saved bank
    public GameObject statusBar;
    public Image timerProgress;
    public GameObject chatGO;
    public Text chatUI;
    Coroutine hideChat; // the timer hiding the last chat message

    // Player actions UI
    public Slider betSlider;
    public Button foldButton;
    public Button checkButton;
    public Button callButton;
    public Button raiseButton;

    // Player card combination
    public int card1;
    public int card2;
    public int cardCombinationValue;

    // For kicker
    public int card1Value;
    public int card2Value;

    // Player betting values
    public int bet;
    public int previousBet;

    // Player boolean variables
    public bool isLeader;
    public bool hasTurn;
    public bool call;
    public bool check;
    public bool fold;
    public bool isWinner;
    /// <summary>
    /// Set before LeaveRoom starts so that later frames do not start it again.
    /// </summary>
    public bool leavingRoom;

    // Timer variables;
    float initialTime = 15;
    float turnCounter = 15;

    // Components
    GameManager gameManager;
    Image currentChipsDisplay;

    // Start is called before the first frame update
    void Start()
    {
        // Only the owning client runs the setup; AllBuffered keeps the calls for clients that join
        // later.
        if (GetComponent<PhotonView>().isMine)
        {
            Debug.Log(PhotonNetwork.player.NickName + " is the local player");
            GetComponent<PhotonView>().RPC("SyncUsername_RPC", PhotonTargets.AllBuffered, PhotonNetwork.playerName);
            GetComponent<PhotonView>().RPC("SetAvatar_RPC", PhotonTargets.AllBuffered, SavedDataManager.GetAvatar());

            GetComponent<PhotonView>().RPC("SetStatusBar_RPC", PhotonTargets.AllBuffered, false);

            // Called directly rather than as an RPC, so the cards are drawn from this client's
            // Deck and then broadcast.
            GetTwoCards_RPC();
            GetButtons();
            DisableAllButtons();
            SetDefaultChipDisplay();

            gameManager = FindObjectOfType<GameManager>();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Reassigned on every client each frame, which gives non-owner copies the gameManager that
        // SetCardsValue_RPC reads; Start sets it only on the owner.
        gameManager = FindObjectOfType<GameManager>();

        UpdateBank();
        UpdateSliderValues();
        // 4 is the big blind posted by AssignBigBlind. While the phase is 5, the owner saves its
        // bank and leaves the room after a delay.
        if (bank < 4 && FindObjectOfType<GameManager>().phase == 5 && GetComponent<PhotonView>().isMine && !leavingRoom)
        {
            leavingRoom = true;
            UpdateWholeBank_RPC();
            StartCoroutine(LeaveRoom());
        }

        if (hasTurn)
        {
            // Only the client where a TakeCall/TakeCheck RPC set hasTurn runs the countdown, and
            // it sends the fill fraction to all clients each frame.
            turnCounter -= Time.deltaTime;
            GetComponent<PhotonView>().RPC("SyncTimerBar_RPC", PhotonTargets.All, turnCounter / initialTime);

            if (turnCounter <= 0)
            {
                // Runs every frame while the counter stays at or below zero; it does nothing if
                // neither the call nor the check button is interactable.
                SkipTurn();
            }
        }
    }

    public void SetDefaultChipDisplay()
    {
        GetComponent<PhotonView>().RPC("SetDefaultChipDisplay_RPC", PhotonTargets.AllBuffered);
    }

    [PunRPC]
    public void SetDefaultChipDisplay_RPC()
    {
        if (seatId == 1 || seatId == 8)
        {
            currentChipsDisplay = chipsDisplayUp;
        }
        else if (seatId == 2 || seatId == 3)
        {
            currentChipsDisplay = chipsDisplayLeft;
        }
        else if (seatId == 4 || seatId == 5)
        {
            currentChipsDisplay = chipsDisplayDown;
        }
        else if (seatId == 6 || seatId == 7)
        {
            currentChipsDisplay = chipsDisplayRight;
        }
    }

    public void EnableChipsDisplay()
    {
        // The seat mapping is sent before the toggle so that every client has currentChipsDisplay
        // assigned when the enable or disable RPC arrives.
        SetDefaultChipDisplay();
        GetComponent<PhotonView>().RPC("EnableChipsDisplay_RPC", PhotonTargets.AllBuffered); 
    }

    public void DisableChipsDisplay()
    {
        SetDefaultChipDisplay();
        GetComponent<PhotonView>().RPC("DisableChipsDisplay_RPC", PhotonTargets.AllBuffered);
    }

    [PunRPC]
    public void EnableChipsDisplay_RPC()
    {
        currentChipsDisplay.enabled = true;
    }

    [PunRPC]
    public void DisableChipsDisplay_RPC()
    {
        currentChipsDisplay.enabled = false;
    }

    public void MakeLeader()
    {
        // Sent only to the owning client, which then broadcasts the flag and marks its own
        // GameManager as leader.
        GetComponent<PhotonView>().RPC("MakeLeader_RPC", PhotonPlayer.Find(GetComponent<PhotonView>().ownerId));
    }

    [PunRPC]
    public void MakeLeader_RPC()
    {
        GetComponent<PhotonView>().RPC("SetLeader_RPC", PhotonTargets.AllBuffered, true);
        FindObjectOfType<GameManager>().isLeader = true;
    }

    [PunRPC]
    public void SetLeader_RPC(bool boolean)
    {
        isLeader = boolean;
    }

    [PunRPC]
    public void SetStatusBar_RPC(bool boolean)
    {
        statusBar.SetActive(boolean);
    }

    IEnumerator LeaveRoom()
    {
        yield return new WaitForSeconds(3f);
        // Runs after a 3-second delay, so the saved bank is written before GameManager leaves the
        // room.
        FindObjectOfType<GameManager>().LeaveRoom();
    }

    public void ChatMessage(string msg)
    {
        GetComponent<PhotonView>().RPC("ChatMessage_RPC", PhotonTargets.All, msg);
    }

    [PunRPC]
    public void ChatMessage_RPC(string msg)
    {     
        chatUI.text = msg;
        chatGO.SetActive(true);
        // A new message stops the pending hide timer, so every message stays visible for the full
        // 5 seconds.
        if (hideChat != null)
        {
            StopCoroutine(hideChat);
        }
        hideChat = StartCoroutine(DeactivateChatAfterSeconds());
    }

    IEnumerator DeactivateChatAfterSeconds()
    {
        float delay = 5f;
        yield return new WaitForSeconds(delay);
        chatGO.SetActive(false);
        chatUI.text = string.Empty;
    }

    void UpdateSliderValues()
    {
        if (GetComponent<PhotonView>().isMine)
        {
            // The slider is looked up by tag every frame. Its minimum is the amount needed to call
            // and its maximum is the whole bank, e.g. previousBet 10, bet 4, bank 20 gives a range
            // of 6 to 20. When previousBet exceeds the bank, the minimum becomes the bank.
            betSlider = GameObject.FindGameObjectWithTag("Bet Slider").GetComponent<Slider>();

            if(previousBet > bank)
            {
                betSlider.minValue = bank;
            }
            else
            {
                betSlider.minValue = previousBet - bet;
            }

            betSlider.maxValue = bank;
        }
    }

    [PunRPC]
    public void SetAvatar_RPC(int avatarIndex)
    {
        // avatarIndex comes from the owner's SavedDataManager.GetAvatar and indexes
        // AvatarManager.avatars on each client.
        avatarImage.sprite = FindObjectOfType<AvatarManager>().avatars[avatarIndex];
    }

    [PunRPC]
    public void SetSeatId(int id)
    {
        seatId = id;
    }

    public void GetTwoCards()
    {
        // Routed to the owning client so that the owner does the drawing, as it does in Start.
        GetComponent<PhotonView>().RPC("GetTwoCards_RPC", PhotonPlayer.Find(GetComponent<PhotonView>().ownerId));
    }

    [PunRPC]
    public void GetTwoCards_RPC()
    {
        FindObjectOfType<SoundManager>().PlayDealCardsSound();

        int randomCard1;
        int randomCard2;

        randomCard1 = FindObjectOfType<Deck>().GetCard();
        randomCard2 = FindObjectOfType<Deck>().GetCard();

        // The cards are shown locally, then the drawn numbers are sent buffered so every copy of
        // this player holds the same card values.
        ShowCards_RPC();
        GetComponent<PhotonView>().RPC("SetTwoCards_RPC", PhotonTargets.AllBuffered, randomCard1, randomCard2);
    }

    [PunRPC]
    public void SetTwoCards_RPC(int rcard1, int rcard2)
    {
        card1 = rcard1;
        card2 = rcard2;

        // rightCard shows card1 and leftCard shows card2.
        rightCard.sprite = cards[rcard1 - 1];
        leftCard.sprite = cards[rcard2 - 1];
    }

    public void CalculateCardCombination()
    {
        // Asks every client to compute kicker values from the hole cards.
        GetComponent<PhotonView>().RPC("SetCardsValue_RPC", PhotonTargets.AllBuffered);

        TableCards tableCards = FindObjectOfType<TableCards>();

        // The ten calls cover every way to choose 3 of the 5 table cards, and each one is combined
        // with both hole cards.
        int combination1 = gameManager.CardCombination(card1, card2, tableCards.card1, tableCards.card2, tableCards.card3);
        int combination2 = gameManager.CardCombination(card1, card2, tableCards.card1, tableCards.card3, tableCards.card4);
        int combination3 = gameManager.CardCombination(card1, card2, tableCards.card1, tableCards.card4, tableCards.card5);
        int combination4 = gameManager.CardCombination(card1, card2, tableCards.card1, tableCards.card2, tableCards.card4);
        int combination5 = gameManager.CardCombination(card1, card2, tableCards.card1, tableCards.card2, tableCards.card5);
        int combination6 = gameManager.CardCombination(card1, card2, tableCards.card2, tableCards.card3, tableCards.card4);
        int combination7 = gameManager.CardCombination(card1, card2, tableCards.card2, tableCards.card4, tableCards.card5);
        int combination8 = gameManager.CardCombination(card1, card2, tableCards.card2, tableCards.card3, tableCards.card5);
        int combination9 = gameManager.CardCombination(card1, card2, tableCards.card3, tableCards.card4, tableCards.card5);
        int combination10 = gameManager.CardCombination(card1, card2, tableCards.card1, tableCards.card3, tableCards.card5);

        int[] cardCombinations = { combination1, combination2, combination3, combination4, combination5, combination6, combination7, combination8, combination9, combination10 };
        // Starts at 0 and keeps the highest score, so any results below 0 leave it at 0.
        int combinationValue = 0;

        for (int j = 0; j < cardCombinations.Length; j++)
        {
            if (cardCombinations[j] > combinationValue)
            {
                combinationValue = cardCombinations[j];
            }
        }

        // Broadcast for the other clients and also set here, so the local value is current
        // straight away.
        GetComponent<PhotonView>().RPC("SetCardCombinationValue_RPC", PhotonTargets.AllBuffered, combinationValue);
        cardCombinationValue = combinationValue;
    }

    [PunRPC]
    public void SetWinner_RPC(bool boolean)
    {
        isWinner = boolean;
    }

    [PunRPC]
    public void SetCardsValue_RPC()
    {
        card1Value = gameManager.ValueOfCard(card1);
        card2Value = gameManager.ValueOfCard(card2);
    }

    [PunRPC]
    public void SetCardCombinationValue_RPC(int value)
    {
        cardCombinationValue = value;
    }

    public void ShowCardCombination()
    {
        FindObjectOfType<SoundManager>().PlayCollectChipsSound();
        GetComponent<PhotonView>().RPC("ShowCardCombination_RPC", PhotonTargets.All);
    }

    [PunRPC]
    public void ShowCardCombination_RPC()
    {
        // Acts only when the value is between 0 and 9, so it never indexes outside
        // cardCombinationStrings.
        for (int i = 0; i <= 9; i++)
        {
            if (cardCombinationValue == i)
            {
                FindObjectOfType<CardCombinationUI>().EnableUI();
                FindObjectOfType<CardCombinationUI>().ui.text = ("Winner " + usernameUI.text + "\n" + cardCombinationStrings[i]);
            }
        }
    }

    [PunRPC]
    public void HideCardCombination_RPC()
    {
        // Clears the shared combination banner, but only when this player's value is between 0 and
        // 9.
        for (int i = 0; i <= 9; i++)
        {
            if (cardCombinationValue == i)
            {
                FindObjectOfType<CardCombinationUI>().DisableUI();
                FindObjectOfType<CardCombinationUI>().ui.text = string.Empty;
            }
        }
    }

    [PunRPC]
    public void ShowCards_RPC()
    {
        rightCard.enabled = true;
        leftCard.enabled = true;
    }

    [PunRPC]
    public void HideCards_RPC()
    {
        rightCard.enabled = false;
        leftCard.enabled = false;
    }

    public void SyncBank()
    {
        GetComponent<PhotonView>().RPC("SyncBank_RPC", PhotonTargets.AllBuffered, bank);
    }

    [PunRPC]
    public void SyncBank_RPC(int b)
    {
        bank = b;
    }

    /// <summary>
    /// Changes only the local copy and label; SyncBank is what spreads the bank to other clients.
    /// </summary>
    [PunRPC]
    public void AddToBank(int money)
    {
        bank += money;
        UpdateBank();
    }

    [PunRPC]
    public void RemoveFromBank(int money)
    {
        bank -= money;
        UpdateBank();
    }

    public void UpdateBank()
    {
        // Also called from Update each frame, so the label follows any change to bank.
        bankUI.text = bank + "K";
    }

    [PunRPC]
    public void UpdateWholeBank_RPC()
    {
        // Replaces this player's earlier share of the saved total instead of adding to it.
        // Example: saved 600000, savedBank 500 and bank 620 give 600000 - 500000 + 620000 =
        // 720000, and savedBank becomes 620. Running it again with no change leaves the total the
        // same.
        SavedDataManager.SaveBank(SavedDataManager.GetBank() - savedBank * 1000);
        SavedDataManager.SaveBank(SavedDataManager.GetBank() + bank * 1000);
        savedBank = bank;
    }

    public void UpdateBet()
    {
        // Skipped after folding so the "FOLD" label set by Fold_RPC stays.
        if (!fold)
        {
            betUI.text = bet.ToString();
        }
    }

    [PunRPC]
    public void SyncUsername_RPC(string name)
    {
        usernameUI.text = name;
    }

    public void Call()
    {
        FindObjectOfType<SoundManager>().PlayBetSound();

        // The call amount is capped at the bank, which puts the player all in. Example:
        // previousBet 10, bet 4 and bank 3 sends 3.
        if((previousBet - bet) > bank)
        {
            GetComponent<PhotonView>().RPC("Raise_RPC", PhotonTargets.AllBuffered, bank);
        }
        else
        {
            GetComponent<PhotonView>().RPC("Raise_RPC", PhotonTargets.AllBuffered, previousBet - bet);
        }

        GetComponent<PhotonView>().RPC("SetCallBool_RPC", PhotonTargets.AllBuffered, true);

        EnableChipsDisplay();
        FindObjectOfType<GameManager>().GiveNextTurn_RPC();
    }

    public void Raise(int money)
    {
        // A zero raise does nothing, and the turn does not pass.
        if (money == 0)
        {
            return;
        }

        FindObjectOfType<SoundManager>().PlayBetSound();

        if (money > bank)
        {
            GetComponent<PhotonView>().RPC("Raise_RPC", PhotonTargets.AllBuffered, bank);
        }
        else
        {
            GetComponent<PhotonView>().RPC("Raise_RPC", PhotonTargets.AllBuffered, money);
        }

        // The player's own call flag is sent after ResetAllCalls, so it ends up true even if that
        // reset clears it.
        FindObjectOfType<GameManager>().ResetAllCalls();
        GetComponent<PhotonView>().RPC("SetCallBool_RPC", PhotonTargets.AllBuffered, true);
        EnableChipsDisplay();
        FindObjectOfType<GameManager>().GiveNextTurn_RPC();
    }

    [PunRPC]
    public void Raise_RPC(int money)
    {
        // money is an increment, e.g. bet 4 plus 6 gives 10. Every client that runs this sends
        // that total to every Player's previousBet.
        bet += money;

        foreach(Player player in FindObjectsOfType<Player>())
        {
            player.GetComponent<PhotonView>().RPC("SetPreviousBet_RPC", PhotonTargets.AllBuffered, bet);
        }

        bank -= money;
        UpdateBank();
        UpdateBet();
    }

    public void Check()
    {
        FindObjectOfType<SoundManager>().PlayCheckSound();
        GetComponent<PhotonView>().RPC("SetCheckBool_RPC", PhotonTargets.AllBuffered, true);
        FindObjectOfType<GameManager>().GiveNextTurn_RPC();
    }

    [PunRPC]
    public void Check_RPC()
    {
        GetComponent<PhotonView>().RPC("SetCheckBool_RPC", PhotonTargets.AllBuffered, true);
    }

    public void Fold()
    {
        GetComponent<PhotonView>().RPC("Fold_RPC", PhotonTargets.AllBuffered);
        FindObjectOfType<GameManager>().GiveNextTurn_RPC();
    }

    [PunRPC]
    public void Fold_RPC()
    {
        // The label is set directly here, and UpdateBet leaves it alone while fold is true.
        GetComponent<PhotonView>().RPC("SetFoldBool_RPC", PhotonTargets.AllBuffered, true);
        betUI.text = "FOLD";
    }

    [PunRPC]
    public void SetCallBool_RPC(bool boolean)
    {
        call = boolean;
    }

    [PunRPC]
    public void SetCheckBool_RPC(bool boolean)
    {
        check = boolean;
    }

    [PunRPC]
    public void SetFoldBool_RPC(bool boolean)
    {
        fold = boolean;
    }

    public void ResetCall()
    {
        // Clears call and check but keeps fold, so folded players stay folded until
        // ResetCallAndFold.
        GetComponent<PhotonView>().RPC("SetCallBool_RPC", PhotonTargets.AllBuffered, false);
        GetComponent<PhotonView>().RPC("SetCheckBool_RPC", PhotonTargets.AllBuffered, false);

        DisableChipsDisplay();
    }

    public void ResetCallAndFold()
    {
        GetComponent<PhotonView>().RPC("SetCallBool_RPC", PhotonTargets.AllBuffered, false);
        GetComponent<PhotonView>().RPC("SetCheckBool_RPC", PhotonTargets.AllBuffered, false);
        // Also clears fold and hides the winner banner, which readies the player for a new hand.
        GetComponent<PhotonView>().RPC("SetFoldBool_RPC", PhotonTargets.AllBuffered, false);

        DisableChipsDisplay();
        GetComponent<PhotonView>().RPC("HideCardCombination_RPC", PhotonTargets.All);
    }

    [PunRPC]
    public void SyncTimerBar_RPC(float fill)
    {
        timerProgress.fillAmount = fill;
    }

    public void SkipTurn()
    {
        // Folds when facing a bet, because the call layout enables the call button, and checks
        // otherwise.
        if (callButton.interactable)
        {
            Fold();
        }
        else if (checkButton.interactable)
        {
            Check();
        }
    }

    public void ResetTimer()
    {
        // Resets only the local timer and bar; the next SyncTimerBar_RPC updates the other
        // clients.
        turnCounter = initialTime;
        timerProgress.fillAmount = 1;
    }

    [PunRPC]
    public void SetPreviousBet_RPC(int prevBet)
    {
        previousBet = prevBet;
        Debug.Log("Previous bet is: " + previousBet);
    }

    public void ResetBet()
    {
        GetComponent<PhotonView>().RPC("ResetBet_RPC", PhotonTargets.AllBuffered);
        DisableChipsDisplay();
    }

    [PunRPC]
    public void ResetBet_RPC()
    {
        bet = 0;
        UpdateBet();
    }

    public void AssignSmallBlind()
    {
        // Blinds go straight through Raise_RPC, so they are not capped at the bank and do not pass
        // the turn; only the big blind shows its chips.
        int blind = 2;
        GetComponent<PhotonView>().RPC("Raise_RPC", PhotonTargets.AllBuffered, blind);
    }

    public void AssignBigBlind()
    {
        int blind = 4;
        GetComponent<PhotonView>().RPC("Raise_RPC", PhotonTargets.AllBuffered, blind);
        EnableChipsDisplay();
    }

    [PunRPC]
    public void TakeCallTurn_RPC()
    {
        // Setting hasTurn starts the countdown in Update on the client that receives this RPC.
        hasTurn = true;
        GetComponent<PhotonView>().RPC("SetStatusBar_RPC", PhotonTargets.AllBuffered, true);

        EnableCallButtons();
    }

    [PunRPC]
    public void TakeCheckTurn_RPC()
    {
        hasTurn = true;
        GetComponent<PhotonView>().RPC("SetStatusBar_RPC", PhotonTargets.AllBuffered, true);

        EnableCheckButtons();
    }

    public void RemoveTurn()
    {
        GetComponent<PhotonView>().RPC("SetStatusBar_RPC", PhotonTargets.AllBuffered, false);
        // The status bar is hidden on every client, while clearing hasTurn, the buttons and the
        // timer runs only on the owner.
        GetComponent<PhotonView>().RPC("RemoveTurn_RPC", PhotonPlayer.Find(GetComponent<PhotonView>().ownerId));
    }

    [PunRPC]
    public void RemoveTurn_RPC()
    {
        hasTurn = false;
        GetComponent<PhotonView>().RPC("SetStatusBar_RPC", PhotonTargets.AllBuffered, false);
        DisableAllButtons();
        ResetTimer();
    }

    public void GetButtons()
    {
        // These are shared scene buttons and must be found before any Enable/Disable method runs;
        // Start does this only on the owner.
        foldButton = FindObjectOfType<FoldButton>().GetComponent<Button>();
        checkButton = FindObjectOfType<CheckButton>().GetComponent<Button>();
        callButton = FindObjectOfType<CallButton>().GetComponent<Button>();
        raiseButton = FindObjectOfType<RaiseButton>().GetComponent<Button>();
    }

    public void DisableAllButtons()
    {
        foldButton.interactable = false;
        checkButton.interactable = false;
        callButton.interactable = false;
        raiseButton.interactable = false;
    }

    public void EnableCallButtons()
    {
        // The call layout enables fold, call and raise; SkipTurn reads callButton to choose
        // folding over checking.
        foldButton.interactable = true;
        checkButton.interactable = false;
        callButton.interactable = true;
        raiseButton.interactable = true;
    }

    public void EnableCheckButtons()
    {
        // The check layout swaps call for check, so SkipTurn checks rather than folds when time
        // runs out.
        foldButton.interactable = true;
        checkButton.interactable = true;
        callButton.interactable = false;
        raiseButton.interactable = true;
    }
}
