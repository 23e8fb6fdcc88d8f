/*
 * Keeps a blob shadow under the ball. At Start it raycasts down onto the Terrain layer to find the
 * floor height, then detaches from its parent so it no longer inherits the ball's movement and
 * scale. Each frame it sits at the parent's X and Z on that floor, eases its scale toward
 * SizePerDist at the parent's height, and hides its renderer while the FieldBall object is
 * inactive.
 */
using UnityEngine;

public class BallShadow : Shadow
{
    private Transform parent;

    public float YFloor;
    public AnimationCurve SizePerDist;

    private FieldBall Ball;
    private Renderer render;

    Vector3 vect = Vector3.zero;

    public float currentShadowSize;

    // Use this for initialization
    protected override void Start()
    {
        base.Start();

        RaycastHit hit;

        if (Physics.Raycast(transform.position, Vector3.down, out hit, Mathf.Infinity, LayerMask.GetMask("Terrain")))
        {
            // Uses the hit object's origin height rather than the hit point, lifted by 0.1; if
            // nothing is hit, YFloor keeps its inspector value.
            YFloor = hit.transform.position.y + 0.1f;
        }

        parent = transform.parent;
        transform.parent = null;

        UpdatePos();

        Ball = FindObjectOfType<FieldBall>();
        render = GetComponentInChildren<Renderer>();

    }

    private void UpdatePos()
    {
        if (parent != null)
        {
            vect.x = parent.transform.position.x;
            vect.y = YFloor;
            vect.z = parent.transform.position.z;

            transform.position = vect;
        }
    }

    // Update is called once per frame
    void Update ()
    {
        if (render != null && Ball != null && !Ball.gameObject.activeSelf)
        {
            render.enabled = false;
        }
        else if(render != null)
        {
            render.enabled = true;
        }

        if (parent != null)
        {
            currentShadowSize = SizePerDist.Evaluate(parent.position.y);
            // A factor of deltaTime*10 closes about a sixth of the gap per frame at 60 fps
            // (10/60).
            transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one * currentShadowSize, Time.deltaTime * 10);        
                    
            UpdatePos();
        }
    }
}
