/*
 * Shows the continue popup after a game ends. The player can resume by paying coins, resume by
 * watching a rewarded ad up to a daily cap, open the coin shop, or go to the results. Awake reads
 * the cost and cap from config and the stored dates and counts from PlayerPrefs, then wires the
 * buttons. LaunchPanel(true) refreshes the labels, resets an expired daily window, shows a tip,
 * plays the pop-in tween and registers with PopupListManager. The coin path and the ad path both
 * set adsType, disable the continue buttons and end in ContinueGame. Tutorial play keeps its own
 * date, count and cap, separate from normal play.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System;

public class ResultContinuePanel : MonoBehaviour {
	public enum ContinueState {
		None,
		AdWatched,
		CoinPaid,
	}
	private enum TipState {
		Initial,
		Loading,
		Ready
	}
	private class GameTip {
		public bool shown;
		public string text;
		public GameTip(bool shown, string text){
			this.shown = shown;
			this.text = text;
		}
	}
	/// <summary>
	/// The same format is used to write and to parse the stored dates, so the two must stay
	/// identical or ParseExact throws.
	/// </summary>
	private string timeFormat = "yyyy/MM/dd-HH:mm:ss";

	public UILabel ContinueLabel; 	//Continue 다이얼로그 박스 타이틀 레이블
	public UILabel CoinLabel; 		//보유 코인 표시 레이블
	public UILabel NeedCoinLabel;		//컨티뉴시 필요한 코인수 표시 레이블
	public UILabel AdCountLabel;	//오늘 컨티뉴 제한 남은 광고시청 숫자 레이블
	public UIButton ShopButton;			//코인상점 가기 버튼
	public UIButton CoinContinueButton;			//코인 사용해서 컨티뉴 버튼
	public UIButton AdContinueButton;	//보상형 광고 게임 컨티뉴하는 버튼
	private string calculViewAdverKeyName = "calculViewAdverDate";	//보상형 광고 일자
	/// <summary>
	/// Marks the start of the current ad-count window; the count resets once more than a full day
	/// has passed since this time.
	/// </summary>
	private DateTime calculViewAdverDate; // 보상형 광고 일자
	private string calculViewAdverTrainingKeyName = "calculViewAdverTrainingDate"; //무료 보상형 광고 일자
	private DateTime calculViewAdverTrainingDate; // 무료 보상형 광고 일자
	private string viewAdverCountKeyName = "viewAdverCount";			//컨티뉴를 위해 광고 시청한 횟수
	private int viewAdverCount = 0;									//컨티뉴를 위해 광고 시청한 횟수
	private string viewAdverTrainingCountKeyName = "viewAdverTrainCount";		//무료 컨티뉴를 위해 광고 시청한 횟수
	private int viewAdverTrainingCount = 0;									//무료 컨티뉴를 위해 광고 시청한 횟수
	public GarronixElasticScale[] ButtonScales;		//돈주고 컨티뉴, 돈안주고 컨티뉴 버튼 효과
	public UIButton CloseButton;						// 결과보기 버튼
	public UILabel TipLabel; 							//팁 정보 레이블, 게임 팁을 노출한다.
	public UISprite BackgroundSprite;
	public UISprite CharacterSprite; 					//캐릭터 스프라이트
	public CoinDispObj CoinDisplay;
	public GarronixElasticScale PanelScale;
	public GarronixButtonScale CoinButtonScale;
	private ResultContinuePanel.ContinueState adsType = ResultContinuePanel.ContinueState.None;
	/// <summary>
	/// Current visibility; LaunchPanel ignores a call that repeats the same value.
	/// </summary>
	private bool alwaysShow = false;
	public ResultContinuePanel.ContinueState CurrentContinueState{get{return this.adsType;}}
	public bool ContinueUsed {get{return isContinueGamePlayed;}}
	/// <summary>
	/// Returns the same flag as ContinueUsed.
	/// </summary>
	public bool EKEPALBIKAG {get{return isContinueGamePlayed;}}
	private bool isContinueGamePlayed = false;
	/// <summary>
	/// Lets LaunchPanel read the tip XML only on the first show and reuse the list afterwards.
	/// </summary>
	private TipState loadHistoryType;
	private int needCoin = 0;
	private int todayViewAdverMaxCount = 0;		//일일 광고 최대 시청 횟수
	private int todayViewAdverTrainingMaxCount = 0;		//일일 무료 광고 최대 시청 횟수
	private List<GameTip> gameTipList;

	/// <summary>
	/// SetInit must come first because it reads the config and PlayerPrefs values that the handlers
	/// later depend on.
	/// </summary>
	void Awake(){
		SetInit();
		AddEvent();
	}

	void SetInit(){
		loadHistoryType = TipState.Initial;
		QuaviZoConfData resultConfData = PlayerSettings.GetInstance().ConfData;
		this.needCoin = resultConfData.GetNeedCoinAtContinue();
		this.todayViewAdverMaxCount = resultConfData.GetDailyAdverMaxCount();
		this.todayViewAdverTrainingMaxCount = 5;	//무료 게임은 5번 제한이 있음.
		try{
			// A missing key is seeded with the current time, so the parse below succeeds and the
			// window starts now.
			if(!GlobalConfig.GetInstance().HashKeyPlayerPrefs(calculViewAdverKeyName)){
				GlobalConfig.GetInstance().SetPlayerPrefs(calculViewAdverKeyName, DateTime.Now.ToString(this.timeFormat));
			}
			// If a stored string does not match timeFormat, the catch resets both in-memory dates
			// to now, even if one of them parsed, and leaves PlayerPrefs unchanged.
			calculViewAdverDate = DateTime.ParseExact(GlobalConfig.GetInstance().GetPlayerPrefs(this.calculViewAdverKeyName,DateTime.Now.ToString(this.timeFormat)),timeFormat,null);
			
			if(!GlobalConfig.GetInstance().HashKeyPlayerPrefs(calculViewAdverTrainingKeyName)){
				GlobalConfig.GetInstance().SetPlayerPrefs(calculViewAdverTrainingKeyName, DateTime.Now.ToString(this.timeFormat));
			}
			calculViewAdverTrainingDate = DateTime.ParseExact(GlobalConfig.GetInstance().GetPlayerPrefs(this.calculViewAdverTrainingKeyName,DateTime.Now.ToString(this.timeFormat)),timeFormat,null);
		}catch(Exception ex){
			calculViewAdverDate = DateTime.Now;
			calculViewAdverTrainingDate = DateTime.Now;
			MessageBox.GetInstance().ShowMessage("ResultContinuePanel>SetInit Exception :" + ex.Message);
		}
		this.viewAdverCount = GlobalConfig.GetInstance().GetPlayerPrefs(this.viewAdverCountKeyName,0);
		this.viewAdverTrainingCount = GlobalConfig.GetInstance().GetPlayerPrefs(this.viewAdverTrainingCountKeyName,0);

		BackgroundSprite.NPIJMLNJFEE = LayoutManager.UiScreenWidth;
		BackgroundSprite.BCDNFBMGNMO = LayoutManager.UiScreenHeight;

		// AdContinueButton needs a child named "label"; without it Find returns null and
		// GetComponent throws.
		UILabel unityADSBtnLabel = AdContinueButton.transform.Find("label").GetComponent<UILabel>();
		ContinueLabel.DHOKCLIBBPF = string.Format("{0}",LocalizeModule.GetValue("Continue","Continue"));
		// DefaultFont is read once here, so a font set later is not applied to these labels.
		if(LocalizeModule.GetInstance().IsChineseSystem){
			ContinueLabel.OBCMGAGLJNH = LocalizeModule.GetInstance().DefaultFont;
			unityADSBtnLabel.DHOKCLIBBPF = LocalizeModule.GetValue("FreeAD","Free");
			unityADSBtnLabel.OBCMGAGLJNH = LocalizeModule.GetInstance().DefaultFont;
		}
		string languageTypeString = LocalizeModule.GetInstance().CurrentLanguage;
		if(languageTypeString.Equals(SystemLanguage.English.ToString()) || languageTypeString.Equals(SystemLanguage.Korean.ToString())){
			unityADSBtnLabel.FCDMHINBDGE = 38;
		}
		TipLabel.OBCMGAGLJNH = LocalizeModule.GetInstance().DefaultFont;
	}

	public void GameStart(){
		isContinueGamePlayed = false;
		adsType = ResultContinuePanel.ContinueState.None;
	}
	
	public void LaunchPanel(bool flag){
		// This makes a repeated show a no-op, so the animation does not replay and no second popup
		// entry is pushed.
		if(alwaysShow.Equals(flag)){
			return;
		}
		alwaysShow = flag;
		if(alwaysShow){
			gameObject.SetActive(alwaysShow);
			EnabledBtn(true);
			UpdateUIProp();
			// In the Loading state nothing happens, and the tip label stays empty because
			// UpdateUIProp cleared it.
			switch (this.loadHistoryType) {
				case TipState.Initial:
					LoadGameTipData();
					break;
				case TipState.Ready:
					DispGameTip();
					break;
			}			
			transform.localScale = Vector3.zero;	
			float popupDelayTime = 0.4f;
			LeanTween.scale(gameObject, Vector3.one,popupDelayTime).setEase(LeanTweenType.easeOutBack).setOnComplete(OnCompleteResultContinuePanel);
			
			// The buttons start in a stagger: the first after 0.24 s, the second after 0.42 s,
			// each later one 0.18 s after the one before.
			float chooseBtnDelayTime = popupDelayTime * 0.6f;
			for(int i = 0; i<ButtonScales.Length; ++i){
				ButtonScales[i].PlayButtonAni(1.2f,-1,chooseBtnDelayTime + i * 0.18f,-1,true);
			}
			
			PanelScale.PlayButtonAni(0.55f,-1,popupDelayTime * 0.6f,1,true);
			// Every exit path pops this same callback, keeping PopupListManager's list balanced.
			PopupListManager.GetInstance().PushList(ClosePopupPanelFromPopupListManager);
		}else{
			// Hiding stops the character animation coroutine along with every other coroutine on
			// this component.
			StopAllCoroutines();
			gameObject.SetActive(alwaysShow);
		}
	}

	/// <summary>
	/// Only PlayerPrefs is rewritten, to two days back. The in-memory calculViewAdverDate used by
	/// UpdateUIProp changes only when SetInit runs again.
	/// </summary>
	public void ResetViewAdverTime(){
		MessageBox.GetInstance().ShowMessage("ResultContinuePanel>ResetViewAdverTime ! ");
		GlobalConfig.GetInstance().SetPlayerPrefs(calculViewAdverKeyName, DateTime.Now.AddDays(-2).ToString(this.timeFormat));
	}
	
	/// <summary>
	/// The flag is set first so IsPossibleContinueGame returns false immediately. Invoke finds
	/// ExecContinueGame by name, so renaming that method breaks the call at runtime.
	/// </summary>
	private void ContinueGame(){
		isContinueGamePlayed = true;
		PopupListManager.GetInstance().PopList(ClosePopupPanelFromPopupListManager,false);
		SoundCenter.GetInstance().PlaySound("Sounds/Common/ContinueSnd",false);
		Invoke("ExecContinueGame",0.7f);
	}
	
	private void ExecContinueGame(){
		MainPanelScript.Instance.ContinueGame();
	}
	
	/// <summary>
	/// Given true, this acts like a press of the close button and shows the result panel; given
	/// false, it only hides the panel. In both cases it returns true.
	/// </summary>
	private bool ClosePopupPanelFromPopupListManager(bool isIgnoreWhenTouchBack){
		if(isIgnoreWhenTouchBack){
			OnClickBtnHandlerAtContinuePanel(this.CloseButton);
		}else{
			LaunchPanel(false);
		}
		return true;
	}
	
	/// <summary>
	/// Shows Charac1, then Charac2, each for 0.3 to 0.5 s, then resets charIdx and pauses 0.6 to
	/// 1.0 s. It loops until stopped.
	/// </summary>
	private IEnumerator ExecCharacAni(){
		int charIdx = 0;
		while(true){
			charIdx = charIdx + 1;
			if( charIdx <= 2 ) {
				this.CharacterSprite.OAEKOKDLNGE = string.Format("Charac{0}", charIdx);
				yield return new WaitForSeconds(UnityEngine.Random.Range(0.3f,0.5f));
			}else{
				charIdx = 0;
				yield return new WaitForSeconds(UnityEngine.Random.Range(0.6f, 1.0f));
			}
		}
	}

	private void LoadGameTipData(){
		this.loadHistoryType = TipState.Loading;

		// The state becomes Ready before parsing, so an empty tip list still counts as loaded and
		// is not read again.
		this.loadHistoryType = TipState.Ready;

		this.gameTipList = new List<GameTip>();
		XmlNodeList tipNodes = LocalizeModule.Instance.LocalizeDocument.SelectNodes("/Data/GameTip/List");
		for(int i = 0, count = tipNodes.Count; i < count; i++){
			this.gameTipList.Add(new GameTip(false, tipNodes[i].InnerText));
		}
		DispGameTip();
	}

	private void DispGameTip(){
		// With three tips, each is shown once in random order. The fourth display finds none
		// unshown, clears every flag and picks from the whole list. An empty list shows nothing.
		List<GameTip> resu = this.gameTipList.FindAll( p => !p.shown );
		if(resu.Count==0){
			this.gameTipList.ForEach( p => { p.shown = false; } );
			resu = this.gameTipList;
		}
		if(resu.Count>0){
			GameTip tip = resu[UnityEngine.Random.Range(0,resu.Count)];
			tip.shown = true;
			TipLabel.DHOKCLIBBPF = StringUtil.ConvertNewlineContent(tip.text.Trim());
		}
	}
	// 이벤트 등록
	private void AddEvent(){
		// All four buttons share one handler, which tells them apart by the sender.
		GameObjectHelper.MakeEventDelegate(this,this.ShopButton,"OnClickBtnHandlerAtContinuePanel",ShopButton.AEMFAPFKADG);
		GameObjectHelper.MakeEventDelegate(this,this.CoinContinueButton,"OnClickBtnHandlerAtContinuePanel",CoinContinueButton.AEMFAPFKADG);
		GameObjectHelper.MakeEventDelegate(this,this.AdContinueButton,"OnClickBtnHandlerAtContinuePanel",AdContinueButton.AEMFAPFKADG);
		GameObjectHelper.MakeEventDelegate(this,this.CloseButton,"OnClickBtnHandlerAtContinuePanel",CloseButton.AEMFAPFKADG);
		GlobalConfig.GetInstance().AddEventListener(GlobalConfig.BuyCoinEventName,this.gameObject,"OnBuyCoinHandlerAtResultcontinue",0,false);
	}
	public bool IsPossibleContinueGame(){
		return !ContinueUsed;
	}
	private void UpdateUIProp(){
		TipLabel.DHOKCLIBBPF = string.Empty;
		TimeSpan diffentTime, differntTrainingTime ;
		if(!MainPanelScript.Instance.IsTutorial){
			// The window is rolling, not calendar-based: a start 25 hours ago resets the count,
			// while one 23 hours ago does not.
			diffentTime = DateTime.Now.Subtract(this.calculViewAdverDate);
			if(diffentTime > TimeSpan.FromDays(1)){
				this.calculViewAdverDate = DateTime.Now;
				GlobalConfig.GetInstance().SetPlayerPrefs(calculViewAdverKeyName, this.calculViewAdverDate.ToString(this.timeFormat));
				this.viewAdverCount = 0;
				GlobalConfig.GetInstance().SetPlayerPrefs(this.viewAdverCountKeyName,this.viewAdverCount);
			}
			AdCountLabel.DHOKCLIBBPF = string.Format("[4fc7b2]{0}/[-][ff8522]{1}[-]",viewAdverCount,todayViewAdverMaxCount);
		}else{
			differntTrainingTime = DateTime.Now.Subtract(this.calculViewAdverTrainingDate);
			if(differntTrainingTime > TimeSpan.FromDays(1)){
				this.calculViewAdverTrainingDate = DateTime.Now;
				GlobalConfig.GetInstance().SetPlayerPrefs(calculViewAdverTrainingKeyName, this.calculViewAdverTrainingDate.ToString(this.timeFormat));
				this.viewAdverTrainingCount = 0;
				GlobalConfig.GetInstance().SetPlayerPrefs(this.viewAdverTrainingCountKeyName,this.viewAdverTrainingCount);
			}
			AdCountLabel.DHOKCLIBBPF = string.Format("[4fc7b2]{0}/[-][ff8522]{1}[-]",viewAdverTrainingCount,todayViewAdverTrainingMaxCount);
		}
		int currentCoin = GlobalConfig.GetInstance().CoinCount;
		
		// The format adds group separators, so 12345 becomes 12,345.
		CoinLabel.DHOKCLIBBPF = string.Format("{0:#,0}",currentCoin);
		NeedCoinLabel.DHOKCLIBBPF = string.Format("{0}",this.needCoin);
	}
	
	/// <summary>
	/// Only the two continue buttons are affected; the shop and close buttons stay usable.
	/// </summary>
	private void EnabledBtn(bool flag){
		this.CoinContinueButton.CJPPPEFGLJB = flag;
		this.AdContinueButton.CJPPPEFGLJB = flag;
	}
	
	private void OnCompleteResultContinuePanel(){
		// Stopping by name before starting keeps repeated opens from stacking animation loops;
		// string-based StopCoroutine only stops coroutines started by name.
		StopCoroutine("ExecCharacAni");
		StartCoroutine("ExecCharacAni");
	}
	
	private void OnClickBtnHandlerAtContinuePanel(UIWidgetContainer src){
		if(src == this.ShopButton){
			MainPanelScript.Instance.GoldShop.LaunchPanel(true);
		}else if(src == this.CoinContinueButton){
			// The cost is read fresh from config here, not from the needCoin field cached at
			// Awake.
			int currentNeedCoin = PlayerSettings.GetInstance().ConfData.GetNeedCoinAtContinue();
			int currentCoin = GlobalConfig.GetInstance().CoinCount;
			if(currentNeedCoin > currentCoin){
				// Only the first choice has an action; it re-enters this handler as a shop press,
				// which opens the shop.
				MessageBox.GetInstance().ShowMessage(LocalizeModule.GetValue("NotEnoughCoin","보유 코인이 부족 합니다 !\n코인을 구매 하시겠습니까?"),new string[]{ LocalizeModule.GetValue("YES","예"), LocalizeModule.GetValue("NO","아니오")},
				new System.Action<object>[]{ param => {
					OnClickBtnHandlerAtContinuePanel(this.ShopButton);
					}});
			}else{
				EnabledBtn(false);
				AchievementModule.Instance.ContinueGame();
				adsType = ResultContinuePanel.ContinueState.CoinPaid;
				float cDuration = 2.5f;
				// With 120 coins and a cost of 50, the display animates to 70 over 2.5 s while
				// PayCoin deducts the coins.
				CoinDisplay.UpdateCoinInfo(currentCoin - currentNeedCoin, true,cDuration,0.0f);
				
				GlobalConfig.GetInstance().PayCoin(currentNeedCoin);
				// The button's position is moved into panel space, shifted 50 left and 100 back,
				// and converted back to world space as the flight target.
				Vector3 endPos = this.transform.TransformPoint(this.transform.InverseTransformPoint(CoinContinueButton.transform.position)+ Vector3.left * 50 + Vector3.back *100);
				// OnCompleteDecreaseCoinHandler calls ContinueGame, so the game resumes only after
				// the coin flight ends.
				DispCoinEffect.FlyCoin(10,this.CoinDisplay.transform,this.CoinDisplay.GetCoinIconPos(),endPos,cDuration,ApplyDecreaseCoin,OnCompleteDecreaseCoinHandler,null);
				SoundCenter.GetInstance().PlaySound("Sounds/Common/DropCoinSnd",false);
			}
		}else if(src == this.AdContinueButton){
			bool isMaxCount = false;
			if(!MainPanelScript.Instance.IsTutorial){
				isMaxCount = viewAdverCount >= this.todayViewAdverMaxCount;
			}else{
				isMaxCount = viewAdverTrainingCount >= this.todayViewAdverTrainingMaxCount;
			}
			// At the cap the warning sound plays and the early return skips the click sound.
			if(isMaxCount){
				SoundCenter.GetInstance().PlaySound("Sounds/Common/WarningSnd",false);
				return;
			}
			// The guard keeps repeated presses from registering the ad-complete listener more than
			// once.
			if(!ADManager.GetInstance().HasEventListener(ADManager.MediaCompleteEvent,this.gameObject,"OnCompleteUnityADSHandlerAtResultContinuePanel")){
				ADManager.GetInstance().AddEventListener(ADManager.MediaCompleteEvent,this.gameObject,"OnCompleteUnityADSHandlerAtResultContinuePanel",0,true,string.Empty);
			}
			ADManager.GetInstance().PlayUnityAds();
		}else if(src == this.CloseButton){ // 결과보기 버튼 호출완료
			PopupListManager.GetInstance().PopList(ClosePopupPanelFromPopupListManager,false);
			MainPanelScript.Instance.ShowResultPanel(true);
		}else{
			// An unknown sender returns here, so no click sound plays.
			return;
		}
		SoundCenter.GetInstance().PlaySound("Sounds/Common/NormalClickSnd",false);
	}

	private void OnBuyCoinHandlerAtResultcontinue(BuyCoinEvent cGameEvent){
		// The label tweens from currentCoin minus prevCoin up to currentCoin over 0.7 s; with
		// prevCoin 100 and currentCoin 150, it runs from 50 to 150.
		LeanTween.value(this.gameObject,(float)(cGameEvent.currentCoin - cGameEvent.prevCoin),(float)(cGameEvent.currentCoin), 0.7f).setEase(LeanTweenType.easeOutSine).setOnUpdate(OnUpdateBuyCoinHandler);
	}

	private void OnUpdateBuyCoinHandler(float val){
		// The pattern rounds the float to a whole number with group separators.
		CoinLabel.DHOKCLIBBPF = string.Format("{0:#,0}",val);
	}

	public void ApplyDecreaseCoin(){
		CoinButtonScale.OnHoverForce(true,1.0f,0.0f,0.4f,0.4f);
	}
	
	private void OnCompleteDecreaseCoinHandler(){
		ContinueGame();
	}

	private void OnCompleteUnityADSHandlerAtResultContinuePanel(AdCompleteArgs callbackResult){
		switch(callbackResult.adsEnum){
			// Failed is handled exactly like Success: the mode's count rises and the game
			// continues.
			case ADManager.MediaResult.Success :
			case ADManager.MediaResult.Failed :
			if(!MainPanelScript.Instance.IsTutorial){
				viewAdverCount++;
				GlobalConfig.GetInstance().SetPlayerPrefs(this.viewAdverCountKeyName,this.viewAdverCount);
			}else{
				viewAdverTrainingCount++;
				GlobalConfig.GetInstance().SetPlayerPrefs(this.viewAdverTrainingCountKeyName,this.viewAdverTrainingCount);
			}
			EnabledBtn(false);
			adsType = ResultContinuePanel.ContinueState.AdWatched;
			ContinueGame();
			break;
			// A skip changes nothing, so the buttons stay enabled and the ad can be tried again.
			case ADManager.MediaResult.Skipped :
			break;
		}
	}
}
