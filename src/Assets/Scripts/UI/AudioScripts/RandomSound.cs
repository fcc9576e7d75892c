/*
 * Plays a random clip from the list; Random.Range excludes its upper bound, so the index stays in
 * range.
 */
using UnityEngine;

public class RandomSound : MonoBehaviour
{
    [SerializeField] AudioClip[] soundList;

    [SerializeField] AudioSource soundSource;

    public void PlaySound()
    {
        int i = UnityEngine.Random.Range(0, soundList.Length);
        soundSource.clip = soundList[i];
        soundSource.Play();
    }
}
