/*
 * Drives the Facebook SDK for the intro screen: it initializes the SDK once, logs the user in with
 * read permissions, and opens or closes a popup panel with scale and fade animations.
 * LaunchFacebook is the entry point; if the SDK is not yet initialized it starts SetInit and sets
 * isInitStep_2, so OnInitFacebook calls LaunchFacebook again once init finishes. A successful
 * login reads the user id from the raw JSON and opens the panel. isLaunched and isLoginMenuCalled
 * block repeated opens and login requests and play a warning sound instead. When the locale check
 * reports the Chinese original build, init and launch are skipped.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using LeanTweenDLL;
using System.Net.Json;
using UniLinq;
public class FacebookManager : MonoBehaviour {
    /// <summary>
    /// Set in Awake to the instance that woke last; other components, such as the rank list items,
    /// read Panel through it.
    /// </summary>
    public static FacebookManager Instance;

    public GameObject PanelObject;
    public UISprite BackgroundSprite;

    public UIButton FacebookButton;
    public FacebookPanel Panel;

    /// <summary>
    /// Set before FB.Init is called, so it is true even when init was skipped for the Chinese
    /// original build; isInitCompled is set only by the SDK callback.
    /// </summary>
    bool isInit = false;
    /// <summary>
    /// Records that a launch was requested before init finished, so the init callback continues
    /// into login or the panel.
    /// </summary>
    bool isInitStep_2 = false;
    bool isInitCompled = false;
    /// <summary>
    /// Whether the popup is shown; LaunchPanel compares against it to reject a request for the
    /// state it is already in.
    /// </summary>
    bool isLaunched = false;
    /// <summary>
    /// True while a login dialog is pending; cleared by the login callback and when the panel
    /// closes.
    /// </summary>
    bool isLoginMenuCalled = false;


    string _status = string.Empty;

    /// <summary>
    /// Taken from the user_id field of the login response; stays null until a login response
    /// parses.
    /// </summary>
    string userId;

    public bool IsInitStarted { get { return isInit; } }
    void Awake() {
        Instance = this;
    }
    /// <summary>
    /// Runs at most once. Shows a progress indicator that OnInitFacebook hides; for the Chinese
    /// original build it marks init as started but never calls FB.Init, so OnInitFacebook never
    /// runs.
    /// </summary>
    void SetInit() {
        if( isInit ) {
            return;
        }
        isInit = true;

        if( LocalizeModule.GetInstance().IsChineseOriginal() ) {
            return;
        }

        ProgressLoading.GetInstance().ShowProgress("Init facebook !");

        FB.Init(OnInitFacebook , OnHideUnity);
    }
    public void LaunchFacebook() {
        if( LocalizeModule.GetInstance().IsChineseOriginal() ) {
            return;
        }

        // The flag is set before the init check so the init callback re-enters here: a first tap
        // sets it, starts init and returns, then OnInitFacebook calls this again and reaches the
        // login check.
        isInitStep_2 = true;

        if( !isInit ) {
            SetInit();
            return;
        }


        if( !FB.IsLoggedIn ) {
            CallFBLogin();
        } else {
            LaunchPanel(true);
        }
    }
    /// <summary>
    /// Returns false with a warning sound when the requested state equals the current one. Opening
    /// scales the panel from 0.3 to full size with ease-out-back over 0.35 s, fades the backdrop to
    /// 0.8 alpha and registers the back-key close with the popup list; closing hides both objects
    /// at once without animation.
    /// </summary>
    bool LaunchPanel(bool bState , bool skipSound = false) {


        if( isLaunched == bState ) {//Skip

            SoundCenter.GetInstance().PlaySound("Sounds/Common/WarningSnd");
            return false;
        }
        isLaunched = bState;


        if( bState ) {

            PanelObject.SetActive(true);
            BackgroundSprite.gameObject.SetActive(true);

            float aniDur = 0.35f;
            PanelObject.transform.localScale = Vector3.one * 0.3f;
            LeanTween.scale(PanelObject.gameObject , Vector3.one , aniDur).setEase(LeanTweenType.easeOutBack);
            // The zero-duration tween snaps alpha to 0 before the second tween fades it in.
            TweenAlpha.Begin(BackgroundSprite.gameObject , 0 , 0);
            TweenAlpha.Begin(BackgroundSprite.gameObject , aniDur , 0.8f);

            PopupListManager.GetInstance().PushList(ClosePopupPanelFromPopupListManager);
            LayoutManager.AdjustResizeUISprite(BackgroundSprite);

        } else {
            // Clearing here lets a later CallFBLogin go ahead.
            isLoginMenuCalled = false;
            PanelObject.SetActive(false);
            BackgroundSprite.gameObject.SetActive(false);
        }

        Panel.LaunchPanel(bState);


        // The intro animation is paused while the panel is open and resumed when it closes.
        IntroScript.Instance.PauseAni(bState);

        return true;
    }
    /// <summary>
    /// A second call while a login is pending only plays a warning sound. OnCompleteLoginHandler
    /// clears the pending flag and hides the progress indicator.
    /// </summary>
    public void CallFBLogin() {

        if( isLoginMenuCalled ) {
            SoundCenter.GetInstance().PlaySound("Sounds/Common/WarningSnd");
            return;
        }
        isLoginMenuCalled = true;

        ProgressLoading.GetInstance().ShowProgress("Login facebook !");

        var perms = new List<string>();
        perms.Add("public_profile");
        perms.Add("email");
        perms.Add("user_friends");
        FB.LogInWithReadPermissions(perms , OnCompleteLoginHandler);
    }
    /// <summary>
    /// Schedules SetInit by name through MonoBehaviour.Invoke after delayT seconds, so the string
    /// must match the method name.
    /// </summary>
    public void DelaySetInit(float delayT) {
        base.Invoke("SetInit" , delayT);
    }
    /// <summary>
    /// Returns false and keeps the panel open until SDK init has completed and FacebookPanel allows
    /// an escape close; otherwise closes it and returns true.
    /// </summary>
    public bool ClosePopupPanelFromPopupListManager(bool _) {

        if( !isInitCompled || !FacebookPanel.Instance.IsPossibleCloseEscapeKey() ) {
            SoundCenter.GetInstance().PlaySound("Sounds/Common/WarningSnd");
            return false;
        }

        LaunchPanel(false);
        return true;
    }
    public void RequestGift() {
        // Without a login this only starts the login flow; the gift request has to be triggered
        // again afterwards.
        if( !FB.IsLoggedIn ) {
            CallFBLogin();
        } else {
            string[] param = new string[] { userId };
            FB.AppRequest(
                        "Test Send Heart Gift" ,
                        AppRequestActionType.Send ,
                        "YOUR_FACEBOOK_APP_ID" ,
                        null ,
                        "Gift" ,
                        "select friends title ! " ,
                        SendHeartGiftCallback
                        );
        }
    }
    void UpdateFacebookBtnState() {

        FacebookButton.normalSprite = !FB.IsLoggedIn ? "btn_facebook" : "btn_faceRank";

    }
    /// <summary>
    /// If a launch was requested it re-enters LaunchFacebook; otherwise a session that is already
    /// logged in only preloads own and friend info without showing the panel.
    /// </summary>
    void OnInitFacebook() {
        Debug.Log(string.Format("FacebookManager>OnInitFacebook isLoggedIn :{0} isInitialized:{1}" , FB.IsLoggedIn , FB.IsInitialized));
        isInitCompled = true;
        ProgressLoading.GetInstance().HideProgress();

        if( isInitStep_2 ) {
            LaunchFacebook();//다시 호출하여 launch 하기.
        } else {

            if( FB.IsLoggedIn ) {
                FacebookPanel.Instance.LoadOwnNFriendInfo();
            }
        }

    }
    void OnHideUnity(bool isGameShown) {
        Debug.Log(string.Format("FacebookManager>OnHideUnty  isGameShown :{0}" , isGameShown));
    }

    /// <summary>
    /// Checks the result in order: null, error text, cancellation, then non-empty raw text. Null
    /// and error show a message box; cancel and empty responses only set _status. On success a
    /// parse failure is logged and swallowed, and the panel still opens with userId unchanged.
    /// </summary>
    void OnCompleteLoginHandler(ILoginResult result) {

        isLoginMenuCalled = false;
        ProgressLoading.GetInstance().HideProgress();

        if( result == null ) {
            _status = "Response is Null";
            MessageBox.GetInstance().ShowMessage("FacebookManager>OnCompleteLoginHandler Exception result is null ! ");
            return;
        } else if( !string.IsNullOrEmpty(result.ErrorText) ) {
            _status = "Error :" + result.ErrorText;
            MessageBox.GetInstance().ShowMessage("FacebookManager>OnCompleteLoginHandler Error:" + result.ErrorText);
            return;

        } else if( result.IsCancelled ) {
            _status = "Cancelled";
        } else if( !string.IsNullOrEmpty(result.RawText) ) {
            _status = "Success - Check log for details";
            try {
                JsonTextParser parser = new JsonTextParser();
                JsonObjectCollection parsingData = (JsonObjectCollection) parser.Parse(result.RawText);

                // A missing or non-string user_id throws into the catch, which also skips the
                // button update.
                userId = (string) parsingData["user_id"].GetValue();

                IntroScript.Instance.UpdateFacebookBtnState(true);

            } catch( Exception e ) {
                string msg = e.Message;
                Debug.Log("FacebookManager>OnCompleteLoginHandler exception :" + msg);
            }

            LaunchPanel(true);


        } else {
            _status = "Empty Response\n";
        }
        Debug.Log(string.Format("FacebookManager>OnCompleteLoginHandler "));
    }

    void SendHeartGiftCallback(IAppRequestResult result) {

        MessageBox.GetInstance().ShowMessage("FacebookManager>SendHeartGiftCallback  requestResult:" + result.ToString());

    }


}
