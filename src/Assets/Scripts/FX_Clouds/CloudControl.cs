using UnityEngine;

public class CloudControl : MonoBehaviour
{
    #region Attributes
    //La caméra à suivre pour l'animation clouds
    public Transform target;

    float ry;
    float rz;

    //Le facteur d'échelle des clouds
    public float scaleFactor = 1f;

    //Le facteur de vitesse
    public float speedFactor = 1f;
    float speedInit = 0.2f;
    float scaleInit = 1f;

	//radius définit la distance min au centre du cône 
    float radius = 4300f;
    #endregion Attributes

    #region Methods

    // Use this for initialization
    void Start()
    {
        speedInit = Random.Range(0.02f, 1f);
        radius = Random.Range(4300f, 4400f);
        ry = Random.Range(0f, 360f);
        rz = Random.Range(0f, 360f);
        scaleInit = Random.Range(300f, 600f);

        if (target == null)
            if (Camera.main) target = Camera.main.transform;

        string mPath = "Materials/clouds" + Random.Range(2, 5);
        GetComponentInChildren<MeshRenderer>().sharedMaterial = (Material) Resources.Load(mPath);
    }
	
	// Update is called once per frame
    void Update()
    {
        /* s'il n' y a pas de target, on relance Start():
         * En effet, il peut arriver que la cible soit encore en train d'être instanciée
         * quand Start() est appelée.
         */
        if (!target) Start();
        if (!target) return;

        transform.localScale = new Vector3(scaleInit * scaleFactor, scaleInit * scaleFactor, scaleInit * scaleFactor);

        ry += speedInit * speedFactor * Time.deltaTime;
        transform.rotation = Quaternion.Euler(0, ry, 0);
        transform.position = new Vector3(target.position.x, transform.parent.position.y, target.position.z) + radius * -transform.forward;
		transform.LookAt(target);

	    transform.rotation *= Quaternion.Euler (0, 0, rz);
    }
    #endregion Methods
}
