/*
 * Manages the player's heart count. It reads the starting count, maximum, refill interval and two
 * coin prices from the config XML, and saves the count and the charge start time to a binary file.
 * A coroutine adds hearts over time, and a popup lets the player spend coins on one heart or a
 * full refill. SetInit must run first, because it creates haveHeartInfo and starts the coroutine,
 * and most members use that object. Every count change goes through IncreaseHeartCnt or
 * DecreaseHeartCnt, which clamp the count, save it and dispatch ChangeHeartEvent.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Xml;
using System;

public class HeartPanel : EventDispatcher {
	public GameObject HeartRoot;
	public GameObject PanelObject;
	public UISprite BackgroundSprite;

	public CoinDispObj CoinDisplay;
	public HeartDispObj HeartDisplay;
	public GarronixElasticScale PopupElasticScale;
	
	public UILabel HeartShopLabel, DescriptionLabel;
	public UILabel RequestFriendLabel;
	public UIButton CloseButton, FriendRequestButton;
	public UIButton BuyOneHeartButton, BuyFullHeartButton;
	
	public GarronixButtonScale CoinButtonScale;
	public UISprite FlyingHeartIcon;

    public static string ChangeHeartEvent = "s_changeHeartEvent";
    public static string LaunchHeartPanelEvent = "s_launchHeartPanelEvent";

	/// <summary>
	/// Records which purchase is in flight between ChargeHeart and OnCompleteDecreaseCoinHandler,
	/// so the completion callback knows how many hearts to grant.
	/// </summary>
	private enum ChargeType {
		None = 0,
		SingleHeart,
		FullHeart,
	}
	[System.Serializable]
	class HaveHeartInfo {
		public int i_haveHeartCnt = 0;
		public System.DateTime date_chargeStartTime;

		public HaveHeartInfo(int i_haveHeartCnt,System.DateTime date_chargeStartTime) {
			this.i_haveHeartCnt = i_haveHeartCnt;
			this.date_chargeStartTime = date_chargeStartTime;
		}
		/// <summary>
		/// Subtracts the elapsed seconds from the interval read through
		/// IntroScript.Instance.HeartView. For example, an interval of 600 with 250 s elapsed gives
		/// 350 s. The result goes negative if the start time has not yet been advanced past a full
		/// interval.
		/// </summary>
		public TimeSpan GetChargeRemainTime() {
			long remainSeconds = IntroScript.Instance.HeartView.ChargeIntervalSeconds - Convert.ToInt64((DateTime.Now - date_chargeStartTime).TotalSeconds);
			return TimeSpan.FromSeconds(remainSeconds);
		}

		public override string ToString() {
			return string.Format("HaveHeartInfo i_haveHeartCnt :{0} date_chargeStartTime:{1}",i_haveHeartCnt,date_chargeStartTime);
		}
	}

	/// <summary>
	/// Only the first showing delays the scale-in tween by 0.1 s.
	/// </summary>
	bool isInit = true;
	bool isPanelVisible = false;
	/// <summary>
	/// Makes SetInit a one-time call; repeat calls return at once.
	/// </summary>
	bool isSettingInit = false;
	public int ChargeIntervalSeconds { get { return needChargeTime; } }

	int initHeartCnt = 0;
	int maxHeartCnt = 0;
	int needChargeTime = 0;
	/// <summary>
	/// Slot 0 holds the one-heart price and slot 1 the full-refill price; both are filled from the
	/// XML child nodes.
	/// </summary>
	int[] iArrNeedGold;
	
	ChargeType chargeHeart = ChargeType.None;

	Transform buyHeartTransTarget;
	GarronixButtonScale buyHeartBtnScale;
	/// <summary>
	/// True while a paid purchase animates; it blocks button clicks and popup closing until the
	/// flying heart lands.
	/// </summary>
	bool isProcessing = false;

	string haveHeartFilePath;
	HaveHeartInfo haveHeartInfo;

	public void SetInit() {
		
		if(isSettingInit) {
			return;
		}
		isSettingInit = true;

		try {
			FlyingHeartIcon.gameObject.SetActive(false);

			XmlElement heartPanelNode = PlayerSettings.GetInstance().ConfData.confXmlDoc.SelectSingleNode("/Data/HeartPanel") as XmlElement;
			XmlAttributeCollection heartPanelAttrColl = heartPanelNode.Attributes;
			initHeartCnt = Convert.ToInt32(heartPanelAttrColl["initHeartCnt"].Value);

			iArrNeedGold = new int[2];
			XmlNodeList childNodeList = heartPanelNode.ChildNodes;
			UIButton buyHeartBtn = null;
			// Each child of the HeartPanel node is a price entry. Type "one" fills slot 0 and
			// BuyOneHeartButton, and any other type fills slot 1 and BuyFullHeartButton; a later
			// entry of the same kind overwrites an earlier one. The inner text and the needGold
			// value become the button's two labels.
			for(int i = 0; i < childNodeList.Count; i++) {
				XmlAttributeCollection xmlAttrColl = childNodeList[i].Attributes;
				if(xmlAttrColl["type"].Value == "one") {
					buyHeartBtn = BuyOneHeartButton;
					iArrNeedGold[0] = Convert.ToInt32(xmlAttrColl["needGold"].Value);
				} else {
					buyHeartBtn = BuyFullHeartButton;
					iArrNeedGold[1] = Convert.ToInt32(xmlAttrColl["needGold"].Value);
				}
				buyHeartBtn.transform.Find("label").GetComponent<UILabel>().text = childNodeList[i].InnerText;
				buyHeartBtn.transform.Find("ItemCoinInfo/Label").GetComponent<UILabel>().text = xmlAttrColl["needGold"].Value;
			}
			
			maxHeartCnt = Convert.ToInt32(heartPanelAttrColl["maxHeartCnt"].Value);
			needChargeTime = Convert.ToInt32(heartPanelAttrColl["needChargeTime"].Value);
			
			Font font = LocalizeModule.GetInstance().DefaultFont;
			if(LocalizeModule.GetInstance().IsChineseSystem) {
				DescriptionLabel.text = string.Empty;
			} else {
				DescriptionLabel.text = LocalizeModule.GetValue("HeartPanelDesc","부족한 하트를 보유골드로 구매하거나\n페이스북 친구에게 요청하세요.");	
			}
			DescriptionLabel.trueTypeFont = font;
			
			RequestFriendLabel.text = LocalizeModule.GetValue("RequestFriendHeart","친구에게 요청하기");
			RequestFriendLabel.trueTypeFont = font;
			
			LayoutManager.AdjustResizeUISprite(BackgroundSprite);
			
			// Must run after initHeartCnt is read, which it uses as a fallback, and before the
			// coroutine starts, because the coroutine reads haveHeartInfo at once.
			LoadHaveHeartInfo();
			
			// Stops any running refill loop so that only one ChkChargeRemainTime loop runs on this
			// component.
			StopAllCoroutines();
			StartCoroutine(ChkChargeRemainTime());
			
			LocalizeModule staticVar = LocalizeModule.GetInstance();
			HeartShopLabel.text = LocalizeModule.GetValue("HeartShop","HeartShop");
			
			UILabel buyHeartMaxLabel = BuyFullHeartButton.transform.Find("label").GetComponent<UILabel>();
			// Replaces the label that the loop above set from the XML text for the full-refill
			// button.
			buyHeartMaxLabel.text = LocalizeModule.GetValue("Max","Max");
			if(LocalizeModule.GetInstance().IsChineseSystem) {
				Font font1 = staticVar.DefaultFont;
				RequestFriendLabel.trueTypeFont = font1;
				buyHeartMaxLabel.trueTypeFont = font1;
				HeartShopLabel.trueTypeFont = font1;
			}
		} catch (System.Exception e) {
			MessageBox.GetInstance().ShowMessage(string.Format("HeartPanel>SetInit Exception :{0} sf:{1}",e.Message,e.StackTrace));
            
		}

		AddEvent();
	}

	/// <summary>
	/// Returns false and does nothing when the requested visibility equals the current one.
	/// Otherwise it toggles the panel and dispatches LaunchHeartPanelEvent both on show and on
	/// hide. Showing refreshes coins and button sprites, clears isProcessing, scales the panel up
	/// from zero and registers the close callback with PopupListManager.
	/// </summary>
	public bool LaunchPanel(bool isShown, bool isForce = false) {

		if(isPanelVisible.Equals(isShown)) {
			return false;
		}
		
		isPanelVisible = isShown;
		
		BackgroundSprite.gameObject.SetActive(isPanelVisible);
		if(isPanelVisible) {
			PanelObject.SetActive(true);
			isProcessing = false;
			
			int remainCoin = GlobalConfig.GetInstance().CoinCount;
			CoinDisplay.UpdateCoinInfo(remainCoin,false,0.3f);
			
			UpdateBuyHeartBtnState(remainCoin);

			BuyOneHeartButton.GetComponent<GarronixButtonScale>().OnHoverForce(true,1.3f,0.08f,0.6f,0.25f);
			BuyFullHeartButton.GetComponent<GarronixButtonScale>().OnHoverForce(true,1.3f,0.16f,0.6f,0.25f);

			PanelObject.transform.localScale = Vector3.zero;
			float scaleTime = 0.4f;
			LeanTween.scale(PanelObject,Vector3.one,scaleTime)
				.setDelay(isInit ? 0.1f : 0f)
					.setEase(LeanTweenType.easeOutBack)
						.setOnComplete(OnCompleteLaunchHandlerAtHeartPanel);
			// Starts the popup at the curve's value for time 0 so the elastic animation does not
			// jump on its first frame.
			PopupElasticScale.transform.localScale = new Vector3(PopupElasticScale.ScaleXCurve.Evaluate(0f),PopupElasticScale.ScaleYCurve.Evaluate(0f),1f);
			PopupElasticScale.PlayButtonAni(0.55f,-1f,scaleTime * 0.5f,1);
			
			PopupListManager.GetInstance().PushList(ClosePopupPanelFromPopupListManager);
			
			isInit = false;
		} else {
			// Hiding skips the tween; the completion handler cancels tweens and deactivates the
			// panel immediately.
			OnCompleteLaunchHandlerAtHeartPanel();
		}
		DispatchEvent(new GameEvent(LaunchHeartPanelEvent));
		return true;
	}

	/// <summary>
	/// Once per second, while below the maximum, it grants floor(elapsed / needChargeTime) hearts
	/// and resets the start time to now. With 300 s and 700 elapsed, it grants 2 hearts and drops
	/// the leftover 100 s. At the maximum the start time stays where it is; DecreaseHeartCnt
	/// restarts it.
	/// </summary>
	IEnumerator ChkChargeRemainTime() {
		while(true) {
			if(haveHeartInfo.i_haveHeartCnt < maxHeartCnt) {
				long elapsedSeconds = Convert.ToInt64((DateTime.Now - haveHeartInfo.date_chargeStartTime).TotalSeconds);
				
				if(elapsedSeconds >= needChargeTime) {
					haveHeartInfo.date_chargeStartTime = DateTime.Now;
					ChargeHeartFromElapseTime(Mathf.FloorToInt(elapsedSeconds / needChargeTime));
				}
			}
			yield return new WaitForSeconds(1f);
		}
	}
	/// <summary>
	/// If the price exceeds the balance, it offers a dialog whose first button opens the gold shop.
	/// At the maximum count it refuses. Otherwise it pays at once and starts the coin and heart
	/// animations; the hearts themselves are granted only when the heart animation completes. The
	/// purchase type is chosen by comparing against the slot 0 price, so equal prices always count
	/// as a single heart.
	/// </summary>
	void ChargeHeart(int needCoin) {
		int remainCoin = GlobalConfig.GetInstance().CoinCount;
		
		if(needCoin > remainCoin) {
			MessageBox.GetInstance().ShowMessage(LocalizeModule.GetValue("NotEnoughCoin","보유 코인이 부족 합니다 !\n코인을 구매 하시겠습니까?")
			                                     ,new string[]{LocalizeModule.GetValue("YES","예"),LocalizeModule.GetValue("NO","아니오")}
			                                     ,new System.Action<object>[]{(arg)=>{ OnClickBtnHandlerAtHeartPanel(CoinDisplay.button); }});
		} else {
            if(haveHeartInfo.i_haveHeartCnt >= maxHeartCnt) {
                MessageBox.GetInstance().ShowMessage(LocalizeModule.GetValue("NotChargeHeart","하트를 더 이상 충전할 수 없어요."), new string[] {LocalizeModule.GetValue("OK", "확인")});
                return;
            }
            isProcessing = true;
			
			GlobalConfig.GetInstance().PayCoin(needCoin);
			
			int coinEffectCnt;
			if(needCoin == iArrNeedGold[0]) {
				chargeHeart = ChargeType.SingleHeart;
				coinEffectCnt = 15;
				buyHeartTransTarget = BuyOneHeartButton.transform;
			} else {
				chargeHeart = ChargeType.FullHeart;
				coinEffectCnt = 20;
				buyHeartTransTarget = BuyFullHeartButton.transform;
			}
			
			buyHeartBtnScale = buyHeartTransTarget.GetComponent<GarronixButtonScale>();
			
			// Takes the buy button's position in this panel's local space, pushes it 100 units
			// along -z, and converts it back to world space as the coin target.
			Vector3 hitEffectTargetInWorld = transform.TransformPoint(transform.InverseTransformPoint(buyHeartTransTarget.position) + (Vector3.back * 100));
			float delay = 1.5f;
			DispCoinEffect.FlyCoin(coinEffectCnt,CoinDisplay.transform,CoinDisplay.GetCoinIconPos(),hitEffectTargetInWorld,delay,ApplyDecreaseCoin2,null,OnStartChargeCoinCallback);
			
			FlyingHeartIcon.gameObject.SetActive(true);
			
			float moveDelay = 1.5f;
			FlyingHeartIcon.transform.localScale = Vector3.zero;
			FlyingHeartIcon.transform.GetComponent<GarronixElasticScale>().PlayButtonAni(moveDelay,-1f,0.5f);
			// The heart flies from the bought button to the coin button. Its start callback plays
			// a sound, and its completion callback grants the hearts and clears isProcessing.
			FlyingHeartIcon.transform.GetComponent<GarronixElasticMove>()
				.PlayAni(FlyingHeartIcon.transform.parent.InverseTransformPoint(buyHeartTransTarget.position)
				         ,FlyingHeartIcon.transform.parent.InverseTransformPoint(CoinButtonScale.transform.position),null,OnCompleteDecreaseCoinHandler,OnStartDecreaseCoinHandler,moveDelay,0.5f);
			
			SoundCenter.GetInstance().PlaySound("Sounds/Common/DropCoinSnd",false);
		}
	}
	void ChargeHeartFromElapseTime(int chargeCnt) {
		IncreaseHeartCnt(chargeCnt);
	}
	
	/// <summary>
	/// Clamps the count to the maximum. For example, with a maximum of 5, adding 5 to a count of 3
	/// yields 5.
	/// </summary>
	void IncreaseHeartCnt(int cnt) {
		haveHeartInfo.i_haveHeartCnt = Mathf.Min(maxHeartCnt,haveHeartInfo.i_haveHeartCnt + cnt);
		
		SaveHaveHeartInfo();
		DispatchEvent(new ChargeEventData(ChangeHeartEvent,haveHeartInfo.i_haveHeartCnt,maxHeartCnt,haveHeartInfo.date_chargeStartTime));
	}
	
	/// <summary>
	/// Floors the count at 0. When the count drops from the maximum to maximum-1, it restarts the
	/// timer so the refill interval counts from this use and not from a stale start time.
	/// </summary>
	public void DecreaseHeartCnt() {
		haveHeartInfo.i_haveHeartCnt = Mathf.Max(0,haveHeartInfo.i_haveHeartCnt - 1);
		if(haveHeartInfo.i_haveHeartCnt == maxHeartCnt - 1) {
			haveHeartInfo.date_chargeStartTime = DateTime.Now;
		}
		
		SaveHaveHeartInfo();
		DispatchEvent(new ChargeEventData(ChangeHeartEvent,haveHeartInfo.i_haveHeartCnt,maxHeartCnt,haveHeartInfo.date_chargeStartTime));
	}

	/// <summary>
	/// Close callback used by PopupListManager. During a purchase it plays a warning sound and
	/// returns false, leaving the panel open.
	/// </summary>
	bool ClosePopupPanelFromPopupListManager(bool isCancel = true) {
		if(isProcessing) {
			SoundCenter.GetInstance().PlaySound("Sounds/Common/WaringSnd",false);
			return false;
		}

		LaunchPanel(false);
		
		return true;
	}
	
	/// <summary>
	/// Returns the current time when nothing is loaded yet, so calls made before SetInit still get
	/// a value.
	/// </summary>
	public DateTime GetChargeHeartStartTime() {
		if(haveHeartInfo == null) {
			return DateTime.Now;
		}
		return haveHeartInfo.date_chargeStartTime;
	}
	
	public int GetCurrentHeartCnt() {
		return haveHeartInfo.i_haveHeartCnt;
	}
	
	public bool IsChargeMaxHeart() {
		return haveHeartInfo.i_haveHeartCnt >= maxHeartCnt;
	}
	
	public int GetHaveHeartCnt() {
		return haveHeartInfo.i_haveHeartCnt;
	}

	public void RewardHeart(int rewardCnt) {
		IncreaseHeartCnt(rewardCnt);
	}
	
	public void IncreseHeartSinceCancelVSPanel() {
		IncreaseHeartCnt(1);
	}
	
	public bool IsEnoughHeart(System.Action<object>[] onCompleteCallback = null,System.Func<bool,bool> closeCallback = null,bool priorityToPushPopupList = false) {
		// Reads the count through IntroScript.Instance.HeartView, not through this instance. On
		// zero hearts it shows a Charge/Cancel dialog and passes the callbacks through.
		bool retval = IntroScript.Instance.HeartView.GetHaveHeartCnt() > 0;

		if(!retval) {
			MessageBox.GetInstance().ShowMessage(LocalizeModule.GetValue("NeedHeart","하트가 부족하여 플레이 할 수 없습니다\n하트를 충전해 주세요.!")
			                                     ,new string[]{LocalizeModule.GetValue("Charge","충전"),LocalizeModule.GetValue("Cancel","취소")},onCompleteCallback,null,0f,false,null,true,closeCallback);
		}

		return retval;
	}
	
	/// <summary>
	/// The file lives under persistentDataPath. Its layout is an Int32 count followed by an Int64
	/// from DateTime.ToBinary. A missing or unreadable file is replaced by initHeartCnt and the
	/// current time.
	/// </summary>
	void LoadHaveHeartInfo() {
		haveHeartFilePath = string.Format("{0}{1}{2}",Application.persistentDataPath,Path.DirectorySeparatorChar,GARRONIX.FileHelper.StripFileName(GlobalConfig.GetInstance().GetEncryptFileNameString("haveHeartInfo")));
		
		if(File.Exists(haveHeartFilePath)) {
			try {
				using(FileStream stream = new FileStream(haveHeartFilePath,FileMode.Open)) {
					BinaryReader reader = new BinaryReader(stream);
					int heartCnt = reader.ReadInt32();
					DateTime chargeStartTime = DateTime.FromBinary(reader.ReadInt64());
					haveHeartInfo = new HaveHeartInfo(heartCnt,chargeStartTime);
				}
			} catch(System.Exception e) {
				MessageBox.GetInstance().ShowMessage(string.Format("HeartPanel>LoadHaveHeartInfo Exception :{0} sf:{1}",e.Message,e.StackTrace));
				haveHeartInfo = new HaveHeartInfo(initHeartCnt,DateTime.Now);
				SaveHaveHeartInfo();
			}
		} else {
			haveHeartInfo = new HaveHeartInfo(initHeartCnt,DateTime.Now);
			
			SaveHaveHeartInfo();
		}
	}
	
	/// <summary>
	/// FileMode.Create overwrites the whole file on each save. Write errors are only shown in a
	/// message box, so the in-memory count stays as it is.
	/// </summary>
	void SaveHaveHeartInfo() {
		try {
			using(FileStream stream = new FileStream(haveHeartFilePath,FileMode.Create)) {
				BinaryWriter writer = new BinaryWriter(stream);
				writer.Write(haveHeartInfo.i_haveHeartCnt);
				writer.Write(haveHeartInfo.date_chargeStartTime.ToBinary());
				writer.Flush();
			}
		} catch(System.Exception e) {
			MessageBox.GetInstance().ShowMessage(string.Format("HeartPanel>SaveHaveHeartInfo Exception :{0} sf:{1}",e.Message,e.StackTrace));
		}
	}
	/// <summary>
	/// Only the sprite changes and the buttons stay clickable; ChargeHeart checks the balance
	/// itself.
	/// </summary>
	void UpdateBuyHeartBtnState(int remainCoin) {
		BuyOneHeartButton.normalSprite = remainCoin < iArrNeedGold[0] ? "HeartIcon_disable" : "HeartIcon";
		BuyFullHeartButton.normalSprite = remainCoin < iArrNeedGold[1] ? "HeartIcon_disable" : "HeartIcon";
	}
	
	void AddEvent() {
		GameObjectHelper.MakeEventDelegate(this,CoinDisplay.button,"OnClickBtnHandlerAtHeartPanel",CoinDisplay.button.onClick);
		
		GameObjectHelper.MakeEventDelegate(this,CloseButton,"OnClickBtnHandlerAtHeartPanel",CloseButton.onClick);
		GameObjectHelper.MakeEventDelegate(this,BuyOneHeartButton,"OnClickBtnHandlerAtHeartPanel",BuyOneHeartButton.onClick);
		GameObjectHelper.MakeEventDelegate(this,BuyFullHeartButton,"OnClickBtnHandlerAtHeartPanel",BuyFullHeartButton.onClick);

		// The friend request button is wired up only when IsChineseOriginal is false, matching
		// OnCompleteLaunchHandlerAtHeartPanel.
		if(!LocalizeModule.GetInstance().IsChineseOriginal()) {
			GameObjectHelper.MakeEventDelegate(this,FriendRequestButton,"OnClickBtnHandlerAtHeartPanel",FriendRequestButton.onClick);
		}
		// Both spending and buying coins refresh the coin display and the button sprites.
		GlobalConfig.GetInstance().AddEventListener(GlobalConfig.PayCoinEventName,gameObject,"OnUpdateCoinHandlerAtHeartPanel",0,false);
		GlobalConfig.GetInstance().AddEventListener(GlobalConfig.BuyCoinEventName,gameObject,"OnUpdateCoinHandlerAtHeartPanel",0,false);
	}
	
	public bool IsHaveHeartInfo() {
		return haveHeartInfo != null;
	}


	/// <summary>
	/// Runs after the show tween finishes, or directly when hiding.
	/// </summary>
	void OnCompleteLaunchHandlerAtHeartPanel() {
		if(isPanelVisible) {
			if(!LocalizeModule.GetInstance().IsChineseOriginal()) {
				FriendRequestButton.transform.GetComponent<GarronixElasticScale>().PlayButtonAni(-1f,-1f,0.5f);
			} else {
				FriendRequestButton.transform.GetComponent<GarronixElasticScale>().enabled = false;
			}
		} else {
			LeanTween.cancel(PanelObject);
			PanelObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// While a purchase animates, every click only plays a warning. Buttons not matched below
	/// return without the click sound.
	/// </summary>
	void OnClickBtnHandlerAtHeartPanel(UIWidgetContainer btnObj) {
		if(isProcessing) {
			SoundCenter.GetInstance().PlaySound("Sounds/Common/WaringSnd",false);
			return;
		}
		if(btnObj == CoinDisplay.button) {
            MainPanelScript.Instance.GoldShop.LaunchPanel(true);
		} else if(btnObj == CloseButton) {
			// Passes the same close callback that LaunchPanel pushed.
			PopupListManager.GetInstance().PopList(ClosePopupPanelFromPopupListManager,false);
		} else if(btnObj == BuyOneHeartButton) {
			ChargeHeart(iArrNeedGold[0]);
		} else if(btnObj == BuyFullHeartButton) {
			ChargeHeart(iArrNeedGold[1]);
		} else if(btnObj == FriendRequestButton) {
			MessageBox.GetInstance().ShowMessage(LocalizeModule.GetValue("ComingSoon","준비중입니다 !"));
		} else {
			return;
		}
		
		SoundCenter.GetInstance().PlaySound("Sounds/Common/NormalClickSnd",false);
	}

	void OnUpdateCoinHandlerAtHeartPanel(GameEvent roEvent) {
		int remainCoin = GlobalConfig.GetInstance().CoinCount;
		CoinDisplay.UpdateCoinInfo(remainCoin,true,1f,0f);
		
		UpdateBuyHeartBtnState(remainCoin);
	}
	
	public void ApplyDecreaseCoin() {
		CoinButtonScale.OnHoverForce(true,1f,0f,0.4f,0.4f);
	}
	
	/// <summary>
	/// Passed to FlyCoin, it pulses the bought button; buyHeartBtnScale is assigned before FlyCoin
	/// is called.
	/// </summary>
	public void ApplyDecreaseCoin2() {
		buyHeartBtnScale.OnHoverForce(true,1f,0f,0.4f,0.1f);
	}

	void OnStartChargeCoinCallback() {
		CoinDisplay.HitCoinEffect();
	}
	void OnCompleteDecreaseCoinHandler() {
		// Must be cleared before the full-refill branch below calls the click handler, or the
		// handler's isProcessing guard would block the close.
		isProcessing = false;
		FlyingHeartIcon.gameObject.SetActive(false);
		
		ApplyDecreaseCoin();
		
		switch(chargeHeart) {
		case ChargeType.SingleHeart:
			IncreaseHeartCnt(1);
			break;
		case ChargeType.FullHeart:
			// Adding maxHeartCnt always fills up to the maximum after clamping, and the popup then
			// closes itself.
			IncreaseHeartCnt(maxHeartCnt);
			OnClickBtnHandlerAtHeartPanel(CloseButton);
			break;
		}
		chargeHeart = ChargeType.None;
		
		SoundCenter.GetInstance().PlaySound("Sounds/Common/BlockOneExplode2Snd",false);
	}
	void OnStartDecreaseCoinHandler() {
		SoundCenter.GetInstance().PlaySound("Sounds/Common/FlickingSnd",false);
	}
}
