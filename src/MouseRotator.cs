/*
 * Spins target about its vertical axis from horizontal mouse drags that start on this object's
 * capsule collider, or from two power-up axes. While dragging, force is applied directly each
 * frame; otherwise it is scaled by speed and deltaTime and decays by friction in each FixedUpdate.
 */
using UnityEngine;

using static MyInputScript;

public class MouseRotator : MonoBehaviour {
    public Transform target;
    public CapsuleCollider coll;
    private Bounds bounds;
    public bool dragging = false;
    private float force;
    private float lastMouse;
    public float speed = 1;
    public float maxForce = 5;
    public float friction = 0.93f;
    public float GamePadAccel = 0.6f;
    private float time;
    // Use this for initialization
    void Start () {
        coll = GetComponent<CapsuleCollider>();
        bounds = coll.bounds;        
    }
    // Update is called once per frame
    void Update () {
        if (Camera.main != null && Input.GetMouseButtonDown(0))
        {
            if(bounds.size.sqrMagnitude > 0)
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;                
                if (Physics.Raycast(ray, out hit))
                {                   
                    if (hit.collider == coll)
                    {
                        dragging = true;
                        lastMouse = Input.mousePosition.x;
                        // lastMouse was just set to the same x, so force starts at zero on the
                        // press frame.
                        force = (Input.mousePosition.x - lastMouse)*0.5f;
                        force = Mathf.Clamp(force, -maxForce, maxForce);
                    }
                }
            }            
        }
        else if (Input.GetMouseButton(0) && dragging)
        {            
            // lastMouse is refreshed at the end of every Update, so this is the per-frame pixel
            // movement; a 4-pixel move gives force 2 and turns target by -2 degrees that frame.
            float newForce = (Input.mousePosition.x - lastMouse) * 0.5f;
            force = newForce;
            force = Mathf.Clamp(force, -maxForce, maxForce);
        }
        else if (Input.GetMouseButtonUp(0) && dragging)
        {
            dragging = false;
        }

        if (Input.GetAxis(MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.B_RPOWERUP]) != 0)
        {
            // Pressing a power-up axis ends any mouse drag, so the added force is then scaled by
            // deltaTime and decays through friction.
            force += speed * GamePadAccel * Time.deltaTime;
            force = Mathf.Clamp(force, -maxForce, maxForce);
            dragging = false;
        }
        else if (Input.GetAxis(MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.B_LPOWERUP]) != 0)
        {
            force -= speed * GamePadAccel * Time.deltaTime;
            force = Mathf.Clamp(force, -maxForce, maxForce);
            dragging = false;
        }
        if (dragging)
        {                       
            target.Rotate(0, -force, 0);
        }
        else
        {
            target.Rotate(0, -force * speed * Time.deltaTime, 0);
        }
        lastMouse = Input.mousePosition.x;
    }

    void FixedUpdate()
    {
        // At the default friction of 0.93, ten fixed steps leave about 48% of the force.
        if(!dragging)
            force *= friction;
    }
}
