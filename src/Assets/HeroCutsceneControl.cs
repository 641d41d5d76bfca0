/*
 * Switches the character's running presentation on or off by setting the run-smoke rate on this
 * object's MainCharacterControl and the IsRunning flag on its first child Animator.
 */
using UnityEngine;

public class HeroCutsceneControl : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void StartRun()
    {
        Debug.Log("start run");
        gameObject.GetComponent<MainCharacterControl>().SetRunSmokeRate(7.0f);
        gameObject.GetComponentInChildren<Animator>().SetBool("IsRunning", true);
    }

    void EndRun()
    {
        Debug.Log("end run");
        gameObject.GetComponent<MainCharacterControl>().SetRunSmokeRate(0.0f);
        gameObject.GetComponentInChildren<Animator>().SetBool("IsRunning", false);
    }
}
