/*
 * Drives the intro cutscene. Start saves the player's world position, rotation and parent and the
 * main camera, creates a cutscene camera and finds the boat. Update keeps calling Start until a
 * player exists. Scene000Init parents the player to the boat and switches to the cutscene camera.
 * Scene000End restores the saved transform and parent, the main camera and the HUD.
 */
using UnityEngine;

public class Scene000_Intro : MonoBehaviour
{
    //Driven camera parameters

    Camera camera0;
    GameObject boat;

    Camera mainCamera;
    GameObject player;
	Vector3 playerPos;
	Quaternion playerRot;
	Transform playerParent;

	// Use this for initialization
	void Start ()
    {
		player = GameObject.FindGameObjectWithTag ("Player");
		if (player) {
			playerPos = player.transform.position;
			playerRot = player.transform.rotation;
			playerParent = player.transform.parent;
		}

		mainCamera = Camera.main;
		// Without these guards each rerun of Start from Update would create another cutscene
		// camera.
		if (!camera0) {
			camera0 = ((GameObject) Instantiate (Resources.Load ("Prefabs/Utils/cutSceneCamera"))).camera;
        }
        if (!boat) {
		    boat = GameObject.FindGameObjectWithTag("EarthShip");
        }
	}
	
	// Update is called once per frame
	void Update ()
    {
		if (!player)
			Start ();
	}

    void Scene000Init()
    {
        Debug.Log("Scene000_Init");
        GameManager.SetCutSceneInGameState();
        Utils.SetActiveCamera(camera0);
        camera0.animation.Play("scene000_cameraFollow");
        boat.animation.Play();
        DayManager.Get().normalizedTime = 0.4f;
        GameObject.FindGameObjectWithTag("HUDManager").GetComponent<HUDManager>().enabled = false;

		// While parented, the player moves with the animated boat at a fixed local offset.
		player.transform.parent = boat.transform;
		player.transform.localPosition = new Vector3 (-2f, 1, 7.9f);
		player.transform.localRotation = Quaternion.Euler (0, 0, 0);
    }

    void Scene000BoatArrives()
    {
		Debug.Log ("boat arrives - seems to lag the video");
		
    }

    void Scene000PlayerStartsRunning()
    {
		// Unparenting here lets the running animation move the player independently of the boat.
		player.transform.parent = playerParent;
        player.animation.Play("scene000_heroRuns");
    }

    void Scene000End()
    {
        player.animation.Stop();
		player.transform.parent = playerParent;
        // The values saved in Start are world values, so they are correct only after the parent
        // has been restored.
        player.transform.position = playerPos;
        player.transform.rotation = playerRot;

        Utils.SetActiveCamera(mainCamera);
        GameObject.FindGameObjectWithTag("HUDManager").GetComponent<HUDManager>().enabled = true;
        GameObject.FindGameObjectWithTag("TutorialManager").GetComponent<DialogPlayer>().Play();
    }
}
