/*
 * Post-process hook that runs mat over texture2 into texture, then runs mat over texture into the
 * camera's destination; the incoming source image is not used.
 */
using UnityEngine;

public class NewBehaviourScript : MonoBehaviour
{
    public RenderTexture texture;
    public RenderTexture texture2;
    public Material mat;

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        Graphics.Blit(texture2, texture, mat);
        Graphics.Blit(texture, destination, mat);
    }
}
