/*
 * A UI target that bumps away from an arriving jewel and back, and can switch its icon or
 * reposition it. Start records the rest position, scale and icon offset that the later methods
 * return to, so it must run before GetJewel.
 */
using UnityEngine;

public class JewelModelUITopObj : MonoBehaviour {

	public UISprite icon;
	
	private Vector3 posOri;
	private Vector3 scaleOri;
	
	public float flyDistance = 120f;
	private Vector3 getFrom;
	private Vector3 jewelImgPosOri;
	
	void Start () {
		posOri = transform.localPosition;
		scaleOri = transform.localScale;
		jewelImgPosOri = icon.transform.localPosition;
	}
	
	public void GetJewel(Vector3 toTouch)
	{
		getFrom = toTouch.normalized;
		
		LeanTween.cancel (gameObject);
		LeanTween.value (gameObject, 0, 1, 0.9f)
			.setEase (LeanTweenType.easeOutBack)
				.setOnUpdate (UpdateTwinkleEffect);
	}
	
	void UpdateTwinkleEffect(float t)
	{
		// A triangle wave that peaks at t = 0.5, where the offset is 0.5 × 120 = 60 units and the
		// scale is 1.5×. It returns to rest at t = 1, and the easeOutBack overshoot pushes it
		// slightly past rest first.
		transform.localPosition = posOri + (getFrom * flyDistance * (t<0.5f ? t : (1-t)));
		transform.localScale = scaleOri + (scaleOri * 1.0f * (t<0.5f ? t : (1-t)));
	}

	public void ApplyLevelupCrashOnegroup (bool propersChange)
	{
		icon.spriteName = propersChange ? "ThunderIcon" : "jelly_bean";
		if(propersChange == false)
		{
			icon.transform.localPosition = jewelImgPosOri;
		}
	}

	/// <summary>
	/// Maps a world point through the main camera's viewport into the UI camera's world space, then
	/// into the icon parent's local space, so the icon sits over that on-screen spot.
	/// </summary>
	public void AssignZigzagJellybeanPos(Vector3 incomingWorldPosition)
	{
		icon.transform.localPosition 
			= icon.transform.parent.InverseTransformPoint(
				UICamera.mainCamera.ViewportToWorldPoint(
					Camera.main.WorldToViewportPoint(incomingWorldPosition)
					)
				);
	}
	
}
