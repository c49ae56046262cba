/*
 * Shows the end-of-run result popup and drives its animations, labels, buttons and reward-ad coin
 * grant. The first LaunchPage call runs SetInit, which localizes the labels and wires every button
 * and config listener once. Opening fills the labels from UITopPanel, scales ResultRoot in, counts
 * the score up, and registers a close callback with PopupListManager. Closing shrinks ResultRoot
 * and deactivates the object when that tween ends. When the ad finishes, coins are granted and
 * flown to the coin display, and the config's coin events then refresh that display.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Vectrosity;

public class ResultPanel : EventDispatcher
{
    /// <summary>
    /// Dispatched from OnCompleteLaunchPanelAtResultPanel once the open scale tween ends while the
    /// panel is still launched.
    /// </summary>
    public static string CompleteLaunchEventName = "completeLaunchResultPanel";

    public UISprite BackgroundSprite;
    public UISprite CharacterFaceSprite;
    public UISprite NewRecordIcon;
    public UILabel BestScoreLabel;
    public UILabel MessageLabel;
    public UILabel ScoreLabel;
    public UILabel TotalLabel;
    public UILabel CoinLabel;
    public UILabel BonusLabel;
    public GameObject ResultRoot;
    public GameObject ExtraRoot;
    public GameObject BreakRecordEffect;
    public UIButton CloseButton;
    public UIButton OkButton;
    public UIButton GachaButton;
    public UIButton BuyCoinButton;
    /* for UnityAD Adver */
    public RewardAdverResultBtn RewardAdButton;
    /* coin disp obj */
    public CoinDispObj CoinDisplay;
    public JellybeanDispObj JellybeanDisplay;
    public Font PanelFont;

    /// <summary>
    /// Set by SetInit so that listener wiring and the audio source are created only on the first
    /// launch.
    /// </summary>
    private bool isInitialized;
    /// <summary>
    /// LaunchPage compares the requested state against this and ignores calls that would not change
    /// it.
    /// </summary>
    private bool isLaunched;
    /// <summary>
    /// Cached on open; OnUpdateCoinInfoHandler uses it to pick strike-through formatting for the
    /// coin label.
    /// </summary>
    private bool isTutorial;
    /// <summary>
    /// startCoin and targetCoin are the endpoints RewardCoin sets for the coin count tween to
    /// interpolate between.
    /// </summary>
    private int targetCoin;
    private int startCoin;
    private float timeValue;
    private Vector3 originPosition;
    private AudioSource calculAudioSource;
    private string surveyPrefKey = "saveWriteSurveyNaver";
    private string recommendTrainingValue = "saveRecommendTraining";

    /// <summary>
    /// Called once, from the first LaunchPage. It adds a looping audio source, resizes the
    /// background and localizes the message. It ends with AddEvent, so handlers are registered
    /// exactly once.
    /// </summary>
    private void SetInit() {
        this.isInitialized = true;

        this.calculAudioSource = new AudioSource();
        this.calculAudioSource = base.gameObject.AddComponent<AudioSource>();
        this.calculAudioSource.loop = true;
        this.calculAudioSource.clip = Resources.Load("Sounds/Common/ResultCalculEffectSnd") as AudioClip;
        this.calculAudioSource.playOnAwake = false;

        LayoutManager.AdjustResizeUISprite(this.BackgroundSprite);
        Font font = LocalizeModule.GetInstance().DefaultFont;
        this.MessageLabel.text = LocalizeModule.GetValue("KeepChallenge", "Keep challenging yourself !");
        this.MessageLabel.trueTypeFont = font;
        // On Chinese systems, the best-score, OK and gacha labels get localized text and font, and
        // the new-record icon picks one of two sprite names from IsChineseOriginal; elsewhere the
        // gacha label is hidden.
        if (LocalizeModule.GetInstance().IsChineseSystem) {
            this.BestScoreLabel.text = LocalizeModule.GetValue("BestScore", "BestScore");
            this.BestScoreLabel.trueTypeFont = font;
            /* for OkButton */
            UILabel component2 = this.OkButton.transform.Find("label").GetComponent<UILabel>();
            component2.text = LocalizeModule.GetValue("OK", "OK");
            component2.trueTypeFont = font;
            /* for GachaButton */
            UILabel component3 = this.GachaButton.gameObject.GetComponentInChildren<UILabel>();
            component3.gameObject.SetActive(true);
            component3.text = LocalizeModule.GetValue("Gacha", "Gacha");
            component3.trueTypeFont = font;
            this.GachaButton.GetComponentInChildren<UISprite>().spriteName = "Btn_gachaIcon_cn";
            this.NewRecordIcon.spriteName = (LocalizeModule.GetInstance().IsChineseOriginal() ? "newRecordIcon_cn" : "newRecordIcon_cnTD");
        } else {
            UILabel component4 = this.GachaButton.gameObject.GetComponentInChildren<UILabel>();
            component4.gameObject.SetActive(false);
        }
        this.AddEvent();
    }

    /// <summary>
    /// Returns early when the panel is already in the requested state, so repeated calls don't
    /// restart tweens or push a second popup entry.
    /// </summary>
    public void LaunchPage(bool isOpen) {
        if (this.isLaunched == isOpen) {
            return;
        }
        if (!this.isInitialized) {
            this.SetInit();
        }
        this.isLaunched = isOpen;
        if (this.isLaunched) {
            base.gameObject.SetActive(true);
            // Cancels tweens bound to this object, such as a score count-up still running from an
            // earlier open, so two count-ups don't both write ScoreLabel.
            LeanTween.cancel(base.gameObject);
            this.isTutorial = MainPanelScript.Instance.IsTutorial;
            bool hasBreakRecord = UITopPanel.Instance.IsNewRecord;
            NewRecordIcon.gameObject.SetActive(hasBreakRecord);
            // Outside the tutorial it shows reward coins, the jewel total and the stored best
            // score, and shows the ad button. In the tutorial, coins and bonus read 0, the local
            // best score is used, the ad button is hidden and OK is centered.
            if (!this.isTutorial) {
                this.CoinLabel.text = string.Format("{0:#,0}", UITopPanel.Instance.RewardCoins);
                this.BonusLabel.text = string.Format("{0:#,0}", UITopPanel.TotalJewels);
                this.ScoreLabel.text = "0";
                this.TotalLabel.text = string.Format("{0:#,0}", UITopPanel.Instance.BestScore);
                if (hasBreakRecord) {
                    this.ApplyBreakRecordEffect();
                } else {
                    this.BreakRecordEffect.gameObject.SetActive(false);
                }
                // The high-score sound depends only on Score exceeding BestScore, not on the
                // IsNewRecord flag that drives the icon and effect.
                if (UITopPanel.Instance.Score > UITopPanel.Instance.BestScore) {
                    SoundCenter.GetInstance().PlaySound("Sounds/Common/HighScoreSnd", false, 1f, 1.5f);
                }
                this.RewardAdButton.gameObject.SetActive(true);
                // Mirrors OK opposite the ad button; an ad button at x = 150 puts OK at x = -150.
                OkButton.transform.localPosition = new Vector3(
                    - RewardAdButton.transform.localPosition.x,
                    OkButton.transform.localPosition.y,0f);
            } else {
                this.CoinLabel.text = string.Format("{0:#,0}", 0);
                this.BonusLabel.text = string.Format("{0:#,0}", 0);
                this.ScoreLabel.text = "0";
                this.TotalLabel.text = string.Format("{0:#,0}", UITopPanel.Instance.LocalBestScore);
                if (UITopPanel.Instance.Score > UITopPanel.Instance.BestScore) {
                    SoundCenter.GetInstance().PlaySound("Sounds/Common/HighScoreSnd", false, 1f, 1.5f);
                }
                this.RewardAdButton.gameObject.SetActive(false);
                this.OkButton.gameObject.transform.localPosition = new Vector3(
                    0f, OkButton.transform.localPosition.y, 0f);
            }
            // Gacha is offered only when jewels reach the cost. With a cost of 100, 99 jewels
            // hides the button and stops its bounce, and 100 shows and animates it.
            bool enableGacha = PlayerSettings.GetInstance().JewelWeight >= GachaPanel.GachaCost;
            GachaButton.gameObject.SetActive(enableGacha);
            if (enableGacha) {
                GachaButton.GetComponent<GarronixElasticScale>().PlayButtonAni(-1f, -1f, -1f, -1, true);
            } else {
                GachaButton.GetComponent<GarronixElasticScale>().StopButtonAni();
            }
            this.CoinDisplay.UpdateCoinInfo(
                GlobalConfig.GetInstance().CoinCount, false, 0.3f, 0f);
            this.JellybeanDisplay.UpdateCoinInfo(
                PlayerSettings.GetInstance().JewelWeight, false, 0.3f);
            this.RewardAdButton.LaunchPanel(true);
            float tweenDuration = 0.4f;
            // Starts at 30% scale; easeOutBack overshoots slightly before settling at full size.
            // Completion starts the button and face animations.
            this.ResultRoot.transform.localScale = 0.3f * Vector3.one;
            LeanTween.scale(this.ResultRoot,
                Vector3.one, tweenDuration)
                .setEase(LeanTweenType.easeOutBack)
                .setOnComplete(OnCompleteLaunchPanelAtResultPanel);
            // The count-up waits 0.2 s, half the scale-in, then runs 0.8 s from 0 to the score.
            // OnUpdateScoreHandler floors each value, so a score of 1234 ends showing "1,234".
            LeanTween.value(base.gameObject,
                0f, UITopPanel.Instance.Score, 0.8f)
                .setDelay(tweenDuration * 0.5f)
                .setEase(LeanTweenType.easeOutSine)
                .setOnUpdate(OnUpdateScoreHandler);
            // The zero-duration tween snaps alpha to 0 first, so the fade to 0.7 always starts
            // from transparent.
            TweenAlpha.Begin(BackgroundSprite.gameObject, 0f, 0f);
            TweenAlpha.Begin(BackgroundSprite.gameObject, tweenDuration, 0.7f);
            SoundCenter.GetInstance().PlaySound("Sounds/Common/ResultPanelStartSnd", false, 1f);
            SoundCenter.GetInstance().BGPauseSound(true);
            SoundCenter.GetInstance().BGPlaySound("Sounds/Common/ResultBGSnd",
                true, null, false, true, 1.5f, 1f);
            // Lets the popup manager close this panel; PopList with the same callback in
            // OnClickBtnHandler removes the entry again.
            PopupListManager.GetInstance().PushList (ClosePopupPanelFromPopupListManager);
        } else {
            // Shrinks the root to zero over 0.3 s; OnCompleteLaunchHandler deactivates the whole
            // object afterwards.
            float tweenDuration = 0.3f;
            LeanTween.scale(ResultRoot.gameObject, Vector3.zero, tweenDuration)
                .setEase(LeanTweenType.easeOutExpo)
                .setOnComplete(OnCompleteLaunchHandler);
            TweenAlpha.Begin(BackgroundSprite.gameObject, tweenDuration, 0f);
            SoundCenter.GetInstance().BGStopSound();
        }
    }

    /// <summary>
    /// Parses the coin label as currently shown, thousands separators allowed, as the start, so
    /// counting continues from the displayed value. For example, "1,200" plus 300 tweens the label
    /// to 1,500 over 0.4 s.
    /// </summary>
    public void RewardCoin(int amount) {
        this.startCoin = int.Parse(this.CoinLabel.text, NumberStyles.AllowThousands);
        this.targetCoin = this.startCoin + amount;
        LeanTween.value (base.gameObject, 0f, 1f, 0.4f)
            .setEase (LeanTweenType.easeOutSine)
            .setOnUpdate(OnUpdateCoinInfoHandler);
    }

    /// <summary>
    /// A back press goes through the close-button path, which navigates to the intro and pops this
    /// entry; any other close just hides the panel. Both report the request as handled.
    /// </summary>
    private bool ClosePopupPanelFromPopupListManager (bool isBack)
    {
        if (isBack) {
            OnClickBtnHandler(CloseButton);
            return true;
        } else {
            LaunchPage(false);
            return true;
        }
    }

    private void ChkRecommendTraingMode() {
    }

    /// <summary>
    /// OK, reward-ad and gacha share OnClickBtnHandler, which branches on the sender. Both coin
    /// events from GlobalConfig go to the same refresh handler.
    /// </summary>
    private void AddEvent() {
        GameObjectHelper.MakeEventDelegate (this,
            this.OkButton, "OnClickBtnHandler",
            this.OkButton.onClick);
        GameObjectHelper.MakeEventDelegate (this,
            this.RewardAdButton.rewardButton, "OnClickBtnHandler",
            this.RewardAdButton.rewardButton.onClick);
        GameObjectHelper.MakeEventDelegate (this,
            this.BuyCoinButton, "OnClickBtnBuyCoinHandler",
            this.BuyCoinButton.onClick);
        GameObjectHelper.MakeEventDelegate (this,
            this.GachaButton, "OnClickBtnHandler",
            this.GachaButton.onClick);
        GlobalConfig.GetInstance().AddEventListener(GlobalConfig.RewardCoinEventName, base.gameObject,
            "OnCompleteRewardCoinHandler", 0, false);
        GlobalConfig.GetInstance().AddEventListener(GlobalConfig.BuyCoinEventName, base.gameObject,
            "OnCompleteRewardCoinHandler", 0, false);
    }

    private void LaunchPanelFalseExec() {
        this.LaunchPage(false);
    }

    /// <summary>
    /// Alternates the face between two sprites. Face 1 stays for 0.1–0.2 s and face 0 for 0.4–1.5
    /// s, giving short blinks. It loops until StopAllCoroutines.
    /// </summary>
    private IEnumerator ExecCharacAni() {
        int faceIndex = 0;
        while (true) {
            this.CharacterFaceSprite.spriteName = string.Format("CharacFace{0}", faceIndex);
            if (faceIndex == 1) {
                yield return new WaitForSeconds (Random.Range(0.1f, 0.2f));
            } else {
                yield return new WaitForSeconds (Random.Range(0.4f, 1.5f));
            }
            faceIndex = faceIndex + 1;
            if (faceIndex > 1) {
                faceIndex = 0;
            }
        }
    }

    /// <summary>
    /// Turns on emission and restarts playback on every particle system under the effect, including
    /// nested children.
    /// </summary>
    private void ApplyBreakRecordEffect() {
        BreakRecordEffect.gameObject.SetActive(true);
        ParticleSystem[] array = BreakRecordEffect.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem particleSystem in array) {
            particleSystem.enableEmission = true;
            particleSystem.Play();
        }
    }

    /// <summary>
    /// OK, close and gacha fall through to popping this panel's popup entry and playing the click
    /// sound. The reward-ad branch returns early, so the panel stays open and registered. Unknown
    /// senders are ignored without sound.
    /// </summary>
    public void OnClickBtnHandler(UIWidgetContainer sender) {
        if (sender == this.OkButton) {
            ADManager.GetInstance().SetVisibleFullBanner(false);
            MainPanelScript.Instance.GotoIntroPanel();
        } else if (sender == this.RewardAdButton.rewardButton) {
            // Checking first keeps repeated ad presses from adding the completion listener again,
            // which would run the reward more than once per ad.
            if (!ADManager.GetInstance().HasEventListener(ADManager.MediaCompleteEvent, base.gameObject, "OnCompleteUnityADSHandlerAtResultPanel")) {
                ADManager.GetInstance().AddEventListener(ADManager.MediaCompleteEvent, base.gameObject, "OnCompleteUnityADSHandlerAtResultPanel", 0, true, string.Empty);
            }
            ADManager.GetInstance().PlayUnityAds();
            this.RewardAdButton.transform.GetComponent<GarronixElasticScale>().StopButtonAni();
            return;
        } else if (sender == this.CloseButton) {
            ADManager.GetInstance().SetVisibleFullBanner(false);
            MainPanelScript.Instance.GotoIntroPanel();
        } else if (sender == this.GachaButton) {
            // The gacha view is opened before switching to the intro panel, so it shows on top
            // once the intro appears.
            IntroScript.Instance.GachaView.LaunchPanel(true);
            MainPanelScript.Instance.GotoIntroPanel();
        } else {
            return;
        }
        PopupListManager.GetInstance().PopList(ClosePopupPanelFromPopupListManager, false);
        SoundCenter.GetInstance().PlaySound("Sounds/Common/NormalClickSnd", false, 1f, 0f);
    }

    private void OnClickBtnBuyCoinHandler(UIWidgetContainer sender) {
        MainPanelScript.Instance.GoldShop.LaunchPanel(true);
        SoundCenter.GetInstance().PlaySound("Sounds/Common/NormalClickSnd", false, 1f, 0f);
    }

    private void OnCompleteLaunchHandler() {
        base.gameObject.SetActive(false);
    }

    private void OnUpdateScoreHandler(float value) {
        this.ScoreLabel.text = string.Format("{0:#,0}", Mathf.FloorToInt(value));
    }

    /// <summary>
    /// If the panel was closed before the scale-in ended, this does nothing. Otherwise it staggers
    /// the OK and ad button bounces by 0.4 s and restarts the face coroutine after stopping any
    /// earlier one.
    /// </summary>
    private void OnCompleteLaunchPanelAtResultPanel() {
        if (this.isLaunched) {
            OkButton.transform.GetComponent<GarronixElasticScale>().PlayButtonAni(-1f, -1f, 0.0f, -1, true);
            RewardAdButton.transform.GetComponent<GarronixElasticScale>().PlayButtonAni(-1f, -1f, 0.4f, -1, true);
            base.StopAllCoroutines();
            base.StartCoroutine(ExecCharacAni());
            this.DispatchEvent(new GameEvent(CompleteLaunchEventName));
        }
    }

    private void OnUpdateCoinInfoHandler(float ratio) {
        // Interpolates and rounds up. From 1,200 to 1,500, ratio 0.5 gives 1,350 and ratio 0.01
        // gives 1,203. In the tutorial the number is wrapped in strike-through tags.
        int num = Mathf.CeilToInt((float)this.startCoin + (float)(this.targetCoin - this.startCoin) * ratio);
        if (!this.isTutorial) {
            CoinLabel.text = string.Format("{0:#,0}", num);
        } else {
            CoinLabel.text = string.Format("[s]{0:#,0}[/s]", num);
        }
    }

    private void OnCompleteUnityADSHandlerAtResultPanel(AdCompleteArgs args) {
        // Integer Random.Range excludes the upper bound, so the grant is 80 to 98 coins.
        int incentive = Random.Range(80, 99);
        GlobalConfig.GetInstance().RewardCoin(incentive, false);
        Vector3 target = CoinDisplay.GetCoinIconPos();
        Transform mediatPosOne = RewardAdButton.coinTargetSprite.transform;
        // The middle waypoint lies 200 local units behind the ad button's coin sprite, giving the
        // flight a curve toward the coin icon.
        Vector3 mediatPosTwo = mediatPosOne.position + transform.TransformVector (Vector3.back * 200f);
        float damping = 1.5f;
        // Integer division happens before the multiply. For 95 coins, 95 / 10 = 9, and 9 * 2 = 18
        // flying coins; rounding up an integer changes nothing.
        DispCoinEffect.FlyCoin(Mathf.CeilToInt(incentive / 10 * 2),
            mediatPosOne, mediatPosTwo,
            target, damping,
            CoinDisplay.HitCoinEffect,null, OnStartRewardCoinCallback);
        RewardAdButton.OnCompleteAdver(incentive);
    }

    /// <summary>
    /// Animates the coin display to the config's current total after a 0.7 s delay, which leaves
    /// time for the flying coins to arrive.
    /// </summary>
    private void OnCompleteRewardCoinHandler(GameEvent args) {
        CoinDisplay.UpdateCoinInfo(
            GlobalConfig.GetInstance().CoinCount, true, 0.5f, 0.7f);
        SoundCenter.GetInstance().PlaySound("Sounds/Common/DropCoinSnd", false, 1f, 0f);
    }

    /// <summary>
    /// Forwards the moment the coin flight starts to the ad button so it can react to the grant.
    /// </summary>
    private void OnStartRewardCoinCallback() {
        RewardAdButton.OnStartRewardCoinCallback();
    }

}
