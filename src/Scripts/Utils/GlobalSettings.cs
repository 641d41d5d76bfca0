/*
 * On Start, locks the cursor and sets time to run at normal speed.
 */
using UnityEngine;

public class GlobalSettings : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        Screen.lockCursor = true;
        Time.timeScale = 1;
    }

    void Update()
    {

    }
}
