/*
 * Cycles a material colour property through random picks from Colors. Awake clones the renderer's
 * shared material so only this renderer changes, and OnDestroy frees the clone. Each cycle lerps
 * from the colour current at its start toward a new target, at a random speed between minSpeed and
 * maxSpeed. The result's alpha is scaled by alpha, and an alpha of zero writes transparent black
 * instead.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChangeRenderColors : MonoBehaviour
{
    public Renderer render;
    public List<Color> Colors;

    public string property = "Tint";
    private Material mat;

    public float minSpeed = 0.1f;
    public float maxSpeed = 1;

    float currentSpeed = 1;

    Color lastColor;

    public float time = 0;
    Color targetColor;
    Color initialColor;

    public float alpha = 0;

    public void Awake()
    {
        mat = Instantiate(render.sharedMaterial);
        render.material = mat;
        CalculateSpeed();
    }

    public void OnDestroy()
    {
        if (mat != null)
        {
            Destroy(mat);
        }
    }

    Color GetColor()
    {
        Color temp;

        // Rerolls until the pick differs from lastColor.
        do
        {
            temp = Colors[Random.RandomRange(0, Colors.Count)];
        } while (temp == lastColor);

        return temp;
    }

    private void CalculateSpeed()
    {
        currentSpeed = Random.RandomRange(minSpeed, maxSpeed);
    }

    // Update is called once per frame
    void Update()
    {
        alpha = Mathf.Clamp(alpha, 0, 1);

        if (mat != null)
        {
            // time is clamped to 1 at the end of each frame, so this exact check fires on the
            // frame after a cycle completes.
            if (time == 1)
            {
                targetColor = GetColor();
                initialColor = mat.GetColor(property);
                time = 0;

                currentSpeed = Random.RandomRange(minSpeed, maxSpeed);
                CalculateSpeed();
            }

            // Both time and the lerp factor are scaled by currentSpeed; e.g. at speed 0.5, time
            // reaches 1 after 2 seconds, when the lerp factor is 0.5.
            Color newCol = Color.Lerp(initialColor, targetColor, time * currentSpeed);
            newCol.a *= alpha;

            if (alpha == 0)
            {
                mat.SetColor(property, new Color(0, 0, 0, 0));
            }
            else
            {
                mat.SetColor(property, newCol);
            }

            time += Time.deltaTime * currentSpeed;
            time = Mathf.Clamp(time, 0, 1);
        }
    }
}
