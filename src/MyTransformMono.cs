/*
 * Component with empty Start and Update; Goal keeps arrays of it as Corners and KickOffPoints.
 */
using UnityEngine;

public class MyTransformMono : MonoBehaviour
{
    void Start()
    {
       
    }

    void Update()
    {
        
    }
}
