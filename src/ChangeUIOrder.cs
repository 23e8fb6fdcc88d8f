using UnityEngine;

/// <summary>
/// Keeps this object at the sibling index it first had, or at the one set in the inspector, undoing
/// any reordering.
/// </summary>
[ExecuteInEditMode]
public class ChangeUIOrder : MonoBehaviour
{
  
    Transform t;
    public int index=-99999999;
    
	// Use this for initialization
	void Start ()
    {
        t = GetComponent<Transform>();
	}
	
	// Update is called once per frame
	void Update ()
    {
        // This value marks that no index has been chosen yet.
        if (index == -99999999)
        {
            index = t.GetSiblingIndex();
        }
        if (index != t.GetSiblingIndex())
        {
            t.SetSiblingIndex(index);
        }
    }
}
