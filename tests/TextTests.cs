using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class TextTests : GameTest
{
    [Fact]
    public void LocalizationGivesTheLineInThePrefsLanguage()
    {
        Localization localization = new Localization();
        localization.LoadFromString(Text("Texts/Localization/globalLocalization"));

        Assert.Equal("Play", localization.GetLine("play"));
        PlayerPrefs.SetInt("Language", 0);
        Assert.Equal("Jouer", localization.GetLine("play"));
        Assert.Equal("Play", localization.GetLine("play", 1));
        Assert.Equal("noSuchKey", localization.GetLine("noSuchKey"));
    }

    [Fact]
    public void DialogStepsThroughASequence()
    {
        Dialog dialog = new Dialog();
        dialog.LoadFromString(Text("Texts/Dialogs/tutorial"));

        Assert.Equal("Intro", dialog.GetFirstKey());
        Assert.Equal(new List<string> { "master", "hero" }, dialog.GetAllCharacterKeys());
        dialog.SetCurrentKey("Intro");
        Assert.Equal(("master", "intro1", ""), (dialog.GetCharacter(), dialog.GetLineKey(), dialog.GetAction()));
        Assert.True(dialog.Next());
        Assert.Equal(("hero", "intro2"), (dialog.GetCharacter(), dialog.GetLineKey()));
        Assert.True(dialog.Next());
        Assert.Equal("Move", dialog.GetAction());
        Assert.False(dialog.Next());

        dialog.SetCurrentKey("WellDone");
        Assert.Equal("Story tutorial0 Money 10", dialog.GetAction());
    }
}
