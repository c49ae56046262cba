/*
 * Shows one player's card in the match panel. ResetUI clears it and runs SetInit the first time.
 * UpdateUserInfo sets the name, stops the "..." placeholder and loads the profile image through
 * the ready panel while a loading icon spins. The load callback fades the picture in. Coroutines
 * are started by name so they can be stopped by name.
 */
using UnityEngine;
using System.Collections;

public class VSMatchUIUserObj : MonoBehaviour
{
	public UILabel NameLabel;
	public UILabel WinLabel;
	public UILabel ScoreLabel;
	public UISprite LoadingIcon;
	public UISprite FadeOverlay;
	public UITexture ProfileImage;

	private bool mIsOwnUi = false;

	protected int winCount = 0;
	private bool mIsInitedText = false;

	protected int loseCount = 0;
	/// <summary>
	/// Setting it writes the value to ScoreLabel with group separators (12345 shows as "12,345" in
	/// English cultures, 0 as "0") and reveals WinLabel.
	/// </summary>
	public int WinCount
	{
		get{return winCount;}
		set
		{
			winCount = value;
			ScoreLabel.text = string.Format("{0:#,0}", winCount);
			if(WinLabel.gameObject.activeSelf == false)
			{
				WinLabel.gameObject.SetActive(true);
			}
		}
	}
	/// <summary>
	/// Only stores the value; nothing on the card displays it.
	/// </summary>
	public virtual int LoseCount
	{
		get{return loseCount;}
		set
		{
			loseCount = value;
		}
	}

	protected void SetInit()
	{
		mIsInitedText = true;
		WinLabel.text = LocalizeModule.GetValue("VSWin", "VSWin!");

		if(LocalizeModule.GetInstance().IsChineseSystem)
		{
			WinLabel.trueTypeFont = LocalizeModule.GetInstance().DefaultFont;
		}
	}

	public virtual void ResetUI(bool isOwnUi)
	{
		mIsOwnUi = isOwnUi;
		// Localized text is set lazily on the first reset rather than in a Unity callback.
		if(mIsInitedText == false)
		{
			SetInit();
		}

		NameLabel.text = string.Empty;
		ScoreLabel.text = string.Empty;

		ProfileImage.gameObject.SetActive(false);
		LoadingIcon.gameObject.SetActive(false);

		NameLabel.alpha = 1f;
		FadeOverlay.alpha = 0f;

		if(isOwnUi == false)
		{
			WinLabel.gameObject.SetActive(false);
			ScoreLabel.gameObject.SetActive(false);
		}
	}

	public virtual void UpdateUserInfo(string userName, string profileURL)
	{
		NameLabel.text = string.Format("{0}", userName);
		StopCoroutine("ExecReadyOtherParticipant");

		DispLoadingProfileIcon();
		ProfileImage.gameObject.SetActive(false);

		VSManager.Instance.readyPanel.LoadProfileImg(profileURL, OnCompleteHandlerAtSetUserImg);
	}

	public virtual void UpdateWinLoseData(int win, int lose)
	{
		WinCount = win;
		LoseCount = lose;
	}

	public void ReadyOtherParticipant()
	{
		StopCoroutine("ExecReadyOtherParticipant");
		StartCoroutine("ExecReadyOtherParticipant");
	}
	IEnumerator ExecReadyOtherParticipant()
	{
		string readyDelayText = "...";
		int idx = 0;
		while(true)
		{
			// idx runs 0 to 3, showing "", ".", "..", "...". It wraps after 3, so Substring never
			// goes past the string's length of 3.
			NameLabel.text = string.Format("{0}", readyDelayText.Substring(0, idx));
			yield return new WaitForSeconds(0.3f);
			idx++;
			if(idx > 3)
			{
				idx = 0;
			}
		}
	}

	public void ReadyState(bool isReady)
	{
		NameLabel.alpha = isReady?1f:0.35f;
	}

	public void DispLoadingProfileIcon()
	{
		// StartCoroutine cannot run on an inactive GameObject, so the spinner is skipped there.
		if(gameObject.activeInHierarchy == false){return;}
		StopCoroutine("ExecDispLoadingProfileIcon");
		StartCoroutine("ExecDispLoadingProfileIcon");
	}
	public void AfterJoinnedRoom()
	{
		WinLabel.gameObject.SetActive(true);
		ScoreLabel.gameObject.SetActive(true);
	}
	IEnumerator ExecDispLoadingProfileIcon()
	{
		LoadingIcon.gameObject.SetActive(true);
		float rotAngle = 0f;
		float moveAngle = -22.5f;
		// 22.5° every 1/16 s is one full turn per second in 16 steps, rotating clockwise because
		// the angle is negative.
		float waitSec = 1f / 16f;
		while(true)
		{
			LoadingIcon.transform.localRotation = Quaternion.Euler(0f, 0f, rotAngle);
			rotAngle += moveAngle;
			yield return new WaitForSeconds(waitSec);
		}
	}

	/// <summary>
	/// On failure the image stays hidden and only the spinner stops. On success the overlay fades
	/// from 1 to 0 over one second to reveal the picture.
	/// </summary>
	void OnCompleteHandlerAtSetUserImg(bool isSuccess, Texture2D profileTexture)
	{
		if(isSuccess)
		{
			ProfileImage.gameObject.SetActive(true);
			ProfileImage.mainTexture = profileTexture;
			LeanTween.cancel(ProfileImage.gameObject);
			LeanTween.value(ProfileImage.gameObject, t => {
				FadeOverlay.alpha = t;
			}, 1f, 0f, 1f).setEase(LeanTweenType.easeOutBack).setOnStart(()=>{
				FadeOverlay.alpha = 1f;
			});
		}
		LoadingIcon.gameObject.SetActive(false);
		StopCoroutine("ExecDispLoadingProfileIcon");
	}
}
