/*
 * Drives the thief guild tutorials and Reno's dialog through scripted input. Each TutorialTests
 * case first calls Tutorial. That helper enters the first tutorial level, places an Instructor
 * master and a TutorialManager in the given state, and steps once. The case then presses Fire1 to
 * get through the opening dialog before it acts. Assertions read the in-game state, the hero's
 * enable flags, drawn labels and SaveData.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TutorialTests : GameTest
{
    /// <summary>
    /// Set by Tutorial: hero is the player EnterLevel returns, and master is the Instructor whose
    /// position a case checks or moves.
    /// </summary>
    GameObject hero;
    GameObject master;

    void Tutorial(string kind, Vector3 masterPosition)
    {
        hero = EnterLevel("thiefGuildTutorial000");
        // A collider centre of y=1 and height 2 make the master span y 0 to 2 above his position.
        master = Host.Place("master tag=Instructor: BoxCollider(center=0,1,0; size=1,2,1) Transform(position="
            + masterPosition.x + "," + masterPosition.y + "," + masterPosition.z + ")");
        Host.Place("tutorial tag=TutorialManager: DialogPlayer(dialogFile=Texts/Dialogs/tutorial; "
            + "localizationFile=Texts/Dialogs/tutorialLocalization) TutorialManager(tutorialState=" + kind + ")");
        // One step lets the placed components start before any input is given.
        Host.Step();
    }

    [Fact]
    public void SeeHoldsTheHeroMovesTheMasterAndSaysWellDoneOnceHeIsSeen()
    {
        Tutorial("See", new Vector3(0, 0, 10));
        Assert.Equal(GameManager.InGameState.Dialog, GameManager.GetInGameState());
        // Three presses get through the opening dialog, and the other cases do the same.
        PressAndRelease("Fire1");
        PressAndRelease("Fire1");
        PressAndRelease("Fire1");
        // When the dialog ends, the master is moved up to (-15, 10, 22.5) and smoke is left
        // behind.
        AssertNear(new Vector3(-15, 10, 22.5f), master.transform.position);
        Assert.NotNull(GameObject.Find("zenSmoke(Clone)"));
        // A rock whose top is at y=10 (centre 9.5, height 1), under the moved master.
        Host.Place("rock: BoxCollider(center=-15,9.5,22.5; size=2,1,2)");

        Host.Axis("Vertical", 1);
        Host.Run(1);
        MainCharacterControl control = hero.GetComponent<MainCharacterControl>();
        // Forward input moves nothing here: all three controls are off, the hero stays at the
        // origin, and the look hint is drawn.
        Assert.False(control.enableMove || control.enableJump || control.enableAct);
        AssertNear(Vector3.zero, hero.transform.position);
        Assert.Contains(Host.drawn, d => d.text == "Move the mouse to look at the master");

        // After 3.5 s in all, the dialog is back with Well done!
        Host.Run(2.5f);
        Assert.Equal(GameManager.InGameState.Dialog, GameManager.GetInGameState());
        Assert.True(Drew("Label: Well done!"));
    }

    [Fact]
    public void ClimbingToTheMasterIsWellDoneAndLowForceIsHinted()
    {
        Tutorial("Climb", new Vector3(0, 0, 3));
        PressAndRelease("Fire1");
        PressAndRelease("Fire1");
        PressAndRelease("Fire1");
        // Set to 1 so that the tired hint is drawn along with the success label.
        SaveData.hero.climbForce = 1;
        Host.Axis("Vertical", 1);
        Host.Run(1);
        Host.Axis("Vertical", 0);

        MainCharacterControl control = hero.GetComponent<MainCharacterControl>();
        Assert.False(control.enableAct);
        Assert.True(control.enableHorizontalMove);
        Assert.True(Drew("Label: Well done!"));
        Assert.Contains(Host.drawn, d => d.text == "You are tired: climb down to get your strength back");
    }

    [Fact]
    public void TwoTutorialsInARowSetTheirFlagsAndThiefGuildThenAddsTheThird()
    {
        foreach (string level in new[] { "000", "001" })
        {
            // Level 000 uses the plain tutorial dialog, and later levels append their number, e.g.
            // tutorial001.
            string dialog = level == "000" ? "tutorial" : "tutorial" + level;
            Host.AddToLevel("thiefGuildTutorial" + level, () => Host.Place("master tag=Instructor: BoxCollider(center=0,1,0; size=1,2,1) Transform(position=0,0,3)"));
            Host.AddToLevel("thiefGuildTutorial" + level, () => Host.Place("tutorial tag=TutorialManager: DialogPlayer(dialogFile=Texts/Dialogs/" + dialog
                + "; localizationFile=Texts/Dialogs/tutorialLocalization) TutorialManager(tutorialState=RunStraight)"));
        }
        Host.AddToLevel("thiefGuildTutorial002", () => Host.Place("tutorial002"));
        // The loop expects tutorial0's flag first, so entering thiefGuild must lead into level
        // 000.
        EnterLevel("thiefGuild");

        foreach (string flag in new[] { "tutorial0", "tutorial1" })
        {
            PressAndRelease("Fire1");
            PressAndRelease("Fire1");
            PressAndRelease("Fire1");
            // Returns the hero to the origin so that each pass walks the same 3 units to the
            // master.
            GameObject.FindGameObjectWithTag("Player").GetComponent<MainCharacterControl>().SetPosition(Vector3.zero);
            Host.Axis("Vertical", 1);
            Host.Run(1);
            Host.Axis("Vertical", 0);
            Assert.False(GameObject.FindGameObjectWithTag("Player").GetComponent<MainCharacterControl>().enableHorizontalMove);
            Assert.True(Drew("Label: Well done!"));
            // Two more presses finish the closing dialog, after which the flag must be set.
            PressAndRelease("Fire1");
            PressAndRelease("Fire1");
            Assert.True(SaveData.story.ContainsKey(flag));
            // Waiting out the fade plus half a second lets the next level load before the next
            // pass.
            Host.Run(FadeScreenManager.Get().fadeLength + 0.5f);
        }
        // With both flags set, the last return to the guild leads to tutorial002.
        Assert.NotNull(GameObject.Find("tutorial002"));
        Assert.DoesNotContain(log, l => l.StartsWith("Error"));
    }

    [Fact]
    public void RunAndSeeFailsWhenTheMasterIsLostFromSight()
    {
        Tutorial("RunAndSee", new Vector3(0, 0, 10));
        PressAndRelease("Fire1");
        PressAndRelease("Fire1");
        PressAndRelease("Fire1");
        Host.Step();
        Assert.Equal(GameManager.InGameState.Play, GameManager.GetInGameState());

        // Puts the master behind the hero, out of view.
        master.transform.position = new Vector3(0, 0, -10);
        Host.Step();
        Assert.True(Drew("Label: You lost sight of me. Try again."));
    }
}

public class RenoTests : GameTest
{
    [Fact]
    public void RenoSpeaksOncePerGameAndTheGriffonEggsRewardReloadsTheLevel()
    {
        // Reno stands 10 units ahead of the origin in thiefGuild.
        Host.AddToLevel("thiefGuild", () => Host.Place("reno: DialogPlayer(dialogFile=Texts/Dialogs/reno; localizationFile=Texts/Dialogs/renoLocalization) Reno Transform(position=0,0,10)"));
        GameObject hero = EnterLevel("thiefGuild");
        Assert.True(Host.drawn.Exists(d => d.text == "Hi, I'm Reno."));
        PressAndRelease("Fire1");
        PressAndRelease("Fire1");
        // Two presses end the greeting and return to Play.
        Assert.Equal(GameManager.InGameState.Play, GameManager.GetInGameState());

        SaveData.story.Add("griffonEgg", string.Empty);
        // At 2 units from Reno, and with the egg flag set, the reward line comes up.
        hero.GetComponent<MainCharacterControl>().SetPosition(new Vector3(0, 0, 8));
        Host.Run(0.1f);
        Assert.True(Host.drawn.Exists(d => d.text == "A griffon egg! Here is your reward."));
        PressAndRelease("Fire1");
        // 4.1 s covers the reward and a reload of thiefGuild.
        Host.Run(4.1f);

        Assert.Equal(100, SaveData.hero.money);
        // Two load lines show the level was loaded again, and the greeting does not repeat because
        // Reno speaks once per game.
        Assert.Equal(2, log.Count(l => l.StartsWith("Level 2 loaded thiefGuild")));
        Assert.DoesNotContain(Host.drawn, d => d.text == "Hi, I'm Reno.");
        Assert.Equal(GameManager.GameState.Game, GameManager.GetGameState());
        Assert.Equal(GameManager.InGameState.Play, GameManager.GetInGameState());
        // The player is looked up again after the reload.
        hero = GameObject.FindGameObjectWithTag("Player");
        AssertNear(Vector3.zero, hero.transform.position);
        Host.Axis("Vertical", 1);
        Host.Run(1);
        // Moving more than 2 units in 1 s shows that control is back.
        Assert.True(hero.transform.position.magnitude > 2);
        Assert.DoesNotContain(log, l => l.StartsWith("Error"));
    }
}
