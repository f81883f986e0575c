using UnityEngine;

public class AudioListenerManager : MonoBehaviour
{
    public static AudioListenerManager ins;
    public AudioListener audioListener;

    void Awake()
    {
        ins = this;
    }
    
    // Update is called once per frame
    void Update()
    {
    }
}
