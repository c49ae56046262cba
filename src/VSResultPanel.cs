using UnityEngine;
using System;
using System.Xml;
using System.Text;
using System.Net.Json;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;

public class VSResultPanel : MonoBehaviour
{
	/// <summary>
	/// Used for the leaderboard ReportScore call after an own win.
	/// </summary>
	private const string VsRankingLeaderboardId = "YOUR_VS_LEADERBOARD_ID";
	/// <summary>
	/// Packet keys passed to SendPacketToOther: 40 carries the JSON result, 50 is sent with no
	/// payload on exit or new match.
	/// </summary>
	private const int MatchResultPacketKey = 40;
	private const int ExitMatchPacketKey = 50;

	public VSResultPanelUser OwnUserPanel;
	public VSResultPanelUser OpponentUserPanel;
	public UILabel ResultTitleLabel;
	public UILabel VsLabel;
	public UILabel SpareLabel;
	public UILabel UnusedLabel;
	public UILabel StatusLabel;
	public UIButton ExitButton;
	public UIButton NewMatchButton;
	public UIButton RematchButton;
	public UIButton IntroButton;

	public GameObject PanelRoot;
	public UISprite FadeSprite;

	public CoinDispObj CoinDisplay;
	public GarronixElasticScale ElasticScale;

	private bool isAlreadyLaunched = false;
	private bool isFinished = false;
	/// <summary>
	/// Round wins in the current series, shown on each player card. They are not reset on reopen,
	/// only by AfterJoinnedRoom.
	/// </summary>
	private int myWinCount = 0, otherWinCount = 0;
	private RewardValues resultStruct;
	
	public bool IsOpen{
		get{
			return isAlreadyLaunched;
		}
	}

	private void Start(){
		LayoutManager.AdjustResizeUISprite(FadeSprite);
	}
	
	/// <summary>
	/// Runs once, on the first open. It reads reward settings from /Data/VS/RewardItem and binds
	/// button handlers. The config must hold a child named Win and at least one other child. Every
	/// non-Win child overwrites xacDraw, so the last one supplies the lose rewards.
	/// </summary>
	private void SetInit(){
		isFinished = true;
		
		XmlNodeList xnItem = PlayerSettings.GetInstance().ConfData.confXmlDoc.SelectSingleNode("/Data/VS/RewardItem").ChildNodes;
		XmlAttributeCollection xacWin = null, xacDraw = null;
		for (int i = 0, length = xnItem.Count; i < length; ++i){
			if (xnItem[i].Name == "Win"){
				xacWin = xnItem[i].Attributes;
			}else{
				xacDraw = xnItem[i].Attributes;
			}
		}
		
		resultStruct = new RewardValues();
		resultStruct.UpdateInfo(xacWin, xacDraw);
		
		ResultTitleLabel.text = LocalizeModule.GetValue("VSResult", "Result");
		VsLabel.text = LocalizeModule.GetValue("VS", "VS !");
		
		if (LocalizeModule.GetInstance().IsChineseSystem){
			Font f = LocalizeModule.GetInstance().DefaultFont;
			ResultTitleLabel.trueTypeFont = f;
			VsLabel.trueTypeFont = f;
			StatusLabel.trueTypeFont = f;
		}
		
		AddEvent();
	}
	
	public void LaunchPage(bool isOpen){
		// Repeated calls with the current state do nothing, so tweens and popup registration are
		// not doubled.
		if (isAlreadyLaunched == isOpen)	return;
		isAlreadyLaunched = isOpen;

		if (isAlreadyLaunched){
			gameObject.SetActive(true);
			if (!isFinished){
				SetInit();
			}
			EnableBtns(true);
			OwnUserPanel.ResetUI();
			OpponentUserPanel.ResetUI();
			
			// In the editor there is no realtime connection to query, so the rematch prompt is
			// always shown. On device, only the local player connected means the opponent left,
			// and rematch is disabled.
			if (!Application.isEditor){
				if (GooglePlayGames.PlayGamesPlatform.Instance.RealTime.GetConnectedParticipants().Count > 1){
					ChangeStatusMsg(LocalizeModule.GetValue("IsRematch", "재대결 여부를 결정하세요 !!!"));
				}else{
					ChangeStatusMsg(LocalizeModule.GetValue("GiveupRematch", "상대가 재대결을 포기했습니다 !!!"));
					RematchButton.isEnabled = false;
				}
			}else{
				ChangeStatusMsg(LocalizeModule.GetValue("IsRematch", "재대결 여부를 결정하세요 !!!"));
			}
			
			// Practice mode writes StatusLabel directly because ChangeStatusMsg ignores calls in
			// this mode. This keeps the practice-end text in place.
			if (JellyGoMode.IsStageActive){
				StatusLabel.text = LocalizeModule.GetValue("VSPracticeEnd", "젤리고와의 연습 게임이 종료되었습니다 !!!");
				RematchButton.isEnabled = false;
			}
			
			float scaleTime = 0.4f;
			// The panel grows from 0.3 to full size over 0.4s with an overshoot ease. Scoring runs
			// only on the completion callback, not at open time.
			PanelRoot.transform.localScale = Vector3.one * 0.3f;
			LeanTween.cancel (gameObject);
			LeanTween.scale(PanelRoot.gameObject, Vector3.one, scaleTime).setEase(LeanTweenType.easeOutBack).setOnComplete(OnCompleteLaunchPanelAtResultPanelVS);

			LeanTween.value(FadeSprite.gameObject, f => {
				FadeSprite.alpha = f;
			}, 0f, 0.7f, scaleTime).setOnStart(() => {
				FadeSprite.alpha = 0f;
			});
				
			// Sets the elastic object to its curve values at t=0 before starting, so the first
			// frame matches the animation's start.
			ElasticScale.transform.localScale = new Vector3(ElasticScale.ScaleXCurve.Evaluate(0f), ElasticScale.ScaleYCurve.Evaluate(0f), 1f);
			ElasticScale.PlayButtonAni(0.55f, -1f, scaleTime * 0.5f, 1, true, null);
			
			SoundCenter.GetInstance().PlaySound("Sounds/Common/ResultPanelStartSnd", false, 1f, 0f, 1f, null);
			SoundCenter.GetInstance().BGPauseSound(true, null);
			SoundCenter.GetInstance().BGPlaySound("Sounds/Common/ResultBGSnd", true, null, false, true, 1.5f, 1f, null);
			CoinDisplay.UpdateCoinInfo (GlobalConfig.GetInstance().CoinCount, false, 0.3f, 0f);
			
			// Registers the close callback with the popup list. ReadyRematch, StartRematch and the
			// exit actions later pop it to close this panel.
			PopupListManager.GetInstance().PushList(ClosePopupPanelFromPopupListManager);
		}else{
			float scaleTime = 0.3f;
			// Closing shrinks to zero and reuses the same completion callback. Because
			// isAlreadyLaunched is now false, that callback deactivates the object instead of
			// scoring.
			LeanTween.scale(PanelRoot.gameObject, Vector3.zero, scaleTime).setEase(LeanTweenType.easeOutExpo).setOnComplete(OnCompleteLaunchPanelAtResultPanelVS);

			LeanTween.value(FadeSprite.gameObject, f => {
				FadeSprite.alpha = f;
			}, 0.7f, 0f, scaleTime).setOnStart(() => {
				FadeSprite.alpha = 0.7f;
			});
			
			SoundCenter.GetInstance().BGStopSound(null);
		}
	}
	
	/// <summary>
	/// Compares the top panel scores, and a tie counts as an own win: 1200 vs 1200 gives the local
	/// player the win. Heart and gold rewards are fixed config values. Jelly is the score-panel
	/// total times the ratio, so 30 jewels with ratio 2 shows 60. Only the own card's heart and
	/// gold are actually granted.
	/// </summary>
	private void CalcMatchResult(){
		VSManager vsMgr = VSManager.Instance;
		VSUITopPanel vsUTP = vsMgr.topPanel;
		int HeimHealth = vsUTP.OwnUserUI.Score;
		int ExitHealth = vsUTP.OtherUserUI.Score;
		
		if(HeimHealth >= vsUTP.OtherUserUI.Score){
			myWinCount++;
			vsMgr.readyPanel.UserInfoPanel.WinCount += 1;
			vsMgr.matchPanel.OtherUserObj.LoseCount += 1;
			OwnUserPanel.UpdateUserInfo((Texture2D)vsMgr.matchPanel.OwnUserObj.ProfileImage.mainTexture, true, myWinCount, HeimHealth, resultStruct.WinHeart, resultStruct.WinGold, UITopPanel.TotalJewels * resultStruct.WinJellyRatio);
			OpponentUserPanel.UpdateUserInfo((Texture2D)vsMgr.matchPanel.OtherUserObj.ProfileImage.mainTexture, false, otherWinCount, ExitHealth, resultStruct.LoseHeart, resultStruct.LoseGold, vsUTP.OtherBonus * resultStruct.LoseJellyRatio);
			// Only wins are reported, using the cumulative win count from the ready panel rather
			// than the series count.
			VSManager.Instance.Authenticdate(delegate(bool resultAuthenticdate){ 
				if (resultAuthenticdate){
					int ownWin = vsMgr.readyPanel.UserInfoPanel.WinCount;
					PlayGamesPlatform.Instance.ReportScore(ownWin, VsRankingLeaderboardId, delegate(bool b_success){
						Debug.Log("ReportScore  b_success :" + b_success + "  i_ownWin :" + ownWin);
					});
				}
			});
		}else{
			otherWinCount++;
			vsMgr.matchPanel.OwnUserObj.LoseCount += 1;
			vsMgr.readyPanel.UserInfoPanel.LoseCount += 1;
			vsMgr.matchPanel.OtherUserObj.WinCount += 1;
			OwnUserPanel.UpdateUserInfo((Texture2D)vsMgr.matchPanel.OwnUserObj.ProfileImage.mainTexture, false, myWinCount, HeimHealth, resultStruct.LoseHeart, resultStruct.LoseGold, UITopPanel.TotalJewels * resultStruct.LoseJellyRatio);
			OpponentUserPanel.UpdateUserInfo((Texture2D)vsMgr.matchPanel.OtherUserObj.ProfileImage.mainTexture, true, otherWinCount, ExitHealth, resultStruct.WinHeart, resultStruct.WinGold, vsUTP.OtherBonus * resultStruct.WinJellyRatio);
		}

		if (OwnUserPanel.HeartReward > 0){
			IntroScript.Instance.HeartView.RewardHeart(OwnUserPanel.HeartReward);
		}
		
		if (OwnUserPanel.GoldReward > 0){
			GlobalConfig.GetInstance().RewardCoin(OwnUserPanel.GoldReward, false);
		}
	}
	
	private void CancelRematch(){
		OnClickBtnHandler (ExitButton);
	}

	/// <summary>
	/// A forced close behaves exactly like pressing Exit: it notifies the peer, leaves the room and
	/// shows the ad. Otherwise it only plays the close animation. It reports true in both cases.
	/// </summary>
	private bool ClosePopupPanelFromPopupListManager(bool isForced){
		if (isForced){
			OnClickBtnHandler(ExitButton);
		}else{
			LaunchPage(false);
		}
		
		return true;
	}

	//----------
	public void AfterJoinnedRoom(){
		// Starts a fresh series count for a new room.
		myWinCount = otherWinCount = 0;
	}
	
	/// <summary>
	/// The opponent left, so rematch is blocked. Exit and new match are re-enabled in case
	/// ReadyOwnRematch had disabled them.
	/// </summary>
	public void OtherDefaultGame(){
		ChangeStatusMsg(LocalizeModule.GetValue("GiveupRematch", "상대가 재대결을 포기했습니다 !!!"));
		RematchButton.isEnabled = false;
		NewMatchButton.isEnabled = ExitButton.isEnabled = true;
	}
	
	public void OtherRequestRematch(){
		ChangeStatusMsg(LocalizeModule.GetValue("ReceiveRematch", "상대가 재대결을 신청해 왔습니다 !!!"));
	}
	
	public void ReadyOwnRematch(){
		// Ignored while the panel is closed.
		if (!isAlreadyLaunched)	return;
		
		EnableBtns(false);
		// Puts both buttons back to full scale after their elastic animation is stopped mid-way.
		NewMatchButton.transform.localScale = RematchButton.transform.localScale = Vector3.one;
	}
	
	public void OtherReadyRematch(){
		ChangeStatusMsg(LocalizeModule.GetValue("BeginRematch", "이제 곧 재대결이 시작됩니다. !!!"));
	}
	
	public void ReadyRematch(){
		// Closes the panel at once. StartRematch closes it after the given delay.
		PopupListManager.GetInstance().PopList(ClosePopupPanelFromPopupListManager, false);
	}

	public void StartRematch(float delayToReLaunchTime){
		ChangeStatusMsg(LocalizeModule.GetValue("BeginRematch", "이제 곧 재대결이 시작됩니다. !!!"));
		PopupListManager.GetInstance().DelayPopList(ClosePopupPanelFromPopupListManager, delayToReLaunchTime);
	}

	public void ChangeStatusMsg(string statusMsg){
		// In practice mode all status updates are dropped.
		if(JellyGoMode.IsStageActive){
			return;
		}
		StatusLabel.text = statusMsg;
	}

	//-- EventHandler ----------
	private void AddEvent(){
		// Handlers are bound by the method name string. Renaming OnClickBtnHandler breaks every
		// button, including the coin display.
		GameObjectHelper.MakeEventDelegate(this, ExitButton, "OnClickBtnHandler", ExitButton.onClick);
		GameObjectHelper.MakeEventDelegate(this, NewMatchButton, "OnClickBtnHandler", NewMatchButton.onClick);
		GameObjectHelper.MakeEventDelegate(this, RematchButton, "OnClickBtnHandler", RematchButton.onClick);
		GameObjectHelper.MakeEventDelegate(this, IntroButton, "OnClickBtnHandler", IntroButton.onClick);
		
		GameObjectHelper.MakeEventDelegate(this, CoinDisplay.button, "OnClickBtnHandler", CoinDisplay.button.onClick);

		// Bound by name as well. It refreshes the coin display whenever coins are paid.
		GlobalConfig.GetInstance().AddEventListener(GlobalConfig.PayCoinEventName, gameObject, "OnCompletePayCoinHandlerAtVSResultUI", 0, false);
	}
	
	private void EnableBtns(bool isEnable){
		NewMatchButton.isEnabled = ExitButton.isEnabled = RematchButton.isEnabled = isEnable;

		if (!isEnable){
			// Disabling also stops the NewMatch and Rematch elastic animations. Enabling does not
			// restart them; the launch completion callback does.
			NewMatchButton.GetComponent<Transform>().GetComponent<GarronixElasticScale>().StopButtonAni();
			RematchButton.GetComponent<Transform>().GetComponent<GarronixElasticScale>().StopButtonAni();
		}	
	}

	private void OnCompleteLaunchPanelAtResultPanelVS(){
		if (isAlreadyLaunched){
			StopAllCoroutines();
			
			VSManager vsMgr = VSManager.Instance;
			
			CalcMatchResult ();
			
			NewMatchButton.GetComponent<Transform>().GetComponent<GarronixElasticScale>().PlayButtonAni(-1f, -1f, 0f, -1, true, null);
			// Rematch pulses only if LaunchPage left it enabled, that is, the opponent is still
			// connected and this is not practice mode.
			if (RematchButton.isEnabled)
				RematchButton.GetComponent<Transform>().GetComponent<GarronixElasticScale>().PlayButtonAni(-1f, -1f, 0.5f, -1, true, null);
			
			// Both values are read after CalcMatchResult has updated them. They are captured
			// before the async authentication so the callback saves these exact numbers. The lose
			// value is taken from the match panel's own user object.
			int heimWin = vsMgr.readyPanel.UserInfoPanel.WinCount;
			int myWin = vsMgr.matchPanel.OwnUserObj.LoseCount;
			VSManager.Instance.Authenticdate(delegate(bool resultAuthenticdate){ 
				if (resultAuthenticdate){
					JsonObjectCollection jsonObjectCollection = new JsonObjectCollection();
					JsonStringValue setHeimWin = new JsonStringValue("win", heimWin.ToString());
					jsonObjectCollection.Add(setHeimWin);
					JsonStringValue setMyWin = new JsonStringValue("lose", myWin.ToString());
					jsonObjectCollection.Add(setMyWin);

					CloudSave.SaveToCloude(PlayGamesPlatform.Instance.GetUserId(), Encoding.UTF8.GetBytes(jsonObjectCollection.ToString()));
				}
			});
			
			// for send recent match Information to enemy
			if (BlockManager.Instance.IsOnlineOwnerMode){
				JsonObjectCollection jsonObjectCollection = new JsonObjectCollection();
				jsonObjectCollection.Add(new JsonStringValue("win", heimWin.ToString()));
				jsonObjectCollection.Add(new JsonStringValue("lose", myWin.ToString()));
				MultiplayModule.GetInstance().SendPacketToOther(MatchResultPacketKey, MultiplayModule.GetInstance().ConvertToByte(jsonObjectCollection.ToString()));
			}
		}else{
			gameObject.SetActive(false);
		}
	}
	
	public void OnClickBtnHandler(UIWidgetContainer target){
		if (target == NewMatchButton || target == ExitButton){
			// Sent before leaving the room, while the peer is still reachable.
			if (BlockManager.Instance.IsOnlineOwnerMode){
				MultiplayModule.GetInstance().SendPacketToOther(ExitMatchPacketKey, null);
			}
			
			if (!Application.isEditor){
				if (GooglePlayGames.PlayGamesPlatform.Instance.RealTime.IsRoomConnected()){
					GooglePlayGames.PlayGamesPlatform.Instance.RealTime.LeaveRoom();
				}
			}
			
			// The next step runs only after the full-screen banner is hidden. NewMatch requests
			// another opponent, Exit returns to the intro panel, and both then close this panel.
			Action doAfterExitAdFunc = null;
			if (target == NewMatchButton){
				doAfterExitAdFunc = delegate() {
					VSManager.Instance.RequestOtherMatch();
					PopupListManager.GetInstance().PopList(ClosePopupPanelFromPopupListManager, false);
				};
			}else{
				doAfterExitAdFunc = delegate() {
					MainPanelScript.Instance.GotoIntroPanel();
					PopupListManager.GetInstance().PopList(ClosePopupPanelFromPopupListManager, false);
				};
			}
			// The pressed button is disabled only when the banner call returns true.
			if (ADManager.GetInstance().SetVisibleFullBanner(false, doAfterExitAdFunc)){
				((UIButton)target).isEnabled = false;
			}
		}else if (target == RematchButton){
			ChangeStatusMsg(LocalizeModule.GetValue("RequestRematch", "상대에게 재대결을 신청했습니다. !!!"));
			VSManager.Instance.RequestRematch();
			RematchButton.isEnabled = false;
		}else if (target == CoinDisplay.button){
			MainPanelScript.Instance.GoldShop.LaunchPanel(true);
		}else if (target == IntroButton){
			IntroScript.Instance.HeartView.LaunchPanel(true, false);
		}
		
		// The click sound plays for every target, including ones with no branch.
		SoundCenter.GetInstance().PlaySound("Sounds/Common/NormalClickSnd", false, 1f, 0f, 1f, null);
	}
	
	private void OnCompletePayCoinHandlerAtVSResultUI(GameEvent eventArgs){
		CoinDisplay.UpdateCoinInfo (GlobalConfig.GetInstance().CoinCount, false, 0.3f, 0f);
	}
	
	/// <summary>
	/// Leaving the buy-item screen is treated as declining a rematch.
	/// </summary>
	private void OnExitBuyItemHandlerAtVSResultPanel(GameEvent eventArgs){
		CancelRematch();
	}
	
	private void OnCompleteLaunchShowBuyitemPanel(GameEvent eventArgs){
	}

	/// <summary>
	/// Win and lose reward amounts parsed once from config attributes. Convert.ToInt32 throws if an
	/// attribute is missing a number.
	/// </summary>
	private class RewardValues
	{
		public int WinHeart;
		public int WinGold;
		public int WinJellyRatio;
		public int LoseHeart;
		public int LoseGold;
		public int LoseJellyRatio;

		/// <summary>
		/// The second collection is whichever non-Win child was read last, and the Lose fields come
		/// from it.
		/// </summary>
		public void UpdateInfo(XmlAttributeCollection xacWin, XmlAttributeCollection xacLose){
			WinHeart = Convert.ToInt32(xacWin["heart"].Value);
			WinGold = Convert.ToInt32(xacWin["gold"].Value);
			WinJellyRatio = Convert.ToInt32(xacWin["jelatineRatio"].Value);
			LoseHeart = Convert.ToInt32(xacLose["heart"].Value);
			LoseGold = Convert.ToInt32(xacLose["gold"].Value);
			LoseJellyRatio = Convert.ToInt32(xacLose["jelatineRatio"].Value);
		}
	}
}
