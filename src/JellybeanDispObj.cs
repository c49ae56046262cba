using UnityEngine;
using System;

public class JellybeanDispObj : MonoBehaviour {

	public UILabel CoinLabel;
	public UISprite CoinSprite;

	private int CoinCount;
	private int cachedCoin;
	private int targetCoin;

	public void UpdateCoinInfo(int coinCnt, bool isEffect = false, float tweenTime = .3f)
	{
		this.CoinCount = coinCnt;

		if (!isEffect)
			CoinLabel.text = string.Format("{0:#,0}", CoinCount);
		 else {
			targetCoin = coinCnt;
	        // Tween starts from the number currently displayed, parsed with thousands separators
	        // allowed.
	        cachedCoin = System.Int32.Parse(CoinLabel.text, System.Globalization.NumberStyles.AllowThousands);
	        LeanTween.value(gameObject, 0.0f, 1.0f, tweenTime).setEase(LeanTweenType.easeOutSine).setOnUpdate(OnUpdateCoinInfoHandler);
		}
    }

    private void OnUpdateCoinInfoHandler(float val)
    {
    	// Each tween step calls the non-effect path, which rewrites the label and CoinCount;
    	// ceiling makes the last step land on the target.
    	int calcCoin = Mathf.CeilToInt(cachedCoin + (targetCoin - cachedCoin)*val);
    	UpdateCoinInfo(calcCoin);
    }

}
