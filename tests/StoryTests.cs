/*
 * Checks StoryManager-driven loads: where the hero and camera appear after a load, and which
 * tutorial thiefGuild brings in from SaveData story flags.
 */
using UnityEngine;
using Xunit;

public class StoryTests : GameTest
{
    [Fact]
    public void HeroAndCameraArePlacedAtTheLoadedLevelsSpawn()
    {
        // With two spawn points registered, the hero must land on the one under the object named
        // after the loaded level (fightDemo), not thiefGuild's.
        Host.AddToLevel("fightDemo", () => Host.Place("thiefGuild\n  spawn tag=PlayerSpawn: Transform(position=9,0,9)"));
        Host.AddToLevel("fightDemo", () => Host.Place("fightDemo\n  spawn tag=PlayerSpawn: Transform(position=3,0,4)"));
        // The top face is at y=0 (centre -0.5, height 1), so the hero stays at the spawn's height.
        Host.AddToLevel("fightDemo", () => Host.Place("ground: BoxCollider(center=0,-0.5,0; size=100,1,100)"));
        StoryManager.Get();
        Application.LoadLevel("fightDemo");
        Host.Run(0.1f);

        AssertNear(new Vector3(3, 0, 4), GameObject.FindGameObjectWithTag("Player").transform.position);
        Assert.NotNull(GameObject.FindGameObjectWithTag("MainCamera"));

        // Nothing is registered for this level, so it has no spawn point and no player.
        Application.LoadLevel("thiefGuildTutorial000");
        Host.Run(0.1f);
        Assert.Null(GameObject.FindGameObjectWithTag("Player"));
        Assert.Contains("No spawn point found! Can't instantiate the player", log);
    }

    [Fact]
    public void ThiefGuildLoadsTheFirstTutorialNotYetDone()
    {
        Host.AddToLevel("thiefGuildTutorial001", () => Host.Place("tutorial001"));
        Host.AddToLevel("thiefGuildTutorial002", () => Host.Place("tutorial002"));
        StoryManager.Get();
        SaveData.story.Add("tutorial0", string.Empty);
        SaveData.story.Add("tutorial1", string.Empty);

        Application.LoadLevel("thiefGuild");
        Host.Step();

        Assert.NotNull(GameObject.Find("tutorial002"));
        Assert.Null(GameObject.Find("tutorial001"));
        Assert.Equal("thiefGuild", Application.loadedLevelName);
    }
}
