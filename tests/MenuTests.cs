/*
 * Covers the menus, partly through the Play program run over the console. RunStart redirects
 * Console input and output and feeds the given commands, one per line, to the Play assembly's
 * entry point. It returns everything printed and restores the console even if the run throws. The
 * other tests drive the title, main, options and in-game menus with Host clicks and keys, then
 * check menu and game state, time scale and the saved language.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    static string RunStart(params string[] commands)
    {
        TextWriter output = new StringWriter(), oldOut = System.Console.Out;
        TextReader oldIn = System.Console.In;
        System.Console.SetOut(output);
        // Commands are joined with newlines so the program reads each one as a line.
        System.Console.SetIn(new StringReader(string.Join("\n", commands)));
        try
        {
            Assembly.Load("Play").EntryPoint.Invoke(null, null);
        }
        finally
        {
            System.Console.SetOut(oldOut);
            System.Console.SetIn(oldIn);
        }
        return output.ToString();
    }

    [Fact]
    public void StartShowsTheMainMenuWhosePlayStartsAGameAndQuitEndsIt()
    {
        SaveData.hero.money = 50;

        // Waits for the menu, starts a game, goes back to titleMenu and quits; the output must end
        // before time 6.
        string output = RunStart("wait 0.5", "click Play", "wait 5", "level titleMenu", "click Quit", "wait 1");

        // titleMenu shows in Menu/Play before Play is clicked, and fightDemo in Game/Play after.
        Assert.Contains("[titleMenu, Menu/Play", output);
        foreach (string entry in new[] { "Label: World of Thieves", "Button: Play", "Button: Load", "Button: Options", "Button: Quit" })
        {
            Assert.Contains(entry, output);
        }
        Assert.Contains("[fightDemo, Game/Play", output);
        // Play starts a new game, so the money set to 50 beforehand is back to 0.
        Assert.Equal(0, SaveData.hero.money);
        Assert.Contains("clicked Quit", output);
        Assert.True(Host.quit);
        Assert.DoesNotContain("time 6.", output);
    }

    [Fact]
    public void StartTurnsTheCameraWithTheMouseSendsAMessageWithItsArgumentAndShowsWhatChanged()
    {
        // Builds a level with new commands and turns the camera. It sends Play outro to the
        // cutscene and Play WellDone to the dialog player, then shows the objects.
        string output = RunStart("wait 1", "click Play", "wait 5", "new fightDemo", "new spawn tag=PlayerSpawn parent=fightDemo: Transform(position=0,0,0)",
            "new ground: BoxCollider(center=0,-0.5,0; size=40,1,40)", "wait 0.5", "axis Mouse X 1", "wait 0.3", "axis Mouse X 0",
            "new cut: CutSceneManager Animation(playAutomatically=false; states=intro:5,outro:3)", "send cut Play outro",
            "new guide: DialogPlayer(dialogFile=Texts/Dialogs/tutorial; localizationFile=Texts/Dialogs/tutorialLocalization)", "send guide Play WellDone", "wait 0.1",
            "show mainCamera(Clone)", "show cut", "show hero");

        // Mouse X at 1 for 0.3 s gives the same 45 degree yaw as in HeroTests, here with a 15
        // degree pitch.
        Assert.Contains("rotation (15.0, 45.0, 0.0) scale (1.0, 1.0, 1.0)", output);
        Assert.Contains("  Camera: enabled=True", output);
        Assert.Contains("playing=outro ", output);
        Assert.Contains("Label: Well done!", output);
        Assert.Contains(" IsRunning=0", output);
    }

    [Fact]
    public void OptionsSetTheLanguageAndBackReturns()
    {
        // Language 0 is French, shown by Jouer; clicking Anglais sets 1 and writes it to
        // PlayerPrefs.txt.
        PlayerPrefs.SetInt("Language", 0);
        OpenMainMenu();
        Assert.True(Drew("Button: Jouer"));

        Assert.True(Host.Click("Options"));
        Host.Step();
        Assert.True(Drew("Toggle: Français [x]"));
        Assert.True(Host.Click("Anglais"));
        Host.Step();

        Assert.Equal(1, PlayerPrefs.GetInt("Language"));
        Assert.Contains("Language=1", File.ReadAllText("PlayerPrefs.txt"));
        Assert.True(Drew("Toggle: English [x]"));
        Assert.True(Host.Click("Back"));
        Host.Step();
        Assert.True(Drew("Button: Play"));
    }

    [Fact]
    public void TitleScreenSetsTheLanguageAndLoadsTheNextLevel()
    {
        Application.LoadLevel("titleMenu");
        Host.Step();
        Host.Place("title: TitleMenuManager(skin=GUISkins/basicTheme; splash=Textures/splash)");

        // Jouer (FR) sets language 0 and goes straight on to fightDemo.
        Assert.True(Host.Click("Jouer (FR)"));
        Host.Step();

        Assert.Equal(0, PlayerPrefs.GetInt("Language"));
        Assert.Equal("fightDemo", Application.loadedLevelName);
    }

    [Fact]
    public void EscapeOpensTheInGameMenuAndLeavesASubMenu()
    {
        EnterLevel("fightDemo");

        Host.Key(KeyCode.Escape);
        Host.Step();
        Assert.Equal(MenuManager.MenuState.InGame, MenuManager.Get().GetState());
        Assert.Equal(GameManager.GameState.Menu, GameManager.GetGameState());
        // Escape opens the in-game menu and holds time scale at 0 until Back to game is clicked.
        Assert.Equal(0, Time.timeScale);
        Assert.True(Host.Click("Back to game"));
        Assert.Equal(GameManager.GameState.Game, GameManager.GetGameState());
        Assert.Equal(1, Time.timeScale);

        Host.Key(KeyCode.Escape);
        Host.Step();
        Assert.True(Host.Click("Options"));
        // Inside the Options sub-menu, Escape closes the menus and returns to the game.
        Host.Key(KeyCode.Escape);
        Host.Step();
        Assert.Equal(MenuManager.MenuState.Disable, MenuManager.Get().GetState());
        Assert.Equal(GameManager.GameState.Game, GameManager.GetGameState());
    }
}
