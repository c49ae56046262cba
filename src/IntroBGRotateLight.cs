/*
 * When IsRotating is set, turns the object about RotateAxis by RotateSpeed degrees per second each
 * frame.
 */
using UnityEngine;

public class IntroBGRotateLight : MonoBehaviour
{
	public bool IsRotating = false;
	public float RotateSpeed = 20;	
	public Vector3 RotateAxis = Vector3.forward;
	
	private void Update()
	{
		if( IsRotating )
			transform.Rotate(RotateAxis, Time.deltaTime * RotateSpeed);
	}
}
