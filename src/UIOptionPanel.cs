/*
 * Runs the options popup. LaunchPanel opens it with a growing scale tween and a background fade,
 * or closes it with a shrinking tween. On open it registers a close callback with
 * PopupListManager, so the close button, the how-to-play button and a press on the panel all close
 * it through that manager. Clicks on the buttons go to one handler, which flips the sound, effect
 * and alarm settings or runs another action. The first open runs SetInit once. _isPanelOn is read
 * by the tween-complete handler to finish either opening or closing.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class UIOptionPanel : EventDispatcher
{
	/// <summary>
	/// Name of the GameEvent sent each time LaunchPanel actually changes state.
	/// </summary>
	public static string PanelEventName;

	/// <summary>
	/// Set before the tweens start, so OnCompleteLaunchHandler sees the state that was requested
	/// and not the one the tween began from.
	/// </summary>
	private bool _isPanelOn;
	/// <summary>
	/// Makes SetInit run once, so click and language delegates are added a single time.
	/// </summary>
	private bool _isInit;
	public UISprite 	BackgroundSprite;
	public GameObject 	PanelRoot;
	public UILabel 		TitleLabel;

	public UILabel		InfoLabel;

	public UIButton 	CloseButton;
	public UIButton 	HowToPlayButton;
	public UIButton 	ShareButton;
	public UIButton 	FacebookButton;
	public UIButton 	SoundToggleButton;
	public UIButton 	EffectToggleButton;
	public UIButton 	MessageToggleButton;

	public GarronixButtonScale[] 	ButtonScales;
	public GarronixElasticScale 	ElasticScaler;
	public HowtoPlayPanel 		HowToPlayPanel;

	public GameObject 	DisabledOverlay;
	public UIButton 	OptionButtonOne;
	public UIButton 	OptionButtonTwo;
	public UIButton 	OptionButtonThree;
	public UIButton 	OptionButtonFour;
	public UIButton 	OptionButtonFive;
	public UIButton		AdTestButton;
	public UIPopupList 	LanguagePopupList;

	public bool IsOpen{
		get{return _isPanelOn;}
	}

	void Start()
	{
		DisabledOverlay.SetActive(false);
	}

	/// <summary>
	/// Called from LaunchPanel on the first open, after the toggle icons have been refreshed.
	/// </summary>
	void SetInit()
	{
		if (_isInit) return;
		_isInit = true;

		AddEvent ();
		SetLanguageList ();

		if (LocalizeModule.GetInstance ().IsChineseSystem) {
			// Hides the share and Facebook buttons and moves the how-to-play button to x = 0 so it
			// sits alone in the centre.
			if (LocalizeModule.GetInstance ().IsChineseOriginal()){
				FacebookButton.gameObject.SetActive(false);
				ShareButton.gameObject.SetActive(false);
				Vector3 vec3 = HowToPlayButton.transform.localPosition;
				HowToPlayButton.transform.localPosition = new Vector3(0 ,vec3.y ,vec3.z);
			}
			TitleLabel.text = LocalizeModule.GetValue("Option", "Option");
			TitleLabel.trueTypeFont = LocalizeModule.GetInstance().DefaultFont;
		}

		// A failure reading the version is only logged; the rest of the panel still opens.
		try{
			InfoLabel.text = GlobalConfig.GetInstance().AppVersion;
		}catch(Exception ex){
			Debug.Log("UIOptionPnael>SetINit Exception :"+ex.Message);
		}
	}

	/// <summary>
	/// Returns false and does nothing when the state asked for is already the current one. For
	/// example, a second LaunchPanel(true) while open returns false and sends no event.
	/// </summary>
	public bool LaunchPanel(bool isPanelOn , bool isKeepContainer = false)
	{
		if (_isPanelOn == isPanelOn) {
			return false;
		}
		_isPanelOn = isPanelOn;

		if (isPanelOn) {
			gameObject.SetActive (true);
			UpdateToggleBtnState();
			if (!_isInit) SetInit();

			float dur = 0.35f;
			
			// The panel starts at 0.3 scale and tweens to 1 over 0.35 s with overshoot. The
			// elastic scaler is first set to its curves' start values, then played with a 0.175 s
			// delay.
			PanelRoot.transform.localScale = Vector3.one * 0.3f;
			ElasticScaler.transform.localScale = new Vector3
				( ElasticScaler.ScaleXCurve.Evaluate (0)
				 ,ElasticScaler.ScaleYCurve.Evaluate (0)
				 , 1);
			ElasticScaler.PlayButtonAni(0.55f, -1 ,dur * 0.5f);

			LeanTween.scale ( PanelRoot.gameObject, Vector3.one , dur).setEase(LeanTweenType.easeOutBack).setOnComplete(OnCompleteLaunchHandler);

			// Alpha is set to 0 at once, then faded to 0.8, so each open fades in from clear.
			TweenAlpha.Begin(BackgroundSprite.gameObject, 0 ,0);
			TweenAlpha.Begin(BackgroundSprite.gameObject, dur ,0.8f);

			PopupListManager.GetInstance().PushList(ClosePopupPanelFromPopupListManager);
			LayoutManager.AdjustResizeUISprite(BackgroundSprite);

			// Buttons are reset to scale 1 here; their hover animation starts in
			// OnCompleteLaunchHandler.
			for(int i =0 ; i < ButtonScales.Length ; i++){
				ButtonScales[i].transform.localScale = Vector3.one;
			}
		} else {
			float dur = 0.3f;
			LeanTween.scale ( PanelRoot.gameObject, Vector3.zero , dur).setEase(LeanTweenType.easeOutExpo).setOnComplete(OnCompleteLaunchHandler);
			TweenAlpha.Begin(BackgroundSprite.gameObject, dur ,0);

			// Unpauses the game only when the intro is not launched and the state is neither STOP
			// nor GameOver.
			GameStateEvent.GameState state = MainPanelScript.Instance.State;
			if (!IntroScript.Instance.IsLaunched && state != GameStateEvent.GameState.STOP && state != GameStateEvent.GameState.GameOver){
				MainPanelScript.Instance.GamePause(false);
			}
		}
		// Pauses the intro animation while the panel is open and resumes it on close.
		IntroScript.Instance.PauseAni (isPanelOn ,false);
		DispatchEvent(new GameEvent(PanelEventName));
		return true;
	}

	private void AddEvent()
	{
		MakeEventDelegate(CloseButton);
		MakeEventDelegate(SoundToggleButton);
		MakeEventDelegate(EffectToggleButton);
		MakeEventDelegate(MessageToggleButton);

		MakeEventDelegate(HowToPlayButton);
		MakeEventDelegate(ShareButton);
		MakeEventDelegate(FacebookButton);

		MakeEventDelegate(OptionButtonOne);
		MakeEventDelegate(OptionButtonTwo);
		MakeEventDelegate(OptionButtonThree);
		MakeEventDelegate(OptionButtonFour);
		MakeEventDelegate(OptionButtonFive);
		MakeEventDelegate(AdTestButton);
	}

	/// <summary>
	/// Binds by method name, with the button itself as the only parameter, so one handler can tell
	/// buttons apart by reference. The name string must match the handler method.
	/// </summary>
	private void MakeEventDelegate(UIButton target)
	{
		EventDelegate ed = new EventDelegate(this , "OnClickBtnAtUIOptionHandler");
		EventDelegate.Parameter param = new EventDelegate.Parameter();
		param.obj 					  = target;
		param.expectedType 			  = typeof(UIButton);
		ed.parameters[0] 			  = param;
		EventDelegate.Add(target.onClick , ed);
	}

	/// <summary>
	/// A press on this object takes the same closing path as the close button and plays the click
	/// sound.
	/// </summary>
	protected override void OnPress (bool gameObjectPress)
	{
		if (gameObjectPress) {
			PopupListManager.GetInstance().PopList(ClosePopupPanelFromPopupListManager , false);
			SoundCenter.GetInstance().PlaySound("Sounds/Common/NormalClickSnd");
		}
	}

	/// <summary>
	/// A null target refreshes all three toggles. Otherwise it reads the matching setting and sets
	/// the child "icon" sprite and the child "label" text to localized On or Off. Any other button
	/// gets an empty sprite name and Off.
	/// </summary>
	private void UpdateToggleBtnState(UIButton target = null)
	{
		if (target == null) {
			UpdateToggleBtnState(SoundToggleButton);
			UpdateToggleBtnState(EffectToggleButton);
			UpdateToggleBtnState(MessageToggleButton);
		} else {
			bool isOn = false;
			string spriteName = string.Empty;

			if (target == SoundToggleButton) {
				isOn = PlayerSettings.GetInstance().UseBgSound;
				spriteName = (isOn == false) ? "SndOff_icon" : "SndOn_icon";
			} else if (target == EffectToggleButton) {
				isOn = PlayerSettings.GetInstance().UseEffectSound;
				spriteName = (isOn == false) ? "EffOff_icon" : "EffOn_icon";
			} else if (target == MessageToggleButton) {
				isOn = PlayerSettings.GetInstance().UseAlarm;
				spriteName = (isOn == false) ? "MsgOff_label" : "MsgOn_label";
			}

			UISprite uiSprite = target.transform.Find("icon").GetComponent<UISprite>();
			uiSprite.spriteName = spriteName;

			string btnKey = (isOn == false) ? "Off" : "On"; 
			UILabel label = target.transform.Find("label").GetComponent<UILabel>();
			label.text = LocalizeModule.GetValue(btnKey , btnKey);

			if (LocalizeModule.GetInstance().IsChineseSystem) {
				label.trueTypeFont = LocalizeModule.GetInstance().DefaultFont;
			}
		}
	}

	/// <summary>
	/// Fills the popup from the update-info XML list. It selects the first item that starts with
	/// the current language, or the first item when none does.
	/// </summary>
	private void SetLanguageList()
	{
		EventDelegate.Add(LanguagePopupList.onChange , OnChangeLanguageListHandler);

		List<string> lstLanguage = new List<string>();
		XmlNodeList nodeList = UpdateModule.updateInfoXml.SelectNodes("/Data/SupportLocalizeLan/List");
		int i = 0 , j = nodeList.Count;
		for( ; i < j ; i++){
			lstLanguage.Add(nodeList[i].InnerText);
		}
		LanguagePopupList.items = lstLanguage;

		string lLanguage = LocalizeModule.Instance.CurrentLanguage;
		int index = lstLanguage.FindIndex(p => p.StartsWith(lLanguage));
		LanguagePopupList.value = lstLanguage[(index != -1) ? index : 0];
	}

	/// <summary>
	/// Ignores isBackButton and always closes.
	/// </summary>
	private bool ClosePopupPanelFromPopupListManager(bool isBackButton)
	{
		LaunchPanel(false);
		return true;
	}

	/// <summary>
	/// Every bound button plays the click sound. OptionButtonOne to Five have no branch, so they
	/// only play that sound.
	/// </summary>
	private void OnClickBtnAtUIOptionHandler(UIButton target)
	{
		SoundCenter.GetInstance().PlaySound("Sounds/Common/NormalClickSnd");

		if (target == CloseButton) {
			// Closes through PopList and not by calling LaunchPanel directly, which keeps the
			// manager's list in step.
			PopupListManager.GetInstance().PopList(ClosePopupPanelFromPopupListManager , false);
		} else if (target == SoundToggleButton) {
			PlayerSettings.GetInstance().UseBgSound = !PlayerSettings.GetInstance().UseBgSound;
			UpdateToggleBtnState(target);
		} else if (target == EffectToggleButton) {
			PlayerSettings.GetInstance().UseEffectSound = !PlayerSettings.GetInstance().UseEffectSound;
			UpdateToggleBtnState(target);
		} else if (target == MessageToggleButton) {
			PlayerSettings.GetInstance().UseAlarm = !PlayerSettings.GetInstance().UseAlarm;
			UpdateToggleBtnState(target);
		} else if (target == HowToPlayButton) {
			// Closes this panel before opening the how-to-play panel.
			PopupListManager.GetInstance().PopList(ClosePopupPanelFromPopupListManager , false);
			HowToPlayPanel.LaunchPanel(true , true);
		} else if (target == ShareButton) {
			MessageBox.GetInstance().ShowMessage("Shared ! ", null);
		} else if (target == FacebookButton) {
			string url = "https://www.facebook.com/examplestudio/";
			Application.OpenURL(url);
		}else if (target == AdTestButton) {
			ADManager.GetInstance().StartADTestMode();
		}
	}

	/// <summary>
	/// Runs at the end of both the open and the close tween.
	/// </summary>
	private void OnCompleteLaunchHandler()
	{
		if (_isPanelOn) {
			for(int i =0 ; i < ButtonScales.Length ; i++){
				// The delay is i × 0.08, plus 0.1 from the fourth button on. For example, i = 2
				// gives 0.16 s and i = 3 gives 0.34 s.
				ButtonScales[i].OnHoverForce(true ,1.2f, i * 0.08f +(i <= 2 ? 0:0.1f) , 0.6f ,0.25f);
			}
		} else {
			gameObject.SetActive(false);
		}
	}

	private void OnChangeLanguageListHandler()
	{
		string select = LanguagePopupList.value;
		Debug.Log(string.Format("-----------UIOptionPanel>OnChangeLanguageListHandler  value :{0} LocalizeModule.s_systemLanguage:{1}" 
				,select , LocalizeModule.Instance.CurrentLanguage));
		// Reloads only when the selection differs from the current language. Both modules then
		// reload with the selected value.
		if (!select.Equals(LocalizeModule.Instance.CurrentLanguage)) {
			Debug.Log("UIOptionPanel>OnChangeLanguageListHandler 언어변경 요청 :"+select);
			DailyMissionModule.Instance.ReloadDevUpdateInfo(select);
			LocalizeModule.Instance.ReloadDevUpdateInfo(select);
		}
	}
}
