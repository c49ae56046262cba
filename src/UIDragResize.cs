using UnityEngine;

/// <summary>
/// Allows the user to drag using the specified widget's corner, resizing it in the process.
/// </summary>
[UnityEngine.AddComponentMenu("NGUI/Interaction/Drag-Resize Widget")]
public class UIDragResize : MonoBehaviour

{
	public UIWidget TargetWidget; // Widget that will be dragged to resize

	public UIWidget.Pivot pivot = UIWidget.Pivot.EJGAJIGPKNH; // Which pivot point is used to resize the widget

	public int minWidth = 100; // Minimum width that the widget can be shrunk to

	public int minHeight = 100; // Minimum height that the widget can be shrunk to

	public int maxWidth = 100000; // Maximum width that the widget can be grown to

	public int maxHeight = 100000; // Maximum height that the widget can be grown to

	private UnityEngine.Plane mPlane;

	private Vector3 mRayPos;

	private Vector3 mLocalPos;

	int mWidth;

	int mHeight;

	bool mDragging;

	void OnDragStart () {
		if (TargetWidget != null) {
			Vector3[] corners = TargetWidget.MKGFANDJGHD;
			mPlane = new UnityEngine.Plane(corners[0], corners[1], corners[3]);
			UnityEngine.Ray ray = UICamera.DGOGDPHCBHB; float dist;
			// If the pointer ray misses the plane, dragging stays off and OnDrag ignores the
			// gesture.
			if (mPlane.Raycast(ray, out dist)) {
				mRayPos = ray.GetPoint(dist);
				mLocalPos = TargetWidget.DKJAAPPLDHC.localPosition;
				mWidth = TargetWidget.NPIJMLNJFEE;
				mHeight = TargetWidget.BCDNFBMGNMO;
				mDragging = true;
			}
		}
	}

	void OnDrag (Vector2 dragDelta) {


		if (mDragging && TargetWidget != null) {
			UnityEngine.Ray ray = UICamera.DGOGDPHCBHB; float dist;

			if (mPlane.Raycast(ray, out dist)) {
				UnityEngine.Transform t = TargetWidget.DKJAAPPLDHC;
				// Start position and size are restored first, so each drag frame is measured from
				// the drag-start state instead of adding onto earlier frames.
				t.localPosition = mLocalPos;
				TargetWidget.NPIJMLNJFEE = mWidth;
				TargetWidget.BCDNFBMGNMO = mHeight;

				Vector3 delta = ray.GetPoint(dist) - mRayPos;
				t.position = t.position + delta;
				// The inverse local rotation turns the movement into the widget's own unrotated
				// axes.
				Vector3 offset = UnityEngine.Quaternion.Inverse(t.localRotation) * (t.localPosition - mLocalPos);
				// The move only measured the offset; the resize call below applies the real
				// change.
				t.localPosition = mLocalPos;

				WidgetBounds.ResizeWidget(TargetWidget, pivot, offset.x, offset.y, minWidth, minHeight, maxWidth, maxHeight);
			}
		}
	}

	void OnDragEnd () { mDragging = false; }
}
