/*
 * Plays the intro clip, then after its length switches the same AudioSource to the second clip on
 * loop; the mute toggle is stored in PlayerPrefs.
 */
using UnityEngine;

public class MenuMusicHandler : MonoBehaviour
{

    AudioSource menuSource;

    [SerializeField] AudioClip firstClip;
    [SerializeField] AudioClip secondClip;

    void Start()
    {
        menuSource = gameObject.GetComponent<AudioSource>();
        menuSource.clip = firstClip;
        menuSource.Play();
        Invoke("StartSongLoop", firstClip.length);
        if (PlayerPrefs.GetInt("Menu Muted") > 0)
        {
            // The source starts unmuted, so this toggle reapplies the saved mute.
            muteMusic();
        }
    }

    void StartSongLoop()
    {
        Debug.Log("Looping song audio");
        menuSource.clip = secondClip;
        menuSource.loop = true;
        menuSource.Play();

    }

    public void muteMusic()
    {
        menuSource.mute = !menuSource.mute;
        if (menuSource.mute)
            PlayerPrefs.SetInt("Menu Muted", 1);
        else
            PlayerPrefs.SetInt("Menu Muted", 0);

        
    }
}
