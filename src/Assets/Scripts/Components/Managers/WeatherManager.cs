/*
 * Provides a lookup for the scene's weather manager, found by tag or created from a prefab when
 * none exists.
 */
using UnityEngine;

public class WeatherManager : MonoBehaviour
{
    // Use this for initialization
    void Start ()
    {
    }

    // Update is called once per frame
    void Update ()
    {
    }

    public static WeatherManager Get()
    {
        GameObject managerObj = GameObject.FindGameObjectWithTag("WeatherManager");

        // When no object carries the tag, a copy of the prefab loaded from Resources is
        // instantiated, and the component is read from that new copy.
        if (managerObj == null)
        {
            managerObj = (GameObject) Instantiate(
                Resources.Load("Prefabs/Utils/Managers/weatherManager"));
        }

        return managerObj.GetComponent<WeatherManager>();
    }
}
