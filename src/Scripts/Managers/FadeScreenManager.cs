/*
 * Draws a full-screen texture whose alpha follows a timer, so the screen fades to the texture and
 * back, and it lowers the music volume while fading out. FadeOut and FadeIn only reset the timer
 * and direction. OnGUI computes the alpha again every GUI pass from the time since timeStart. Get
 * finds the tagged instance or creates one from the prefab, and the object survives scene loads.
 */
using UnityEngine;

public class FadeScreenManager : MonoBehaviour
{
    public float fadeLength = 4f;
    public float fadeBlackTime = 1f;
    public Texture2D fadeScreen;

    private float timeStart;
    bool fadingOut;

    void Start()
    {
        // fadingOut starts false, so a new instance fades from fully covered to clear over
        // fadeLength.
        timeStart = Time.time;
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {

    }

    public static FadeScreenManager Get()
    {
        GameObject go = GameObject.FindGameObjectWithTag("FadeScreenManager");
        if (go == null)
        {
            go = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Utils/Managers/fadeScreenManager"));
        }
        return go.GetComponent<FadeScreenManager>();
    }

    public void FadeOut()
    {
        fadingOut = true;
        timeStart = Time.time;
    }

    public void FadeIn()
    {
        fadingOut = false;
        // Placing the start in the future keeps t clamped at 0 (fully covered) at first. With
        // fadeBlackTime 1 and fadeLength 4, the screen stays covered for 1 second and is clear 5
        // seconds after the call.
        timeStart = Time.time + fadeBlackTime;

        if (GameObject.FindGameObjectWithTag("MusicManager"))
        {
            GameObject.FindGameObjectWithTag("MusicManager").audio.volume = 1;
        }
    }

    void OnGUI()
    {
        // GUI with a lower depth value is drawn over this overlay.
        GUI.depth = 5;
        float t = (Time.time - timeStart) / fadeLength;
        t = Mathf.Clamp(t, 0, 1);

        if (fadingOut)
        {
            GUI.color = new Color(1, 1, 1, t);
            if (GameObject.FindGameObjectWithTag("MusicManager"))
            {
                // Volume falls from 1 to 0 as the overlay becomes opaque; FadeIn restores it to 1.
                GameObject.FindGameObjectWithTag("MusicManager").audio.volume = 1 - t;
            }
        }
        else
            GUI.color = new Color(1, 1, 1, 1 - t);

        // The rectangle reaches 10 pixels past each screen edge.
        GUI.DrawTexture(new Rect(-10, -10, Screen.width + 20, Screen.height + 20), fadeScreen, ScaleMode.StretchToFill);
    }
}
