/*
 * Drives a single loading indicator built from a prefab and parented under the UI camera. It shows
 * a message with animated trailing dots, a rotating icon and an optional progress slider.
 * GetInstance instantiates the prefab on first use, and OnDestroy clears the reference so the next
 * call rebuilds it. ShowProgress restarts the animation coroutine, and HideProgress deactivates
 * the object and stops that coroutine.
 */
using System.Collections;
using UnityEngine;

public class ProgressLoading : MonoBehaviour
{
	private static ProgressLoading instance;
	public UISlider progressSlider;
	private string progressText;
	private Transform progressIcon;
	private UILabel label;
	private void Awake()
	{
		// The prefab must contain children named "ProgressIcon" and "label"; Find returns null
		// otherwise.
		progressIcon = base.transform.Find("ProgressIcon");
		label = base.transform.Find("label").GetComponent<UILabel>();
	}
	public static ProgressLoading GetInstance()
	{
		if(null == instance)
		{
			GameObject obj = Object.Instantiate(Resources.Load("Prefabs/Common/ProgressLoadingObj")) as GameObject;
			obj.name = "ProgressLoadingObj";
			obj.transform.parent = UICamera.DDMJHGKNJCJ.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			instance = obj.GetComponent<ProgressLoading>();
		}
		return instance;
	}
	private void OnDestroy()
	{
		instance = null;
	}
	public ProgressLoading ShowProgress(string message, bool showSlider = false)
	{
		base.gameObject.SetActive(true);
		progressSlider.gameObject.SetActive(showSlider);
		if(showSlider)
		{
			progressSlider.PGKFCILHKEF = 0f;
		}
		progressText = message;
		label.DHOKCLIBBPF = message;
		// Bounds are measured after the text is set; the label is then shifted left by half its
		// width so the text sits centred on the origin, e.g. width 200 gives x = -100.
		Bounds bounds = WidgetBounds.CalculateRelativeWidgetBounds(label.transform);
		Vector3 localPosition = label.transform.localPosition;
		label.NPIJMLNJFEE = (int)bounds.size.x;
		label.transform.localPosition = new Vector3(0f - bounds.size.x * 0.5f, localPosition.y, localPosition.z);
		// Stopping first prevents a second animation loop when ShowProgress is called again while
		// already showing.
		StopAllCoroutines();
		StartCoroutine(RotateIndicate());
		return this;
	}
	public void HideProgress()
	{
		base.gameObject.SetActive(false);
		StopAllCoroutines();
	}
	/// <summary>
	/// Each 0.0625 s step rotates the icon by -22.5°, one full turn per 16 steps (1 s). Text
	/// updates every 4 steps; dotIndex 0..3 through Substring yields three, two, one, then zero
	/// dots.
	/// </summary>
	private IEnumerator RotateIndicate()
	{
		int dotIndex = 0;
		int frameTick = 0;
		string dotPattern = "...";
		float frameDelay = 0.0625f;
		Quaternion rotationStep = Quaternion.Euler(0f, 0f, -22.5f);
		while(true)
		{
			if(frameTick == 0)
			{
				label.DHOKCLIBBPF = string.Format("{0}{1}", progressText, dotPattern.Substring(dotIndex));
			}
			frameTick++;
			if(frameTick > 3)
			{
				frameTick = 0;
				dotIndex = (dotIndex + 1) % 4;
			}
			yield return new WaitForSeconds(frameDelay);
			progressIcon.rotation *= rotationStep;
		}
	}
	/// <summary>
	/// Has a visible effect only after ShowProgress was called with showSlider true; otherwise the
	/// slider is inactive.
	/// </summary>
	public void SetProgressRatio(float fRatio)
	{
		progressSlider.PGKFCILHKEF = fRatio;
	}
}
