using UnityEngine;

public class CloudGenerator : MonoBehaviour
{
    #region Attributes
    //attribut contenant le prefab cloud
    public GameObject cloud;

    //le nombre de clouds du GameObject
    public int nbClouds = 500;
    
    //facteur d'échelle des clouds
    public float scaleFactor = 1f;
    
    //facteur de vitesse des nuages
    public float speedFactor = 1f;
    #endregion Attributes

    #region Methods

    // Use this for initialization
    void Start()
    {
        for (int i = 0; i < nbClouds; i++)
        {
            //chaque cloud est l'enfant du gameObject cloudGenerator
            GameObject child = (GameObject)Instantiate(cloud, Vector3.zero, Quaternion.identity);
            child.transform.parent = transform;

            //on modifie les attributes des childs selon ce que l'on a défini sur le parent
            CloudControl cc = child.GetComponent<CloudControl>();
            cc.scaleFactor = scaleFactor;
            cc.speedFactor = speedFactor;
        }
    }

    // Update is called once per frame
    void Update ()
    {
	}
	
    #endregion Methods
}
