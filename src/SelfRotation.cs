using UnityEngine;

public class SelfRotation : MonoBehaviour {
	public Vector3 rotationSpeed;
	
	// Update is called once per frame
	void Update () {
		// The speed is in degrees per second per axis. Scaling by deltaTime keeps it independent
		// of frame rate.
		transform.Rotate( rotationSpeed * Time.deltaTime);
	}
}
