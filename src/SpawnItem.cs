/*
 * Marks a trigger zone that one player must enter. Its collider stays off until SetColor gives it
 * a colour and the matching portal's particle effect, and its TriggerCallbacks reports entries to
 * ControlGame. SwitchOff plays out the effect and shrinks the shadow, and a second later Reset
 * disables the collider and destroys the children.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(TriggerCallbacks))]
public class SpawnItem : MonoBehaviour
{
    /// <summary>
    /// COUNT follows the five colours, so its value is 5.
    /// </summary>
    public enum COLORS
    {
        ORANGE,
        RED,
        BLUE,
        YELLOW,
        GREEN,
        COUNT
    }

    public COLORS color;
    public TriggerCallbacks callbacks;
    public Collider coll;
    public bool Acomplished;
    private ParticleSystem system;

    void Awake()
    {
        coll = GetComponent<Collider>();
        // The collider starts off so that no enter events fire before a colour is assigned.
        coll.enabled = false;
        callbacks = GetComponent<TriggerCallbacks>();
        Acomplished = false;
    }

    public void Reset()
    {
        StopAllCoroutines();
        Acomplished = false;
        coll.enabled = false;
        RemoveChilds();
    }

    /// <summary>
    /// Unity defers Destroy to the end of the frame, so childCount does not shrink during the loop
    /// and every child is reached.
    /// </summary>
    void RemoveChilds()
    {
        if (transform.childCount > 0)
        {
            for (int i = 0; i < transform.childCount; i++)
            {

                Destroy(transform.GetChild(i).gameObject);
            }
        }
    }

    void OnDestroy()
    {
        RemoveChilds();
    }

    public void SetColor(COLORS color, ControlGame game)
    {
        this.color = color;
        coll.enabled = true;
        RemoveChilds();

        // Throws if the game has no portal for this colour.
        GameObject instance = Instantiate<GameObject>(game.portalsDict[color].particle);
        instance.transform.parent = transform;
        instance.transform.localPosition = Vector3.zero;
        instance.transform.localRotation = Quaternion.identity;

    }


    /// <summary>
    /// Particles stop looping and run twice as fast, so the effect ends quickly.
    /// </summary>
    public void SwitchOff()
    {
        ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>();

        foreach (var item in particles)
        {
            if (item != null)
            {

                item.loop = false;
                item.playbackSpeed = 2f;
            }
        }

        StartCoroutine(ScaleShadow());

        Invoke("Reset", 1);
    }

    /// <summary>
    /// Lerp clamps its factor at 1 and time grows three units per second, so the scale reaches
    /// exactly zero after about a third of a second and the loop ends.
    /// </summary>
    IEnumerator ScaleShadow()
    {
        Shadow shadow = GetComponentInChildren<Shadow>();

        float time = 0f;

        while (shadow.transform.localScale.x != 0f)
        {
            shadow.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, time);
            time += Time.deltaTime * 3;
            yield return new WaitForEndOfFrame();
        }

    }
}
