/*
 * Keeps the game's mode in two static fields: an outer state (game, menu, loading) and an inner
 * play state (play, dialog, cutscene, menu). Each setter also sets the time scale and cursor lock
 * to match. Because the fields are static, every caller shares them. Any instance's Start resets
 * them to Game and Play.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public enum GameState
    {
        Game,
        Menu,
        Loading
    }

    public enum InGameState
    {
        Play,
        Dialog,
        Cutscene,
        Menu
    }

    private static GameState gameState;
    private static InGameState inGameState;

    /// <summary>
    /// Like play, dialog and cutscene keep time running and the cursor locked; only the in-game
    /// menu pauses time and frees the cursor.
    /// </summary>
    public static void SetDialogInGameState()
    {
        Debug.Log("set dialog inGameState");
        inGameState = InGameState.Dialog;
        Time.timeScale = 1;

        Screen.lockCursor = true;
        Screen.showCursor = false;
    }

    public static void SetPlayInGameState()
    {
        Debug.Log("set play inGameState");
        inGameState = InGameState.Play;
        Time.timeScale = 1;

        Screen.lockCursor = true;
        Screen.showCursor = false;
    }

    public static void SetCutSceneInGameState()
    {
        Debug.Log("set cutscene inGameState");
        inGameState = InGameState.Cutscene;
        Time.timeScale = 1;

        Screen.lockCursor = true;
        Screen.showCursor = false;
    }

    public static void SetMenuInGameState()
    {
        Debug.Log("set menu inGameState");
        inGameState = InGameState.Menu;
        Time.timeScale = 0;
        Screen.lockCursor = false;
        Screen.showCursor = false;
    }

    public static InGameState GetInGameState()
    {
        return inGameState;
    }

    public static GameState GetGameState()
    {
        return gameState;
    }

    public static void SetMenuGameState()
    {
        Debug.Log("set menu state");
        gameState = GameState.Menu;
        Screen.lockCursor = false;
        Screen.showCursor = false;
        // no timeScale on title
        if (Application.loadedLevelName != "titleMenu")
            Time.timeScale = 0;
        else
            Time.timeScale = 1;
    }

    public static void SetGameGameState()
    {
        Debug.Log("set game state");
        gameState = GameState.Game;
        // Returning to the game while the in-game menu is still open keeps time paused and the
        // cursor free.
        if (GetInGameState() == InGameState.Menu)
        {
            Time.timeScale = 0;
            Screen.lockCursor = false;
        }
        else
        {
            Time.timeScale = 1;
            Screen.lockCursor = true;
        }
        // Every setter here hides the cursor, including the menu ones.
        Screen.showCursor = false;
    }

    public static void SetLoadingGameState()
    {
        Debug.Log("set loading state");
        gameState = GameState.Loading;
        Time.timeScale = 1;
        Screen.lockCursor = true;
        Screen.showCursor = false;
    }

    /// <summary>
    /// Returns the component on the tagged object, creating it from the prefab when none exists.
    /// </summary>
    public static GameManager Get()
    {
        GameObject go = GameObject.FindGameObjectWithTag("GameManager");
        if (go == null)
        {
            go = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Utils/Managers/gameManager"));
        }
        return go.GetComponent<GameManager>();
    }

    void Start()
    {
        gameState = GameState.Game;
        inGameState = InGameState.Play;
    }


}
