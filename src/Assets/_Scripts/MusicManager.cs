using UnityEngine;

public class MusicManager : MonoBehaviour {
	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
	
	}

	public static MusicManager Get() {
		GameObject manager = GameObject.FindGameObjectWithTag("MusicManager");
		if(manager == null) {
			manager = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Utils/Managers/musicManager"));
		}
		return manager.GetComponent<MusicManager>();
	}
}
