/*
 * Keeps one object per tag across scene loads. A new copy whose tag is already in use destroys
 * itself in Awake, before other scripts run Start.
 */
using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour
{
    // Use this for initialization
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        // The count includes this object, so more than one means an earlier copy already exists.
        if (GameObject.FindGameObjectsWithTag(tag).Length > 1)
        {
            DestroyImmediate(gameObject);
        }
    }

    void Update()
    {

    }
}
