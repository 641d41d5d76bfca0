/*
 * Marks a goal as reached and remembers when that first happened. Reached time stays 0 until
 * SetReached is called.
 */
using UnityEngine;

public class Goal : MonoBehaviour
{
    private bool reachedStatus;
    private float reachedTime;


    public void SetReached()
    {
        Debug.Log("GoOOOOOOOOOOOOOOOooooooaAAAAAAAALLLll");
        // Only the first call records the time, so repeated calls keep the earliest one.
        if (!reachedStatus)
        {
            reachedTime = Time.time;
        }
        reachedStatus = true;
    }

    public bool GetReachedStatus()
    {
        return reachedStatus;
    }

    public float GetReachedTime()
    {
        return reachedTime;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
