/*
 * Plays the AI poker table through a Game's text commands and screen text, then checks dealing,
 * betting turns, hand ranking, showdown and fold payouts, players dropping out, and how the pot
 * reaches the saved bank. AtTable seeds Unity's Random before the table opens, so each seed
 * repeats the same deal. Seat and Banks read PlayerAI state by seat number. PlayHand answers the
 * local player's turns until the winner text shows. Lambdas given to game.On use
 * FindObjectsOfType, which finds nothing unless a World is current.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class AITableTests
{
    static Game AtTable(int seed)
    {
        Game game = new Game().LogIn();
        game.Do("click AI");
        // Seeding after the lobby opens means every draw from Play AI onward follows the seed,
        // which is what the hand descriptions next to seeds 13 and 3 depend on.
        UnityEngine.Random.InitState(seed);
        game.Do("click Play AI");
        return game;
    }

    static PlayerAI Seat(Game game, int seat)
    {
        // First throws if no PlayerAI has that seat, so a missing seat fails the test at once.
        return game.On(() => UnityEngine.Object.FindObjectsOfType<PlayerAI>().First(p => p.seatId == seat));
    }

    static int[] Banks(Game game)
    {
        // Seats run 1 to 4, so index 0 of the result is seat 1.
        return Enumerable.Range(1, 4).Select(i => Seat(game, i).bank).ToArray();
    }

    // The local player checks or calls on its turns (raising once by `raise` K if asked) until a winner shows;
    // `beforeEachStep` runs before each command.
    static int PlayHand(Game game, int raise = 0, Action beforeEachStep = null)
    {
        int raised = 0;
        // The 1000-step cap makes a hand that never ends fail the Assert below instead of looping
        // forever.
        for (int i = 0; i < 1000 && !game.screen.Contains("Winner Text"); i++)
        {
            beforeEachStep?.Invoke();
            if (raise > 0 && raised == 0 && game.screen.Contains("Raise [button]"))
            {
                game.Do("slide Bet Slider " + raise);
                // Slider.value clamps to the slider's range, so the amount really set can be lower
                // than asked; it is read back from the slider line on the screen. That number is
                // the one returned and used for the bank check.
                raised = int.Parse(Regex.Match(game.screen, @"Bet Slider \[slider (\d+)").Groups[1].Value);
                game.Do("click Raise");
            }
            else if (game.screen.Contains("Check [button]")) game.Do("click Check");
            else if (game.screen.Contains("Call [button]")) game.Do("click Call");
            else game.Do("wait 0.5");
        }
        Assert.Contains("Winner Text", game.screen);
        return raised;
    }

    [Fact]
    public void HandPlaysToShowdownAndTheWinnerShownIsPaid()
    {
        using Game game = AtTable(13); // a hand where two players in turn beat the best so far
        Assert.Matches("Player 1 at Seat 1\n    Avatar <avatar 0>\n    Name \"Bob\"\n    Bank \"400K\"\n    Right Card <\\w+>\n    Left Card <\\w+>", game.screen);
        // Only one Right Card line means only seat 1's cards are shown.
        Assert.Single(Regex.Matches(game.screen, "Right Card"));
        Assert.Matches("Name \"Sofia\"\n    Bank \"400K\"", game.screen);
        Assert.Single(Regex.Matches(game.screen, "Bet \"2\"")); // one small blind
        Assert.Single(Regex.Matches(game.screen, "Bet \"4\""));
        int[] before = null;
        // Banks are read before each command, so after the loop before holds the banks as they
        // were just before the command that ended the hand.
        PlayHand(game, 0, () => before = Banks(game));
        Assert.Contains("Table Card 5", game.screen);
        Assert.Contains("(plays collect chips", game.screen);
        string winner = Regex.Match(game.screen, "Winner Text \"Winner (\\w+) / ").Groups[1].Value;
        int[] after = Banks(game);
        for (int seat = 1; seat <= 4; seat++)
        {
            bool shown = Seat(game, seat).usernameUI.text == winner;
            // A seat's bank must rise exactly when its name is the one in the winner text.
            Assert.Equal(shown, after[seat - 1] > before[seat - 1]);
        }
        // Four banks of 400 make 1600, so this sum means the whole pot was paid out and no chips
        // were lost or made.
        Assert.Equal(1600, after.Sum());
        game.Do("wait 6.5");
        Assert.DoesNotContain("Winner Text", game.screen);
        // Index 1 is the log text after the first END OF ROUND marker; if the marker is missing,
        // it throws.
        Assert.Contains("Starting new round", game.log.ToString().Split("END OF ROUND")[1]);
    }

    [Fact]
    public void AComputerPlayerTooShortToRaiseStillPassesItsTurn()
    {
        using Game game = AtTable(1);
        game.On(() => { foreach (PlayerAI p in UnityEngine.Object.FindObjectsOfType<PlayerAI>()) if (!p.isLocal) p.bank = 5; return 0; });
        PlayHand(game);
    }

    [Fact]
    public void ACheckTurnComesWhenEveryoneStillInHasBetTheSame()
    {
        using Game game = AtTable(1);
        Func<int[], bool> equal = bets => game.On(() =>
        {
            // Seat 1 has folded in both cases. With bets 2, 4, 4, 4 its 2 is ignored, so the bets
            // are equal. An 8 at seat 3 breaks that.
            foreach (PlayerAI p in UnityEngine.Object.FindObjectsOfType<PlayerAI>()) { p.bet = bets[p.seatId - 1]; p.fold = p.seatId == 1; }
            return UnityEngine.Object.FindObjectOfType<GameManagerAI>().AllPlayersBetsEqual();
        });
        Assert.True(equal(new[] { 2, 4, 4, 4 })); // seat 1 has folded
        Assert.False(equal(new[] { 2, 4, 8, 4 }));
    }

    [Fact]
    public void TheBestHandStillInWinsAndMayUseTableCardsOneThreeAndFive()
    {
        using Game game = AtTable(1);
        string result = game.On(() =>
        {
            PlayerAI[] players = UnityEngine.Object.FindObjectsOfType<PlayerAI>();
            TableCardsAI table = UnityEngine.Object.FindObjectOfType<TableCardsAI>();
            // With the encoding in the ranking test, (rank - 2) * 4 + suit: 3 is a 2, 49 is (14 -
            // 2) * 4 + 1, an ace, 29 and 30 are nines, and 42 is a queen.
            table.card1 = 3; table.card2 = 49; table.card3 = 29; table.card4 = 42; table.card5 = 30; // 2 A 9 Q 9
            players[1].card1 = 1; players[1].card2 = 2; // 2 2: a full house with table cards 1, 3 and 5
            players[1].CalculateCardCombination();
            players[0].cardCombinationValue = 9; // kept from an earlier showdown by a player who has now folded
            foreach (PlayerAI p in players) p.fold = p != players[1];
            UnityEngine.Object.FindObjectOfType<GameManagerAI>().ShowWinner();
            return players[1].cardCombinationValue + " " + players[1].isWinner + " " + players[0].isWinner;
        });
        // 6 is the full house's place in the ranking list. players[0] still holds a 9 but has
        // folded, so it must not win.
        Assert.Equal("6 True False", result);
    }

    [Fact]
    public void HandsAreRankedFromHighCardToRoyalFlush()
    {
        // The suit runs 1 to 4, so the cards run from card(2, 1) = 1 up to card(14, 4) = 52.
        Func<int, int, int> card = (rank, suit) => (rank - 2) * 4 + suit;
        int[][] hands = {
            new[] { card(2, 1), card(5, 2), card(9, 3), card(11, 4), card(13, 1) },
            new[] { card(2, 1), card(2, 2), card(9, 3), card(11, 4), card(13, 1) },
            new[] { card(2, 1), card(2, 2), card(9, 3), card(9, 4), card(13, 1) },
            new[] { card(2, 1), card(2, 2), card(2, 3), card(9, 4), card(13, 1) },
            new[] { card(5, 1), card(6, 2), card(7, 3), card(8, 4), card(9, 1) },
            new[] { card(2, 1), card(5, 1), card(9, 1), card(11, 1), card(13, 1) },
            new[] { card(2, 1), card(2, 2), card(2, 3), card(9, 4), card(9, 1) },
            new[] { card(2, 1), card(2, 2), card(2, 3), card(2, 4), card(9, 1) },
            new[] { card(5, 3), card(6, 3), card(7, 3), card(8, 3), card(9, 3) },
            new[] { card(10, 2), card(11, 2), card(12, 2), card(13, 2), card(14, 2) },
        };
        var ai = new GameManagerAI();
        var multiplayer = new GameManager();
        // Each hand's index in the list is its expected value, from 0 for high card to 9 for royal
        // flush. The AI and the multiplayer managers must agree on each one.
        for (int value = 0; value < hands.Length; value++)
        {
            int[] h = hands[value];
            Assert.Equal(value, ai.CardCombination(h[0], h[1], h[2], h[3], h[4]));
            Assert.Equal(value, multiplayer.CardCombination(h[0], h[1], h[2], h[3], h[4]));
        }
    }

    [Fact]
    public void WhenAllButOneFoldThatOneWinsThePotAndANewHandFollows()
    {
        using Game game = AtTable(1);
        int[] before = Banks(game);
        game.On(() => { foreach (PlayerAI p in UnityEngine.Object.FindObjectsOfType<PlayerAI>()) if (!p.isLocal) p.Fold(); return 0; });
        game.Do("wait 0.1");
        Assert.Contains("Winner Text \"Winner Bob / ", game.screen);
        // Seat 1 ends with 1600 minus the other three banks, that is, every chip on the table not
        // held by them.
        Assert.Equal(1600 - before.Skip(1).Sum(), Banks(game)[0]);
        // Each table chip is worth 1000 in the saved bank. For example, if 6 chips are in play
        // when the others fold, before.Sum() is 1594 and the bank ends at 2006000.
        Assert.Equal(2000000 + 1000 * (1600 - before.Sum()), game.Bank); // the pot reaches the saved bank
        game.Do("wait 6.5");
        Assert.DoesNotContain("Winner Text", game.screen);
        // Two entries: the hand being played and the one started after the wait.
        Assert.Equal(2, Regex.Matches(game.log.ToString(), "Starting new round").Count);
    }

    [Fact]
    public void PlayersWhoRunOutLeaveTheTable()
    {
        using Game game = AtTable(1);
        game.On(() =>
        {
            foreach (PlayerAI p in UnityEngine.Object.FindObjectsOfType<PlayerAI>())
            {
                // The local player and seat 2 keep 2 chips each. All but seat 4 fold, so seat 4
                // takes the pot.
                if (p.isLocal || p.seatId == 2) p.bank = 2;
                if (p.seatId != 4) p.Fold();
            }
            return 0;
        });
        game.Do("wait 0.5");
        Assert.Contains("Winner Text \"Winner Emma / ", game.screen);
        Assert.DoesNotContain("Sofia", game.screen);
        Assert.Contains("Marco", game.screen);
        game.Do("wait 3");
        // With the local player also short of chips, the game goes back to the AI lobby.
        Assert.StartsWith("=== AI Lobby", game.screen);
    }

    [Fact]
    public void AITableOpensAsAIGameAndLeaveReturns()
    {
        using Game game = new Game().LogIn();
        game.Do("click AI", "click AI Table");
        Assert.StartsWith("=== AI Game", game.screen);
        Assert.Contains("Name \"Bob\"", game.screen);
        Assert.StartsWith("=== AI Lobby", game.Do("click Leave"));
    }

    [Fact]
    public void RewardPlayerPaysTheLocalWinnerOnceAndNothingToALoser()
    {
        using Game game = AtTable(1);
        int bank = game.Bank;
        Func<bool, int> reward = won => game.On(() =>
        {
            PlayerPrefs.SetInt("POT-Ammount", 50);
            UnityEngine.Object.FindObjectsOfType<PlayerAI>().First(p => p.isLocal).isWinner = won;
            UnityEngine.Object.FindObjectOfType<RewardPlayer>().GiveRewardToPlayer();
            // The second call checks that the pot is paid once: the first call clears POT-Ammount,
            // so this one adds 50 * 1000 only once.
            UnityEngine.Object.FindObjectOfType<RewardPlayer>().GiveRewardToPlayer();
            return PlayerPrefs.GetInt("POT-Ammount");
        });
        Assert.Equal(0, reward(true));
        Assert.Equal(bank + 50000, game.Bank);
        // A loser gets nothing, yet the pot amount is still cleared.
        Assert.Equal(0, reward(false));
        Assert.Equal(bank + 50000, game.Bank);
    }

    [Fact]
    public void SavedBankIsChargedEachRaiseOnce()
    {
        using Game game = AtTable(3); // two showdowns that the local player loses
        int first = PlayHand(game, 10);
        Assert.Contains("Table Card 5", game.screen);
        Assert.DoesNotContain("Winner Bob", game.screen);
        game.Do("wait 6.5");
        int second = PlayHand(game, 20);
        Assert.Contains("Table Card 5", game.screen);
        Assert.DoesNotContain("Winner Bob", game.screen);
        Assert.True(first > 0 && second > 0);
        // Each raise is charged to the saved bank once at 1000 per chip. For example, raises read
        // back as 10 and 20 leave 2000000 - 30000 = 1970000.
        Assert.Equal(2000000 - 1000 * (first + second), game.Bank);
    }
}
