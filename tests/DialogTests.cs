using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class DialogTests : GameTest
{
    static DialogPlayer Speaker(string dialog, string localization)
    {
        GameObject go = new GameObject("speaker");
        // Unity defers Awake on an inactive object, so DialogPlayer wakes only after both files
        // are assigned.
        go.SetActive(false);
        DialogPlayer player = go.AddComponent<DialogPlayer>();
        player.dialogFile = new TextAsset { text = dialog };
        player.localizationFile = new TextAsset { text = localization };
        go.SetActive(true);
        return player;
    }

    [Fact]
    public void PlayingShowsTheSpeakerAndLineAndFire1StepsThroughToTheEnd()
    {
        EnterLevel("thiefGuild");
        DialogPlayer player = Speaker(Text("Texts/Dialogs/tutorial"), Text("Texts/Dialogs/tutorialLocalization"));
        // A second speaker that never plays; its quit count must stay 0.
        DialogPlayer other = Speaker(Text("Texts/Dialogs/reno"), Text("Texts/Dialogs/renoLocalization"));
        List<string> callbacks = new List<string>();
        player.SetCallback(d => callbacks.Add(d.GetAction()));
        Host.Step();

        player.Play();
        Host.Step();
        Assert.Equal(GameManager.InGameState.Dialog, GameManager.GetInGameState());
        Assert.True(Drew("Label: Master"));
        Assert.True(Drew("Label: Welcome to the guild, young thief."));
        // Only the playing speaker draws a box.
        Assert.Single(Host.drawn, d => d.ToString().StartsWith("Box"));

        PressAndRelease("Fire1");
        Assert.True(Drew("Label: Rock"));
        // Language is 1 from the constructor. Switching to 0 turns the next frame's line to
        // French.
        PlayerPrefs.SetInt("Language", 0);
        Host.Step();
        Assert.True(Drew("Label: Je suis prêt, maître."));
        PressAndRelease("Fire1");
        // The callback fires only after the last line is passed, not on each Fire1.
        Assert.Empty(callbacks);
        PressAndRelease("Fire1");

        Assert.Equal(new List<string> { "Move" }, callbacks);
        Assert.Equal(GameManager.InGameState.Play, GameManager.GetInGameState());
        Assert.Equal(1, player.GetNbQuit());
        Assert.Equal(0, other.GetNbQuit());
    }

    [Fact]
    public void EachActionWordDoesItsPart()
    {
        EnterLevel("thiefGuild");
        DialogPlayer player = Speaker(@"<dialog>
  <sequence name=""Reward""><line character=""reno"" text=""a"" action=""Story renoPaid Money 25"" /></sequence>
  <sequence name=""Travel""><line character=""reno"" text=""a"" action=""LoadLevel fightDemo"" /></sequence>
</dialog>", @"<localization languages=""fr en""><line key=""a"" fr=""a"" en=""a"" /></localization>");
        Host.Step();

        player.Play("Reward");
        PressAndRelease("Fire1");
        Assert.True(SaveData.story.ContainsKey("renoPaid"));
        Assert.Equal(25, SaveData.hero.money);
        Assert.Contains(Host.drawn, d => d.text.Contains("Money +25\n"));

        player.Play("Travel");
        PressAndRelease("Fire1");
        // The load does not happen at once; 4.1 s is enough for it to finish.
        Host.Run(4.1f);
        Assert.Equal("fightDemo", Application.loadedLevelName);

        Application.LoadLevel("thiefGuild");
        Host.Step();
        player = Speaker(Text("Texts/Dialogs/tutorial"), Text("Texts/Dialogs/tutorialLocalization"));
        Host.Step();
        // The tutorial's "Failed" sequence reloads thiefGuild. The speaker goes with the old
        // scene, so the Unity object tests false.
        player.Play("Failed");
        PressAndRelease("Fire1");
        Host.Run(4.1f);
        Assert.Contains("Level 2 loaded thiefGuild(2)", log);
        Assert.False(player);

        player = Speaker(@"<dialog><sequence name=""Bye""><line character=""reno"" text=""a"" action=""QuitGame"" /></sequence></dialog>",
            @"<localization languages=""fr en""><line key=""a"" fr=""a"" en=""a"" /></localization>");
        Host.Step();
        player.Play();
        PressAndRelease("Fire1");
        Assert.True(Host.quit);
    }
}
