/*
 * Tests saving and loading: the save point and load menus, the F2 and F3 debug keys on slot0.sav,
 * and the faded level change with its music. Slots are .sav files in the working directory, which
 * GameTest deletes before each test.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class SaveTests : GameTest
{
    [Fact]
    public void FireAtASavePointOpensTheSaveMenuWhoseSlotShowsTheLevelAndPlayedTime()
    {
        // The save point's trigger sits over the spawn at the origin, so the hero stands inside it
        // from the start.
        Host.AddToLevel("fightDemo", () => Host.Place("save tag=SavePoint layer=2: BoxCollider(isTrigger=true; center=0,1,0; size=2,2,2)"));
        EnterLevel("fightDemo");
        // With EnterLevel's 0.1 s and the press frames, about 5 s have been played, saved as
        // 0:00:05.
        Host.Run(4.9f);

        PressAndRelease("Fire1");
        Assert.Equal(MenuManager.MenuState.Save, MenuManager.Get().GetState());
        // The save menu lists five slots, all empty at first; saving to one writes slot0.sav and
        // leaves four empty.
        Assert.Equal(5, Host.drawn.FindAll(d => d.ToString() == "Button: Empty slot").Count);
        Assert.True(Host.Click("Empty slot"));
        Host.Step();

        Assert.True(File.Exists("slot0.sav"));
        Assert.True(Drew("Button: Fight demo 0:00:05"));
        Assert.Equal(4, Host.drawn.FindAll(d => d.ToString() == "Button: Empty slot").Count);
    }

    [Fact]
    public void LoadMenuRestoresASavedSlotAndShowsMissingOrBrokenOnesEmpty()
    {
        GameObject hero = EnterLevel("fightDemo");
        hero.GetComponent<MainCharacterControl>().SetPosition(new Vector3(5, 0, 6));
        SaveData.hero.life = 3;
        SaveData.hero.money = 7;
        SaveData.story.Add("griffonEgg", string.Empty);
        SaveData.inventory.secondary = ItemName.Arrow;
        DayManager.Get().normalizedTime = 0.6f;
        SaveLoadManager.Get().Save("slot1.sav");
        // slot2.sav holds text that is not a save; with slot1 filled and slot2 unreadable, four of
        // the five slots show as empty.
        File.WriteAllText("slot2.sav", "not a save");
        // Clearing the data and moving to thiefGuild means the values checked after loading must
        // come from slot1.sav.
        SaveData.Clear();
        Application.LoadLevel("thiefGuild");
        Host.Run(0.1f);

        MenuManager.Get().RunInGameMenu();
        Host.Step();
        Assert.True(Host.Click("Load"));
        Host.Step();
        Assert.Equal(4, Host.drawn.FindAll(d => d.ToString() == "Button: Empty slot").Count);
        // The slot shows 0:00:00, since under a second had been played when it was saved.
        Assert.True(Host.Click("Fight demo 0:00:00"));
        Host.Run(4.1f);

        Assert.Equal("fightDemo", Application.loadedLevelName);
        hero = GameObject.FindGameObjectWithTag("Player");
        AssertNear(new Vector3(5, 0, 6), hero.transform.position);
        Assert.Equal(3, SaveData.hero.life);
        Assert.Equal(7, SaveData.hero.money);
        Assert.True(SaveData.story.ContainsKey("griffonEgg"));
        Assert.Equal(ItemName.Arrow, SaveData.inventory.secondary);
        // Day time may have moved slightly past the saved 0.6 during the load.
        Assert.InRange(DayManager.Get().normalizedTime, 0.6f, 0.61f);
        Assert.Equal(GameManager.GameState.Game, GameManager.GetGameState());
    }

    [Fact]
    public void DebugKeysSaveAndLoadSlot0()
    {
        GameObject hero = EnterLevel("fightDemo");
        hero.GetComponent<MainCharacterControl>().SetPosition(new Vector3(2, 0, 3));
        Host.Key(KeyCode.F2);
        Host.Step();
        Assert.True(File.Exists("slot0.sav"));

        hero.GetComponent<MainCharacterControl>().SetPosition(new Vector3(9, 0, 9));
        Host.Key(KeyCode.F3);
        // F3 loads slot0 back, returning the hero to where F2 saved it.
        Host.Run(4.2f);

        AssertNear(new Vector3(2, 0, 3), GameObject.FindGameObjectWithTag("Player").transform.position);
    }

    [Fact]
    public void LevelChangeFadesOutWithTheMusicThenBackIn()
    {
        EnterLevel("fightDemo");
        AudioSource music = MusicManager.Get().audio;
        FadeScreenManager fade = FadeScreenManager.Get();

        SaveLoadManager.Get().LoadLevel("thiefGuild");
        // Halfway through the fade, fightDemo is still loaded in Loading state, the screen is
        // drawn black and the music is near half volume.
        Host.Run(fade.fadeLength / 2);
        Assert.Equal(GameManager.GameState.Loading, GameManager.GetGameState());
        Assert.Equal("fightDemo", Application.loadedLevelName);
        Assert.InRange(music.volume, 0.4f, 0.6f);
        Assert.True(Drew("Texture: black"));

        // Once the full fade length has passed, with 0.1 s to spare, thiefGuild is in, the music
        // is at full volume and loading has ended.
        Host.Run(fade.fadeLength / 2 + 0.1f);
        Assert.Equal("thiefGuild", Application.loadedLevelName);
        Assert.Equal(GameManager.GameState.Game, GameManager.GetGameState());
        Assert.Equal(1, music.volume);
        Assert.False(SaveLoadManager.isLoading);
    }
}
