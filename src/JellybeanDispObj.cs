/*
 * Shows a coin count in a label, either set at once or counted from the label's current number to
 * the new one by a LeanTween value tween from 0 to 1; each new update cancels a running tween
 * first.
 */
using UnityEngine;
using System;

public class JellybeanDispObj : MonoBehaviour {

	public UILabel CoinLabel;
	public UISprite CoinSprite;

	private int CoinCount;
	private int cachedCoin;
	private int targetCoin;
	private int coinTweenId = -1;

	public void UpdateCoinInfo(int coinCnt, bool isEffect = false, float tweenTime = .3f)
	{
		if (coinTweenId >= 0) {
			LeanTween.cancel(gameObject, coinTweenId);
			coinTweenId = -1;
		}

		this.CoinCount = coinCnt;

		if (!isEffect)
			CoinLabel.text = string.Format("{0:#,0}", CoinCount);
		 else {
			targetCoin = coinCnt;
	        // The count starts from the number the label shows, parsed with thousands separators,
	        // so an interrupted tween carries on from where it stopped.
	        cachedCoin = System.Int32.Parse(CoinLabel.text, System.Globalization.NumberStyles.AllowThousands);
	        coinTweenId = LeanTween.value(gameObject, 0.0f, 1.0f, tweenTime).setEase(LeanTweenType.easeOutSine).setOnUpdate(OnUpdateCoinInfoHandler).id;
		}
    }

    private void OnUpdateCoinInfoHandler(float val)
    {
    	// Each tween step rewrites the label and CoinCount;
    	// ceiling makes the last step land on the target.
    	int calcCoin = Mathf.CeilToInt(cachedCoin + (targetCoin - cachedCoin)*val);
    	this.CoinCount = calcCoin;
    	CoinLabel.text = string.Format("{0:#,0}", CoinCount);
    }

}
