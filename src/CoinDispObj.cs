/*
 * Shows a coin total with thousands separators. UpdateCoinInfo either writes the value at once or,
 * with bFirst, tweens from the number currently on the label to the target. Each tween step calls
 * UpdateCoinInfo again, non-animated, with the intermediate value.
 */
using UnityEngine;
using System;

public class CoinDispObj : MonoBehaviour {
	public UILabel valueLabel;
	public UIButton button;
	public Transform coinTransform;
	public UISprite glowSprite;
	public UISprite iconSprite;
	
	int _currentCoin;
	int _startCoin;
	int _toCoin;
	GarronixButtonScale _coinScale;

	void Awake(){
		SetInit();
	}

	/// <summary>
	/// 初期化
	/// </summary>
	void SetInit(){
		valueLabel.text = "0";
	}

	public void UpdateCoinInfo(int iCoin, bool bFirst =false, float countTime = 0.3f, float delayTime = 0f){
		// The label is re-parsed because a tween may still be counting toward a value already
		// stored in _currentCoin.
		if (_currentCoin.Equals(iCoin)){
			if (int.Parse(valueLabel.text, System.Globalization.NumberStyles.AllowThousands) == iCoin){
				return;
			}
		}
		_currentCoin = iCoin;

		if (!bFirst){
			// e.g. 12345 becomes "12,345", using the current culture's separator; the
			// thousands-aware parses rely on this format.
			valueLabel.text = string.Format("{0:#,0}", iCoin);
		}else {
			_toCoin = iCoin;
			_startCoin = int.Parse(valueLabel.text, System.Globalization.NumberStyles.AllowThousands);

			LeanTween.value(gameObject, 0f, 1f, countTime).setDelay(delayTime).setEase(LeanTweenType.easeOutSine).setOnUpdate(OnUpdateCoinInfoHandler);
		}
	}

	public void SetEnabled(bool bEnabled) {
		button.enabled = bEnabled;
	}

	public Vector3 GetCoinIconPos() {
		return iconSprite.transform.position + transform.TransformVector(Vector3.back * 100f);
	}

	public void HitCoinEffect() {
		if (_coinScale == null) {
			_coinScale = iconSprite.GetComponent<GarronixButtonScale>();
		}

		_coinScale.OnHoverForce(true, 1f, 0f, 0.4f, 0.4f);
	}

	// ==================================================
	void OnUpdateCoinInfoHandler(float value) {
		// Rounds up, e.g. from 100 to 200 at value 0.25 gives 125, and at value 0.001 gives 101.
		int newValue = Mathf.CeilToInt(_startCoin + (_toCoin - _startCoin) * value);
		UpdateCoinInfo(newValue, false, 0.3f, 0);
	}

}
