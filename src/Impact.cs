/*
 * Pop effect: on enable it plays its sound and scales from zero up to full size and back down,
 * then deactivates itself so it can be enabled again.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ImpactSounds
{
    public List<AudioClip> Sounds = new List<AudioClip>();
}

public class Impact : MonoBehaviour
{
    protected float time;
    public float Speed = 10;
    protected bool grow;
    public AudioSource source;

    private void Awake()
    {
        source = GetComponent<AudioSource>();
    }

    private void OnEnable()
    {
        transform.localScale = Vector3.zero;
        time = 0;
        grow = true;
        source.Play();
    }

    void Update()
    {
        // Lerp clamps time to 0..1, so any overshoot keeps the scale at 1 or 0. With Speed 10 each
        // half takes about 0.1 seconds.
        float scaleModifier = Mathf.Lerp(0.0f, 1.0f, time);
        transform.localScale = Vector3.one * scaleModifier;
        if (grow && time >= 1)
        {
            grow = false;
        }
        else
        if(grow == false && time <= 0)
        {
            gameObject.SetActive(false);
            grow = true;
        }
        if (grow)
            time += Time.deltaTime * Speed;
        else
            time -= Time.deltaTime * Speed;
    }
}
