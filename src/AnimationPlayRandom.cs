/*
 * Plays one clip picked at random from sounds on the given AudioSource; the integer range excludes
 * its upper bound, so each pick is a valid index.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimationPlayRandom : MonoBehaviour
{
    public List<AudioClip> sounds;
    public AudioSource source;

    public void Play()
    {
        int index = Random.RandomRange(0, sounds.Count);
        source.clip = sounds[index];
        source.Play();
    }
}
