/*
 * Runs the in-game pause popup. Awake localizes the title and button labels for Chinese systems
 * and routes every button's click to one handler. LaunchPanel(true) shows the panel with staggered
 * scale animations and registers ClosePopupPanelFromPopupListManager with PopupListManager. The
 * same method is later passed to PopList when the panel is dismissed. Toggle clicks flip the
 * background-music or effect settings and redraw that button's icon and label.
 */
using UnityEngine;


public class PausePanel : MonoBehaviour
{
	public GameObject PanelRoot;
	public UIButton SoundToggleButton;
	public UIButton EffectToggleButton;
	public UIButton MainMenuButton;
	public UIButton ResumeButton;
	public UIButton CloseButton;
	public GarronixButtonScale[] ButtonScales;
	public UISprite BackgroundSprite;
	public GarronixElasticScale ElasticScale;
	
	public UILabel	TitleLabel;
    /// <summary>
    /// Backs IsOpen. LaunchPanel compares against it so that a repeated open or close call does
    /// nothing.
    /// </summary>
    private bool mIsLaunch = false;
    public bool IsOpen { get { return mIsLaunch; } }
	
	void Awake()
	{
		SetInit ();
		AddEvent ();
	}
	
	void SetInit ()
	{
		// Offsets are set to the full UI screen size, presumably so the background covers the
		// whole screen.
		BackgroundSprite.mAlignHorizontalOffset = LayoutManager.UiScreenWidth;
		BackgroundSprite.mAlignVerticalOffset = LayoutManager.UiScreenHeight;
		if(LocalizeModule.GetInstance ().IsChineseSystem)
		{
			TitleLabel.text = LocalizeModule.GetValue("Pause", "Pause");
			TitleLabel.trueTypeFont = LocalizeModule.GetInstance ().DefaultFont;
		}
		if(LocalizeModule.GetInstance ().IsChineseSystem)
		{
			LocalizeModule localize = LocalizeModule.GetInstance ();
			UILabel uilabel;
			uilabel = ResumeButton.transform.Find ("label").GetComponent<UILabel> ();
			uilabel.text = LocalizeModule.GetValue ("Resume", "Resume");
			uilabel.trueTypeFont = localize.DefaultFont;
			uilabel = MainMenuButton.transform.Find ("label").GetComponent<UILabel> ();
			uilabel.text = LocalizeModule.GetValue ("Main", "Main");
			uilabel.trueTypeFont = localize.DefaultFont;
		}
	}
	
	public void LaunchPanel (bool bLaunch)
	{
		// Without this guard, a second open call would push the close callback onto
		// PopupListManager again.
		if (mIsLaunch.Equals (bLaunch))
			return;
		
		mIsLaunch = bLaunch;
		
		if (mIsLaunch) 
		{
			gameObject.SetActive (true);
			UpdateToggleBtnState ();
			
			// Starts at zero scale so the 0.4 s easeOutBack tween grows the panel to full size
			// with an overshoot.
			PanelRoot.transform.localScale = Vector3.zero;
			float duration = 0.4f;
            LeanTween.scale (PanelRoot, Vector3.one, duration).setEase (LeanTweenType.easeOutBack);
			
			ElasticScale.transform.localScale = new Vector3 (ElasticScale.ScaleXCurve.Evaluate (0f), ElasticScale.ScaleYCurve.Evaluate (0f), 1);
			// The elastic effect is first reset to its curves' values at time 0, then played over
			// half the open duration (0.2 s).
			ElasticScale.PlayButtonAni (0.55f, -1f, duration * 0.5f);
			
			// Button pops are staggered by 0.08 s starting at 0.24 s: with three buttons they
			// start at 0.24, 0.32 and 0.40 s.
			float start_time = duration * 0.6f;
			for (int i = 0; i < ButtonScales.Length; i++) {
				ButtonScales [i].OnHoverForce (true, 1f, start_time + (i * 0.08f), 0.5f, 0.2f);
			}
			
			// Registers the close callback so PopupListManager can close this panel. The same
			// delegate is passed to PopList on resume, close and main menu.
			PopupListManager.GetInstance ().PushList (ClosePopupPanelFromPopupListManager);
		} 
		else 
			gameObject.SetActive (false);
	}
	
	void AddEvent ()
	{
		GameObjectHelper.MakeEventDelegate (this, SoundToggleButton, "OnClickBtnHandlerAtPausePanel", SoundToggleButton.onClick);
		GameObjectHelper.MakeEventDelegate (this, EffectToggleButton, "OnClickBtnHandlerAtPausePanel", EffectToggleButton.onClick);
		GameObjectHelper.MakeEventDelegate (this, MainMenuButton, "OnClickBtnHandlerAtPausePanel", MainMenuButton.onClick);
		GameObjectHelper.MakeEventDelegate (this, ResumeButton, "OnClickBtnHandlerAtPausePanel", ResumeButton.onClick);
		GameObjectHelper.MakeEventDelegate (this, CloseButton, "OnClickBtnHandlerAtPausePanel", CloseButton.onClick);
	}
	
	/// <summary>
	/// Reads the current setting from PlayerSettings, not from the button, so the icon and label
	/// always mirror the stored value. The callers here pass only null or one of the two toggle
	/// buttons.
	/// </summary>
	void UpdateToggleBtnState (UIButton click_btn = null)
	{
		//	If button is null, it will be updated both.
		if (click_btn == null) {
			UpdateToggleBtnState (SoundToggleButton);
			UpdateToggleBtnState (EffectToggleButton);
		} else {
			bool state = false;
			string icon_name = string.Empty;
			
			if (click_btn == SoundToggleButton) {
				state = PlayerSettings.GetInstance ().UseBgSound;
				icon_name = state ? "SndOn_icon" : "SndOff_icon";
			} else if (click_btn == EffectToggleButton) {
				state = PlayerSettings.GetInstance ().UseEffectSound;
				icon_name = state ? "EffOn_icon" : "EffOff_icon";
			}
			
			click_btn.transform.Find ("icon").GetComponent<UISprite> ().spriteName = icon_name;
			
			// The On/Off key is used both as the localization key and as its fallback text.
			string sound_key = state ? "On" : "Off";
			UILabel label = click_btn.transform.Find ("label").GetComponent<UILabel> ();
			label.text = LocalizeModule.GetValue ( sound_key, sound_key);
			if(LocalizeModule.GetInstance ().IsChineseSystem)
			{
				label.trueTypeFont = LocalizeModule.GetInstance ().DefaultFont;
			}
		}
	}
	
	
	/// <summary>
	/// Always reports success. Only quit mode also unpauses the game and plays the click sound,
	/// since the button handlers do both themselves.
	/// </summary>
	public bool ClosePopupPanelFromPopupListManager (bool bIsQuitMode)
	{
		LaunchPanel (false);
		
		if (bIsQuitMode) 
		{
			MainPanelScript.Instance.GamePause (false);
			SoundCenter.GetInstance ().PlaySound ("Sounds/Common/NormalClickSnd", false, 1f, 0f, 1f, null);
		}
		return true;
	}
	
	void OnClickBtnHandlerAtPausePanel (UIButton click_obj)
	{
		if (click_obj == SoundToggleButton) {
			// Flips the stored setting first so the redraw below shows the new state.
			PlayerSettings.GetInstance ().UseBgSound = !PlayerSettings.GetInstance ().UseBgSound;
			UpdateToggleBtnState (click_obj);
			
		} else if (click_obj == EffectToggleButton) {
			PlayerSettings.GetInstance ().UseEffectSound = !PlayerSettings.GetInstance ().UseEffectSound;
			UpdateToggleBtnState (click_obj);
			
		} else if (click_obj == ResumeButton) {
			PopupListManager.GetInstance ().PopList (ClosePopupPanelFromPopupListManager);
			MainPanelScript.Instance.GamePause (false);
			
		} else if (click_obj == MainMenuButton) {
			// Only the first (yes) choice has an action. It pops this panel and goes to the intro
			// panel.
			MessageBox.GetInstance ().ShowMessage (LocalizeModule.GetValue("GotoMain", "게임을 중지 하고\n메인 화면으로 이동 하시겠습니까?"), 
					new string[]{LocalizeModule.GetValue("YES","예"),LocalizeModule.GetValue("NO","아니오")}, 
					new System.Action<object>[]{ 
						(object param) => {
				PopupListManager.GetInstance ().PopList (ClosePopupPanelFromPopupListManager);
				MainPanelScript.Instance.GotoIntroPanel ();
			}});
			
			// Runs right after the message box is shown, before the player answers.
			MainPanelScript.Instance.DispEscapeIntropopup ();
			
		} else if (click_obj == CloseButton) {
			PopupListManager.GetInstance ().PopList (ClosePopupPanelFromPopupListManager);
			MainPanelScript.Instance.GamePause (false);
			
		} else {
			// Clicks from any other button return here, so no click sound plays.
			return;
		}
		
		SoundCenter.GetInstance ().PlaySound ("Sounds/Common/NormalClickSnd", false, 1f, 0f, 1f, null);
	}
}
