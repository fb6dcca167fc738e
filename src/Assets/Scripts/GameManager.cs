/*
 * Runs one networked poker table with Photon PUN: seat placement, blinds, turn passing, four
 * betting phases that reveal three, then one, then one table card, a showdown, and a timed reset
 * back to an idle phase. Update drives everything as a per-frame state machine, but only on the
 * client whose isLeader flag is set. Other clients follow along through buffered RPCs that copy
 * phase and current turn seat. Per-player state such as bets, call, check and fold flags and hand
 * values lives on Player objects found by scene search. The integer hand helpers score five cards
 * numbered 1 to 52.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene objects are looked up with FindObjectOfType or FindObjectsOfType on every use instead of
/// being cached, so players joining or leaving are picked up on the next call.
/// </summary>
public class GameManager : Photon.MonoBehaviour {

    [Tooltip("The main canvas to spawn the player")]
    public Transform mainCanvas;
    /// <summary>
    /// Gates the round state machine in Update and the leader view id broadcast in
    /// SpawnPlayerToSeat.
    /// </summary>
    public bool isLeader;
    public int leaderPhotonViewId;
    /// <summary>
    /// 0 means no round is running, 1 to 4 are the betting phases, and 5 is the showdown or early
    /// end. The value stays 5 until ResetRound or QuickResetRound sets it back to 0. It is copied
    /// to every client through SetPhase_RPC.
    /// </summary>
    public int phase;
    private bool startedRound;
    /// <summary>
    /// Seats are numbered 1 to 8, as the wrap-around searches below assume.
    /// </summary>
    private int bigBlindSeat;
    private int smallBlindSeat;
    /// <summary>
    /// Kept equal on all clients by the buffered SetCurrentTurnSeat_RPC; GiveNextTurn_RPC starts
    /// its search from this seat.
    /// </summary>
    private int currentTurnSeat;

    void Start () {
        // Clears any hand text left over from a previous scene state before the first round, then
        // pulls bank values for players already present.
        FindObjectOfType<CardCombinationUI>().DisableUI();
        FindObjectOfType<CardCombinationUI>().ui.text = string.Empty;
        SyncBanks();
    }

    [PunRPC]
    public void SetLeaderPhotonViewId_RPC(int id) {
        leaderPhotonViewId = id;
    }

    /// <summary>
    /// Bets are zeroed before banks are synced so that the first phase starts from clean per-player
    /// bets.
    /// </summary>
    public void StartRound() {
        ResetBets();
        SyncBanks();
        PhaseOne();
    }

    public void PhaseOne() {
        phase = 1;
        // AllBuffered means clients that join later also receive the phase.
        GetComponent<PhotonView>().RPC("SetPhase_RPC", PhotonTargets.AllBuffered, phase);
        Player[] players = FindObjectsOfType<Player>();
        foreach(Player player in players) {
            player.SetDefaultChipDisplay();
        }
        AssignBigBlindRandomly();
        GiveInitialTurn();
    }

    /// <summary>
    /// Chooses the big blind at random, then walks seats upward from it to find the nearest
    /// occupied seat for the small blind.
    /// </summary>
    public void AssignBigBlindRandomly() {
        PlayerCounter counter = FindObjectOfType<PlayerCounter>();
        int numberOfPlayers = counter.GetPlayerCount();
        // Random.Range with ints excludes the upper bound, so the index falls in 0 to count-1. If
        // the counter reports more players than exist, no match is found and bigBlindSeat keeps
        // its previous value.
        int bigBlindIndex = Random.Range(0, numberOfPlayers);
        int i = 0;
        Player[] players = FindObjectsOfType<Player>();
        foreach(Player player in players) {
            if (i == bigBlindIndex) {
                bigBlindSeat = player.seatId;
                break;
            }
            i++;
        }
        // Upward search with wrap. Example: big blind at seat 7 and seat 8 empty. j=1 checks 8;
        // j=2 makes l+j equal 9, so l becomes -1 and seat 1 is checked; j=3 checks seat 2.
        int l = bigBlindSeat;
        int j;
        for (j = 1; j <= 8; j++) {
            foreach(Player player in FindObjectsOfType<Player>()) {
                if((l + j) == 9) {
                    l = 1 - j;
                }
                if(player.seatId == (l + j) && player.seatId != bigBlindSeat) {
                    player.AssignSmallBlind();
                    smallBlindSeat = player.seatId;
                    j = 8; // one small blind: ends the seat search too
                    break;
                }
            }
        }
        // The big blind is assigned after the small blind search, using the seat chosen above.
        foreach(Player player in FindObjectsOfType<Player>()) {
            if(player.seatId == bigBlindSeat) {
                player.AssignBigBlind();
                break;
            }
        }
    }

    /// <summary>
    /// Walks seats downward from the big blind and gives the first occupied seat a call turn.
    /// Example: big blind at seat 2. i=1 checks seat 1; i=2 makes l-i equal 0, so l becomes 10 and
    /// seat 8 is checked; i=3 checks seat 7.
    /// </summary>
    public void GiveInitialTurn() {
        int l = bigBlindSeat;
        for (int i = 1; i <= 8; i++){
            Player[] players = FindObjectsOfType<Player>();
            foreach(Player player in players) {
                if(l - i == 0) {
                    l = 8 + i;
                }
                if(player.seatId == ((l) - i)) {
                    GetComponent<PhotonView>().RPC("SetCurrentTurnSeat_RPC", PhotonTargets.AllBuffered, player.seatId);
                    Debug.Log("Gave initial turn to " + player.GetComponent<PhotonView>().owner.NickName);
                    // The turn RPC goes only to the owning client, while the seat number is
                    // broadcast to everyone.
                    player.GetComponent<PhotonView>().RPC("TakeCallTurn_RPC", PhotonPlayer.Find(player.GetComponent<PhotonView>().ownerId));
                    return;
                }
            }
        }
    }

    [PunRPC]
    public void SetCurrentTurnSeat_RPC(int seat) {
        currentTurnSeat = seat;
    }

    [PunRPC]
    public void GiveNextTurn_RPC() {
        foreach(Player player in FindObjectsOfType<Player>()) {
            if (player.seatId == currentTurnSeat) {
                Debug.Log("Removing turn from " + player.usernameUI.text);
                player.GetComponent<PhotonView>().RPC("RemoveTurn_RPC", PhotonPlayer.Find(player.GetComponent<PhotonView>().ownerId));
            }
        }
        int l = currentTurnSeat;
        for (int i = 1; i <= 8; i++){
            Player[] players = FindObjectsOfType<Player>();
            foreach(Player player in players) {
                if(l - i == 0) {
                    l = 8 + i;
                }
                // The current seat is excluded so that, with wrap-around, the search cannot hand
                // the turn back to the same player.
                if(player.seatId == ((l) - i) && player.seatId != currentTurnSeat && !player.fold) {
                    // If all unfolded bets already match, the next player may check; otherwise
                    // they must call.
                    if(AllPlayersBetsEqual()) {
                        player.GetComponent<PhotonView>().RPC("TakeCheckTurn_RPC", PhotonPlayer.Find(player.GetComponent<PhotonView>().ownerId));
                    } else {
                        player.GetComponent<PhotonView>().RPC("TakeCallTurn_RPC", PhotonPlayer.Find(player.GetComponent<PhotonView>().ownerId));
                    }
                    GetComponent<PhotonView>().RPC("SetCurrentTurnSeat_RPC", PhotonTargets.AllBuffered, player.seatId);
                    Debug.Log("Gave turn to " + player.GetComponent<PhotonView>().owner.NickName + " / " + player.usernameUI.text);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Runs every frame on every client. Seat layout and leader recovery happen everywhere, but
    /// round progress happens only on the leader.
    /// </summary>
    void Update() {
        SyncPlayers();
        int leaders = 0;
        Player[] players = FindObjectsOfType<Player>();
        foreach(Player player in players) {
            if(player.isLeader) {
                leaders++;
            }
        }
        // If no Player is flagged leader, the round is reset and the first Player found becomes
        // leader.
        if(leaders < 1 && FindObjectOfType<Player>()) {
            StartCoroutine(QuickResetRound());
            FindObjectOfType<Player>().MakeLeader();
        }
        // Hand descriptions are hidden until the showdown phase.
        if(phase == 0 || phase == 1) {
            FindObjectOfType<CardCombinationUI>().DisableUI();
            FindObjectOfType<CardCombinationUI>().ui.text = string.Empty;
        }
        
        if(isLeader) {
            // A lone player ends the round in progress with the short reset.
            if(FindObjectOfType<PlayerCounter>().GetPlayerCount() == 1 && startedRound) {
                StartCoroutine(QuickResetRound());
                startedRound = false;
            }
            // Every frame during a round, if only one player has not folded, the round ends early
            // (see CheckIfAllPlayersFold).
            if(FindObjectOfType<PlayerCounter>().GetPlayerCount() >= 2 && startedRound) {
                CheckIfAllPlayersFold();
            }
            // A new round starts only from phase 0, so after phase 5 nothing starts until a reset
            // coroutine sets phase back to 0.
            if(FindObjectOfType<PlayerCounter>().GetPlayerCount() >= 2 && !startedRound && phase == 0) {
                Debug.Log("Starting new round");
                startedRound = true;
                StartRound();
                phase = 1;
                GetComponent<PhotonView>().RPC("SetPhase_RPC", PhotonTargets.AllBuffered, phase);
            }
            
            // Advances one phase per frame once every player has called, checked or folded. Each
            // phase method runs ResetAllCalls before the next turn goes out, which the next
            // frame's check relies on. Phase 5 has no branch here, so the chain stops there.
            if(AllPlayersCalled() && startedRound) {
                if(phase == 1) {
                    Debug.Log("PHASE 2");
                    PhaseTwo();
                    phase = 2;
                    GetComponent<PhotonView>().RPC("SetPhase_RPC", PhotonTargets.AllBuffered, phase);
                } else if (phase == 2) {
                    Debug.Log("PHASE 3");
                    PhaseThree();
                    phase = 3;
                    GetComponent<PhotonView>().RPC("SetPhase_RPC", PhotonTargets.AllBuffered, phase);
                } else if (phase == 3) {
                    Debug.Log("PHASE 4");
                    PhaseFour();
                    phase = 4;
                    GetComponent<PhotonView>().RPC("SetPhase_RPC", PhotonTargets.AllBuffered, phase);
                }else if (phase == 4) {
                    Debug.Log("END OF ROUND");
                    PhaseFive();
                    phase = 5;
                    GetComponent<PhotonView>().RPC("SetPhase_RPC", PhotonTargets.AllBuffered, phase);
                }
            }           
        }
    }

    [PunRPC]
    public void SetPhase_RPC(int p) {
        phase = p;
    }

    /// <summary>
    /// Draws all five table cards at once, then reveals three. PhaseThree and PhaseFour reveal the
    /// rest from the same draw.
    /// </summary>
    public void PhaseTwo() {
        RemoveAllTurns();
        MoveAllBetsToPot();
        ResetAllCalls();
        FindObjectOfType<TableCards>().GetFiveCards();
        FindObjectOfType<TableCards>().ShowThreeCards();
        GiveNextTurn_RPC();
    }

    public void PhaseThree() {
        RemoveAllTurns();
        MoveAllBetsToPot();
        ResetAllCalls();
        FindObjectOfType<TableCards>().ShowFourthCard();
        GiveNextTurn_RPC();
    }

    public void PhaseFour() {
        RemoveAllTurns();
        MoveAllBetsToPot();
        ResetAllCalls();
        FindObjectOfType<TableCards>().ShowFifthCard();
        GiveNextTurn_RPC();
    }

    /// <summary>
    /// Only unfolded players compute their hand and reveal cards. Folded players keep whatever
    /// cardCombinationValue they had, and ShowWinner filters them out by fold.
    /// </summary>
    public void PhaseFive() {
        RemoveAllTurns();
        MoveAllBetsToPot();
        ResetAllCalls();
        Player[] players = FindObjectsOfType<Player>();
        foreach (Player player in players) {
            player.RemoveTurn();
            if(!player.fold) {
                player.CalculateCardCombination();
                player.GetComponent<PhotonView>().RPC("ShowCards_RPC", PhotonTargets.AllBuffered);
            }
        }
        ShowWinner();
    }

    /// <summary>
    /// Picks the highest hand value among unfolded players; an earlier player wins an exact tie
    /// because the test uses strict &gt;. It then picks the last unfolded player with the same
    /// value as tiedPlayer, which may be the winner itself, and settles between the two using hole
    /// card values.
    /// </summary>
    public void ShowWinner() {
        Player winner = FindObjectOfType<Player>();
        Player[] players = FindObjectsOfType<Player>();
        foreach (Player player in players) {
            // The winner.fold test lets the first unfolded player replace a folded starting
            // candidate.
            if(!player.fold && (winner.fold || player.cardCombinationValue > winner.cardCombinationValue)) {
                winner = player;
            }
        }
        Player tiedPlayer = FindObjectOfType<Player>();
        players = FindObjectsOfType<Player>();
        foreach (Player player in players) {
            if(!player.fold && player.cardCombinationValue == winner.cardCombinationValue) {
                tiedPlayer = player;
            }
        }
        // For two pairs, a further test checks whether the compared hole card value also appears
        // on the table.
        if(tiedPlayer.cardCombinationValue == 2) {
            if(winner.card1Value > tiedPlayer.card1Value && winner.card1Value > tiedPlayer.card2Value && IsCardSameToACardFromTheTable(winner.card1Value)) {
                tiedPlayer.ShowCardCombination();
                tiedPlayer.GetComponent<PhotonView>().RPC("SetWinner_RPC", PhotonTargets.AllBuffered, true);
                FindObjectOfType<Pot>().GivePotToWinner();
            } else if (winner.card2Value > tiedPlayer.card1Value && winner.card2Value > tiedPlayer.card2Value && IsCardSameToACardFromTheTable(winner.card2Value)) {
                tiedPlayer.ShowCardCombination();
                tiedPlayer.GetComponent<PhotonView>().RPC("SetWinner_RPC", PhotonTargets.AllBuffered, true);
                FindObjectOfType<Pot>().GivePotToWinner();
            } else {
                winner.ShowCardCombination();
                winner.GetComponent<PhotonView>().RPC("SetWinner_RPC", PhotonTargets.AllBuffered, true);
                FindObjectOfType<Pot>().GivePotToWinner();
            }
            
        } else if (winner.card1Value > tiedPlayer.card1Value && winner.card1Value > tiedPlayer.card2Value ||
                winner.card2Value > tiedPlayer.card1Value && winner.card2Value > tiedPlayer.card2Value) {
            // Example: winner holds values 12 and 5, tiedPlayer holds 10 and 9. Since 12 beats
            // both 10 and 9, winner takes the pot. When tiedPlayer is the winner itself, no card
            // beats itself, so the else branch runs and awards that same player.
            winner.ShowCardCombination();
            winner.GetComponent<PhotonView>().RPC("SetWinner_RPC", PhotonTargets.AllBuffered, true);
            FindObjectOfType<Pot>().GivePotToWinner();
        } else {
            tiedPlayer.ShowCardCombination();
            tiedPlayer.GetComponent<PhotonView>().RPC("SetWinner_RPC", PhotonTargets.AllBuffered, true);
            FindObjectOfType<Pot>().GivePotToWinner();
        }
        // Starts the six second delayed reset, leaving time for cards and the winner to show.
        StartCoroutine(ResetRound());
    }

    /// <summary>
    /// Matches by value only, not suit, against each of the five table cards.
    /// </summary>
    private bool IsCardSameToACardFromTheTable(int cardValue) {
        if(cardValue == ValueOfCard(GetComponent<TableCards>().card1)) {
            return true;
        } else if (cardValue == ValueOfCard(GetComponent<TableCards>().card2)) {
            return true;
        } else if (cardValue == ValueOfCard(GetComponent<TableCards>().card3)) {
            return true;
        } else if (cardValue == ValueOfCard(GetComponent<TableCards>().card4)) {
            return true;
        } else if (cardValue == ValueOfCard(GetComponent<TableCards>().card5)) {
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// After six seconds, clears bets, deck, table and flags, and deals every player two new cards.
    /// It then returns to phase 0 so that Update can start the next round.
    /// </summary>
    public IEnumerator ResetRound() {
        yield return new WaitForSeconds(6);
        ResetBets();
        FindObjectOfType<Deck>().ResetDeck();
        FindObjectOfType<TableCards>().ResetTable();
        ResetAllCallsAndFolds();
        Player[] players = FindObjectsOfType<Player>();
        foreach (Player player in players) {
            player.RemoveTurn();
            player.GetComponent<PhotonView>().RPC("HideCards_RPC", PhotonTargets.AllBuffered);
            player.GetComponent<PhotonView>().RPC("UpdateWholeBank_RPC", PhotonPlayer.Find(player.GetComponent<PhotonView>().ownerId));
            player.GetComponent<PhotonView>().RPC("SetWinner_RPC", PhotonTargets.AllBuffered, false);
            player.GetTwoCards();
            FindObjectOfType<CardCombinationUI>().DisableUI();
            FindObjectOfType<CardCombinationUI>().ui.text = string.Empty;
            phase = 0;
            GetComponent<PhotonView>().RPC("SetPhase_RPC", PhotonTargets.AllBuffered, phase);
            startedRound = false;
        }
    }

    /// <summary>
    /// Same steps as ResetRound with a half second delay. Update uses it when the leader is lost or
    /// only one player remains.
    /// </summary>
    public IEnumerator QuickResetRound() {
        yield return new WaitForSeconds(0.5f);
        ResetBets();
        FindObjectOfType<Deck>().ResetDeck();
        FindObjectOfType<TableCards>().ResetTable();
        ResetAllCallsAndFolds();
        Player[] players = FindObjectsOfType<Player>();
        foreach (Player player in players) {
            player.RemoveTurn();
            player.GetComponent<PhotonView>().RPC("HideCards_RPC", PhotonTargets.AllBuffered);
            player.GetComponent<PhotonView>().RPC("UpdateWholeBank_RPC", PhotonPlayer.Find(player.GetComponent<PhotonView>().ownerId));
            player.GetComponent<PhotonView>().RPC("SetWinner_RPC", PhotonTargets.AllBuffered, false);
            player.GetTwoCards();
            FindObjectOfType<CardCombinationUI>().DisableUI();
            FindObjectOfType<CardCombinationUI>().ui.text = string.Empty;
            phase = 0;
            GetComponent<PhotonView>().RPC("SetPhase_RPC", PhotonTargets.AllBuffered, phase);
            startedRound = false;
        }
    }

    /// <summary>
    /// Returns the first matching hand value in the order the checks are written. Example: values
    /// 5, 5, 9, 11 and 13 fail every check above IsOnePair, which finds exactly two cards of value
    /// 5, giving 1.
    /// </summary>
    public int CardCombination(int card1, int card2, int card3, int card4, int card5) {
        if(IsRoyalFlush(card1, card2, card3, card4, card5)) {
            return 9;
        } else if (IsStraightFlush(card1, card2, card3, card4, card5)) {
            return 8;
        } else if (IsFullHouse(card1, card2, card3, card4, card5)) {
            return 6;
        } else if (IsStraight(card1, card2, card3, card4, card5)) {
            return 4;
        } else if (IsFlush(card1, card2, card3, card4, card5)) {
            return 5;
        } else if (IsFourOfAKind(card1, card2, card3, card4, card5)) {
            return 7;
        } else if (IsThreeOfAKind(card1, card2, card3, card4, card5)) {
            return 3;
        } else if (IsTwoPairs(card1, card2, card3, card4, card5)) {
            return 2;
        } else if (IsOnePair(card1, card2, card3, card4, card5)) {
            return 1;
        } else {
            return 0;
        }
    }

    /// <summary>
    /// Maps card numbers 1 to 52 into thirteen blocks of four, giving values 2 to 14. Example: card
    /// 1 is value 2, and card 52 (index 51, block starting at 48, i=12) is value 14. Numbers
    /// outside 1 to 52 return 0.
    /// </summary>
    public int ValueOfCard(int card) {
        int tempCard = card-1;
        int i = 0;

        for(int j=0; j<52; j+=4) {
            if(tempCard >= j && tempCard <= j+3) {
                return 2 + i;
            }
            i++;
        }
        return 0;
    }

    /// <summary>
    /// Returns the card index modulo 4, plus one, found by scanning every fourth index. Example:
    /// card 6 has index 5, found in the i=1 run, so suit 2. Numbers outside 1 to 52 return 0.
    /// </summary>
    public int SuitOfCard(int card) {
        int tempCard = card-1;

        for(int i=0; i<4; i++) {
            for(int j=i; j<52; j+=4) {
                if(tempCard == j) {
                    return i+1;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// True if any card's value occurs exactly twice among the five. Each card is compared with all
    /// five, itself included.
    /// </summary>
    public bool IsOnePair(int card1, int card2, int card3, int card4, int card5) {
        int[] allCards = new int[5];
        allCards.SetValue(card1, 0);
        allCards.SetValue(card2, 1);
        allCards.SetValue(card3, 2);
        allCards.SetValue(card4, 3);
        allCards.SetValue(card5, 4);
        
        System.Array.Sort(allCards);

        for (int i=0; i<allCards.Length; i++) {
            int j = 0;
            for(int k=0; k<allCards.Length; k++) {
                if(ValueOfCard(allCards[i]) == ValueOfCard(allCards[k])) {
                    j++;
                }
            }
            if(j == 2) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Counts the cards whose value occurs exactly twice. Example: 3, 3, 8, 8 and 13 give n=4. A
    /// full house gives n=2 and a single pair gives n=2, so both return false.
    /// </summary>
    public bool IsTwoPairs(int card1, int card2, int card3, int card4, int card5) {
        int[] allCards = new int[5];
        allCards.SetValue(card1, 0);
        allCards.SetValue(card2, 1);
        allCards.SetValue(card3, 2);
        allCards.SetValue(card4, 3);
        allCards.SetValue(card5, 4);
        
        System.Array.Sort(allCards);
        int n = 0;
        for (int i=0; i<allCards.Length; i++) {
            int j = 0;
            for(int k=0; k<allCards.Length; k++) {
                if(ValueOfCard(allCards[i]) == ValueOfCard(allCards[k])) {
                    j++;
                }
            }
            if(j == 2) {
                n++;
            }
        }
        if(n==4) {
            return true;
        }
        return false;
    }

    public bool IsThreeOfAKind(int card1, int card2, int card3, int card4, int card5) {
        int[] allCards = new int[5];
        allCards.SetValue(card1, 0);
        allCards.SetValue(card2, 1);
        allCards.SetValue(card3, 2);
        allCards.SetValue(card4, 3);
        allCards.SetValue(card5, 4);

        System.Array.Sort(allCards);
        
        for (int i=0; i<allCards.Length; i++) {
            int j = 0;
            for(int k=0; k<allCards.Length; k++) {
                if(ValueOfCard(allCards[i]) == ValueOfCard(allCards[k])) {
                    j++;
                }
            }
            if(j == 3) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Sorting card numbers also sorts by value, because ValueOfCard never decreases as the card
    /// number grows. Example: values 4, 5, 6, 7, 8 each step by one, so the result is true.
    /// </summary>
    public bool IsStraight(int card1, int card2, int card3, int card4, int card5) {
        int[] allCards = new int[5];
        allCards.SetValue(card1, 0);
        allCards.SetValue(card2, 1);
        allCards.SetValue(card3, 2);
        allCards.SetValue(card4, 3);
        allCards.SetValue(card5, 4);
        
        System.Array.Sort(allCards);

        for(int j=0; j<allCards.Length; j++) {
            if(ValueOfCard(allCards[0])+1 == ValueOfCard(allCards[1]) &&
                ValueOfCard(allCards[1])+1 == ValueOfCard(allCards[2]) &&
                ValueOfCard(allCards[2])+1 == ValueOfCard(allCards[3]) &&
                ValueOfCard(allCards[3])+1 == ValueOfCard(allCards[4])) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Every card's suit is compared with card1's suit.
    /// </summary>
    public bool IsFlush(int card1, int card2, int card3, int card4, int card5) {
        int[] allCards = new int[5];
        allCards.SetValue(card1, 0);
        allCards.SetValue(card2, 1);
        allCards.SetValue(card3, 2);
        allCards.SetValue(card4, 3);
        allCards.SetValue(card5, 4);
        int suit= SuitOfCard(card1);
        for (int i=0; i<allCards.Length; i++) {
            if(SuitOfCard(allCards[i]) != suit) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// The helpers test for exactly three and exactly two of a value, so both hold only for a three
    /// of a kind plus a separate pair.
    /// </summary>
    public bool IsFullHouse(int card1, int card2, int card3, int card4, int card5) {
        if(IsThreeOfAKind(card1, card2, card3, card4, card5) && IsOnePair(card1, card2, card3, card4, card5)) {
            return true;
        }
        return false;
    }

    public bool IsFourOfAKind(int card1, int card2, int card3, int card4, int card5) {
        int[] allCards = new int[5];
        allCards.SetValue(card1, 0);
        allCards.SetValue(card2, 1);
        allCards.SetValue(card3, 2);
        allCards.SetValue(card4, 3);
        allCards.SetValue(card5, 4);
        System.Array.Sort(allCards);

        for (int i=0; i<allCards.Length; i++) {
            int j = 0;
            for(int k=0; k<allCards.Length; k++) {
                if(ValueOfCard(allCards[i]) == ValueOfCard(allCards[k])) {
                    j++;
                }
            }
            if(j == 4) {
                return true;
            }
        }
        return false;
    }

    public bool IsStraightFlush(int card1, int card2, int card3, int card4, int card5) {
        if(IsStraight(card1, card2, card3, card4, card5) && IsFlush(card1, card2, card3, card4, card5)) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A straight flush whose highest sorted card has value 14.
    /// </summary>
    public bool IsRoyalFlush(int card1, int card2, int card3, int card4, int card5) {
        int[] allCards = new int[5];
        allCards.SetValue(card1, 0);
        allCards.SetValue(card2, 1);
        allCards.SetValue(card3, 2);
        allCards.SetValue(card4, 3);
        allCards.SetValue(card5, 4);
        System.Array.Sort(allCards);
        if(IsStraightFlush(card1, card2, card3, card4, card5) && ValueOfCard(allCards[4]) == 14) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Each frame, parents every Player under mainCanvas, moves it to the Seat whose id matches its
    /// seatId, and disables that seat.
    /// </summary>
    void SyncPlayers() {
        Player[] players = FindObjectsOfType<Player>();
        foreach(Player player in players) {
            player.transform.parent = mainCanvas;
            Seat[] seats = FindObjectsOfType<Seat>();
            foreach(Seat s in seats) {
                if(s.id == player.seatId) {
                    player.transform.position = s.transform.position;
                    s.DisableSeat();
                    break;
                }
            }
        }
    }

    public void SpawnPlayerToSeat(Vector3 position, int id) {
        GameObject player;
        // PhotonNetwork.Instantiate creates the prefab named Player on every client, owned by this
        // one.
        player = PhotonNetwork.Instantiate("Player", position, Quaternion.identity, 0);
        player.transform.SetParent(mainCanvas);

        if(isLeader){
            GetComponent<PhotonView>().RPC("SetLeaderPhotonViewId_RPC", PhotonTargets.AllBuffered, player.GetComponent<PhotonView>().viewID);
        }

        // Buffered so that clients joining later also learn the seat. The loop then disables every
        // Seat on this client, not only the chosen one.
        player.GetComponent<PhotonView>().RPC("SetSeatId", PhotonTargets.AllBuffered, id);
        Seat[] seats = FindObjectsOfType<Seat>();
        foreach(Seat seat in seats) {
            seat.DisableSeat();
        }
    }

    /// <summary>
    /// True when every player has called, checked or folded; also true when there are no players.
    /// </summary>
    public bool AllPlayersCalled() {
        Player[] players = FindObjectsOfType<Player>();
        foreach(Player player in players) {
            if(player.call || player.check || player.fold) {
                continue;
            } else {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// The last unfolded player found is the candidate winner. If everyone has folded, the
    /// candidate stays the first Player found.
    /// </summary>
    public void CheckIfAllPlayersFold() {
        int playersStillIn = 0;
        Player winner = FindObjectOfType<Player>();
        Player[] players = FindObjectsOfType<Player>();
        foreach(Player player in players) {
            if(!player.fold) {
                playersStillIn++;
                winner = player;
            }
        }
        // Ends the round early. Setting phase to 5 and startedRound to false stops both the phase
        // chain and a new start until ResetRound sets phase back to 0.
        if(playersStillIn <= 1) {
            MoveAllBetsToPot();
            ResetAllCallsAndFolds();
            winner.ShowCardCombination();
            winner.GetComponent<PhotonView>().RPC("SetWinner_RPC", PhotonTargets.AllBuffered, true);
            FindObjectOfType<Pot>().GivePotToWinner();

            StartCoroutine(ResetRound());
            phase = 5;
            GetComponent<PhotonView>().RPC("SetPhase_RPC", PhotonTargets.AllBuffered, phase);
            startedRound = false;
        }
    }

    /// <summary>
    /// Uses the last unfolded player's bet as the reference, then requires every unfolded bet to
    /// match it. Example: bets 20, 20 and a folded 5 give true. With every player folded, the
    /// result is true.
    /// </summary>
    public bool AllPlayersBetsEqual() {
        int bet = FindObjectOfType<Player>().bet;
        Player[] players = FindObjectsOfType<Player>();
        foreach(Player player in players) {
            if(!player.fold) {
                bet = player.bet;
            }
        }
        players = FindObjectsOfType<Player>();
        foreach(Player player in players) {
            if(!player.fold && player.bet != bet) {
                return false;
            }
        }
        return true;
    }

    public void ResetAllCalls() {
        Player[] players = FindObjectsOfType<Player>();
        foreach(Player player in players) {
            player.ResetCall();
        }
    }

    public void ResetAllCallsAndFolds() {
        Player[] players = FindObjectsOfType<Player>();
        foreach(Player player in players) {
            player.ResetCallAndFold();
        }
    }

    public void RemoveAllTurns() {
        Player[] players = FindObjectsOfType<Player>();
        foreach (Player player in players) {
            player.RemoveTurn();
        }
    }

    /// <summary>
    /// Adds each player's bet to the pot, then zeroes both the bet and the buffered previous bet.
    /// </summary>
    public void MoveAllBetsToPot() {
        Player[] players = FindObjectsOfType<Player>();
        foreach(Player player in players) {
            FindObjectOfType<Pot>().AddToPot(player.bet);
            player.ResetBet();
            player.GetComponent<PhotonView>().RPC("SetPreviousBet_RPC", PhotonTargets.AllBuffered, 0);
        }
    }

    /// <summary>
    /// Like MoveAllBetsToPot but discards bets instead of adding them to the pot.
    /// </summary>
    public void ResetBets() {
        Player[] players = FindObjectsOfType<Player>();
        foreach (Player player in players) {
            player.ResetBet();
            player.GetComponent<PhotonView>().RPC("SetPreviousBet_RPC", PhotonTargets.AllBuffered, 0);
        }
    }

    public void SyncBanks() {
        Player[] players = FindObjectsOfType<Player>();
        foreach(Player player in players) {
            player.SyncBank();
        }
    }

    public void OnPhotonPlayerDisconnected( PhotonPlayer other )
    {
        Debug.Log( "OnPhotonPlayerDisconnected() " + other.NickName );
    }

    /// <summary>
    /// PUN calls this after PhotonNetwork.LeaveRoom completes, returning to the lobby scene.
    /// </summary>
    public virtual void OnLeftRoom()
    {
        SceneManager.LoadScene("Holdem Lobby");
    }

    public void LeaveRoom()
    {
        PhotonNetwork.LeaveRoom();
    }
}
