using UnityEngine;

/// <summary>
/// Only logs one message at start.
/// </summary>
public class Debug2 : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        Debug.Log("youpi");
    }

    void Update()
    {

    }

}
