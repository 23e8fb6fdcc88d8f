/*
 * Pooled footprint: Use picks a random clip, restarts the timer and shows the object. Update hides
 * it once MaxTime has passed and its sound has stopped, then calls onDie so the owner can return
 * it to its pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class FootPrint : MonoBehaviour
{
    public delegate void OnDie(FootPrint print);

    public AnimationCurve curve;
    public float MaxTime = 1.0f;
    public List<AudioClip> audios = new List<AudioClip>();
    public AudioSource source;
    public Renderer render;

    public Color initialColor;
    protected Color finalColor;
    public float currentTime;
    public bool Alive;
    public OnDie onDie;

    public float initialALpha;

    void Start()
    {
        finalColor = initialColor;
        initialALpha = initialColor.a;
        finalColor.a = 0;
    }

    public void Use()
    {
        // audios must not be empty; Random.Range with ints excludes the upper bound, so three
        // clips give indexes 0 to 2.
        source.clip = audios[Random.Range(0, audios.Count)];
        currentTime = 0;
        Alive = true;
        gameObject.SetActive(true);
        source.Play();
    }

    void Update()
    {
        // Without a renderer the timer never advances and the print never retires.
        if (render != null)
        {

            if (currentTime > MaxTime && source.isPlaying == false)
            {
                Alive = false;
                gameObject.SetActive(false);
                if(onDie != null)
                    onDie(this);
            }
            currentTime += Time.deltaTime;
        }
    }
}
