using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a new scene, fresh save data, no save or prefs files and the English language.
public abstract class GameTest
{
    protected readonly List<string> log = new List<string>();

    protected GameTest()
    {
        // Save and prefs files are deleted before the reset, so nothing from an earlier test
        // loads.
        foreach (string file in Directory.GetFiles(".", "*.sav").Append("PlayerPrefs.txt"))
        {
            File.Delete(file);
        }
        Host.Reset();
        // Each test gathers its own log lines for assertions such as "Set Slide".
        Host.log = log.Add;
        SaveData.Clear();
        SaveData.playedTime = 0;
        SaveLoadManager.isLoading = false;
        GameManager.SetPlayInGameState();
        GameManager.SetGameGameState();
        // Language 1 is English.
        PlayerPrefs.SetInt("Language", 1);
        // A fixed seed makes the random-driven checks repeat.
        UnityEngine.Random.seed = 1;
    }

    // a button pressed in one frame and let go in the next
    protected static void PressAndRelease(string button)
    {
        Host.Press(button);
        Host.Step();
        Host.Release(button);
        Host.Step();
    }

    protected static string Text(string path)
    {
        return ((TextAsset)Resources.Load(path)).text;
    }

    protected static void AssertNear(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
    {
        Assert.True(Vector3.Distance(expected, actual) < tolerance, "expected " + expected + ", got " + actual);
    }

    protected static bool Drew(string entry)
    {
        return Host.drawn.Any(d => d.ToString() == entry);
    }

    // titleMenu with the main menu, as the start opens it
    protected static void OpenMainMenu()
    {
        Host.AddToLevel("titleMenu", () => MenuManager.Get().RunMainMenu());
        Application.LoadLevel("titleMenu");
        Host.Step();
        Host.Step();
    }

    // a level with ground and a spawn point, entered as from the main menu: returns the hero
    protected static GameObject EnterLevel(string level, string ground = "ground: BoxCollider(center=0,-0.5,0; size=100,1,100)")
    {
        // The level is an object named after it, with the PlayerSpawn at the origin; the hero is
        // found by the Player tag.
        Host.AddToLevel(level, () => Host.Place(level + "\n  spawn tag=PlayerSpawn: Transform(position=0,0,0)"));
        Host.AddToLevel(level, () => Host.Place(ground));
        MasterManager.Get();
        Application.LoadLevel(level);
        // 0.1 s is enough for the hero to spawn.
        Host.Run(0.1f);
        return GameObject.FindGameObjectWithTag("Player");
    }
}
