/*
 * Shows or hides a sprite at a world position and, while it is shown, jitters it around that point
 * every 0.03 seconds.
 */
using UnityEngine;
using System.Collections;

public class ElectricAngelObj : MonoBehaviour {
    
	public void SetVisibleAngelSprite(bool bFlag, Vector3 pos = default(Vector3)) {
		// Stopping by name works because the coroutine is started by name; this ends any earlier
		// jitter before the move.
		StopCoroutine("HItElectricEffectAngel");
		gameObject.SetActive(bFlag);
		if (bFlag) {
			Vector3 localPos = transform.parent.InverseTransformPoint (pos);
			transform.localPosition = localPos;
			StartCoroutine ("HItElectricEffectAngel", localPos);
		}
	}
		
	IEnumerator HItElectricEffectAngel(Vector3 orgPos) {
		do {
			// Random.Range(0,2) gives 0 or 1, so each axis shifts by 50*(±1)*0.1 = ±5 units from
			// orgPos.
			transform.localPosition = orgPos + Vector3.right * 50f*(Random.Range(0,2)*2f-1f)*0.1f + Vector3.up * 50f*(Random.Range(0,2)*2f-1f)*0.1f;
			yield return new WaitForSeconds(0.03f);
		}while(true);
	}
}
