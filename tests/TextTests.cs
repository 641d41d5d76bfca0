/*
 * Checks that Localization returns a missing key unchanged instead of a translated line.
 */
using Xunit;

public class TextTests : GameTest
{
    [Fact]
    public void LocalizationGivesTheKeyOfAMissingLine()
    {
        Localization localization = new Localization();
        localization.LoadFromString(Text("Texts/Localization/globalLocalization"));

        Assert.Equal("noSuchKey", localization.GetLine("noSuchKey"));
    }
}
