/*
 * At start, collects each distinct color in texture's pixels into uniqueColors, in first-seen
 * order; List.Contains makes every pixel a linear scan.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class StupidScript : MonoBehaviour
{
    public Texture2D texture;

    public List<Color32> uniqueColors;

    // Use this for initialization
    void Start ()
    {
        Color32[] pixels = texture.GetPixels32();
        uniqueColors = new List<Color32>();
        foreach (Color32 color in pixels)
        {
            if (!uniqueColors.Contains(color))
                uniqueColors.Add(color);
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
	
	}
}
