/*
 * Loads a dialog and its localized lines from text assets, shows the current line in an on-screen
 * box, and steps through it on each Action1 press. Play picks a start key, marks this instance as
 * the one playing and switches the game into its dialog state; only that instance advances in
 * Update and draws in OnGUI. Each press first runs the current line's action words, then advances,
 * and when the dialog ends play resumes and the quit count grows.
 */
using System.Collections.Generic;
using UnityEngine;

public class DialogPlayer : MonoBehaviour
{
    public delegate void Callback(Dialog d);

    public TextAsset dialogFile;
    public TextAsset localizationFile;
    public bool autoPlay;

    private Localization localization;
    private Localization globalLocalization;
    private Dialog dialog;
    private Dictionary<string, Texture2D> avatars = new Dictionary<string, Texture2D>();
    private int nbQuit;
    private Callback callback;
    private GUISkin skin;
    private float w, h, f;
    /// <summary>
    /// Shared by all instances, so starting one dialog stops any other from advancing or drawing.
    /// </summary>
    private static DialogPlayer playing;

    public void Play()
    {
        Play(dialog.GetFirstKey());
    }

    public void Play(string startKey)
    {
        Debug.Log("Dialog::Play " + startKey);
        dialog.SetCurrentKey(startKey);
        playing = this;
        GameManager.SetDialogInGameState();
    }

    public int GetNbQuit()
    {
        return nbQuit;
    }

    public void SetCallback(Callback c)
    {
        callback = c;
    }

    public Dialog GetDialog()
    {
        return dialog;
    }

    void Awake()
    {
        localization = new Localization();
        Debug.Log("DialogPlayer::Awake load " + localizationFile.text);
        localization.LoadFromString(localizationFile.text);
        // May still be null here; OnGUI fetches it again before drawing.
        globalLocalization = MasterManager.Get().globalLocalization;
        dialog = new Dialog();
        dialog.LoadFromString(dialogFile.text);
    }

    // Use this for initialization
    void Start()
    {
        skin = Resources.Load("GUISkins/basicTheme") as GUISkin;
        List<string> l = dialog.GetAllCharacterKeys();
        foreach (var t in l)
        {
            // Avatars are keyed by character name; a missing texture is stored as null and then
            // not drawn.
            avatars.Add(t, Resources.Load("Textures/Avatars/" + t) as Texture2D);
        }
        if (autoPlay)
        {
            Play();
        }
    }

    void ParseAction()
    {
        string action = dialog.GetAction();
        Debug.Log("action : " + action);
        string[] delimiterChars = { " ", "\r", "\n" };
        // Actions are whitespace-separated words, and LoadLevel, Story and Money consume the
        // following word as their argument, so "Money 50 LoadLevel town" adds 50 money with a
        // "+50" notice, then loads level town.
        string[] words = action.Split(delimiterChars, System.StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < words.Length; ++i)
        {
            if (words[i] == "LoadLevel")
            {
                SaveLoadManager.Get().LoadLevel(words[i + 1]);
                i++;
            }
            else if (words[i] == "ResetLevel" || words[i] == "UpdateLevel")
            {
                SaveLoadManager.Get().LoadLevel(Application.loadedLevelName);
            }
            else if (words[i] == "QuitGame")
            {
                Application.Quit();
            }
            else if (words[i] == "Story")
            {
                SaveData.story.Add(words[i + 1], string.Empty);
                i++;
            }
            else if (words[i] == "Money")
            {
                int nb;
                // An unparsable amount leaves nb at 0, so no money is added.
                int.TryParse(words[i + 1], out nb);
                SaveData.hero.money += nb;
                NotificationManager.Get().AddNotif(MasterManager.Get().globalLocalization.GetLine("money") + " " + nb.ToString("+#"));
                i++;
            }
            else if (callback != null)
            {
                // Any other word calls the callback, once per such word, passing the dialog so it
                // can read the current line.
                callback(dialog);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (GameManager.GetGameState() == GameManager.GameState.Game && GameManager.GetInGameState() == GameManager.InGameState.Dialog && playing == this && ControlManager.Get().GetAction1ButtonDown())
        {
            ParseAction();
            Debug.Log("After ParseAction");
            // The action runs before Next, so it belongs to the line the player just dismissed.
            if (!dialog.Next())
            {
                GameManager.SetPlayInGameState();
                nbQuit++;
            }
        }
    }

    string ParseLine(string line)
    {
        return line;
    }

    void OnGUI()
    {
        if (GameManager.GetInGameState() != GameManager.InGameState.Dialog || playing != this)
            return;
        if (globalLocalization == null)
        {
            globalLocalization = MasterManager.Get().globalLocalization;
        }

        if (globalLocalization == null)
            return;


        w = Screen.width;
        h = Screen.height;
        // The font scales with screen height relative to 1280: at 720 pixels f is 0.5625 and the
        // font size becomes 16.
        f = Screen.height / 1280.0f;

        GUI.depth = 10;

        GUI.skin = skin;

        // The box spans the middle half of the width and the bottom third of the height; the
        // avatar fills its left part, with the name and text to the right.
        Rect boxRect = new Rect(0.25f * w, 2f * h / 3f, 0.5f * w, h / 3f - 0.01f * w);
        Rect labelRect = new Rect(0.4f * w, 2.3f * h / 3f, 0.34f * w, h / 3f - 0.01f * w);
        Rect nameRect = new Rect(0.4f * w, 2 * h / 3f + 0.01f * w, 0.34f * w, h / 3f);

        GUI.Box(boxRect, string.Empty);

        Texture2D t = avatars[dialog.GetCharacter()];
        if (t != null)
        {
            Rect imageRect = new Rect(0.25f * w, 2f * h / 3f + 0.01f * w, 0.15f * w, h / 3f - 0.02f * w);
            GUI.DrawTexture(imageRect, t, ScaleMode.ScaleToFit);
        }

        // Both labels share this style, so its size and colour are set right before each one is
        // drawn.
        skin.label.fontSize = (int)(30 * f);

        string chara = globalLocalization.GetLine(dialog.GetCharacter(), PlayerPrefs.GetInt("Language"));
        skin.label.normal.textColor = Color.yellow;
        GUI.Label(nameRect, chara);

        string line = localization.GetLine(dialog.GetLineKey(), PlayerPrefs.GetInt("Language"));
        skin.label.normal.textColor = Color.white;
        GUI.Label(labelRect, line);
    }
}
