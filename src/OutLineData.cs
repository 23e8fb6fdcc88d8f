/*
 * Holds two public float values, one per named shader, with no behavior of its own.
 */
using UnityEngine;

public class OutLineData : MonoBehaviour {
    public float DorvariaShader = 0.03f;
    public float UnityShader = 0.0015f;
}
