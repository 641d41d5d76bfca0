/*
 * Stores the name of a pending animation and plays it in Update, but only once a Player-tagged
 * object exists. Start is retried each frame until that object appears, and autoPlay queues the
 * default clip.
 */
using UnityEngine;

public class CutSceneManager : MonoBehaviour
{
    private GameObject player;

    public bool autoPlay;
    private string nextAnim = string.Empty;


    // Use this for initialization
    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player");
        if (autoPlay)
        {
            PlayAnim();
        }
    }

    void PlayAnim()
    {
        nextAnim = animation.clip.name;
    }

    public void Play(string anim)
    {
        nextAnim = anim;
    }

    void Update()
    {
        if (!player)
            Start();
        if (!player)
            return;
        if (nextAnim != string.Empty)
        {
            animation.Play(nextAnim);
            // Clearing the name makes each request play once.
            nextAnim = string.Empty;
        }
    }
}
