using UnityEngine;

public class Reno : MonoBehaviour
{
    GameObject player;

    #region Methods

    // Use this for initialization
    //Init() est utilisé par Start() and Update() au cas où le joueur est invoqué après l'appel ds Start().
    void Init()
    {
        player = GameObject.FindGameObjectWithTag("Player");
    }
    void Start()
    {
        Init();

        if (!SaveData.story.ContainsKey("renoInitSpeech")) 
        {
            Debug.Log("No renoInitSpeech key");
            SaveData.story.Add("renoInitSpeech", string.Empty);
            GetComponent<DialogPlayer>().Play();
        }
    }
	
	// Update is called once per frame
	void Update()
	{
        if (GameManager.GetInGameState() != GameManager.InGameState.Play) return;

        if (player == null) Init();
        if (player == null) return;
        if (Vector3.Distance (player.transform.position, transform.position) < 3f)
        {
            if (SaveData.story.ContainsKey("griffonEgg") && !SaveLoadManager.isLoading)
            {
                GetComponent<DialogPlayer>().Play("WellDone");
            }
        }
	}
    #endregion Methods
}
