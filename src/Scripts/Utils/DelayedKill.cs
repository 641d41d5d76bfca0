/*
 * Destroys its game object delay seconds after Start.
 */
using UnityEngine;

public class DelayedKill : MonoBehaviour
{
    public float delay;
    // Use this for initialization
    void Start()
    {
        Object.Destroy(gameObject, delay);
    }

    void Update()
    {

    }
}
