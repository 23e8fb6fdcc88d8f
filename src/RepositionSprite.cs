/*
 * At start, in the eye_magic glasses mode, moves nodeToReposition under AlternativeNode and onto
 * its world position, unless its local position already equals position. This object's starting
 * local position and parent are also recorded.
 */
using UnityEngine;

public class RepositionSprite : MonoBehaviour {

    public Vector3 position = Vector3.zero;
    private GameSetup setup;

    public Transform nodeToReposition;
    protected Vector3 initialPosition;

    public Transform AlternativeNode;

    Transform initialParent;
    void Start()
    {
        setup = FindObjectOfType<GameSetup>();
        initialPosition = transform.localPosition;
        initialParent = transform.parent;

        if (setup.data.glassesMode == StereoscopicVision.STEREOSCOPIC_TYPE.eye_magic)
        {
            if (nodeToReposition.localPosition != position)
            {
                nodeToReposition.transform.parent = AlternativeNode.transform;
                nodeToReposition.position = AlternativeNode.transform.position;
            }
        }
    }

    void Update()
    {

    }
}
