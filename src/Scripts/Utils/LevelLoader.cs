using UnityEngine;

/// <summary>
/// Only logs each line of levelText at start. With CRLF files, each line keeps its '\r'.
/// </summary>
public class LevelLoader : MonoBehaviour
{
	public TextAsset levelText;

	// Use this for initialization
	void Start ()
	{
		string[] stringLines = levelText.text.Split('\n');
		foreach( var l in stringLines )
			Debug.Log( l );
	}
	
	// Update is called once per frame
	void Update ()
	{	
	}
}
