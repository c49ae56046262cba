/*
 * Shows "Revision:" plus the local app version in a persistent label pinned near the bottom-right
 * corner of the screen. Start hides the object and keeps it across scene loads.
 */
using UnityEngine;

public class RevisionLabelScript : MonoBehaviour
{
	private UILabel label;
	private void Start()
	{
		label = GetComponent<UILabel>();
		base.gameObject.SetActive(false);
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
	}
	public void ChkVersionInfo()
	{
		base.gameObject.SetActive(true);
		base.gameObject.SetActive(false);
	}
	private void OnGetApp_currentVersionHandler(GameEvent gameEvent = null)
	{
		label.DHOKCLIBBPF = "Revision:" + AndroidManagerScript.GetInstance().LocalVersion;
		float pixelSizeAdjustment = UIRoot.GetPixelSizeAdjustment(base.gameObject);
		Bounds bounds = WidgetBounds.CalculateRelativeWidgetBounds(label.transform);
		// x is half the screen width in UI units minus 10, e.g. width 1280 at adjustment 1 gives
		// 630; y lifts the label centre half its height plus 5 above the bottom edge.
		label.transform.localPosition = new Vector3(Screen.width * pixelSizeAdjustment * 0.5f - 10f, -Screen.height * pixelSizeAdjustment * 0.5f + bounds.size.y * 0.5f + 5f, 0f);
	}
}
