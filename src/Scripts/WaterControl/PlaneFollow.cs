/*
 * Keeps this object under the active camera's x and z while keeping its own height.
 */
using UnityEngine;

public class PlaneFollow : MonoBehaviour 
{
	// Use this for initialization
	#region Attributes
	GameObject mainCamera;
	#endregion Attributes

    #region Methods

    void Start () 
	{
		mainCamera = Utils.GetActiveCamera ();
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Fetches the camera again when the cached one is destroyed or its Camera is disabled.
		if (!mainCamera || !mainCamera.camera.enabled) {
			mainCamera = Utils.GetActiveCamera ();
		}

		if (mainCamera) {
			transform.position = new Vector3 (mainCamera.transform.position.x, 
			                                  transform.position.y, 
			                                  mainCamera.transform.position.z);
		}
	}
    #endregion Methods
}
