/*
 * Records a checkpoint: when the player or a player-helper enters this trigger, the Player-tagged
 * object's position is saved as the last check zone position.
 */
using UnityEngine;

public class CheckZone : MonoBehaviour
{
    private GameObject player;

    // Use this for initialization
    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player");
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "PlayerHelper" || other.tag == "Player")
        {
            Debug.Log("Entering Check Zone");

            // Retries the lookup in case no Player existed at Start.
            if (!player)
                player = GameObject.FindGameObjectWithTag("Player");

            SaveData.lastCheckZonePosition = player.transform.position;
        }
    }
}
