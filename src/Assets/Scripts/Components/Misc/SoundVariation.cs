using UnityEngine;

public class SoundVariation : MonoBehaviour
{

    public float pitchVariation = 0.1f;
    public float volumeVariation = 0.1f;

    // Use this for initialization
    void Start ()
    {
        audio.pitch = Random.Range(audio.pitch - pitchVariation,
            audio.pitch + pitchVariation);

        audio.volume = Random.Range(audio.volume - volumeVariation,
            audio.volume + volumeVariation);

        audio.Play();
    }

    // Update is called once per frame
    void Update ()
    {
    }
}
