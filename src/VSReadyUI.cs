/*
 * Runs the VS mode ready panel. Opening plays scale and fade tweens. When the open tween ends, the
 * panel authenticates with Play Games, enables the match buttons and starts loading the player's
 * leaderboard rank and cloud-saved win/lose counts into UserInfoPanel. Closing runs the reverse
 * tweens and hides the root when they end, but keeps the dim background if the match panel is
 * showing. While open, the panel registers a close callback with PopupListManager. Profile images
 * are kept in a cache per instance, keyed by URL.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame; // requires using GooglePlayGames.BasicApi.SavedGame;

public class VSReadyUI : MonoBehaviour
{
	public UILabel TitleLabel;
	
	public UIButton WorldVsButton;
	public UIButton FriendVsButton;
	public UIButton IntroButton;
	public UIButton BackButton;
	
	public UISprite BackgroundSprite;
	public VSReadyUIUserObj UserInfoPanel;

	public GameObject PanelRoot;
	public GarronixElasticScale PanelScaler;
	public CoinDispObj CoinDisplay;

    [HideInInspector]
	public string UserImageUrl;
	/// <summary>
	/// Created in SetInit, so LoadProfileImg and GetUserProfileImg need the panel to have been
	/// opened at least once.
	/// </summary>
	private Dictionary<string, Texture2D> m_cacheDicProfileImg;
    private bool m_IsInit = false;
    private bool m_isActivate = false;
    /// <summary>
    /// Set by the LoadScores callback and polled by ExecCheckCompleteVSRankInfo; null means the
    /// result has not arrived yet.
    /// </summary>
    private GooglePlayGames.BasicApi.LeaderboardScoreData m_currLeaderboardScore = null;

    public bool IsOpen
    {
        get { return m_isActivate; }
    }

	/// <summary>
	/// Runs once, guarded by m_IsInit, so the button delegates and the pay-coin listener in
	/// AddEvent are registered a single time.
	/// </summary>
	private void SetInit()
	{
		m_IsInit = true;

        LayoutManager.AdjustResizeUISprite(this.BackgroundSprite);
		m_cacheDicProfileImg = new Dictionary<string, Texture2D>();

		#region Text, Language
		this.TitleLabel.text = LocalizeModule.GetValue( "VSMode", "VS Mode !");
		UILabel str= this.WorldVsButton.GetComponentInChildren<UILabel>();
		str.text = LocalizeModule.GetValue("WorldVS", "WorldVS !");
		UILabel str2= this.FriendVsButton.GetComponentInChildren<UILabel>();
		str2.text= LocalizeModule.GetValue("FriendVS", "Friend VS !");
		if( LocalizeModule.GetInstance().IsChineseSystem)
		{
			Font font= LocalizeModule.GetInstance().DefaultFont;
			this.TitleLabel.trueTypeFont = font;
			str.trueTypeFont = font;
			str2.trueTypeFont = font;
		}
		#endregion
		AddEvent();
	}

	private void ResetUI()
	{
		if( false== m_IsInit)
			SetInit();
		this.UserInfoPanel.ResetUI( true);

		// The match buttons stay disabled until EventCallback_CompleteAuthenicate enables them
		// after a successful sign-in.
		this.WorldVsButton.isEnabled = false;
		this.FriendVsButton.isEnabled = false; 
	}

	public void LaunchPanel( bool show, bool isFromWorldPanel = false)
	{
        // Repeated calls with the current state do nothing, so the tweens and the popup-list push
        // run once per real change.
        if ( m_isActivate.Equals( show)) return;
		m_isActivate = show;

        // Stops this component's coroutines, including the rank wait and any profile image
        // downloads still running.
        StopAllCoroutines();

		if( show)
		{
			this.PanelRoot.SetActive(true);
			this.BackgroundSprite.gameObject.SetActive(true);
			ResetUI();
			float onDuration = 0.35f;
			this.PanelRoot.transform.localScale = Vector3.one * 0.3f;
            // OnCompleteLaunchHandlerAtVSReadyUI is the completion handler for both the open and
            // the close tween. It reads m_isActivate to decide which path to take.
            LeanTween.scale(this.PanelRoot, Vector3.one, onDuration).setEase( LeanTweenType.easeOutBack).setOnComplete( OnCompleteLaunchHandlerAtVSReadyUI);
			
			LeanTween.cancel( this.BackgroundSprite.gameObject);
			// Fades from the current alpha, not from 0, so a close fade that was cut short resumes
			// smoothly.
			LeanTween.value( this.BackgroundSprite.gameObject, this.setGaugeBtn, this.BackgroundSprite.alpha, 0.8f, onDuration);
			this.PanelScaler.transform.localScale = new Vector3( this.PanelScaler.ScaleXCurve.Evaluate(0), this.PanelScaler.ScaleYCurve.Evaluate(0), 1f);
			this.PanelScaler.PlayButtonAni(0.55f, -1, onDuration*0.5f, 1, true);

			//--------------------------
			this.CoinDisplay.UpdateCoinInfo( GlobalConfig.GetInstance().CoinCount, false, 0.3f, 0f);
			JellyGoMode.GetInstance().LaunchVSReadyUIPanel();
			PopupListManager.GetInstance().PushList(this.ClosePopupPanelFromPopupListManager);
            SoundCenter.GetInstance().BGPlaySound("Sounds/Common/VSReadyBGSnd", true, null, true, true);
		}
		else
		{
			float offDuration=0.3f;
			LeanTween.scale(this.PanelRoot, Vector3.zero, offDuration).setEase( LeanTweenType.easeOutExpo).setOnComplete( OnCompleteLaunchHandlerAtVSReadyUI);
			// When the match panel is on screen, the dim background stays as its backdrop.
			if( VSManager.Instance.matchPanel.IsShown == false)
			{
				LeanTween.cancel( this.BackgroundSprite.gameObject);
				LeanTween.value( this.BackgroundSprite.gameObject, this.ReleaseGaugeBtn, 0.8f, 0, offDuration);
			}
		}
	}

	/// <summary>
	/// Registered with PopupListManager while the panel is open. A true argument also returns to
	/// the intro panel. The VS buttons pop it with false, so only the panel closes.
	/// </summary>
	bool ClosePopupPanelFromPopupListManager( bool isOK)
	{
		if( isOK)
		{
			MainPanelScript.Instance.GotoIntroPanel();
		}
		this.LaunchPanel(false, isOK);
		return true;
	}	

	/// <summary>
	/// The callback runs at once for an empty or cached URL, otherwise after the coroutine
	/// finishes.
	/// </summary>
	public void LoadProfileImg( string url, Action<bool,Texture2D> callback)
	{
		if( string.IsNullOrEmpty( url))
		{
			callback?.Invoke(false, null);
			return;
		}
		if( m_cacheDicProfileImg.ContainsKey( url))
		{
			callback?.Invoke(true, m_cacheDicProfileImg[url]);
			return;
		}
		StartCoroutine( this.ExecLoadProfileImg( url, callback));
	}

	/// Callback's bool type is whether load result is success or not !
	IEnumerator ExecLoadProfileImg( string url, Action<bool,Texture2D> callback)
	{
		if(false== url.StartsWith("file://"))
		{
			WWW www = new WWW(url); 
			yield return www; 
		
			bool bSuccess = www.error == null; 
			// The cache is checked again because two loads of the same URL can run at once, and
			// Dictionary.Add throws on a duplicate key.
			if( bSuccess && false== m_cacheDicProfileImg.ContainsKey( url)) m_cacheDicProfileImg.Add( url, www.texture); 
			
			callback?.Invoke( bSuccess, bSuccess ? www.texture : null);
		}
		else
		{
			Texture2D tex2d = Resources.Load( url.Replace("file://", string.Empty),typeof(Texture2D)) as Texture2D;
			bool bSuccess= tex2d != null;
			if( bSuccess && false== m_cacheDicProfileImg.ContainsKey( url)) m_cacheDicProfileImg.Add( url, tex2d);
			
			callback?.Invoke( bSuccess, bSuccess ? tex2d : null);
		}
	}

	/// <summary>
	/// Reads only the cache and never starts a load, so it returns null until LoadProfileImg has
	/// finished for the URL.
	/// </summary>
	public Texture2D GetUserProfileImg( string url)
	{
		if( string.IsNullOrEmpty( url))
		{
			Debug.Log("VSReadyUI>GetUserProfileImg  Exception s_profileURL parameter is null ! ");
			return null;
		}
		if( m_cacheDicProfileImg.ContainsKey( url))
		{
			return m_cacheDicProfileImg[ url];
		}
		return null;
	}

	public void GotoIntroPanel()
	{
		if( m_isActivate)
			LaunchPanel(false, false);
	}

	/// <summary>
	/// All five buttons route to OnClickBtnAtVSReadyUI, which tells them apart by reference.
	/// </summary>
	void AddEvent()
	{
		GameObjectHelper.MakeEventDelegate( this, this.BackButton, "OnClickBtnAtVSReadyUI", this.BackButton.onClick);
		GameObjectHelper.MakeEventDelegate( this, this.WorldVsButton, "OnClickBtnAtVSReadyUI", this.WorldVsButton.onClick);
		GameObjectHelper.MakeEventDelegate( this, this.FriendVsButton, "OnClickBtnAtVSReadyUI", this.FriendVsButton.onClick);
		GameObjectHelper.MakeEventDelegate( this, this.IntroButton, "OnClickBtnAtVSReadyUI", this.IntroButton.onClick);

        GlobalConfig.GetInstance().AddEventListener( GlobalConfig.PayCoinEventName, this.gameObject, "OnCompletePayCoinHandlerAtReadyUI", 0, false);
		GameObjectHelper.MakeEventDelegate( this, this.CoinDisplay.button, "OnClickBtnAtVSReadyUI", this.CoinDisplay.button.onClick);
	}

	#region=====PROCESSING

	void CheckCompleteVSRankInfo()
	{
		// Cleared before the wait starts, so the coroutine waits for the new LoadScores result
		// rather than an earlier one. It is called before LoadScores, so a callback that fires at
		// once is not overwritten.
		this.m_currLeaderboardScore = null;
		StartCoroutine("ExecCheckCompleteVSRankInfo");
	}

	IEnumerator ExecCheckCompleteVSRankInfo()
	{
		while( m_currLeaderboardScore==null)
			yield return null;

		// Stays 0 when the player has no score on the leaderboard.
		int vs_rank=0;
		if( this.m_currLeaderboardScore!=null && m_currLeaderboardScore.PlayerScore!=null)
		{
			Debug.Log( "id :"+ this.m_currLeaderboardScore.Id+ "  playerScore :"+ this.m_currLeaderboardScore.PlayerScore.value +"  userID:"+this.m_currLeaderboardScore.PlayerScore.userID + " data.PlayerScore.rank :"+ this.m_currLeaderboardScore.PlayerScore.rank);
			vs_rank= this.m_currLeaderboardScore.PlayerScore.rank;
			this.UserInfoPanel.WinCount= Convert.ToInt32( this.m_currLeaderboardScore.PlayerScore.value);
		}	
		this.UserInfoPanel.CompleteLoadVsrankInfo( vs_rank);
	}	
	#endregion

	#region=====HANDLER

	/// <summary>
	/// Opening signs in and fills the user info. Closing deactivates the root once it has shrunk to
	/// zero.
	/// </summary>
	void OnCompleteLaunchHandlerAtVSReadyUI()
	{
		if( m_isActivate)
		{
			if( !PlayGamesPlatform.Instance.IsAuthenticated())
				this.UserInfoPanel.DispLoadingProfileIcon();
            VSManager.Instance.Authenticdate(EventCallback_CompleteAuthenicate);
		}
		else
		{
			this.PanelRoot.SetActive( false);
            if ( VSManager.Instance.matchPanel.IsShown== false)
				this.BackgroundSprite.gameObject.SetActive( false);
		}
	}

	void OnClickBtnAtVSReadyUI( UIButton btn)
	{
		if( btn == this.WorldVsButton)
		{
			// The panel closes only if VSManager accepts the chosen mode.
			if( VSManager.Instance.SelectedVSMatchMode( VSManager.MatchMode.AutoMatch ))
			{
				PopupListManager.GetInstance().PopList( this.ClosePopupPanelFromPopupListManager, false);
			}
		}
		else if( btn == this.FriendVsButton)
		{
			if( VSManager.Instance.SelectedVSMatchMode( VSManager.MatchMode.Invite ))
			{
				PopupListManager.GetInstance().PopList( this.ClosePopupPanelFromPopupListManager, false);
			}
		}
		else if( btn == this.BackButton)
		{
			MainPanelScript.Instance.GotoIntroPanel();
		}
		else if( btn == this.IntroButton)
		{
			IntroScript.Instance.HeartView.LaunchPanel(true, false);
		}
		else if( btn == this.CoinDisplay.button)
		{
			MainPanelScript.Instance.GoldShop.LaunchPanel(true);
		}

        // Every button press plays the click sound, including presses on unrecognised buttons.
        SoundCenter.GetInstance().PlaySound("Sounds/Common/NormalClickSnd");
	}

	void OnLoadCompleteCloudData( SavedGameRequestStatus status, byte[] loadedData)
	{
		if( status == SavedGameRequestStatus.Success)
		{
			try{
				// Both counts stay 0 when the save is empty or has no "win" key; "lose" is read
				// only when "win" is present.
				int win = 0; int lose = 0;
				if(loadedData!=null && loadedData.Length>0)
				{
					System.Net.Json.JsonTextParser parser= new System.Net.Json.JsonTextParser();
					System.Net.Json.JsonObjectCollection col= (System.Net.Json.JsonObjectCollection)parser.Parse(System.Text.Encoding.UTF8.GetString(loadedData));
					if( col["win"]!=null)
					{
						win= System.Convert.ToInt32( col["win"].GetValue());
						lose= System.Convert.ToInt32( col["lose"].GetValue());
					}
				}
				// The user panel's UpdateWinLoseData also stops the animated loading dots.
				this.UserInfoPanel.UpdateWinLoseData( win, lose);
                if (VSManager.Instance.matchPanel.IsShown)
                    VSManager.Instance.matchPanel.UpdateOwnWinLoseInfo(win, lose);
			}catch( Exception e)
			{
				string op = "VSReadyUI>OnLoadCompleteCloudData exception :"+e.Message+ " st:"+e.StackTrace;
				System.Diagnostics.StackFrame st = new System.Diagnostics.StackFrame(0, true);
				op+= " file:" + st.GetFileName() + " line:" + st.GetFileLineNumber()+"  a_rawData :"+ loadedData+ " len :"+ (loadedData==null? 0:loadedData.Length) + "  isNull:"+(loadedData==null);
                MessageBox.GetInstance().ShowMessage(op, null, null, null, 0f, true, null, true, null, false);
			}

		}
	}

	void OnCompletePayCoinHandlerAtReadyUI( GameEvent evt)
	{
		this.CoinDisplay.UpdateCoinInfo( GlobalConfig.GetInstance().CoinCount, false, 0.3f, 0f);
	}

	#endregion
	//-------------------------------------
	void setGaugeBtn(float val)
	{
		this.BackgroundSprite.alpha = val;
	}

	/// <summary>
	/// Tween update callback that applies the background fade-out value.
	/// </summary>
	void ReleaseGaugeBtn(float val)
	{
		this.BackgroundSprite.alpha = val;
	}

	void EventCallback_CompleteAuthenicate(bool isSuccess)
	{
		if( isSuccess)
		{
            this.UserImageUrl = PlayGamesPlatform.Instance.GetUserImageUrl();
            this.UserInfoPanel.UpdateUserInfo( VSManager.Instance.UserDisplayName, this.UserImageUrl);
			
			// While an invitation is being accepted, the match buttons stay disabled.
			if(false== VSManager.Instance.IsInvitationAccepted)
			{
				this.WorldVsButton.isEnabled = true;
				this.FriendVsButton.isEnabled = true; 
				// Different delays, 0.2 and 0.5, stagger the bounce of the two buttons.
				this.WorldVsButton.transform.GetComponent<GarronixElasticScale>().PlayButtonAni(-1, -1, 0.2f,-1 ,true);
				this.FriendVsButton.transform.GetComponent<GarronixElasticScale>().PlayButtonAni(-1, -1, 0.5f,-1 ,true);
			}

            // Outside the editor the real rank and cloud data are requested; inside it, random
            // sample values fill the panel.
            if ( Application.isEditor == false )
			{
				this.UserInfoPanel.StartLoadVSrankInfo();
				CheckCompleteVSRankInfo();
				
                PlayGamesPlatform.Instance.LoadScores( "YOUR_VS_LEADERBOARD_ID", LeaderboardStart.PlayerCentered, 1, LeaderboardCollection.Public, LeaderboardTimeSpan.AllTime, (LeaderboardScoreData data) => {
					try{
						Debug.Log( "data :"+ data + "  playerScore :"+ (data!=null? data.PlayerScore: null));
						this.m_currLeaderboardScore = data;
					}catch(Exception e)
					{
                        MessageBox.GetInstance().ShowMessage("VSReadyUI>OnCompleteLaunchHandlerAtVSReadyUI :: CompleteLoadScores Exception :" + e.ToString(), null, null, null, 0f, false, null, true, null, false);
					}
				});

				// cloud load
				this.UserInfoPanel.StartLoadCloudWinloseInfo();
                CloudSave.LoadFromCloud(PlayGamesPlatform.Instance.GetUserId(), OnLoadCompleteCloudData);
				
				VSManager.Instance.CompleteVSReadyUI();
			}
			else 
			{
				// Random.Range with ints excludes the upper bound: rank 1 to 99999, wins 0 to
				// 9999.
				this.UserInfoPanel.CompleteLoadVsrankInfo( UnityEngine.Random.Range(1, 100000));
				this.UserInfoPanel.WinCount= UnityEngine.Random.Range(0, 10000);
				
				this.UserImageUrl = "https://avatars.example/test-profile.png";
				this.UserInfoPanel.UpdateUserInfo( "garronix !", this.UserImageUrl);
			}
        }
		else
		{
			MessageBox.GetInstance().ShowMessage( "Fail Authenticate ! ", null, null, null, 0f, false, null, true, null, false);
			// A failed sign-in shows a message and closes the panel.
			this.LaunchPanel( false);
		}
	}
}
