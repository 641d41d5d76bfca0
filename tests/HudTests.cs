/*
 * Checks what the HUD and managers draw and hold, matching Host.drawn entries by their text;
 * Texture returns the first drawn texture with the given name. The tests cover MasterManager's
 * bootstrap, debug key and played-time counter, the HUD's bars, money, time and item wheel, and
 * timed notifications and hints.
 */
using UnityEngine;
using Xunit;

public class HudTests : GameTest
{
    static Drawn Texture(string name)
    {
        return Host.drawn.Find(d => d.ToString() == "Texture: " + name);
    }

    [Fact]
    public void MasterManagerBootstrapsAndHasDebugKeys()
    {
        MasterManager.Get();
        Host.Step();

        // MasterManager.Get alone must bring up each of these tagged managers and the main camera.
        foreach (string tag in new[] { "DayManager", "WeatherManager", "HUDManager", "ControlManager", "StoryManager", "MainCamera" })
        {
            Assert.NotNull(GameObject.FindGameObjectWithTag(tag));
        }
        Assert.True(Drew("Label: Game under development"));

        SaveData.hero.climbForce = 1;
        Host.Key(KeyCode.F5);
        Host.Step();
        // F5 sets both life and climb force to 10000.
        Assert.Equal(10000, SaveData.hero.life);
        Assert.Equal(10000, SaveData.hero.climbForce);

        float played = SaveData.playedTime;
        Host.Run(1);
        // Played time grows by exactly the time run in game, and not at all while loading.
        Assert.Equal(played + 1, SaveData.playedTime, 3);
        GameManager.SetLoadingGameState();
        Host.Run(1);
        Assert.Equal(played + 1, SaveData.playedTime, 3);
    }

    [Fact]
    public void HudShowsBarsMoneyTimeAndItemsAndTheWheelPicksTheSecondaryItem()
    {
        EnterLevel("fightDemo");
        SaveData.hero.life = 5;
        SaveData.hero.money = 42;
        SaveData.playedTime = 3725;
        SaveData.inventory.secondary = ItemName.Arrow;
        Host.Step();

        // Life 5 draws the life bar half as wide as its background.
        Assert.Equal(Texture("barBackground").rect.width / 2, Texture("life").rect.width, 3);
        Assert.True(Drew("Label: 42"));
        // 3725 s is shown as 1:02:05: one hour, two minutes and five seconds.
        Assert.True(Drew("Label: 1:02:05"));
        Assert.NotNull(Texture("bo"));
        Assert.True(Drew("Label: 30"));

        Host.Press("Fire4");
        Host.Step();
        // Fire4 opens the item wheel, which holds play in Menu until an item is clicked.
        Assert.True(ControlManager.Get().GetMenuDown());
        Host.Release("Fire4");
        Assert.Equal(GameManager.InGameState.Menu, GameManager.GetInGameState());
        Assert.True(Host.Click("graple"));
        Assert.Equal(ItemName.Graple, SaveData.inventory.secondary);
        Assert.Equal(GameManager.InGameState.Play, GameManager.GetInGameState());
    }

    [Fact]
    public void NotificationShowsForFourSecondsAndAHintUntilCleared()
    {
        NotificationManager notifications = NotificationManager.Get();
        notifications.AddNotif("You found a key");
        notifications.SetHint("Climb the wall");
        Host.Step();
        Assert.Contains(Host.drawn, d => d.text.Contains("You found a key"));

        // After 4 s the notification is gone, while the hint stays until ClearHint.
        Host.Run(4);
        Assert.DoesNotContain(Host.drawn, d => d.text.Contains("You found a key"));
        Assert.True(Drew("Label: Climb the wall"));
        notifications.ClearHint();
        Host.Step();
        Assert.False(Drew("Label: Climb the wall"));
    }
}
