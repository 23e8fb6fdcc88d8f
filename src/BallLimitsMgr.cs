/*
 * Keeps a ball inside a playing area whose boundaries are sets of wall transforms. Each frame,
 * Update does three things. It lifts the ball if it sinks too low. It tests the ball against the
 * field walls and, if the ball is outside them, against the goal walls on the side given by the
 * sign of its z. If the ball is in neither area, it is put back at the last position that passed,
 * and its speed is redirected toward that point. Start caches the ball's Rigidbody, which Update
 * needs.
 */
using UnityEngine;
using System.Collections.Generic;

public class BallLimitsMgr : MonoBehaviour
{
    public List<Transform> Field;

    public List<Transform> Goal1;

    public List<Transform> Goal2;

    public Transform Ball;
	
	public Vector3 lastCorrectPosition;

    Rigidbody BallBody;
	SphereCollider collider;

    /// <summary>
    /// A point is inside when it lies on the non-negative local z side of every wall, so each
    /// wall's forward axis must face inward. An empty list counts as inside.
    /// </summary>
    private bool IsInsideOf(List<Transform> item, Transform Ball)
    {
        bool OK = true;
        // For each wall
        foreach (Transform X in item)
        {
            if (X.InverseTransformPoint(Ball.transform.position).z < 0)
            {
                OK = false;
            }
        }

        return OK;
    }

    // Use this for initialization
    void Start()
    {
        BallBody = Ball.GetComponent<Rigidbody>();
		lastCorrectPosition = Ball.transform.position;
		collider = Ball.GetComponent<SphereCollider>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Ball == null)
            return;

        // A ball below y 0.054 is snapped to y 0.171, keeping its x and z.
        if (Ball.transform.position.y < 0.054f)
        {
            Vector3 pos = Ball.transform.position;
            pos.y = 0.171f;
            Ball.transform.position = pos;
        }

        bool field = IsInsideOf(this.Field, Ball);
        bool goal = false;

        if (!field)
        {
            // calculate the goal and veridy one of both
            List<Transform> tocheck = null;
            // z exactly 0 is checked against Goal2.
            if (Ball.transform.position.z < 0)
            {
                tocheck = Goal1;
            }
            else
            {
                tocheck = Goal2;
            }

            bool retGoal = IsInsideOf(tocheck, Ball);
            if (retGoal)
                goal = true;
        }
        else
            goal = true;


        if (!goal)
        {
			// The Time.deltaTime factor is removed by the normalization below, so this is just the
			// unit direction back to the last valid point. If the two positions are equal it is
			// zero, and the velocity becomes zero.
			Vector3 result = (lastCorrectPosition-Ball.transform.position)*Time.deltaTime;
			result = result.normalized;
			
			float velmag = BallBody.velocity.magnitude;
			BallBody.velocity = result*velmag;
			
			Ball.transform.position = lastCorrectPosition;
        }
        else
        {
			lastCorrectPosition = Ball.transform.position;	
		}
    }
}
