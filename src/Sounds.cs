using UnityEngine;

public class Sounds : MonoBehaviour
{
    AudioClip Button1;
    AudioClip Button2;
    AudioClip Button3;

    // Start is called before the first frame update
    void Start()
    {
       
    }

    /// <summary>
    /// Needs an AudioSource on the same object, looked up on every call.
    /// </summary>
    void PlayAudio(AudioClip toPlay)
    {
        GetComponent<AudioSource>().PlayOneShot(toPlay);
    }
    // Update is called once per frame
    void Update()
    {
        
    }
}
