/*
 * Serializable pair of a particle object and a SpawnItem colour, editable inside other components.
 */
using UnityEngine;

[System.Serializable]
public class Portal
{
    public GameObject particle;
    public SpawnItem.COLORS color;
}
