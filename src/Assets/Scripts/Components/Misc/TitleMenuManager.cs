/*
 * Draws the title screen on every GUI pass: a full-screen splash, the game title and three
 * buttons. Each play button stores a language number in PlayerPrefs, 1 for English or 0 for
 * French, then loads the scene that follows the current one in build order. The third button quits
 * the application.
 */
using System.Runtime.Serialization.Formatters.Binary;

using UnityEngine;

public class TitleMenuManager : MonoBehaviour
{
    public Texture2D splash;
    public GUISkin skin;

    // Use this for initialization
    void Start ()
    {
    }
	
    // Update is called once per frame
    void Update ()
    {
    }

    void OnGUI()
    {
        GUI.skin = skin;
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height),
            splash, ScaleMode.StretchToFill);

        GUI.Label(new Rect(Screen.width / 8, Screen.height / 8,
            Screen.width / 2, Screen.height / 3), "World of Thieves", skin.customStyles[1]);

        // The buttons are 200 pixels wide and centred horizontally, stacked downward from
        // mid-screen at 100-pixel steps.
        if (GUI.Button(new Rect(Screen.width / 2 - 100, Screen.height / 2, 200, 50),
            "Play (EN)"))
        {
            PlayerPrefs.SetInt("Language", 1);
            // Saving PlayerPrefs before the scene change writes the choice to storage.
            PlayerPrefs.Save();
            Application.LoadLevel(Application.loadedLevel + 1);
        }

        if (GUI.Button(new Rect(Screen.width / 2 - 100, Screen.height / 2 + 100, 200, 50),
            "Jouer (FR)"))
        {
            PlayerPrefs.SetInt("Language", 0);
            PlayerPrefs.Save();
            Application.LoadLevel(Application.loadedLevel + 1);
        }

        if (GUI.Button(new Rect(Screen.width / 2 - 100, Screen.height / 2 + 200, 200, 50),
            "Quit"))
        {
            Application.Quit();
        }
    }
}
