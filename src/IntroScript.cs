using UnityEngine;

/// <summary>
/// Intro screen: loads the version data at start, builds the game's state from it, runs the intro
/// block animation and opens the menu whose buttons lead to the game modes and panels.
/// </summary>
public class IntroScript : EventDispatcher {
	public static IntroScript Instance;

	public static string CompleteVersionDataEvent = "s_completeVersionDataEvent";
	public static string LaunchPanelEvent = "s_launchIntroPanelEvent";

	public GameObject PanelObject;
	public GameObject BackgroundObj;
	public UITexture TouchPanelTexture;
	public UILabel TouchLabel;
	public UILabel BestScoreLabel;
	public IntroBlockAni IntroBlock;

	public HeartPanel HeartView;
	public CollectionPanel CollectionView;
	public GachaPanel GachaView;
	public CoinDispObj CoinDisplay;
	public HeartDispObj HeartDisplay;
	public RewardAdverBtn RewardAdver;

	public UIButton PlayButton, TrainingButton, VsButton;
	public UIButton CollectionButton, FacebookButton, OptionButton, HeartButton, DailyMissionButton;
	public GameObject PlayLockMark, VsLockMark, CollectionNewMark, FacebookLoginMark;

	public bool IsVsEnabled = true;
	public int DefaultCoin = 0;

	public bool IsLaunched { get; private set; }

	bool isVersionDataLoaded = false;
	bool isIntroStarted = false;

	void Awake() {
		// A second copy must not replace Instance, which FacebookPanel.Awake and others already use.
		if(Instance != null) {
			Debug.LogError("IntroScript>Awake instance is not null !");
			return;
		}
		Instance = this;
	}

	void Start() {
		if(Instance != this) {
			return;
		}
		AddEvent();
		// The back key's handler (popups' close or the quit question) from the game's first screen on.
		PopupListManager.GetInstance();

		// The listener runs once every version, conf, localisation, tutorial and mission file has loaded.
		UpdateModule.GetInstance().AddCompleteUpdateInfoListener(OnCompleteVersionDataHandlerAtIntro);
		UpdateModule.GetInstance().LoadVersionData(false);

		// The block animation calls StartIntro when it ends, at once on later launches.
		IntroBlock.StartIntroBlockAni();
	}

	public void LaunchPanel(bool isShown) {
		if(IsLaunched == isShown) {
			return;
		}
		IsLaunched = isShown;

		PanelObject.SetActive(isShown);
		if(isShown) {
			TouchLabel.gameObject.SetActive(false);
			CoinDisplay.UpdateCoinInfo(GlobalConfig.GetInstance().CoinCount, false, 0.3f);
			UpdateBestscoreFromLeaderboard(PlayerSettings.GetInstance().BestScore);
			RewardAdver.LaunchPanel(true);

			// Coming back from a game, the block animation starts a new round.
			if(!IntroBlock.gameObject.activeSelf) {
				IntroBlock.gameObject.SetActive(true);
				IntroBlock.StartIntroBlockAni();
			}
			DispatchEvent(new GameEvent(LaunchPanelEvent));
		} else {
			IntroBlock.gameObject.SetActive(false);
		}
	}

	public void StartIntro() {
		isIntroStarted = true;
		// Until the data has loaded, the panel waits for OnCompleteVersionDataHandlerAtIntro.
		if(isVersionDataLoaded) {
			LaunchPanel(true);
		}
	}

	public void SkipIntroBlockAnimation() {
		StartIntro();
	}

	public void ImmediatelyTouchLabelMsg() {
		TouchLabel.gameObject.SetActive(true);
	}

	public void PauseAni(bool isPause, bool isHideBlock = false) {
		IntroBlock.PauseAni(isPause);
		// A panel that covers the touch texture also hides the blocks drawn over it.
		if(isHideBlock && IsLaunched) {
			IntroBlock.BlockContainer.SetActive(!isPause);
		}
	}

	public void LogScreenAtAnalytics(AnalyticsScreen screen) {
		Debug.Log(string.Format("IntroScript>LogScreenAtAnalytics screen :{0}", screen));
	}

	public void UpdateChallengeModeNVSModeBtnState(bool isChallengeOpen, bool isVsOpen) {
		PlayLockMark.SetActive(!isChallengeOpen);
		VsLockMark.SetActive(!isVsOpen);
	}

	public void UpdateCollectionBtnNewState(bool isNew) {
		CollectionNewMark.SetActive(isNew);
	}

	public void UpdateFacebookBtnState(bool isLogin) {
		FacebookLoginMark.SetActive(isLogin);
	}

	public void LaunchCollectionListToIndex(int lineIndex) {
		CollectionView.LaunchPanel(true, true, lineIndex);
	}

	public void LoginGoogle(string loginName) {
		Debug.Log("IntroScript>LoginGoogle s_loginName :" + loginName);
		UpdateBestscoreFromLeaderboard(PlayerSettings.GetInstance().BestScore);
	}

	public void UpdateBestscoreFromLeaderboard(int bestScore) {
		BestScoreLabel.text = string.Format("{0:#,0}", bestScore);
	}

	void AddEvent() {
		GameObjectHelper.MakeEventDelegate(this,PlayButton,"OnClickBtnHandlerAtIntro",PlayButton.onClick);
		GameObjectHelper.MakeEventDelegate(this,TrainingButton,"OnClickBtnHandlerAtIntro",TrainingButton.onClick);
		GameObjectHelper.MakeEventDelegate(this,VsButton,"OnClickBtnHandlerAtIntro",VsButton.onClick);
		GameObjectHelper.MakeEventDelegate(this,CollectionButton,"OnClickBtnHandlerAtIntro",CollectionButton.onClick);
		GameObjectHelper.MakeEventDelegate(this,FacebookButton,"OnClickBtnHandlerAtIntro",FacebookButton.onClick);
		GameObjectHelper.MakeEventDelegate(this,OptionButton,"OnClickBtnHandlerAtIntro",OptionButton.onClick);
		GameObjectHelper.MakeEventDelegate(this,HeartButton,"OnClickBtnHandlerAtIntro",HeartButton.onClick);
		GameObjectHelper.MakeEventDelegate(this,DailyMissionButton,"OnClickBtnHandlerAtIntro",DailyMissionButton.onClick);
		GameObjectHelper.MakeEventDelegate(this,CoinDisplay.button,"OnClickBtnHandlerAtIntro",CoinDisplay.button.onClick);
		// The coin display follows every change of the coins, bought, paid or rewarded.
		GlobalConfig.GetInstance().AddEventListener(GlobalConfig.BuyCoinEventName,gameObject,"OnUpdateCoinHandlerAtIntro",0,false);
		GlobalConfig.GetInstance().AddEventListener(GlobalConfig.PayCoinEventName,gameObject,"OnUpdateCoinHandlerAtIntro",0,false);
		GlobalConfig.GetInstance().AddEventListener(GlobalConfig.RewardCoinEventName,gameObject,"OnUpdateCoinHandlerAtIntro",0,false);
	}

	void OnUpdateCoinHandlerAtIntro(GameEvent evt) {
		CoinDisplay.UpdateCoinInfo(GlobalConfig.GetInstance().CoinCount, true, 0.5f);
	}

	void OnClickBtnHandlerAtIntro(UIWidgetContainer btnObj) {
		// The menu answers only while it is open, so no game starts before the data has loaded.
		if(!IsLaunched) {
			return;
		}
		if(btnObj == PlayButton) {
			// Locked (PlayLockMark shown, the lock message on a click) until PlayGuideModule opens Challenge mode.
			if(MainPanelScript.Instance.PlayGuide.IsPossibleChallengeMode(true)) MainPanelScript.Instance.StartGame(MainPanelScript.GameMode.Challenge);
		} else if(btnObj == TrainingButton) {
			MainPanelScript.Instance.StartGame(MainPanelScript.GameMode.Tutorial);
		} else if(btnObj == VsButton) {
			// Locked (VsLockMark shown) until PlayGuideModule opens VS mode.
			if(MainPanelScript.Instance.PlayGuide.IsPossibleVSMode(true)) VSManager.Instance.LaunchPanel(true);
		} else if(btnObj == CollectionButton) {
			CollectionView.LaunchPanel(true);
		} else if(btnObj == FacebookButton) {
			FacebookManager.Instance.LaunchFacebook();
		} else if(btnObj == OptionButton) {
			UITopPanel.Instance.LaunchOptionPanel(true);
		} else if(btnObj == HeartButton) {
			HeartView.LaunchPanel(true);
		} else if(btnObj == DailyMissionButton) {
			EventDelegate.Execute(DailyMissionModule.Instance.OpenButton.onClick);
		} else if(btnObj == CoinDisplay.button) {
			MainPanelScript.Instance.GoldShop.LaunchPanel(true);
		} else {
			return;
		}

		SoundCenter.GetInstance().PlaySound("Sounds/Common/NormalClickSnd",false);
	}

	/// <summary>
	/// Builds the game's state from the loaded data, then tells the listeners of CompleteVersionDataEvent.
	/// </summary>
	void OnCompleteVersionDataHandlerAtIntro(bool isSuccess) {
		GlobalConfig.GetInstance().OnCompleteConfDataHandler();
		BlockManager.Instance.ItemManager.OnCompleteVersionDataHandler(isSuccess);
		HeartView.SetInit();
		GlobalConfig.GetInstance().InitHaveCoin(DefaultCoin);
		ADManager.GetInstance().SetStage();

		isVersionDataLoaded = true;
		DispatchEvent(new GameEvent(CompleteVersionDataEvent));

		if(isIntroStarted) {
			LaunchPanel(true);
		}
	}
}
