/*
 * Drives the menu screens through Game, which starts a host in a temporary folder, runs typed
 * commands and returns the rendered screen text. Each test builds its own Game, usually logged in
 * through LogIn, then checks the screen string, the standard-error text captured in log, or saved
 * values read on the device through On. Calling Start again rebuilds the host over the same
 * folder, so a test can check what survives a restart. AppStore.paysForTest is static and so is
 * shared by every test, which is why the test that sets it resets it in finally.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class MenuTests
{
    [Fact]
    public void ConsentIsAskedOnceThenLoginOpens()
    {
        using var game = new Game();
        Assert.Contains("Non-personalised [button]", game.screen);
        game.Do("click Non-personalised");
        Assert.StartsWith("=== Login", game.screen);
        Assert.Equal(1, game.On(() => PlayerPrefs.GetInt("GDPRConsent")));
        Assert.Equal(3, game.On(() => PlayerPrefs.GetInt("GDPR")));
        Assert.NotNull(AdsManager.instance);
        // Start keeps the folder and leaves AdsManager.instance set, so landing on Login again
        // shows that the consent answer was kept and not asked for a second time.
        game.Start();
        Assert.StartsWith("=== Login", game.screen);
    }

    [Fact]
    public void LoginNeedsANameThenOpensLobbyWithTheFirstBank()
    {
        using var game = new Game();
        // With an empty username, Login stays open even after a one-second wait.
        game.Do("click Personalised", "click Start", "click Login", "wait 1");
        Assert.StartsWith("=== Login", game.screen);
        game.Do("type Username Bob Smith", "click Login");
        Assert.StartsWith("=== Lobby", game.screen);
        // 2000000 is the first bank, and the other tests measure from it: 2000000 + 50000 daily
        // reward = 2050000.
        Assert.Contains("Bank \"2000000\"", game.screen);
        game.Start();
        // After a restart the saved name, space included, is filled into the Username field.
        Assert.Contains("Username [input: \"Bob Smith\"]", game.Do("click Start"));
        // Exception text in the captured error stream would mean a script threw during these
        // screens.
        Assert.DoesNotContain("Exception", game.log.ToString());
    }

    [Fact]
    public void DailyRewardIsGivenOnceADay()
    {
        using var game = new Game().LogIn();
        game.Do("click Daily Reward");
        Assert.Contains("Reward Text \"You earned 50000 coins\"", game.screen);
        Assert.Contains("Bank \"2050000\"", game.screen);
        // A second claim on the same day shows the refusal and adds nothing, so the bank stays at
        // 2050000.
        Assert.Contains("\"You got daily reward today.\"", game.Do("click Daily Reward"));
        Assert.Equal(2050000, game.Bank);
        // The refusal text is gone after waiting 2.
        Assert.DoesNotContain("You got daily reward today.", game.Do("wait 2"));
    }

    [Fact]
    public void WheelTurnsThenPaysAndReturnsToLobby()
    {
        using var game = new Game().LogIn();
        string first = game.Do("click Wheel");
        // The screen changes after one wait, so the wheel is shown turning before it pays.
        Assert.NotEqual(first, game.Do("wait 1"));
        game.Do("wait 20");
        Assert.Contains("\"You earned 20000 coins\"", game.screen);
        // The test expects the 20000 prize on every run: 2000000 + 20000.
        Assert.Equal(2020000, game.Bank);
        // With no further clicks, the wheel screen returns to the Lobby after 5 more.
        Assert.StartsWith("=== Lobby", game.Do("wait 5"));
    }

    [Fact]
    public void ChosenAvatarIsShownInLobby()
    {
        using var game = new Game().LogIn();
        game.Do("click Avatars", "click Avatar 5");
        Assert.StartsWith("=== Lobby", game.screen);
        Assert.Contains("Avatar Display <avatar 5>", game.screen);
        // On runs GetAvatar inside the device, so it reads that device's saved data.
        Assert.Equal(5, game.On(SavedDataManager.GetAvatar));
    }

    [Fact]
    public void ChipShopFailsUnpaidAndAddsChipsWhenPaid()
    {
        using var game = new Game().LogIn();
        // While paysForTest is false the purchase fails, and the bank stays at 2000000.
        Assert.Contains("Shop Message \"Purchase cancelled or failed.\"", game.Do("click Buy Chips"));
        Assert.Equal(2000000, game.Bank);
        AppStore.paysForTest = true;
        try { game.Do("click Buy Chips"); }
        finally { AppStore.paysForTest = false; }
        // One paid purchase adds 1000000: 2000000 becomes 3000000.
        Assert.Equal(3000000, game.Bank);
    }

    [Fact]
    public void HelpShowsAndHides()
    {
        using var game = new Game().LogIn();
        Assert.Contains("Help Panel", game.Do("click Help"));
        Assert.DoesNotContain("Help Panel", game.Do("click Help"));
    }

    [Fact]
    public void AdsRunWithoutAnAdNetwork()
    {
        using var game = new Game().LogIn();
        game.Do("click Banner", "click Hide Banner", "click Interstitial");
        Assert.Contains("Interstitial is not ready yet", game.log.ToString());
        Assert.DoesNotContain("Exception", game.log.ToString());
    }

    [Fact]
    public void LobbiesOpenAndGoBack()
    {
        using var game = new Game().LogIn();
        Assert.StartsWith("=== Holdem Lobby", game.Do("click Holdem"));
        Assert.StartsWith("=== Lobby", game.Do("click Back"));
        Assert.StartsWith("=== AI Lobby", game.Do("click AI"));
        Assert.StartsWith("=== Lobby", game.Do("click Back"));
    }

    [Fact]
    public void LobbiesRefuseTooSmallABank()
    {
        using var game = new Game().LogIn();
        // SaveBank runs inside the device through On, and the lambda returns 0 only because On
        // needs a result.
        game.On(() => { SavedDataManager.SaveBank(450000); return 0; });
        game.Do("click Holdem", "click Create Table");
        // 450000 is below the 500000 Holdem minimum, which the message writes with a dot between
        // the thousands.
        Assert.Contains("Not enough money to join room. You need at least 500.000", game.screen);
        game.Do("click Back", "click Holdem", "click Join Table");
        Assert.Contains("Not enough money to join room", game.screen);
        Assert.StartsWith("=== Holdem Lobby", game.screen);
        // 399999 is one below the 400000 AI minimum, so the test checks the exact edge.
        game.On(() => { SavedDataManager.SaveBank(399999); return 0; });
        game.Do("click Back", "click AI", "click Play AI");
        Assert.Contains("Not enough money to join AI. You need at least 400.000", game.screen);
        Assert.StartsWith("=== AI Lobby", game.screen);
    }
}
