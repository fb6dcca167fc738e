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
        UnityEngine.Random.InitState(seed);
        game.Do("click Play AI");
        return game;
    }

    static PlayerAI Seat(Game game, int seat)
    {
        return game.On(() => UnityEngine.Object.FindObjectsOfType<PlayerAI>().First(p => p.seatId == seat));
    }

    static int[] Banks(Game game)
    {
        return Enumerable.Range(1, 4).Select(i => Seat(game, i).bank).ToArray();
    }

    // The local player checks or calls on its turns (raising once by `raise` K if asked) until a winner shows.
    static int PlayHand(Game game, int raise = 0)
    {
        int raised = 0;
        for (int i = 0; i < 1000 && !game.screen.Contains("Winner Text"); i++)
        {
            if (raise > 0 && raised == 0 && game.screen.Contains("Raise [button]"))
            {
                game.Do("slide Bet Slider " + raise);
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
        Assert.Matches("Player 1\n    Avatar <avatar 0>\n    Name \"Bob\"\n    Bank \"39.K\"\n    Bet \"\\d\"\n    Right Card <\\w+>\n    Left Card <\\w+>", game.screen);
        Assert.Single(Regex.Matches(game.screen, "Right Card"));
        Assert.Matches("Name \"Sofia\"\n    Bank \"39.K\"", game.screen);
        int[] before = null;
        for (int i = 0; i < 1000 && !game.screen.Contains("Winner Text"); i++)
        {
            before = Banks(game);
            game.Do(game.screen.Contains("Check [button]") ? "click Check" : game.screen.Contains("Call [button]") ? "click Call" : "wait 0.5");
        }
        Assert.Contains("Table Card 5", game.screen);
        Assert.Contains("(plays collect chips", game.screen);
        string winner = Regex.Match(game.screen, "Winner Text \"Winner (\\w+) / ").Groups[1].Value;
        int[] after = Banks(game);
        for (int seat = 1; seat <= 4; seat++)
        {
            bool shown = Seat(game, seat).usernameUI.text == winner;
            Assert.Equal(shown, after[seat - 1] > before[seat - 1]);
        }
        Assert.Equal(1600, after.Sum());
        game.Do("wait 6.5");
        Assert.DoesNotContain("Winner Text", game.screen);
        Assert.Contains("Starting new round", game.log.ToString().Split("END OF ROUND")[1]);
    }
}
