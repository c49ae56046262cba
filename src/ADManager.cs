/*
 * Runs a single persistent MonoBehaviour that drives an ad SDK client for interstitial, bottom
 * banner and video ads, and sends completion events to listeners through DispatchEvent.
 * GetInstance creates the object. SetStage builds the client and the callback list, so it must run
 * before calls that touch them outside the editor. The SDK is given this GameObject's name, and
 * the public on* methods take its results as string parameters. Boolean flags record whether an ad
 * request is pending or an ad is ready between a request and its callback. In the editor the SDK
 * is skipped and the on* handlers are called directly.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Assets;

public class ADManager : EventDispatcher
{
	/// <summary>
	/// Event names passed to DispatchEvent: MediaCompleteEvent after a video closes,
	/// InterstitialCompleteEvent after an interstitial closes.
	/// </summary>
	public static string MediaCompleteEvent = "completePlayUnityAds";
	public static string InterstitialCompleteEvent = "completeInterstitialAds";
    
	private static ADManager instance;
	/// <summary>
	/// Set once by SetStage and exposed as IsStageSet, so repeated SetStage calls do nothing.
	/// </summary>
	private bool b_initAdation;
	private bool b_callMakeBottomBanner;
	/// <summary>
	/// True from MakeFullBanner until onInterstitialPrepared, onInterstitialPreparedFailed or
	/// onInterstitialClosed clears it.
	/// </summary>
	private bool b_requestInterstitialADS;
	/// <summary>
	/// True only between onInterstitialPrepared and the next failure or close callback.
	/// </summary>
	private bool b_readyInterstitialADS;
	/// <summary>
	/// True while a video request is outstanding, which blocks MakeVideoAds until
	/// AfterVideoComplete or IsNotReadyVideoADS clears it.
	/// </summary>
	private bool b_isPreparedVideoAds;
	/// <summary>
	/// Set from the string answer delivered to onIsMediaPrepared.
	/// </summary>
	private bool b_readyVideoAds;
	private AdSdkClient advalueAdS;
	/// <summary>
	/// This field will save callback function when advalues interstitial ad is loaded
	/// </summary>
	List<Action> list_interstitialCallback;

	private bool b_callInitAdmob;
	private bool b_callMakeOutLinkedBanner;

	private string ADVERTISING_KEY = "YOUR_ADVERTISING_KEY";
	private string CHANNEL_NAME	= "zw001";
	/// <summary>
	/// It will use app version via setStage function
	/// </summary>
	private string VERSION_NAME	= "1.0.1";

	public bool IsStageSet
	{
		get{ return b_initAdation;}
	}

	/// <summary>
	/// Creates the object lazily under a fixed name. DontDestroyOnLoad keeps it, and the name
	/// handed to the SDK, alive across scene loads.
	/// </summary>
	public static ADManager GetInstance()
	{
		if (instance == null) {
			var adManagerObject = new GameObject();
			adManagerObject.name = "ADManagerObj";
            
			instance = adManagerObject.AddComponent<ADManager>() as ADManager;
			UnityEngine.Object.DontDestroyOnLoad(adManagerObject);
		}

		return instance;
	}

	// Use this for initialization
	protected override void OnEnable()
	{
		base.OnEnable();
        // Stopping coroutines first means a disable and enable cycle leaves only one idle loop
        // running.
        StopAllCoroutines();
        StartCoroutine(ChkIdleTime());
	}

	void Start ()
	{
		this.AddEvent();
	}

	/// <summary>
	/// 계정기반 통계등록을 위해 초기화와 분리한다.
	/// </summary>
	public void SetStage()
	{
		if(this.b_initAdation)
			return;
		
		this.b_initAdation					= true;

		// The list exists only after SetStage, so callbacks queued by SetVisibleFullBanner and
		// OnAfterUnionInterstitialADS depend on it.
		list_interstitialCallback 	= new List<Action>();

		if( !Application.isEditor )
		{
			try{
				string tmpStr = GlobalConfig.GetInstance().AppVersion;
				if(!string.IsNullOrEmpty(tmpStr))
				{
					this.VERSION_NAME = tmpStr ;
					Debug.Log( string.Format("ADManager>SetStage  versionStr :{0}", VERSION_NAME) );
				}

				// The app version from the native side overrides the default only when it is set.
				advalueAdS					= new AdSdkClient (ADVERTISING_KEY, CHANNEL_NAME, VERSION_NAME);
				
				if( !Application.isEditor )
				{
					advalueAdS.InitInterstitialAd(this.gameObject.name);
					advalueAdS.InitMedia(this.gameObject.name);
				}

				MakeVideoAds();
				
			}catch(Exception ex)
			{
				// The error is shown in a message box, not rethrown, and execution still continues
				// to MakeFullBanner.
				MessageBox.GetInstance().ShowMessage("ADManager>Start AdsYuMiUnity init Exception :" +ex.Message);
			}
		}
        // Requests the first interstitial. In the editor this marks one ready at once through
        // onInterstitialPrepared.
        MakeFullBanner();       
	}
    
    IEnumerator ChkIdleTime()
    {
        // Each frame a left click resets the timer. After 60 seconds with no click, the timer
        // resets and an interstitial is tried unless the game is in online mode. For example, a
        // last click at t=10 leads to a try at t≥70, then another at t≥130.
        float timeCheckPoint = Time.time;
        while (true)
        {
            yield return null;
            if (Input.GetMouseButtonDown(0)) timeCheckPoint = Time.time;
            if (UnityEngine.Time.time - timeCheckPoint >= 60.0f)
            {
                timeCheckPoint = Time.time;
                if (MainPanelScript.Instance.CurrentMode != MainPanelScript.GameMode.Online)
                {
                    SetVisibleFullBanner(true);
                }
            }
        }
    }

    private void MakeFullBanner()
	{
		Debug.Log("ADManager>MakeFullBanner --------------! " );
		// The pending flag is set before the request so SetVisibleFullBanner does not start a
		// second request while this one is open.
		this.b_requestInterstitialADS = true;
		
		if( !Application.isEditor )
        {
			this.advalueAdS.RequestInterstitial();
        }
		else
		{
			onInterstitialPrepared("from editor click !");
		}
	}
	
	/// <summary>
	/// Returns true only when a ready interstitial is shown. If nothing is pending or ready, it
	/// starts a request and returns false. If a request is pending but not ready, it plays a
	/// warning sound and returns false. A given callback runs only after the ad closes.
	/// </summary>
	public bool SetVisibleFullBanner(bool fakeNetworkingCheck = false, Action interstitialAdsCallback = null)
    {
		Debug.Log("ADManager>SetvisibleFullBanner ! ");

		if(!this.b_requestInterstitialADS && b_readyInterstitialADS == false)
		{
			Debug.Log("AdManager>SetVisibleFullBanner b_requestInterstitialADS is false !!!****************************");
			this.MakeFullBanner();
			return false;
		}
		
		if(this.b_readyInterstitialADS == false)
		{
			//make swoosh sound to show netweok state
			SoundCenter.GetInstance().PlaySound("Sounds/Common/WarningSnd", false);
			Debug.Log("AdManager b_readyInterstitialADS is false !!!****************************");
			return false;
		}
		
		if(interstitialAdsCallback != null)
		{
			this.list_interstitialCallback.Add(interstitialAdsCallback);
		}
		
		if( !Application.isEditor )
			this.advalueAdS.ShowInterstitialAd();
        else
        {
            // In the editor, the Done button simulates the SDK close callback.
            MessageBox.GetInstance().ShowMessage("Show Adver ! ", new string[] {"Done"}, new Action<object>[] { X => this.onInterstitialClosed("from editor click!") });
        }
		return true;
	}
	
	/// <summary>
	/// Adds the banner at most once, and only after the tutorial. It returns true only on the call
	/// that actually adds it, which lets ChangeGameStateHandlerAtAdManager unregister.
	/// </summary>
	public bool CallMakeBottomBanner()
	{
		if( this.b_callMakeBottomBanner || GlobalConfig.GetInstance().TutorialDone == false )
		{
			Debug.Log(string.Format("ADManager>CallMakeBottomBanner reject because b_callMakeBottomBanner:{0} or b_doneTutorial(is false):{1} =========================", this.b_callMakeBottomBanner, GlobalConfig.GetInstance().TutorialDone));
			return false;
		}

		this.b_callMakeBottomBanner = true;

		if( !Application.isEditor )
		{
			advalueAdS.AddBannerAd (this.gameObject.name, false );
		}

		return true;

	}
	
	public void SetVisibleBottomBanner(bool isVisible)
	{
		if(GlobalConfig.GetInstance().TutorialDone == false)
		{
			return;
		}
		
		if ( !Application.isEditor )
		{
			if( isVisible )
			{
				this.advalueAdS.ResumeBanner();
			}
			else
			{
				this.advalueAdS.DismissBanner();
			}
		}
	}
	
	/// <summary>
	/// Requests a video only if none is outstanding. Otherwise it plays a warning sound and
	/// returns.
	/// </summary>
	private void MakeVideoAds()
	{
		
		try{
			if ( this.b_isPreparedVideoAds)
			{
				Debug.Log("Wait ! loading VideoAds !");

				SoundCenter.GetInstance().PlaySound("Sounds/Common/WarningSnd", false);//make swoosh sound to show netweok state
				return;
			}
			
			this.b_isPreparedVideoAds = true;
			
			if( !Application.isEditor )
			this.advalueAdS.RequestMedia();
			
			Debug.Log("ADManager>MakeVideoAds !");
		}catch(Exception ex)
		{
			MessageBox.GetInstance().ShowMessage("ADManager>MakeVideoAds Exception :" +ex.Message);
		}
		
	}
	
	/// <summary>
	/// Sends a readiness query to the SDK. The b_readyVideoAds value read below holds whatever the
	/// last onIsMediaPrepared call set. The method returns true on every path.
	/// </summary>
	public bool PlayUnityAds()
	{
		
		if( !Application.isEditor )
			this.advalueAdS.IsMediaPrepared(this.gameObject.name);
		else
		{
			this.onMediaClosed(null);
		}
		
		if( b_readyVideoAds )
		{
			if( !Application.isEditor )
				this.advalueAdS.ShowMedia();
		}else
		{
			if( !Application.isEditor )
			{
				SoundCenter.GetInstance().PlaySound("Sounds/Common/WarningSnd", false);//make swoosh sound to show netweok state
				// The OK button clears the request flag and re-requests through
				// IsNotReadyVideoADS.
				MessageBox.GetInstance().ShowMessage(LocalizeModule.GetValue("FailLaunchAdver","광고동영상 로딩에 실패하였습니다."), new string[] {LocalizeModule.GetValue("OK","OK")}, new Action<object>[] {X=> IsNotReadyVideoADS()});
			}
			else
			{
				this.onMediaClosed(null);
			}
		}
		
		return true;
	}

	/// <summary>
	/// Restores the background volume saved by MuteBGSound, using 1 when the saved value is 0, for
	/// example when nothing was saved. It unpauses play, requests the next video and reports
	/// Success.
	/// </summary>
	void AfterVideoComplete()
	{
		Debug.Log("video, didCompleteVideoEvent" );

		//recover sound volume when video complete	 
		if(SoundCenter.GetInstance().IsPlayBGSnd())
			SoundCenter.GetInstance().ChangeBGSndVolume(this.f_savedBGSndVolume != 0 ? this.f_savedBGSndVolume : 1 );

		if(MainPanelScript.Instance.State == GameStateEvent.GameState.Play )
			MainPanelScript.Instance.GamePause(false);
		
		this.b_isPreparedVideoAds = false;
		this.MakeVideoAds();

		DispatchEvent(new AdCompleteArgs(MediaCompleteEvent, ADManager.MediaResult.Success) );
	}
	
	public void IsNotReadyVideoADS()
	{
		
		this.b_isPreparedVideoAds = false;
		Debug.Log("ADManager>IsNotReadyVideoADS !!!");
		this.MakeVideoAds();
	}

	/// <summary>
	/// Written by MuteBGSound; 0 means no volume has been saved.
	/// </summary>
	float f_savedBGSndVolume = 0;

	public void MuteBGSound()
	{
		this.f_savedBGSndVolume = SoundCenter.GetInstance().bgSource.volume;
		SoundCenter.GetInstance().ChangeBGSndVolume(0);
	}

	public void StartADTestMode()
    {
        Debug.Log ("ADManager>StartADTestMode ! " );
        this.advalueAdS.StartDebugging();
    }


	private void AddEvent()
	{
		// The handler is bound by its method name string, so renaming
		// ChangeGameStateHandlerAtAdManager breaks the subscription.
		MainPanelScript.Instance.AddEventListener(GameStateEvent.ON_CHANGE_GAMESTATE, this.gameObject, "ChangeGameStateHandlerAtAdManager", 0, false, string.Empty);
	}

    void OnCompleteInterstitialADSAtIdle(GameEvent evt)
    {
        Debug.Log(string.Format("ADManager>OnCompleteInterstitialADSAtIdel MainPanelScript.instance.gameState:{0}", MainPanelScript.Instance.State));
        if (MainPanelScript.Instance.State == GameStateEvent.GameState.Play)
        {
            MainPanelScript.Instance.GamePause(false);
            if (MainPanelScript.Instance.Pause.IsOpen)
                PopupListManager.GetInstance().PopList(MainPanelScript.Instance.Pause.ClosePopupPanelFromPopupListManager, false);
        }
    }

	void ChangeGameStateHandlerAtAdManager(GameStateEvent evt )
	{
		// The listener stays registered until a Start state arrives after the tutorial and the
		// banner is created.
		if( evt.State == GameStateEvent.GameState.Start &&  this.CallMakeBottomBanner() 
			&& MainPanelScript.Instance.HasEventListener(GameStateEvent.ON_CHANGE_GAMESTATE, this.gameObject, "ChangeGameStateHandlerAtAdManager")  )
		{

			MainPanelScript.Instance.RemoveEventListener(GameStateEvent.ON_CHANGE_GAMESTATE, this.gameObject, "ChangeGameStateHandlerAtAdManager");
		}
	}

	void OnAfterUnionInterstitialADS()
	{
		DispatchEvent(new GameEvent(InterstitialCompleteEvent));

		// The count is read once, so only callbacks queued before the loop run. The list is
		// cleared afterwards.
		for( int i = 0, count = list_interstitialCallback.Count; i < count; i++)
			list_interstitialCallback[i]();

		list_interstitialCallback.Clear();
	}
	
	public void onBannerPreparedFailed(string param)
	{
		
	}
	
	public void onBannerPrepared(string param)
	{
		
	}
	
	public void onBannerExposure(string param)
	{
		
	}
	
	public void onBannerClosed(string param)
	{
		
	}
	
	public void onBannerClicked(string param)
	{
	}
	
	public void onInterstitialPreparedFailed(string param)
	{
		Debug.Log("ADManager>onInterstitialPreparedFailed:" + param);
		// Clearing both flags lets the next SetVisibleFullBanner call start a fresh request.
		this.b_requestInterstitialADS = false;
		this.b_readyInterstitialADS = false;
	}
	
	public void onInterstitialPrepared(string param)
	{
		Debug.Log("ADManager>onInterstitialPrepared:" + param);
		this.b_requestInterstitialADS = false;
		this.b_readyInterstitialADS = true;
	}
	
	public void onInterstitialExposure(string param)
	{
		Debug.Log("ADManager>onInterstitialExposure:" + param);
		
	}
	
	public void onInterstitialClosed(string param)
	{
		
		Debug.Log("ADManager>onInterstitialClosed:" + param);
		this.b_requestInterstitialADS = false;
		this.b_readyInterstitialADS = false;
		// The next interstitial is requested before queued callbacks and the completion event run.
		this.MakeFullBanner();
		
		this.OnAfterUnionInterstitialADS();
		
		
	}
	
	public void onInterstitialClicked(string param)
	{
		Debug.Log("ADManager>onInterstitialClicked:" + param);
	}
	
	public void onMediaIncentived(string param)
	{
		Debug.Log("ADManager>onMediaIncentived:" + param);
		
	}
	
	public void onMediaExposure(string param)
	{
		Debug.Log("ADManager>onMediaExposure:" + param);
		
	}
	
	public void onMediaClosed(string param)
	{
		Debug.Log("ADManager>onMediaClosed:" + param);
		
		AfterVideoComplete();
		
	}
	
	public void onMediaClicked(string param)
	{
		
	}
	
	public void onIsMediaPrepared(string param)
	{
		
		// Only "true", in any letter case, marks the video ready. Any other string marks it not
		// ready.
		this.b_readyVideoAds = param.ToLower().Equals("true");
		Debug.Log("ADManager>onIsMediaPrepared :" + param);
		
	}

	/// <summary>
	/// AfterVideoComplete reports Success.
	/// </summary>
	public enum MediaResult
	{
		Success,
		Failed,
		Skipped,
		Pending
	}
}
