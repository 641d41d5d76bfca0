using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a new scene, fresh save data and the English language.
public abstract class GameTest
{
    protected readonly List<string> log = new List<string>();

    protected GameTest()
    {
        Host.Reset();
        Host.log = log.Add;
        SaveData.Clear();
        SaveLoadManager.isLoading = false;
        PlayerPrefs.SetInt("Language", 1);
        UnityEngine.Random.seed = 1;
    }

    protected static string Text(string path)
    {
        return ((TextAsset)Resources.Load(path)).text;
    }
}
