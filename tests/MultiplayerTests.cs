/*
 * Plays Holdem on several simulated devices inside one Game: "client N" switches the screen, and
 * any later On or LogIn, to device N. TwoAtTable seats Ann and Ben, and the helpers find whose
 * turn it is from the Fold button, read table stacks shown in thousands, and read each device's
 * leader flag. Some tests play whole hands through PlayHand. Others set GameManager, Player and
 * TableCards fields inside On and call their methods directly, to check blinds, equal bets and the
 * choice of winner.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class MultiplayerTests
{
    // Ann (device 1, avatar 7) makes a table and sits at seat 3; Ben (device 2) joins and sits at seat 6.
    static Game TwoAtTable()
    {
        Game game = new Game().LogIn("Ann");
        // "client 2" switches to the second device after Ann sits, so Ben logs in there.
        game.Do("click Avatars", "click Avatar 7", "click Holdem", "click Create Table", "click Seat 3", "client 2");
        game.LogIn("Ben");
        // The wait lets Ben's seat reach both devices before the caller reads any screen.
        game.Do("click Holdem", "click Join Table", "click Seat 6", "wait 1");
        return game;
    }

    static string Names(int device) { return device == 1 ? "Ann" : "Ben"; }

    // The device whose buttons are on, or 0.
    static int Turn(Game game)
    {
        // Each check switches the current device, so on return the Game shows the device whose
        // turn it is, or device 2 when neither device has buttons.
        for (int device = 1; device <= 2; device++)
            if (game.Do("client " + device).Contains("Fold [button]")) return device;
        return 0;
    }

    static int[] Banks(string screen)
    {
        // Stacks are shown in thousands with a K, so "500K" gives 500, and the result lists Ann,
        // then Ben. If a name is missing, the empty group makes int.Parse throw.
        return new[] { "Ann", "Ben" }.Select(name => int.Parse(Regex.Match(screen, "Name \"" + name + "\"\n    Bank \"(\\d+)K\"").Groups[1].Value)).ToArray();
    }

    static bool Leader(Game game, int device)
    {
        // The current device stays switched to the device that was asked about.
        game.Do("client " + device);
        return game.On(() => Object.FindObjectOfType<GameManager>().isLeader);
    }

    [Fact]
    public void TablesAreMadeJoinedAndSatAtOnBothDevices()
    {
        using Game game = new Game().LogIn("Ann");
        // Join Table with no table open leaves the player in the Holdem Lobby.
        Assert.StartsWith("=== Holdem Lobby", game.Do("click Holdem", "click Join Table"));
        game.Do("click Create Table");
        Assert.Equal("Ann's table", game.On(() => PhotonNetwork.room.Name));
        // Once seated, Ann is shown no other Seat buttons.
        Assert.DoesNotContain("Seat 1 [button]", game.Do("click Seat 3"));
        game.Do("client 2");
        game.LogIn("Ben");
        game.Do("click Holdem", "click Join Table");
        Assert.Contains("Seat 1 [button]", game.screen);
        Assert.DoesNotContain("Seat 3 [button]", game.screen);
        // Ann brings 500K to the table, which leaves 1500000 of her 2000000 outside it, the figure
        // used in the showdown test below.
        Assert.Contains("Player at Seat 3\n    Avatar <avatar 0>\n    Name \"Ann\"\n    Bank \"500K\"", game.screen);
        game.Do("click Seat 6");
        foreach (string screen in new[] { game.screen, game.Do("client 1") })
            Assert.Contains("Player at Seat 6\n    Avatar <avatar 0>\n    Name \"Ben\"", screen);
        // The device that created the table leads.
        Assert.True(Leader(game, 1));
        Assert.False(Leader(game, 2));
    }

    // Both players check or call on their turns until a winner shows.
    static void PlayHand(Game game)
    {
        // The loop stops after 100 steps, so a hand that never ends fails the assertions instead
        // of hanging.
        for (int i = 0; i < 100 && !game.screen.Contains("Winner Text"); i++)
        {
            // With no buttons on either device, time moves on by 0.2; otherwise the player whose
            // turn it is checks when checking is offered and calls when it is not.
            if (Turn(game) == 0) game.Do("wait 0.2");
            else game.Do(game.screen.Contains("Check [button]") ? "click Check" : "click Call");
        }
    }

    [Fact]
    public void TwoDevicesPlayAHandToShowdownAndSeeTheSameWinnerPaid()
    {
        using Game game = TwoAtTable();
        PlayHand(game);
        string one = game.Do("client 1"), two = game.Do("client 2");
        Assert.Contains("Table Card 5", one);
        Match winner = Regex.Match(one, "Winner Text \"Winner (\\w+) / [^\"]+\"");
        Assert.Contains(winner.Value, two);
        // Both devices must show the same stacks, and 500 + 500 = 1000 chips stay in play.
        Assert.Equal(Banks(one), Banks(two));
        Assert.Equal(1000, Banks(one).Sum());
        Assert.True(Banks(one)[winner.Groups[1].Value == "Ann" ? 0 : 1] > 500);
        // Clears the last hand's state, as a new hand would, so the combination display on device
        // 1 empties.
        game.On(() => { Object.FindObjectOfType<Player>().ResetCallAndFold(); return 0; }); // as a new hand starts
        Assert.DoesNotContain("Card Combination", game.Do("client 1"));
        // After 6.5 the winner text is gone, so the next hand has begun.
        game.Do("client 2", "wait 6.5");
        Assert.DoesNotContain("Winner Text", game.screen);
        // Ben's saved bank is the 1500000 kept outside the table plus his stack in thousands: a
        // 600K stack gives 2100000.
        Assert.Equal(1500000 + 1000 * Banks(two)[1], game.Bank);
        PlayHand(game);
        two = game.Do("client 2");
        game.Do("wait 6.5");
        // After the second hand the bank is 1500000 plus the new stack, with no second payout for
        // the first hand.
        Assert.Equal(1500000 + 1000 * Banks(two)[1], game.Bank); // the first hand is counted once
    }

    [Fact]
    public void WhenTheOtherPlayerLeavesMidHandTheTableIsResetOnce()
    {
        using Game game = TwoAtTable();
        game.Do("client 2", "click Leave", "client 1");
        // The log length is kept so that only lines written after Ben leaves are counted.
        int logged = game.log.ToString().Length;
        Assert.DoesNotContain("Ben", game.Do("wait 1.5"));
        // ResetBets writes "Previous bet is: 0" once per call, so exactly one match means one
        // reset.
        Assert.Single(Regex.Matches(game.log.ToString().Substring(logged), "Previous bet is: 0")); // one ResetBets
        Assert.Equal(0, game.On(() => Object.FindObjectOfType<GameManager>().phase));
    }

    [Fact]
    public void ATableOfThreeHasOneSmallAndOneBigBlind()
    {
        using Game game = TwoAtTable();
        // A third device seats Cy at seat 1.
        game.Do("client 3");
        game.LogIn("Cy");
        game.Do("click Holdem", "click Join Table", "click Seat 1", "client 1");
        string bets = game.On(() =>
        {
            GameManager manager = Object.FindObjectOfType<GameManager>();
            // Bets are cleared first, so that only the blinds are counted.
            manager.ResetBets();
            manager.AssignBigBlindRandomly();
            return string.Join(" ", Object.FindObjectsOfType<Player>().Select(p => p.bet).OrderBy(b => b));
        });
        // Sorted, the three bets are one player at 0, the small blind at 2 and the big blind at 4.
        Assert.Equal("0 2 4", bets);
    }

    [Fact]
    public void ACheckTurnComesWhenEveryoneStillInHasBetTheSame()
    {
        using Game game = TwoAtTable();
        Assert.True(game.On(() =>
        {
            Player[] players = Object.FindObjectsOfType<Player>();
            // The folded player's 2 is ignored, so the 4 is the only bet still in and the bets
            // count as equal.
            players[0].fold = true;
            players[0].bet = 2;
            players[1].bet = 4;
            return Object.FindObjectOfType<GameManager>().AllPlayersBetsEqual();
        }));
    }

    [Fact]
    public void TheBestHandStillInWinsAndMayUseTableCardsOneThreeAndFive()
    {
        using Game game = TwoAtTable();
        game.Do("client 1");
        string winner = game.On(() =>
        {
            Player[] players = Object.FindObjectsOfType<Player>();
            TableCards table = Object.FindObjectOfType<TableCards>();
            table.card1 = 3; table.card2 = 49; table.card3 = 29; table.card4 = 42; table.card5 = 30; // 2 A 9 Q 9
            // CalculateCardCombination sets this player's cardCombinationValue from his own two
            // cards and the table cards.
            players[1].card1 = 1; players[1].card2 = 2; // 2 2: a full house with table cards 1, 3 and 5
            players[1].CalculateCardCombination();
            players[0].fold = true;
            // The folded player's higher value must not win.
            players[0].cardCombinationValue = 9; // kept from an earlier showdown
            Object.FindObjectOfType<GameManager>().ShowWinner();
            return players[1].usernameUI.text + " " + Object.FindObjectOfType<CardCombinationUI>().ui.text;
        });
        // The backreference requires the winner named in the combination text to be the same
        // player whose name is read, whichever order FindObjectsOfType gives.
        Assert.Matches("^(\\w+) Winner \\1\nFull House$", winner);
    }

    [Fact]
    public void ATurnLeftAloneFoldsWhenACallIsDueAndChecksOtherwise()
    {
        using Game game = TwoAtTable();
        int first = Turn(game);
        // Left 15.5 while a call is due, the first player folds, so the other device's player
        // wins.
        game.Do("wait 15.5");
        Assert.Contains("Winner Text \"Winner " + Names(3 - first), game.screen);
        game.Do("wait 6.5");
        first = Turn(game);
        // The first player calls, which leaves the other player a turn where checking is possible.
        game.Do("click Call", "client " + (3 - first));
        Assert.Contains("Check [button]", game.screen);
        Assert.DoesNotContain("Table Card 3", game.screen);
        // Left alone with a check open, the turn checks and the third table card appears.
        Assert.Contains("Table Card 3", game.Do("wait 15.5"));
    }

    [Fact]
    public void ChatReachesTheOtherDeviceForFiveSeconds()
    {
        using Game game = TwoAtTable();
        // Sending an empty message shows no bubble on the other device.
        game.Do("client 2", "click Chat", "click Send");
        Assert.DoesNotContain("Chat Bubble", game.Do("client 1"));
        game.Do("client 2", "type Message hello there", "click Send");
        Assert.Contains("Chat Bubble\n      Chat Text \"hello there\"", game.Do("client 1"));
        // The bubble is gone after 5.
        Assert.DoesNotContain("Chat Bubble", game.Do("wait 5"));
    }

    [Fact]
    public void ALateJoinerSeesWhoIsSeated()
    {
        using Game game = TwoAtTable();
        game.Do("client 3");
        game.LogIn("Cy");
        game.Do("click Holdem", "click Join Table");
        // The late joiner sees Ann's chosen avatar 7, not the default 0.
        Assert.Contains("Player at Seat 3\n    Avatar <avatar 7>\n    Name \"Ann\"", game.screen);
        Assert.Contains("Player at Seat 6\n    Avatar <avatar 0>\n    Name \"Ben\"", game.screen);
    }

    [Fact]
    public void LeavingRemovesThePlayerAndPassesTheLead()
    {
        using Game game = TwoAtTable();
        Assert.StartsWith("=== Holdem Lobby", game.Do("client 1", "click Leave"));
        string two = game.Do("client 2", "wait 1");
        Assert.DoesNotContain("Ann", two);
        // When Ann leaves, the lead passes to Ben's device.
        Assert.True(Leader(game, 2));
        // After a further 2, with one player left, the status bar is gone.
        Assert.DoesNotContain("Status Bar", game.Do("wait 2"));
        Assert.Equal(0, game.On(() => Object.FindObjectOfType<GameManager>().phase));
    }
}
