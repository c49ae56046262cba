using UnityEngine;

/// <summary>
/// Attaching this script to a secondary camera will allow you to
/// connect its rectangle to the rectangle of a widget on the screen.
/// Great for rendering mini-maps, AR cameras, and other effects.
/// Delete the script if you don't need runtime adjustments.
/// </summary>

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
    public Camera SourceCamera;     // Main camera, usually the one used to draw the UI
    public Transform StartAnchor;   // Transform that will define the top-left corner of the camera's rect
    public Transform EndAnchor;     // Transform that will define the bottom-right corner of the camera's rect
    public float SizeMultiplier = 1f;     // Orthographic or perspective size when it will be taking up the full viewport

    private Camera mCam;

    // Use this for initialization
    void Start()
    {
        mCam = GetComponent<Camera>();

        // Falls back to the camera tagged MainCamera when none is assigned in the inspector.
        if (SourceCamera == null) SourceCamera = Camera.main;
    }

    // Update the camera's rect last to ensure everything is already positioned properly
    void LateUpdate()
    {
        // With either anchor missing the camera keeps whatever rect and size it had last.
        if (StartAnchor != null && EndAnchor != null)
        {
            Vector3 tl = SourceCamera.WorldToScreenPoint(StartAnchor.position);
            Vector3 br = SourceCamera.WorldToScreenPoint(EndAnchor.position);

            // Screen y grows upward, so the end anchor's y is the bottom edge and height is tl.y -
            // br.y. With anchors at screen points (100, 500) and (400, 200) on 800x600, the rect
            // is (0.125, 0.333, 0.375, 0.5).
            Rect rect = new Rect(tl.x / Screen.width, br.y / Screen.height, (br.x - tl.x) / Screen.width, (tl.y - br.y) / Screen.height);
            // Size tracks the rect's height fraction, so SizeMultiplier applies only when the rect
            // fills the full viewport height.
            float size = SizeMultiplier * rect.height;

            // Assigning only on change avoids touching the camera every frame when nothing moved.
            if (rect != mCam.rect) mCam.rect = rect;
            if (mCam.orthographicSize != size) mCam.orthographicSize = size;
        }
    }
}
