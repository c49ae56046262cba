/*
 * Drives the versus matchmaking panel. LaunchPanel opens it with a scale-up tween and a background
 * fade, registers a back-key handler with PopupListManager and starts a looping character
 * animation. Closing scales the panel to zero, and the tween completion hides it. While it is
 * open, VSManager and the network code call in to change the status text, fill both player cards
 * and set win/lose counts. On joining a room in owner mode, the panel sends its own counts to the
 * opponent as a JSON packet. mIsLaunching is the open/closed flag that LaunchPanel and the tween
 * completion handler both branch on.
 */
using UnityEngine;
using System.Collections;

public class VSMatchUI : MonoBehaviour
{
	public UILabel MatchLabel;
	public UILabel VsLabel;
	public UILabel StatusLabel;

	public UISprite BackgroundSprite;
	public UIButton CancelButton;
	public UIButton IntroButton;
	public UIButton JellygoButton;
	public UIButton DebugConnectButton;

	public VSMatchUIUserObj OwnUserObj;
	public VSMatchUIUserObj OtherUserObj;

	public CoinDispObj CoinDisplay;
	public UISprite CharacSprite;
	public GarronixElasticScale ElasticScale;

	[HideInInspector]
	public string OtherProfileUrl;
	public Color HighlightColor;
	public Color DimColor;

	/// <summary>
	/// Reports mIsLaunching, which flips as soon as LaunchPanel is called, so it already reads
	/// false while the closing tween is still playing.
	/// </summary>
	public bool IsShown { get { return mIsLaunching; } }
	private bool mIsLaunching = false;

	void Start()
	{
		SetInit();
		AddEvent();
	}

	void SetInit()
	{
		// Fetched up front but applied to the labels only when the system is Chinese.
		Font mCustomFont = LocalizeModule.GetInstance().DefaultFont;

		MatchLabel.text = LocalizeModule.GetValue("VSMatch", "Match !");
		VsLabel.text = LocalizeModule.GetValue("VS", "VS");

		UISprite goGameNameImgObj = JellygoButton.transform.GetComponentInChildren<UISprite>();
		string systemLang = LocalizeModule.GetInstance().CurrentLanguage;
		string resoStrName = "GotoJellygo";
		// Compares the current language string with SystemLanguage enum names. Simplified and
		// plain Chinese share one sprite, and Korean or any unmatched language keeps the default
		// "GotoJellygo" name.
		if(systemLang.Equals(SystemLanguage.ChineseSimplified.ToString()) || systemLang.Equals(SystemLanguage.Chinese.ToString()))
		{
			resoStrName = "GotoJellygo_cn";
		}
		else if(systemLang.Equals(SystemLanguage.ChineseTraditional.ToString()))
		{
			resoStrName = "GotoJellygo_cnTD";
		}
		else if(systemLang.Equals(SystemLanguage.Korean.ToString()))
		{
			resoStrName = "GotoJellygo";
		}
		else if(systemLang.Equals(SystemLanguage.English.ToString()))
		{
			resoStrName = "GotoJellygo_en";
		}
		JellygoButton.normalSprite = resoStrName;

		if(LocalizeModule.GetInstance().IsChineseSystem)
		{
			MatchLabel.trueTypeFont = mCustomFont;
			VsLabel.trueTypeFont = mCustomFont;
			StatusLabel.trueTypeFont = mCustomFont;
		}
	}

	/// <summary>
	/// Called only for a fresh search, not a rematch, so a rematch keeps the earlier player cards.
	/// </summary>
	void ResetUI()
	{
		// true keeps the own card's win and score labels visible, while false hides them on the
		// opponent card until AfterJoinnedRoom shows them.
		OwnUserObj.ResetUI(true);
		OtherUserObj.ResetUI(false);

		CancelButton.gameObject.SetActive(true);
		StatusLabel.text = string.Empty;
		JellygoButton.gameObject.SetActive(true);
	}

	public void LaunchPanel(bool isLaunch)
	{
		// Calls that repeat the current state are ignored, so the tweens and the popup-list push
		// happen once per open or close.
		if(mIsLaunching.Equals(isLaunch)){return;}
		mIsLaunching = isLaunch;

		if(isLaunch)
		{
			gameObject.SetActive(true);
			BackgroundSprite.gameObject.SetActive(true);

			// On a rematch the previous player info stays and only the status text changes.
			if(VSManager.Instance.IsRematchRequested == false)
			{
				ResetUI();
				OtherUserObj.ReadyOtherParticipant();
				ChangeStatusMsg(LocalizeModule.GetValue("SearchOtherMatch", "매치 상대 검색 중입니다. !!!"));
			}
			else
			{
				ChangeStatusMsg(LocalizeModule.GetValue("BeginMatch", "이제 곧 매치가 시작됩니다. !!!"));
			}

			float moveSec = 0.35f;
			// Starts at 30% size and tweens to full size with overshoot; its completion handler
			// then fills the own card and notifies VSManager.
			transform.localScale = Vector3.one * 0.3f;
			LeanTween.scale(gameObject, Vector3.one, moveSec).setEase(LeanTweenType.easeOutBack).setOnComplete(OnCompleteLaunchHandlerAtVSMatchUI);

			// Cancels any fade still running on the background so two tweens do not write its
			// alpha at once.
			LeanTween.cancel(BackgroundSprite.gameObject);
			LeanTween.value(BackgroundSprite.gameObject, t => {
				BackgroundSprite.alpha = t;
			}, BackgroundSprite.alpha, 0.8f, moveSec).setOnStart(()=>{
				BackgroundSprite.alpha = 0f;
				BackgroundSprite.gameObject.SetActive(true);
			});

			// Snaps the elastic object to its curves' values at time 0 so the animation starts
			// from its first frame rather than the last scale.
			ElasticScale.transform.localScale = new Vector3(ElasticScale.ScaleXCurve.Evaluate(0f), ElasticScale.ScaleYCurve.Evaluate(0f), 1f);
			ElasticScale.PlayButtonAni(0.55f, -1f, moveSec * 0.5f);
			CoinDisplay.UpdateCoinInfo(GlobalConfig.GetInstance().CoinCount, false, 0.3f);

			// Pairs with the PopList in CancelMatch, which must remove this same method as the
			// delegate.
			PopupListManager.GetInstance().PushList(ClosePopupPanelFromPopupListManager);

			// Stopping by name first keeps a single ExecCharacAni loop when the panel reopens; the
			// string form of StartCoroutine is what lets StopCoroutine(string) find it.
			StopCoroutine("ExecCharacAni");
			StartCoroutine("ExecCharacAni");
			JellygoButton.IsActiveBounce = true;
		}
		else
		{
			float moveSec = 0.3f;
			// mIsLaunching is already false here, so the completion handler takes its deactivate
			// branch.
			LeanTween.scale(gameObject, Vector3.zero, moveSec).setEase(LeanTweenType.easeOutExpo).setOnComplete(OnCompleteLaunchHandlerAtVSMatchUI);
			// The background is shared with the ready panel and is hidden only when that panel is
			// not open.
			if(VSManager.Instance.readyPanel.IsOpen == false)
			{
				BackgroundSprite.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Closes the panel, removes the back-key handler and then tells VSManager to cancel.
	/// </summary>
	void CancelMatch()
	{
		LaunchPanel(false);
		PopupListManager.GetInstance().PopList(ClosePopupPanelFromPopupListManager, false);
		VSManager.Instance.CancelMatch();
	}

	/// <summary>
	/// Only an exact zero delay sets the text at once. Any other value goes through a coroutine,
	/// and later calls do not cancel it, so a delayed message can overwrite text set after it was
	/// scheduled.
	/// </summary>
	public void ChangeStatusMsg(string statusString, float delaySec = 0f)
	{
		if(delaySec.Equals(0f))
		{
			StatusLabel.text = statusString;
		}
		else
		{
			StartCoroutine(ChangeStatusMsgDelay(statusString, delaySec));
		}
	}
	IEnumerator ChangeStatusMsgDelay(string statusString, float delaySec)
	{
		yield return new WaitForSeconds(delaySec);
		ChangeStatusMsg(statusString);
	}
	/// <summary>
	/// The return value tells PopupListManager whether the back key was handled. On a device, once
	/// a real-time room is connected, it returns false and nothing is cancelled.
	/// </summary>
	bool ClosePopupPanelFromPopupListManager(bool backKeyDown)
	{
		// Application.isEditor때문에 테스트가 불가능해짐 이를 고치기 위해 Application.isEditor까지 검사함 
		if(!Application.isEditor && GooglePlayGames.PlayGamesPlatform.Instance.RealTime.IsRoomConnected())
		{
			return false;
		}

		// Only a back-key press cancels; other calls just return true.
		if(backKeyDown)
		{
			CancelMatch();			
		}
		return true;
	}

	public void CreateQuickGame(bool isCreator)
	{
		ChangeStatusMsg(LocalizeModule.GetValue("SearchOtherMatch", "매치 상대 검색 중입니다. !!!"));
	}

	/// <summary>
	/// Runs once the room is joined and hides Cancel and JellyGo, so the panel no longer offers a
	/// way out.
	/// </summary>
	public void AfterJoinnedRoom()
	{
		CancelButton.gameObject.SetActive(false);
		JellygoButton.gameObject.SetActive(false);

		OtherUserObj.AfterJoinnedRoom();

		if(VSManager.Instance.CurrentMatchMode == VSManager.MatchMode.AutoMatch)
		{
			ChangeStatusMsg(LocalizeModule.GetValue("SuccessMatchOther", "매치 상대가 선정 되었습니다.(정보 로드 중) !!!"));
		}
		else
		{
			ChangeStatusMsg(LocalizeModule.GetValue("VSAcceptInvite", "초대 메시지를 받은 친구가 대결을 수락했습니다.(정보 로드 중) !!!"));
		}

		System.Net.Json.JsonObjectCollection jsonColl = new System.Net.Json.JsonObjectCollection ();
		// Values go as strings under "win" and "lose", the shape UpdateOtherWinloseInfo parses on
		// the receiving side.
		if(BlockManager.Instance.IsOnlineOwnerMode)
		{
			VSReadyUIUserObj ownUserObj = VSManager.Instance.readyPanel.UserInfoPanel;
			jsonColl.Add (new System.Net.Json.JsonStringValue ("win", ownUserObj.WinCount.ToString()));
			jsonColl.Add (new System.Net.Json.JsonStringValue ("lose", ownUserObj.LoseCount.ToString()));
			MultiplayModule.GetInstance().SendPacketToOther(40, MultiplayModule.GetInstance().ConvertToByte(jsonColl.ToString()));
		}
	}

	public void CreateInvitation()
	{
		ChangeStatusMsg(LocalizeModule.GetValue("SearchOtherMatch", "매치 상대 검색 중입니다. !!!"));
	}

	public void DeclineInvitation(string invitationId)
	{
		// CancelMatch starts the close tween first, so this status text is set on a panel that is
		// already shrinking.
		CancelMatch();
		ChangeStatusMsg(LocalizeModule.GetValue("VSDenyInvite", "초대 메시지를 받은 친구가 대결을 거부했습니다. !!!"));
	}

	public void UpdateOtherUserProfileURL(string profileURL)
	{
		OtherProfileUrl = profileURL;
		OtherUserObj.UpdateUserInfo(VSManager.Instance.OtherPlayerName, profileURL);
	}
	public void UpdateOtherWinloseInfo(System.Net.Json.JsonObjectCollection recvJsonColl)
	{
		// The values arrive as strings, and a non-numeric value makes Convert.ToInt32 throw
		// FormatException.
		int otherWin = System.Convert.ToInt32(recvJsonColl["win"].GetValue());
		int otherLose = System.Convert.ToInt32(recvJsonColl["lose"].GetValue());

		OtherUserObj.WinCount = otherWin;
		OtherUserObj.LoseCount = otherLose;
	}
	public void UpdateOwnWinLoseInfo(int win, int lose)
	{
		OwnUserObj.WinCount = win;
		OwnUserObj.LoseCount = lose;
	}
	public void ReadyFromVS(bool isOwn, bool isReady)
	{
		if(isOwn)
		{
			OwnUserObj.ReadyState(isReady);
		}
		else
		{
			OtherUserObj.ReadyState(isReady);
		}
	}

	public void GotoIntroPanel()
	{
		if(mIsLaunching)
		{
			LaunchPanel(false);
		}
	}

	public void StartMatchJellygo()
	{
		OtherUserObj.UpdateUserInfo(LocalizeModule.GetValue("JellyGo", "JellyGo"), "file://Images/VS/JellygoImg");
	}

	void AddEvent()
	{
		// Every registered button routes to the single OnClickBtnAtVSMatchUI handler, which
		// branches on the button passed in.
		GameObjectHelper.MakeEventDelegate(this, CancelButton, "OnClickBtnAtVSMatchUI", CancelButton.onClick);
		GameObjectHelper.MakeEventDelegate(this, IntroButton, "OnClickBtnAtVSMatchUI", IntroButton.onClick);
		GameObjectHelper.MakeEventDelegate(this, JellygoButton, "OnClickBtnAtVSMatchUI", JellygoButton.onClick);
		GameObjectHelper.MakeEventDelegate(this, CoinDisplay.button, "OnClickBtnAtVSMatchUI", CoinDisplay.button.onClick);

		// Refreshes the coin display whenever GlobalConfig raises the pay-coin event.
		GlobalConfig.GetInstance().AddEventListener(GlobalConfig.PayCoinEventName, gameObject, "OnCompletePayCoinHandlerAtMatchUI");
	}
	/// <summary>
	/// Shows Charac0, Charac1 and Charac2, each for 0.3–0.5 s. After Charac2 the counter becomes 3,
	/// wraps to 0, and an extra 0.6–1 s pause comes before Charac0 shows again.
	/// </summary>
	IEnumerator ExecCharacAni()
	{
		int charac = 0;
		while(true)
		{
			CharacSprite.spriteName = string.Format("Charac{0}", charac);
			yield return new WaitForSeconds(Random.Range(0.3f, 0.5f));
			charac++;
			if(charac > 2)
			{
				charac = 0;
				yield return new WaitForSeconds(Random.Range(0.6f, 1f));
			}
		}
	}
	void OnClickBtnAtVSMatchUI(UIButton clickedButton)
	{
		if(clickedButton == CancelButton)
		{
			CancelMatch();
		}
		else if(clickedButton == IntroButton)
		{
			IntroScript.Instance.HeartView.LaunchPanel(true, false);
		}
		else if(clickedButton == CoinDisplay.button)
		{
			MainPanelScript.Instance.GoldShop.LaunchPanel(true);
		}
		else if(clickedButton == JellygoButton)
		{
			JellygoButton.IsActiveBounce = false;
			JellyGoMode.GetInstance().StartMatchJellygo();
		}	
		else if(clickedButton == DebugConnectButton)
		{
			DebugConnectButton.IsActiveBounce = false;
			VSManager.Instance.AutoConnectASDebug();			
		}
		else
		{
			// Buttons not handled above return early, so they play no click sound.
			return;
		}
		////SOUND
		SoundCenter.GetInstance().PlaySound("Sounds/Common/NormalClickSnd", false, 1f);
	}
	/// <summary>
	/// Runs at the end of both the open and the close tween and branches on mIsLaunching, which
	/// LaunchPanel set before the tween started.
	/// </summary>
	void OnCompleteLaunchHandlerAtVSMatchUI()
	{
		if(mIsLaunching)
		{
			OwnUserObj.UpdateUserInfo(VSManager.Instance.UserDisplayName, VSManager.Instance.readyPanel.UserImageUrl);
			VSReadyUIUserObj myWinLoseInfo = VSManager.Instance.readyPanel.UserInfoPanel;
			UpdateOwnWinLoseInfo(myWinLoseInfo.WinCount, myWinLoseInfo.LoseCount);
			// VSManager is notified only after the own card and counts are filled.
			VSManager.Instance.CompleteVSMatchUI();

			JellygoButton.transform.GetComponent<GarronixElasticScale>().PlayButtonAni();
		}
		else
		{
			gameObject.SetActive(false);
			if(VSManager.Instance.readyPanel.IsOpen == false)
			{
				BackgroundSprite.gameObject.SetActive(false);
			}
		}
	}
	void OnCompletePayCoinHandlerAtMatchUI(GameEvent callObjThis)
	{
		CoinDisplay.UpdateCoinInfo(GlobalConfig.GetInstance().CoinCount, false, 0.3f);
	}
}
