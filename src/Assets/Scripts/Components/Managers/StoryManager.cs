/*
 * Bootstraps each scene that is not the title menu. Every frame it makes sure a player and a main
 * camera exist, spawning the hero prefab at a PlayerSpawn point that belongs to the loaded level.
 * When a scene loads, it picks the next unfinished thief guild tutorial from the story keys in
 * SaveData.story. Get finds this manager by its tag, or creates it from a prefab. In editor test
 * mode, Start asks SaveLoadManager to load the current level.
 */
using UnityEngine;

public class StoryManager : MonoBehaviour
{
    // Use this for initialization
    void Start ()
    {
        Debug.Log("story starts");

        if (MasterManager.Get().editorTest)
        {
            SaveLoadManager.Get().LoadLevel(Application.loadedLevelName);
        }
    }

    /// <summary>
    /// Returns the first tagged object whose parent's name contains the loaded level name, so
    /// spawns left over from other levels are skipped. Objects without a parent never match. The
    /// result is null when nothing matches, and when several match, the order from
    /// FindGameObjectsWithTag decides.
    /// </summary>
    Transform GetLastLoadedSpawn(string tag)
    {
        GameObject[] allSpawns = GameObject.FindGameObjectsWithTag(tag);

        Debug.Log("Found " + allSpawns.Length + " spawn points in " +
            Application.loadedLevelName);

        foreach (GameObject spawn in allSpawns)
        {
            if (spawn.transform.parent
                && spawn.transform.parent.name.Contains(Application.loadedLevelName))
            {
                return spawn.transform;
            }
        }

        return null;
    }

    void InstantiateMandatoryObjects()
    {
        // Called every frame, so these tag lookups are the existence check: once a player and a
        // camera exist, nothing more is created. If no spawn is found, the log line repeats each
        // frame until a player appears.
        GameObject player = GameObject.FindGameObjectWithTag("Player");

        if (player == null)
        {
            Debug.Log("Instantiate Player");

            Transform startingSpawn = GetLastLoadedSpawn("PlayerSpawn");

            if (startingSpawn)
            {
                Instantiate(Resources.Load("Prefabs/Characters/Hero/heroRoot"),
                    startingSpawn.position, startingSpawn.rotation);
            }
            else
            {
                Debug.Log("No spawn point found! Can't instantiate the player");
            }
        }

        GameObject mainCamera = GameObject.FindGameObjectWithTag("MainCamera");

        if (mainCamera == null)
        {
            Instantiate(Resources.Load("Prefabs/Utils/mainCamera"));
        }
    }

    public static StoryManager Get()
    {
        // A prefab created here must carry the StoryManager tag, or later calls create another
        // copy each time.
        GameObject manager = GameObject.FindGameObjectWithTag("StoryManager");

        if (manager == null)
        {
            manager = (GameObject) Instantiate(
                Resources.Load("Prefabs/Utils/Managers/storyManager"));
        }

        return manager.GetComponent<StoryManager>();
    }

    void OnLevelWasLoaded(int level)
    {
        Debug.Log("Level " + level
            + " loaded " + Application.loadedLevelName
            + "(" + Application.loadedLevel + ")");

        // The chain loads the lowest-numbered tutorial whose key is absent; with tutorial0 and
        // tutorial1 saved it loads thiefGuildTutorial002, and with all seven keys present it loads
        // nothing. Additive loading keeps the guild scene in place.
        if (Application.loadedLevelName == "thiefGuild")
        {
            if (!SaveData.story.ContainsKey("tutorial0"))
            {
                Application.LoadLevelAdditive("thiefGuildTutorial000");
            }
            else if (!SaveData.story.ContainsKey("tutorial1"))
            {
                Application.LoadLevelAdditive("thiefGuildTutorial001");
            }
            else if (!SaveData.story.ContainsKey("tutorial2"))
            {
                Application.LoadLevelAdditive("thiefGuildTutorial002");
            }
            else if (!SaveData.story.ContainsKey("tutorial3"))
            {
                Application.LoadLevelAdditive("thiefGuildTutorial003");
            }
            else if (!SaveData.story.ContainsKey("tutorial4"))
            {
                Application.LoadLevelAdditive("thiefGuildTutorial004");
            }
            else if (!SaveData.story.ContainsKey("tutorial5"))
            {
                Application.LoadLevelAdditive("thiefGuildTutorial005");
            }
            else if (!SaveData.story.ContainsKey("tutorial6"))
            {
                Application.LoadLevelAdditive("thiefGuildTutorial006");
            }
        }
    }

    // Update is called once per frame
    void Update ()
    {
        // The title menu is excluded so no hero or camera is forced into it.
        if (Application.loadedLevelName != "titleMenu")
        {
            InstantiateMandatoryObjects();
        }
    }
}
