/*
 * Rebuilds a level from an imported model hierarchy at start. Direct children whose names begin
 * with pp are replaced by prefab instances under a new <name>Generated object. Children whose
 * names contain collider get a MeshCollider and the Climbable tag and are moved under
 * <name>Colliders. Children whose names contain norender are hidden. Prefabs are matched by name
 * against a dictionary of all loaded GameObjects.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelEditorManager : MonoBehaviour {
	public Transform levelFbx;
	Dictionary<string, GameObject> prefabList = new Dictionary<string, GameObject>();

	// Use this for initialization
	void Start () {
		if(this.levelFbx != null) {
			generateLevel(this.levelFbx.gameObject);
		}

	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void loadDictionary() {
		this.prefabList.Clear();
		// Returns every loaded GameObject, prefab assets included; when names repeat, the first
		// one found is kept.
		GameObject[] gos = (GameObject[])Resources.FindObjectsOfTypeAll(typeof(GameObject));
        foreach (GameObject go in gos) {
			if(!this.prefabList.ContainsKey(go.name)) {
				this.prefabList.Add(go.name, go);
			}
		}
	}

	GameObject loadSimplePrefab(Transform t, Transform parent) {
		// For a child named ppBloc_1, the first part ppBloc loses its two-character prefix to give
		// bloc, and blocroot is tried next; the result is null if neither exists.
		string[] data = t.gameObject.name.Split('_');

		string prefabName = data[0];
		prefabName = prefabName.Substring(2).ToLower();

		if(!prefabList.ContainsKey(prefabName)) {
			prefabName = prefabName + "root";
			if(!prefabList.ContainsKey(prefabName)) {
				return null;
			}
		}

		GameObject g = (GameObject)Instantiate(this.prefabList[prefabName]);

		g.transform.position = t.position;
		// Adds 90° about X when the instance's own rotation quaternion has an x component within
		// 0.1; the scale copy swaps y and z.
		float angle = Mathf.Abs(g.transform.rotation.x) <= 0.1f ? 90 : 0;
		g.transform.rotation = Quaternion.Euler(t.rotation.eulerAngles.x + angle, t.rotation.eulerAngles.y, t.rotation.eulerAngles.z);
		g.transform.localScale = new Vector3(t.localScale.x, t.localScale.z, t.localScale.y);

		g.transform.parent = parent;

		// The counter suffix keeps generated names distinct within one generateLevel call, which
		// resets it to zero.
		g.name = g.name + this.nb;
		this.nb ++;

		return g;
	}

	int nb = 0;

	void generateLevel(GameObject g) {
		this.loadDictionary();
		List<GameObject> deleteList = new List<GameObject>();
		List<Transform> colliderList = new List<Transform>();

		// Earlier generated output is removed first, so rerunning does not stack duplicates.
		GameObject generated = GameObject.Find(g.name+ "Generated");
		DestroyImmediate(generated);
		GameObject generatedFather = new GameObject(g.name+ "Generated");
		GameObject collidersFather = new GameObject(g.name+ "Colliders");
		this.nb = 0;

		foreach (Transform t in g.transform) {
			string tgname = t.gameObject.name;
			if(tgname[0] == 'p' && tgname[1] == 'p') {  // pp_bloc_...
				Debug.Log("Processing "+tgname);
				GameObject drawn = loadSimplePrefab(t, generatedFather.transform);
				if(drawn != null) {
					// Children of a pp object are instantiated under the new instance, not under
					// the generated root.
					foreach (Transform sibling in t.gameObject.transform) {
						loadSimplePrefab(sibling, drawn.transform);
					}
				}
				deleteList.Add(t.gameObject);
			} else {
				if(tgname.ToLower().Contains("collider")) {
					Debug.Log("Processing "+tgname+"Add collider");
					t.gameObject.AddComponent(typeof(MeshCollider));
					t.gameObject.tag = "Climbable";
					colliderList.Add(t);
				}
				if(tgname.ToLower().Contains("norender")) {
					t.gameObject.renderer.enabled = false;
				}
			}
		}

		// Reparenting and destruction wait until the loop ends, so g.transform's children are not
		// changed while being enumerated.
		foreach (Transform t in colliderList) {
			t.parent = collidersFather.transform;
		}

		foreach (GameObject g2 in deleteList) {
			DestroyImmediate(g2);
		}
	}
}
