/*
 * At start, sets this object's Projector material, if there is one, to the Projector/Multiply
 * shader.
 */
using UnityEngine;

public class ProyectorReloadShader : MonoBehaviour {

    void Start()
    {
        Projector p = GetComponent<Projector>();

        if (p != null)
            p.material.shader = Shader.Find("Projector/Multiply");
    }
}
