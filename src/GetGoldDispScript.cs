/*
 * Shows a gold gain that rises 50 units from its current position while fading in and scaling, and
 * spins the coin.
 */
using UnityEngine;

public class GetGoldDispScript : ScoreDispScript {
	protected override void Awake()
	{
		base.Awake();
	}
	
	public void DispGold(int iScore)
	{
		scoreLabel.text = System.Convert.ToString(iScore);
		startPosition = transform.localPosition;
		risePosition = startPosition + Vector3.up * 50f;
		
		SetAlpha(0f);
		
		float delaytime = 0f;
		moveAnimation.PlayAni(startPosition, risePosition, null, OnCompleteMoveHandler, OnStartMoveHandler, -1f, delaytime);
		scaleAnimation.PlayButtonAni(-1f, -1f, delaytime, -1, true, null);
	}

	public Transform spinTransform;

	void Update() {
		// 240 degrees per second about the up axis, frame-rate independent.
		spinTransform.Rotate(Vector3.up, 240f * Time.deltaTime);
	}
}
