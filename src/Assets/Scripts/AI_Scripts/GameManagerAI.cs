/*
 * Runs a poker round against AI players as a phase machine polled from Update. Phase 0 starts a
 * round. Phase 1 places the blinds and the first turn, phases 2 to 4 reveal table cards, and after
 * phase 4 the code scores hands and pays out. Players, pot, table and deck are mostly looked up
 * with FindObjectsOfType on each call. Round state therefore lives on the PlayerAI flags (bet,
 * call, check, fold, isWinner) and in phase and startedRound here. ResetRound puts phase back to 0
 * after a delay, which lets Update begin the next round.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon;
using System;
using UnityEngine.UI;

public class GameManagerAI : Photon.MonoBehaviour {

	[Tooltip("The main canvas to spawn the player")]
	public Transform mainCanvas;
	public bool isLeader;
	/// <summary>
	/// 0 waits for a round, 1 to 4 are betting rounds, 5 follows the showdown and 6 follows a win
	/// by folds; only 0 lets Update start a new round.
	/// </summary>
	public int phase;
	/// <summary>
	/// Set when a round begins and cleared by ResetRound or a win by folds; it gates both the fold
	/// check and the phase advance in Update.
	/// </summary>
	private bool startedRound;
	private int bigBlindSeat;
	private int smallBlindSeat;
	private int currentTurnSeat;
	public PotAI MoneyPot;
	/// <summary>
	/// Payout for the local player: pot's MoneyPrevious times 1000, e.g. 3 becomes 3000 bank units.
	/// </summary>
	private int Reward;

	void Start(){ // Start is called before the first frame update
		isLeader = true;
	}

	public void StartRound(){
		PhaseOne();
	}

	public void PhaseOne() { // gives cards to players, assigns turns and action buttons from blinds
		phase = 1;
		AssignBigBlindRandomly();
		GiveInitialTurn();
	}

	/// <summary>
	/// Picks the big blind by position in the FindObjectsOfType order, not by seat number. It then
	/// searches seats upward from it, wrapping 8 to 1, for the small blind.
	/// </summary>
	public void AssignBigBlindRandomly(){
		var playerCount = FindObjectOfType<PlayerCounter>().GetPlayerCount();
		var bigBlindIndex = UnityEngine.Random.Range(0, playerCount );

		var counter = 0;
		foreach(PlayerAI playerObject in FindObjectsOfType<PlayerAI>()){
			if(counter == bigBlindIndex){
				bigBlindSeat = playerObject.seatId;
				break;
			}
			counter++;
		}

		var playerSeat = bigBlindSeat;

		for(var i = 1; i <= 8; i ++){
			foreach(PlayerAI playerObject in FindObjectsOfType<PlayerAI>()){
				// Wrap: setting playerSeat to 1 - i makes playerSeat + i equal 1. With big blind
				// 7, i=1 checks seat 8, i=2 wraps to seat 1 and i=3 checks seat 2.
				if(playerSeat + i == 9)	playerSeat = 1 - i;
				if(playerObject.seatId == playerSeat + i && playerObject.seatId != bigBlindSeat){
					playerObject.AssignSmallBlind();
					smallBlindSeat = playerObject.seatId;
					i = 8; // one small blind: ends the seat search too
					break;
				}
			}
		}

		foreach(PlayerAI playerObject in FindObjectsOfType<PlayerAI>()){
			if(playerObject.seatId == bigBlindSeat){
				playerObject.AssignBigBlind();
				break;
			}
		}
	}

	/// <summary>
	/// First turn goes to the nearest occupied seat below the big blind, wrapping 0 to 8. With big
	/// blind 2, i=1 checks seat 1 and i=2 sets playerSeat to 10 so seat 8 is checked. That player
	/// gets a call turn.
	/// </summary>
	public void GiveInitialTurn(){
		var playerSeat = bigBlindSeat;
		for(var i = 1; i <= 8; i++){
			foreach(PlayerAI playerObject in FindObjectsOfType<PlayerAI>()){
				if(playerSeat - i == 0) playerSeat = 8 + i;
				if(playerObject.seatId == playerSeat - i){
					SetCurrentTurnSeat(playerObject.seatId);
					playerObject.TakeCallTurn();
					return;
			}
		}
	}
}

	public void SetCurrentTurnSeat(int seat){
		currentTurnSeat = seat;
	}

/// <summary>
/// Clears every turn, then walks seats downward from the current one, skipping folded players. If
/// all non-folded bets match, the player gets a check turn; otherwise a call turn. If no other
/// active player is found, nobody holds a turn.
/// </summary>
public void GiveNextTurn(){
	foreach(PlayerAI playerObject in FindObjectsOfType<PlayerAI>()){
		playerObject.RemoveTurn();
	}
	var playerSeat = currentTurnSeat;
	for(var i = 1; i <= 8; i ++){
		foreach(PlayerAI playerObject in FindObjectsOfType<PlayerAI>()){
			if(playerSeat - i == 0) playerSeat = 8 + i;
			if(playerObject.seatId == playerSeat - i && playerObject.seatId != currentTurnSeat && !playerObject.fold){
				if(AllPlayersBetsEqual()){
					playerObject.TakeCheckTurn();
				} else{
					playerObject.TakeCallTurn();
				}
				SetCurrentTurnSeat(playerObject.seatId);
				Debug.Log("Gave turn to " + playerObject.usernameUI.text);
				return;
			}
		}
	}
}

/// <summary>
/// Order per frame: seat sync, win-by-folds check, round start, then phase advance once everyone
/// has called, checked or folded. Phase 5 has no branch, so the round sits there until ResetRound
/// sets phase to 0.
/// </summary>
void Update(){ // Update is called once per frame
		SyncPlayers();
		if(FindObjectOfType<PlayerCounter>().GetPlayerCount() >= 2 && startedRound){
			CheckIfAllPlayersFold();
		}
	 if(FindObjectOfType<PlayerCounter>().GetPlayerCount() >= 2 && !startedRound && phase == 0){
		 Debug.Log("Starting new round");
			startedRound = true;
			StartRound();
		 }
		 if(AllPlayersCalled() && startedRound){
			if(phase == 1){
				Debug.Log("PHASE 2");
				PhaseTwo();
				phase = 2;
			} else if(phase == 2){
				Debug.Log("PHASE 3");
				PhaseThree();
				phase = 3;
			} else if(phase == 3){
				Debug.Log("PHASE 4");
				PhaseFour();
				phase = 4;
			} else if(phase == 4){
				Debug.Log("END OF ROUND");
				GetWinner();
				PhaseFive();
				phase = 5;
			}
	}
}

/// <summary>
/// Settles the bank for the local player only. It adds Reward if isWinner is set, otherwise
/// subtracts that player's totalBet; both branches zero the pot's MoneyPrevious.
/// </summary>
private void GetWinner()
{
	foreach(PlayerAI playerObject in FindObjectsOfType<PlayerAI>()){
		if(playerObject.isLocal)
		{
			Reward = MoneyPot.MoneyPrevious * 1000;
			if(playerObject.isWinner) // gets money if local player has won
			{
				SavedDataManager.SaveBank(SavedDataManager.GetBank() + Reward); // adds more money to bank
				FindObjectOfType<PotAI>().MoneyPrevious = 0;
			}
			else if(!playerObject.isWinner) // loses money if local player has lost
			{
				SavedDataManager.SaveBank(SavedDataManager.GetBank() - playerObject.totalBet); // removes money from bank
				FindObjectOfType<PotAI>().MoneyPrevious = 0;
				playerObject.totalBet = 0;
			}
		}
	}
}

public void PhaseTwo(){
	RemoveAllTurns();
	MoveAllBetsToPot();
	ResetAllCalls();
	FindObjectOfType<TableCardsAI>().GetFiveCards();
	FindObjectOfType<TableCardsAI>().ShowThreeCards(); // shows three cards
	GiveNextTurn();
}

public void PhaseThree(){
	RemoveAllTurns();
	MoveAllBetsToPot();
	ResetAllCalls();
	FindObjectOfType<TableCardsAI>().ShowFourthCard(); // shows fourth card
	GiveNextTurn();
}

public void PhaseFour(){
	RemoveAllTurns();
	MoveAllBetsToPot();
	ResetAllCalls();
	FindObjectOfType<TableCardsAI>().ShowFifthCard(); // shows fifth/last card
	GiveNextTurn();
}

public void PhaseFive(){
	RemoveAllTurns();
	MoveAllBetsToPot();
	ResetAllCalls();
	foreach(PlayerAI playerObject in FindObjectsOfType<PlayerAI>()){
		if(!playerObject.fold){
			playerObject.RemoveTurn();
			playerObject.CalculateCardCombination();
			playerObject.ShowCards();
		}
	}
	ShowWinner();
}

/// <summary>
/// The first loop keeps the highest cardCombinationValue among non-folded players and replaces a
/// folded starting pick; equal values keep the earlier player. The second loop takes the last
/// non-folded player with that same value as tiedPlayer.
/// </summary>
public void ShowWinner(){
	var playerToBeat = FindObjectOfType<PlayerAI>();
	foreach(PlayerAI playerObject in FindObjectsOfType<PlayerAI>()){
		if(!playerObject.fold && (playerToBeat.fold || playerObject.cardCombinationValue > playerToBeat.cardCombinationValue)) {
			playerToBeat = playerObject;
		}
		if (playerObject.isWinner && playerObject.isLocal) {
			Reward = MoneyPot.MoneyPrevious * 1000;
			SavedDataManager.SaveBank(SavedDataManager.GetBank() + Reward); // add money into saves
			FindObjectOfType<PotAI>().MoneyPrevious = 0;
		}
	}
	var tiedPlayer = FindObjectOfType<PlayerAI>();
	foreach(PlayerAI playerObject in FindObjectsOfType<PlayerAI>()){
		if(!playerObject.fold){
			if(playerObject.cardCombinationValue == playerToBeat.cardCombinationValue){
				tiedPlayer = playerObject;
			}
		}
	}
	// playerToBeat wins only if one of its two card values beats both of tiedPlayer's. When
	// tiedPlayer is playerToBeat itself, no value beats itself, so the else branch crowns the same
	// player.
	if( playerToBeat.card1Value > tiedPlayer.card1Value && playerToBeat.card1Value > tiedPlayer.card2Value ||
		playerToBeat.card2Value > tiedPlayer.card1Value && playerToBeat.card2Value > tiedPlayer.card2Value){
		playerToBeat.ShowCardCombination();
		playerToBeat.isWinner = true;
		FindObjectOfType<PotAI>().GivePotToWinner();
	} else {
		tiedPlayer.ShowCardCombination();
		tiedPlayer.isWinner = true;
		FindObjectOfType<PotAI>().GivePotToWinner();
	}
	FindObjectOfType<RewardPlayer>().GiveRewardToPlayer();
	StartCoroutine(ResetRound());
}

/// <summary>
/// Waits 6 seconds so the showdown stays visible, then clears deck, table, flags and bets and deals
/// two new cards to each player.
/// </summary>
public IEnumerator ResetRound(){
	RemoveAllTurns();
	yield return new WaitForSeconds(6.0f);
	FindObjectOfType<DeckAI>().ResetDeck();
	FindObjectOfType<TableCardsAI>().ResetTable();
	ResetAllCallsAndFolds();
	foreach(PlayerAI playerObject in FindObjectsOfType<PlayerAI>()){
		playerObject.RemoveTurn();
		playerObject.ResetBet();
		playerObject.HideCards();
		playerObject.UpdateWholeBank();
		playerObject.isWinner = false;
		playerObject.GetTwoCards();
		// Set inside the loop, so with no PlayerAI objects phase and startedRound keep their
		// values.
		startedRound = false;
		phase = 0;
	}
}

/// <summary>
/// Returns a rank from 0 to 9, and the first test that matches decides it. A full house also passes
/// the three-of-a-kind and pair tests but returns 6 because it is checked first.
/// </summary>
public int CardCombination(int card1, int card2, int card3, int card4, int card5){
	if(IsRoyalFlush(card1, card2, card3, card4, card5)) return 9;
	if(IsStraightFlush(card1, card2, card3, card4, card5)) return 8;
	if(IsFullHouse(card1, card2, card3, card4, card5)) return 6;
	if(IsStraight(card1, card2, card3, card4, card5)) return 4;
	if(IsFlush(card1, card2, card3, card4, card5)) return 5;
	if(IsFourOfAKind(card1, card2, card3, card4, card5)) return 7;
	if(IsThreeOfAKind(card1, card2, card3, card4, card5)) return 3;
	if(IsTwoPairs(card1, card2, card3, card4, card5)) return 2;
	if(IsOnePair(card1, card2, card3, card4, card5)) return 1;
	return 0;
}

/// <summary>
/// Cards are ids 1 to 52, and each run of four consecutive ids shares a value from 2 to 14. Ids 1
/// to 4 give 2 and ids 49 to 52 give 14; ids outside that range give 0.
/// </summary>
public int ValueOfCard(int card){
	var newCard = card - 1;
	var value = 0;
	for(int i = 0; i <= 51; i = i + 4){
		if(newCard >= i && newCard <= i + 3){
			return 2 + value;
		}
		value++;
	}
	return 0;
}

/// <summary>
/// Suit is (card - 1) mod 4 plus 1; card 6 gives newCard 5, found at i=1, so suit 2. Out-of-range
/// ids return 0.
/// </summary>
public int SuitOfCard(int card){
	var newCard = card - 1;
	for(int i = 0; i <= 3; i++){
		for(int j = i; j <= 51; j = j + 4){
			if( newCard == j ){
				return i + 1;
			}
		}
	}
	return 0;
}

/// <summary>
/// True when some value occurs exactly twice, so a full house also counts as a pair.
/// </summary>
public bool IsOnePair(int card1, int card2, int card3, int card4, int card5){
	int[] array = new int[5];
	array.SetValue(card1, 0);
	array.SetValue(card2, 1);
	array.SetValue(card3, 2);
	array.SetValue(card4, 3);
	array.SetValue(card5, 4);
	Array.Sort(array);
	for(int i = 0; i < array.Length; i++){
		var counter = 0;
		for(int j = 0; j < array.Length; j++){
			if(ValueOfCard(array[i]) == ValueOfCard(array[j])){
				counter++;
			}
		}
		if(counter == 2){
			return true;
		}
	}
	return false;
}

public bool IsTwoPairs(int card1, int card2, int card3, int card4, int card5){
	int[] array = new int[5];
	array.SetValue(card1, 0);
	array.SetValue(card2, 1);
	array.SetValue(card3, 2);
	array.SetValue(card4, 3);
	array.SetValue(card5, 4);
	Array.Sort(array);
	var pairCounter = 0;
	for(int i = 0; i < array.Length; i++){
		var counter = 0;
		for(int j = 0; j < array.Length; j++){
			if(ValueOfCard(array[i]) == ValueOfCard(array[j])){
				counter++;
			}
		}
		if(counter == 2){
			pairCounter++;
		}
	}
	// Each of the four cards in two pairs sees a count of 2, so two pairs give 4; a single pair
	// gives only 2.
	if(pairCounter == 4){
		return true;
	}
	return false;
}

public bool IsThreeOfAKind(int card1, int card2, int card3, int card4, int card5){
	int[] array = new int[5];
	array.SetValue(card1, 0);
	array.SetValue(card2, 1);
	array.SetValue(card3, 2);
	array.SetValue(card4, 3);
	array.SetValue(card5, 4);
	Array.Sort(array);
	for(int i = 0; i < array.Length; i++){
		var counter = 0;
		for(int j = 0; j < array.Length; j++){
			if(ValueOfCard(array[i]) == ValueOfCard(array[j])){
				counter++;
			}
		}
		if(counter == 3){
			return true;
		}
	}
	return false;
}

/// <summary>
/// Sorting by id also sorts by value, since value rises every four ids. Ids 1,5,9,13,17 give values
/// 2 to 6 and pass; any repeated value fails the +1 steps.
/// </summary>
public bool IsStraight(int card1, int card2, int card3, int card4, int card5){
	int[] array = new int[5];
	array.SetValue(card1, 0);
	array.SetValue(card2, 1);
	array.SetValue(card3, 2);
	array.SetValue(card4, 3);
	array.SetValue(card5, 4);
	Array.Sort(array);
	for(int i = 0; i < array.Length; i++){
		if( ValueOfCard(array[0]) + 1 == ValueOfCard(array[1])  &&
			ValueOfCard(array[1]) + 1 == ValueOfCard(array[2])  &&
			ValueOfCard(array[2]) + 1 == ValueOfCard(array[3])  &&
			ValueOfCard(array[3]) + 1 == ValueOfCard(array[4]) ){
			return true;
		}
	}
	return false;
}

public bool IsFlush(int card1, int card2, int card3, int card4, int card5){
	int[] array = new int[5];
	array.SetValue(card1, 0);
	array.SetValue(card2, 1);
	array.SetValue(card3, 2);
	array.SetValue(card4, 3);
	array.SetValue(card5, 4);
	var suitCard1 = SuitOfCard(card1);
	for(int i = 0; i < array.Length; i++){
		if(SuitOfCard(array[i]) != suitCard1) return false;
	}
	return true;
}

public bool IsFullHouse(int card1, int card2, int card3, int card4, int card5){
	return IsThreeOfAKind(card1, card2, card3, card4, card5) && IsOnePair(card1, card2, card3, card4, card5);
}

public bool IsFourOfAKind(int card1, int card2, int card3, int card4, int card5){
	int[] array = new int[5];
	array.SetValue(card1, 0);
	array.SetValue(card2, 1);
	array.SetValue(card3, 2);
	array.SetValue(card4, 3);
	array.SetValue(card5, 4);
	Array.Sort(array);
	for(int i = 0; i < array.Length; i++){
		var counter = 0;
		for(int j = 0; j < array.Length; j++){
			if(ValueOfCard(array[i]) == ValueOfCard(array[j])){
				counter++;
			}
		}
		if(counter == 4){
			return true;
		}
	}
	return false;
}

public bool IsStraightFlush(int card1, int card2, int card3, int card4, int card5){
	return IsStraight(card1, card2, card3, card4, card5) && IsFlush(card1, card2, card3, card4, card5);
}

public bool IsRoyalFlush(int card1, int card2, int card3, int card4, int card5){
	int[] array = new int[5];
	array.SetValue(card1, 0);
	array.SetValue(card2, 1);
	array.SetValue(card3, 2);
	array.SetValue(card4, 3);
	array.SetValue(card5, 4);
	Array.Sort(array);
	// array[4] holds the highest id after sorting, so value 14 means the straight flush tops out
	// at the highest value.
	return IsStraightFlush(card1, card2, card3, card4, card5) && ValueOfCard(array[4]) == 14;
}

/// <summary>
/// Runs every frame: re-parents each player under mainCanvas, moves it onto the Seat with the same
/// id and disables that seat.
/// </summary>
private void SyncPlayers(){ // places each player at its seat
	foreach (PlayerAI playerObject in FindObjectsOfType<PlayerAI>()){
		playerObject.transform.parent = mainCanvas;
			foreach(Seat seat in FindObjectsOfType<Seat>()){
				if(seat.id == playerObject.seatId) {
					playerObject.transform.position = seat.transform.position;
					seat.DisableSeat();
					break;
				}
			}
	}
}

/// <summary>
/// True when every player has called, checked or folded, and also true when there are no players at
/// all.
/// </summary>
public bool AllPlayersCalled(){
	foreach(PlayerAI playerObject in FindObjectsOfType<PlayerAI>()){
		if(!playerObject.call && !playerObject.check && !playerObject.fold){
			return false;
		}
	}
	return true;
}

/// <summary>
/// A win by folds awards the pot at once to the last remaining player. Setting phase 6 keeps Update
/// from starting or advancing a round until ResetRound sets 0.
/// </summary>
public void CheckIfAllPlayersFold(){
	var playersStillIn = 0;
	var winner = FindObjectOfType<PlayerAI>();
	foreach(PlayerAI playerObject in FindObjectsOfType<PlayerAI>()){
		if(!playerObject.fold){
			playersStillIn++;
			winner = playerObject;
		}
	}
	if(playersStillIn == 1){
		RemoveAllTurns();
		MoveAllBetsToPot();
		ResetAllCallsAndFolds();
		winner.ShowCardCombination();
		winner.isWinner = true;
		FindObjectOfType<PotAI>().GivePotToWinner();
		FindObjectOfType<RewardPlayer>().GiveRewardToPlayer();
		StartCoroutine(ResetRound());
		phase = 6;
		startedRound = false;
	}
}

/// <summary>
/// The reference bet is the last non-folded player's bet. If every player has folded, it returns
/// true.
/// </summary>
public bool AllPlayersBetsEqual(){
	var previousBet = FindObjectOfType<PlayerAI>().bet;
	foreach(PlayerAI playerObject in FindObjectsOfType<PlayerAI>()){
		if(!playerObject.fold){
			previousBet = playerObject.bet;
		}
	}
	foreach(PlayerAI playerObject in FindObjectsOfType<PlayerAI>()){
		if(!playerObject.fold && playerObject.bet != previousBet){
			return false;
		}
	}
	return true;
}

public void ResetAllCalls(){
	foreach(PlayerAI playerObject in FindObjectsOfType<PlayerAI>()){
		playerObject.ResetCall();
	}
}

public void ResetAllCallsAndFolds(){
	foreach(PlayerAI playerObject in FindObjectsOfType<PlayerAI>()){
		playerObject.ResetCallAndFold();
	}
}

public void RemoveAllTurns(){
	foreach(PlayerAI playerObject in FindObjectsOfType<PlayerAI>()){
		playerObject.RemoveTurn();
	}
}

/// <summary>
/// Adds every player's bet to the pot, folded players included, then zeroes both bet and previous
/// bet.
/// </summary>
public void MoveAllBetsToPot(){
	foreach(PlayerAI playerObject in FindObjectsOfType<PlayerAI>()){
		FindObjectOfType<PotAI>().AddToPot(playerObject.bet);
		playerObject.ResetBet();
		playerObject.SetPreviousBet(0);
	}
}

public void LeaveRoom(){
	UnityEngine.SceneManagement.SceneManager.LoadScene("AI Lobby");
}


}
