/*
 * Keeps one persistent background-music player across scenes and switches it between a normal clip
 * and a randomly chosen danger clip. The first instance enabled claims the static flag, becomes
 * Instance and survives scene loads, and any later copy destroys itself. Enemies call
 * SwitchMusicClip and RestoreMusicClip, and isMusicChanged makes a repeated call do nothing until
 * the other one has run.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Audio : MonoBehaviour
{
    static bool created = false;
    AudioSource a;
    public AudioClip[] dangerMusics;
    public AudioClip normalMusic;
    bool isMusicChanged;
    GameObject[] temp;
    Transform[] Enemies;
    Transform KeyObject;
    Transform p;
    Transform e;

    public static Audio Instance { get; private set;}

    public void SwitchMusicMute(bool active)
    {
        a.enabled = active;
    }

    public void SwitchMusicClip()
    {
        if(!isMusicChanged)
        {
            isMusicChanged = true;
            Debug.Log("SwitchMusic");
            // The integer overload of Random.Range excludes its upper bound, so the index is 0 to
            // 5.
            a.clip = dangerMusics[Random.Range(0,6)];
            a.Play();
        }
    }

    public void RestoreMusicClip()
    {
        if(isMusicChanged)
        {
            Debug.Log("RestoreMusic");
            a.clip = normalMusic;
            // Normal music restarts from 2 seconds in, not from the beginning.
            a.time = 2;
            a.Play();
            isMusicChanged = false;
        }

    }

    void OnEnable()
    {
        if (created)
        {
            Destroy(gameObject);
            return;
        }
        created = true;
        Instance = this;
        DontDestroyOnLoad(gameObject);
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        a = GetComponent<AudioSource>();
    }

    private void Update()
    {
  
    }

    void OnLevelWasLoaded(int level)
    {
        if(SceneManager.GetActiveScene().name == "Infinity")
        {
            isMusicChanged = true;
            a.clip = dangerMusics[Random.Range(0,6)];
            a.Play();
        }
    }


}
