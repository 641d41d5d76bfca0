/*
 * Sends the player back to the last checkpoint when the player or a player helper enters this
 * trigger, hiding the move behind a screen fade. The coroutine fades out, waits the fade length,
 * moves the player, resets the camera, then fades in.
 */
using System.Collections;

using UnityEngine;

public class SafeZone : MonoBehaviour
{
    GameObject player;

	// Use this for initialization
	void Start ()
    {
        player = GameObject.FindGameObjectWithTag("Player");
	}

	// Update is called once per frame
	void Update () {
	
	}

    IEnumerator BackUp()
    {
        FadeScreenManager fade = FadeScreenManager.Get();

        fade.FadeOut();

        yield return new WaitForSeconds(fade.fadeLength);

        // The player is looked up again in case none was found when Start ran.
        if (!player)
            player = GameObject.FindGameObjectWithTag("Player");

        player.GetComponent<MainCharacterControl>().
            SetPosition(SaveData.lastCheckZonePosition);

        // The camera is repositioned only after the player has moved, so it starts from the new
        // position.
        GameObject mainCamera = GameObject.FindGameObjectWithTag("MainCamera");

        mainCamera.GetComponent<MouseCameraControl>().InitPosition();

        fade.FadeIn();
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "PlayerHelper"
            || other.tag == "Player")
        {
            StartCoroutine(BackUp());
        }
    }

}
