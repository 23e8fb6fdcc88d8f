using UnityEngine;

public class RotateObject : MonoBehaviour {

    public bool local;
	/// <summary>
	/// zAxis only matters when local is true.
	/// </summary>
	public bool zAxis;
	public float accel = 10f;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (local == false) {
			// accel is degrees per second.
			this.transform.Rotate (Vector3.up * Time.deltaTime * accel);
		} else {
			if (zAxis == false) {
				this.transform.Rotate (Vector3.up * Time.deltaTime * accel);
			} else {
				this.transform.Rotate (Vector3.forward * Time.deltaTime * accel);
			}
		}
	}
}
