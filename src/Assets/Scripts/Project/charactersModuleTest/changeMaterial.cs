using UnityEngine;

public class changeMaterial : MonoBehaviour {

    // Use this for initialization
    void Start ()
    {
        // Expects a Texture2D at Resources/Textures/planches. If it is missing, this only logs a
        // message and carries on.
        Texture2D texture = (Texture2D) Resources.Load("Textures/planches");
        
        if (texture == null)
        {
            Debug.Log("Pb Texture!");
        }

        renderer.material.SetTexture("_MainTex", texture);
    }
    
    // Update is called once per frame
    void Update ()
    {
	
    }
}
