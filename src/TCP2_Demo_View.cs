// Script to handle mouse based 3D camera

using UnityEngine;

/// <summary>
/// Drives the main camera from mouse and keyboard input, one frame at a time. Drag, pan, arrow-key
/// and scroll input add to the orbit, pan and zoom velocities. Each frame applies those velocities,
/// scaled by frame time, to the pivot rotation and the camera position. The camera is then clamped
/// to fixed height and depth ranges, and the velocities are damped toward zero. R restores the
/// camera pose captured in Awake.
/// </summary>
public class TCP2_Demo_View : MonoBehaviour
{
	[Header("Orbit")]
	public float OrbitSpeed = 3;
	public float MaxOrbitSpeed = 50f;

	[Header("Panning")]
	public float PanSpeed = 0.1f;
	public float MaxPanSpeed = 2;

	[Header("Zooming")]
	public float ZoomSpeed = 40f;
	public float MaxZoom = 30;

	[Header("Misc")]
	public float DampingSpeed = 8;
	public Transform	OrbitPivot;

	/// <summary>
	/// Holds the previous frame's cursor position; inside Update it briefly holds the per-frame
	/// delta instead.
	/// </summary>
	Vector3 	mouse;
	Vector3 	orbit;
	Vector3		pan;
	Vector3		rotation;
	float		zoom;

	Vector3 savedPos;
	Vector3 savedEuler;

	bool isMouseDrag = false;
	const float maxTop = 60f;
	const float maxBottom = 300f;

	void Awake()
	{
		savedPos = Camera.main.transform.position;
		savedEuler = Camera.main.transform.eulerAngles;
	}

	void OnEnable()
	{
		// Seeding here keeps the first frame's delta small instead of measuring from the origin.
		mouse = Input.mousePosition;
	}

	void Update ()
	{
		// Turns the stored position into this frame's cursor movement.
		mouse = Input.mousePosition - mouse;

		if(!isMouseDrag)
		{
			// A drag starts only on the press frame, and only outside this screen-pixel rectangle
			// (origin bottom-left).
			isMouseDrag = Input.GetMouseButtonDown(0) && !new Rect(0, 65, 230, 260).Contains(Input.mousePosition);	//Skip if the cursor is over UI elements
		}
		else
		{
			isMouseDrag = Input.GetMouseButtonUp(0) ? false : true;
		}

		if (isMouseDrag)
			orbit.y -= Mathf.Clamp(-mouse.x * OrbitSpeed, -MaxOrbitSpeed, MaxOrbitSpeed);
		else if (Input.GetMouseButton(2) || Input.GetMouseButton(1))
			pan.y += Mathf.Clamp(-mouse.y * PanSpeed, -MaxPanSpeed, MaxPanSpeed);

		//Key rotation
		orbit.y += Input.GetKey(UnityEngine.KeyCode.LeftArrow) ? 15f : 
						(Input.GetKey(UnityEngine.KeyCode.RightArrow) ? -15f : 0);

		//Key zoom
		zoom += Input.GetKey(UnityEngine.KeyCode.UpArrow) ? 1f :
				  Input.GetKey(UnityEngine.KeyCode.DownArrow) ? -1f : 0;

		if (Input.GetKeyDown(UnityEngine.KeyCode.R))
		{
			ResetView();
		}

		Vector3 euler = Camera.main.transform.localEulerAngles;

		if (euler.x < 180 && euler.x >= maxTop)
		{
			if (orbit.y > 0)
				orbit.y = 0;
		}

		if (euler.x > 180 && euler.x <= maxBottom)
		{
			if (orbit.y < 0)
				orbit.y = 0;
		}

		OrbitPivot.Rotate(-orbit * Time.deltaTime, Space.World);

		Camera.main.transform.Translate(pan * Time.deltaTime, Space.World);

		float newWheelInput = Input.GetAxis("Mouse ScrollWheel");
		zoom += newWheelInput * ZoomSpeed;
		zoom = Mathf.Clamp(zoom, -MaxZoom, MaxZoom);	//Clamp zoom speed
		Camera.main.transform.Translate(Vector3.forward * zoom * Time.deltaTime, Space.World);

		// This local shadows the field, so the field keeps the Awake pose that ResetView uses.
		Vector3 savedPos = Camera.main.transform.position;

		//Clamp cam position
		if (savedPos.y > 1.65f)
		{
			Vector3 newPos = Camera.main.transform.position;
			newPos.y = 1.65f;
			Camera.main.transform.position = newPos;
		}
		else if (Camera.main.transform.position.y < 0.3f)
		{
			Vector3 newPos = Camera.main.transform.position;
			newPos.y = 0.3f;
			Camera.main.transform.position = newPos;
		}

		savedPos = Camera.main.transform.position;

		if (savedPos.z < -1.8f)
		{
			Vector3 newPos = Camera.main.transform.position;
			newPos.z = -1.8f;
			Camera.main.transform.position = newPos;
		}
		else if (Camera.main.transform.position.z > -0.6f)
		{
			Vector3 newPos = Camera.main.transform.position;
			newPos.z = -0.6f;
			Camera.main.transform.position = newPos;
		}

		// With DampingSpeed 8 at 60 fps, t ≈ 0.13, so about 87% of each velocity remains per
		// frame. Lerp clamps t at 1, so a long frame zeroes the velocities.
		orbit = Vector3.Lerp(orbit, Vector3.zero, DampingSpeed * Time.deltaTime);
		pan = Vector3.Lerp(pan, Vector3.zero, DampingSpeed * Time.deltaTime);
		zoom = Mathf.Lerp(zoom, 0f, DampingSpeed * Time.deltaTime);

		rotation = Vector3.Lerp(rotation, Vector3.zero, DampingSpeed * Time.deltaTime);

		mouse = Input.mousePosition;
	}

	public void ResetView()
	{
		// Only the camera is restored; the pivot rotation and any remaining velocities are left as
		// they are.
		Camera.main.transform.position = savedPos;
		Camera.main.transform.eulerAngles = savedEuler;
	}
}
