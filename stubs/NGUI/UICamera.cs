// Stand-in for NGUI (the UI library): UICamera, the component on the camera that shows the UI.
// Written from the game's callers. Input is delivered by whoever sends the NGUI messages (OnClick,
// OnPress, OnDrag) to the object; the statics here hold plain values that the sender may set.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public class MouseOrTouch
    {
        public bool dragStarted;
    }

    public static MouseOrTouch currentTouch = new MouseOrTouch();
    public static GameObject hoveredObject;
    public static GameObject OCIIEPIAGPC;
    public static Ray DGOGDPHCBHB;

    // The camera that carries the first UICamera; a scene without one gets a UI camera object.
    static Camera UICam()
    {
        UICamera ui = FindObjectOfType<UICamera>();
        if (ui == null) ui = new GameObject("UICamera").AddComponent<UICamera>();
        Camera cam = ui.GetComponent<Camera>();
        return cam != null ? cam : ui.gameObject.AddComponent<Camera>();
    }

    // There is one UI camera: each camera the callers ask UICamera for is that camera.
    public static Camera mainCamera { get { return UICam(); } }
    public static Camera MainCamera { get { return UICam(); } }
    public static Camera currentCamera { get { return UICam(); } }
    public static Camera DDMJHGKNJCJ { get { return UICam(); } }
    public static Camera UiCentral { get { return UICam(); } }
}
