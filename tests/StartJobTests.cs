/*
 * Checks the start-of-game features through scripted Game commands: the main menu and scene
 * loading, the welcome popup, the calendar and game speeds, and the balance format. They also
 * cover the info and pause menus, camera bounds and zoom, the initial lot states and the
 * lot-editing HUD. Most timing checks assume that normal speed advances one day per game second.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The jobs of the start: menu, welcome, calendar, speed, balance, info popup, pause menu, camera, lots, lot-building HUD.</summary>
public class StartJobTests
{
    [Fact]
    public void MainMenuStartLoadsTheGameAndQuitEndsTheProgram()
    {
        // The welcome popup stays open here. Loading MainMenu and pressing Quit is expected to set
        // HasQuit.
        var game = new Game(closeWelcome: false);
        Assert.Equal("TilemapTest", SceneManager.GetActiveScene().name);
        Assert.Contains("Button#InformationButton", game.Screen());

        Player.Load("MainMenu");
        game.Run("wait 0.1", "click QuitButton");
        Assert.True(Player.HasQuit);
    }

    [Theory]
    [InlineData("CloseButton")]
    [InlineData("Container")]
    public void WelcomePopupPausesTheGameUntilItIsClosed(string closeBy)
    {
        var game = new Game(closeWelcome: false);
        // With the welcome popup open the game is paused, and the day stays 1 after three seconds.
        game.Run("wait 3");
        Assert.Contains("MoneyGuyImage", game.Screen());
        Assert.Contains("PAUSED", game.Screen());
        Assert.Equal("1", game.Text("dayText"));

        // Either the close button or the container closes the popup. After 2.1 seconds the day is
        // 3, so time is running again.
        game.Run($"click {closeBy}", "wait 2.1");
        Assert.DoesNotContain("MoneyGuyImage", game.Screen());
        Assert.DoesNotContain("PAUSED", game.Screen());
        Assert.Equal("3", game.Text("dayText"));
    }

    [Fact]
    public void DaysPassWithGameTimeAndTwentyEightMakeAMonth()
    {
        var game = new Game();
        // At 3.1 seconds the day is 1 + 3 = 4. At 28.7 seconds 28 days have passed, so day 29
        // wraps to day 1 of February.
        game.Run("wait 3.1");
        Assert.Equal("4", game.Text("dayText"));
        Assert.Equal("January", game.Text("monthText"));

        game.Run("wait 25.6");
        Assert.Equal("1", game.Text("dayText"));
        Assert.Equal("February", game.Text("monthText"));
    }

    [Fact]
    public void SpeedButtonsPauseKeyFrameAndSlowDownOnANotification()
    {
        var game = new Game();
        // Fast speed reaches day 5 in 1.05 seconds, four days where normal speed would pass one.
        game.Run("click FastButton", "wait 1.05");
        Assert.Contains(".selected", game.Line("FastButton"));
        Assert.Equal("5", game.Text("dayText"));

        game.Run("key Pause", "wait 2");
        Assert.Contains(".selected", game.Line("PauseButton"));
        Assert.Contains("PAUSED", game.Screen());
        Assert.Equal("5", game.Text("dayText"));

        // Super speed runs until a burning-lot notification appears, which drops the speed back to
        // Normal.
        game.Run("key Pause", "click SuperButton", "wait 3");
        Assert.DoesNotContain("PAUSED", game.Screen());
        Assert.Equal("This lot will burn any minute!", game.Text("NotificationText"));
        Assert.Contains(".selected", game.Line("NormalButton"));
    }

    [Fact]
    public void BalanceShowsInAustrianEuroFormatAndFollowsEveryChange()
    {
        var game = new Game();
        // Thousands are grouped with a dot after the euro sign. After 29 seconds, past the first
        // month change, the expected balance is 48.700 plus LotScene.Commission.
        Assert.Equal("€ 50.000", game.Text("moneyText"));
        game.Run("wait 29");
        Assert.Equal(MoneyJobTests.Euro(48700 + LotScene.Commission), game.Text("moneyText"));
    }

    [Fact]
    public void InfoPopupOpensOnItsScreenSwitchesTabsAndPausesWhileOpen()
    {
        var game = new Game();
        // The popup opens on the balance tab and pauses time, so the day is still 1.
        game.Run("click InformationButton", "wait 2");
        Assert.Contains("#BalanceLabel", game.Screen());
        Assert.Contains(".selected", game.Line("PauseButton"));
        Assert.Equal("1", game.Text("dayText"));

        game.Run("click MarketingButton");
        Assert.Contains("#MarketingContainer", game.Screen());
        Assert.DoesNotContain("#BalanceLabel", game.Screen());

        game.Run("click CloseButton", "click FinancesButton");
        Assert.Contains("#MoneyScreen", game.Screen());
        // Clicking the container closes the finances screen, and one more day passes in 1.1
        // seconds.
        game.Run("click Container", "wait 1.1");
        Assert.DoesNotContain("#MoneyScreen", game.Screen());
        Assert.Equal("2", game.Text("dayText"));
    }

    [Fact]
    public void PauseMenuPausesContinuesKeepsSaveDisabledAndLeavesToTheMainMenu()
    {
        var game = new Game();
        // The Menu key opens the pause menu with Save disabled and pauses the game. Continue
        // resumes at Normal speed.
        game.Run("key Menu");
        Assert.Contains("#PauseMenuContainer", game.Screen());
        Assert.Contains("(disabled)", game.Line("SaveButton"));
        Assert.Contains("PAUSED", game.Screen());

        game.Run("click ContinueButton");
        Assert.DoesNotContain("#PauseMenuContainer", game.Screen());
        Assert.Contains(".selected", game.Line("NormalButton"));

        game.Run("key Menu", "click MainMenuButton");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void CameraPansWithinBoundsZoomsAndFreezesWhileAWindowIsOpen()
    {
        var game = new Game();
        var camera = Camera.main;
        // 0.3 seconds of movement reach x = 1.18. Three seconds stop at the bound x = 3.
        game.Run("key Move 1 0 0.3");
        Assert.Equal(1.18f, camera.transform.position.x, 2);
        game.Run("key Move 1 0 3");
        Assert.Equal(3f, camera.transform.position.x, 2);

        game.Run("key Zoom 0 -120", "wait 2");
        // A scroll of -120 zooms out to an orthographic size of 8.4.
        Assert.Equal(8.4f, camera.orthographicSize, 1);

        // While a window is open, moving does not change the camera.
        game.Run("click InformationButton", "key Move -1 0 2");
        Assert.Equal(3f, camera.transform.position.x, 2);

        game.Run("click CloseButton", "key Move -1 0 3");
        // The left bound is expected at -3 scaled by 6/8.4, about -2.14, so the pan limit shrinks
        // as the view widens.
        Assert.Equal(-3f * 6 / 8.4f, camera.transform.position.x, 1);
    }

    [Fact]
    public void LotsArePlacedFromTheirDataInTheirStates()
    {
        new Game();
        // The lots are read in child order under Shops, so each expected state belongs to one
        // position.
        var lots = GameObject.Find("Shops").transform.Cast<Transform>().Select(t => t.GetComponent<LotManager>()).ToArray();
        var states = lots.Select(l => l.GetLotState()).ToArray();
        Assert.Equal(new[] { LotState.Contract, LotState.Empty, LotState.Empty, LotState.Unavailable, LotState.Contract, LotState.Destroyed }, states);
        // The first lot covers two cells, (0, 2) and (1, 2).
        Assert.Equal(new[] { new Vector3Int(0, 2, 0), new Vector3Int(1, 2, 0) }, lots[0].GetComponent<HandleLotDetails>().GetTilePositions());
    }

    [Fact]
    public void LotBuildingModeShowsTheWarningPanelAndHidesTheHudUntilClosed()
    {
        var game = new Game();
        // Tapping a lot and choosing Edit enters lot building. The warning panel appears while the
        // info button, the day and the notifications are hidden.
        game.Run("tap 2.5 2.5", "click EditButton");
        var screen = game.Screen();
        Assert.Contains("#ActivePanel", screen);
        Assert.DoesNotContain("#InformationButton", screen);
        Assert.DoesNotContain("#dayText", screen);
        Assert.DoesNotContain("#NotificationContainer", screen);

        // Closing the panel brings the HUD back.
        game.Run("click CloseButton");
        screen = game.Screen();
        Assert.DoesNotContain("#ActivePanel", screen);
        Assert.Contains("#InformationButton", screen);
        Assert.Contains("#dayText", screen);
    }
}
