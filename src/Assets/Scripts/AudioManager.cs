/*
 * Plays music and sound effects through pools of AudioSource components added to the singleton's
 * own GameObject, kept in two static lists. Each play call reuses the first idle source in its
 * list and adds a new component only when every source is busy, so the pools grow but nothing here
 * removes sources. The on/off switches are stored in PlayerPrefs as 1 or 0 and become volumes of 1
 * or 0 at play time. Awake must set Instance before any static call, because clips and new
 * components both come from it.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public static AudioManager Instance;

    /// <summary>
    /// Clips are looked up by the integer id passed to the play, stop and query methods; an id
    /// outside the array throws.
    /// </summary>
    public AudioClip[] AudioCp;
    
    private static List<AudioSource> List_SoundAS = new List<AudioSource>();
    private static List<AudioSource> List_MusicAS = new List<AudioSource>();

    public static bool MusicSwitch
    {
        get { return PlayerPrefs.GetInt("MusicSwitch", 1) == 1; }
        set
        {
            if (value) { PlayerPrefs.SetInt("MusicSwitch", 1); }
            else { PlayerPrefs.SetInt("MusicSwitch", 0); }
            // Music sources that already exist take the new state at once, as volume 1 or 0.
            foreach (var _as in List_MusicAS)
            {
                _as.volume = PlayerPrefs.GetInt("MusicSwitch");
            }
        }
    }
    /// <summary>
    /// Unlike MusicSwitch, changing this affects only later PlaySound calls; sounds already playing
    /// keep their volume.
    /// </summary>
    public static bool SoundSwitch { get { return PlayerPrefs.GetInt("SoundSwitch", 1) == 1; } set { if (value) PlayerPrefs.SetInt("SoundSwitch", 1); else PlayerPrefs.SetInt("SoundSwitch", 0); } }
    public static bool Switch
    {
        get
        {
            return PlayerPrefs.GetInt("AudioSwitch", 1) == 1;
        }
        set
        {
            if (value) AudioListener.volume = 1;
            else AudioListener.volume = 0;
            // AudioListener.volume is exactly 1 or 0 here, so the cast stores 1 or 0.
            PlayerPrefs.SetInt("AudioSwitch", (int)AudioListener.volume);
        }
    }
    public static bool IsPlaying
    {
        get{
            // Checks only the sound pool, so looping music does not count as playing.
            foreach (var item in List_SoundAS)
            {
                if(item.isPlaying) return true;
            }
            return false;
        }
    }
    public static bool IsPlayingClip(int id)
    {
        foreach (var item in List_SoundAS)
        {
            if (item.isPlaying&&item.clip== Instance.AudioCp[id]) return true;
        }
        return false;
    }
    void Awake()
    {
        Instance = this;

        // Reapplies the saved master switch to the global listener volume at startup.
        if (Switch) AudioListener.volume = 1;
        else AudioListener.volume = 0;
    }
    public static void PlayMusic(int id)
    {
        foreach (var item in List_MusicAS)
        {
            if (!item.isPlaying)
            {
                item.clip = Instance.AudioCp[id];
                item.volume = MusicVolume(id);
                item.loop = true;
                item.Play();
                return;
            }
        }
        // Every music source is busy or none exists yet, so add one, stop it from playing on
        // awake, and set it up the same way as a reused source.
        List_MusicAS.Add(Instance.gameObject.AddComponent<AudioSource>());
        List_MusicAS[List_MusicAS.Count - 1].playOnAwake = false;
        List_MusicAS[List_MusicAS.Count - 1].clip = Instance.AudioCp[id];
        List_MusicAS[List_MusicAS.Count - 1].volume = MusicVolume(id);
        List_MusicAS[List_MusicAS.Count - 1].loop = true;
        List_MusicAS[List_MusicAS.Count - 1].Play();
    }
    public static void PlaySound(int id, bool loop= false)
    {
        foreach (var item in List_SoundAS)
        {
            if (!item.isPlaying)
            {
                item.clip = Instance.AudioCp[id];
                item.volume = SoundVolume(id);
                item.loop = loop;
                item.Play();
                return;
            }
        }
        List_SoundAS.Add(Instance.gameObject.AddComponent<AudioSource>());
        List_SoundAS[List_SoundAS.Count - 1].playOnAwake = false;
        List_SoundAS[List_SoundAS.Count - 1].clip = Instance.AudioCp[id];
        List_SoundAS[List_SoundAS.Count - 1].volume = SoundVolume(id);
        List_SoundAS[List_SoundAS.Count - 1].loop = loop;
        List_SoundAS[List_SoundAS.Count - 1].Play();
    }
    public static void PlaySound(AudioClip _ac,float _volume=1.0f,bool _loop=false)
    {
        foreach (var item in List_SoundAS)
        {
            if (!item.isPlaying)
            {
                item.clip = _ac;
                // Uses the caller's volume directly, so this overload never gets the random volume
                // that SoundVolume gives id 3.
                item.volume = SoundSwitch ? _volume : 0;
                item.loop = _loop;
                item.Play();
                return;
            }
        }
        List_SoundAS.Add(Instance.gameObject.AddComponent<AudioSource>());
        List_SoundAS[List_SoundAS.Count - 1].playOnAwake = false;
        List_SoundAS[List_SoundAS.Count - 1].clip = _ac;
        List_SoundAS[List_SoundAS.Count - 1].volume = SoundSwitch ? _volume : 0;
        List_SoundAS[List_SoundAS.Count - 1].loop = _loop;
        List_SoundAS[List_SoundAS.Count - 1].Play();
    }
    public static void Stop(int id)
    {
        foreach (var item in List_SoundAS)
        {
            // Stops every playing sound source that holds this clip, so overlapping copies all
            // end; music sources are not searched.
            if (item.isPlaying && item.clip == Instance.AudioCp[id]) item.Stop();
        }
    }
    /// <summary>
    /// The id is not used; the result is 0 when music is off and 1 otherwise.
    /// </summary>
    static float MusicVolume(int id)
    {
        if (!MusicSwitch) return 0;
        return 1;
    }
    static float SoundVolume(int id)
    {
        if (!SoundSwitch) return 0;
        // Clip 3 plays at a new random volume from 0.5 to 1 each time, for example 0.73, while
        // other ids play at 1.
        if (id == 3)
            return Random.Range(0.5f, 1f);
        return 1;
    }
}
