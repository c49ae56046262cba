/*
 * Runs a reward-video button with a one-hour cooldown that survives restarts through a saved
 * timestamp. LaunchPanel initialises once: it loads the last-reward time from a file under
 * persistentDataPath, wires the click handler and picks Ready or CoolingDown from that time. A
 * click in Ready plays an ad through ADManager; its completion event rolls a random coin amount,
 * runs a coin fly effect and credits the coins. When the effect finishes, the current time is
 * saved and a per-second countdown runs until the hour has passed, then the button returns to
 * Ready.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using GARRONIX;

public class RewardAdverBtn : MonoBehaviour 
{
    public UILabel rewardCountLabel; 
    public UILabel cooldownLabel;
    public UISprite readySprite;
    public UISprite coinTargetSprite;
    public UIButton rewardButton;
    /// <summary>
    /// Makes LaunchPanel run setup, file loading and click wiring only on the first launch, so the
    /// click delegate is added once.
    /// </summary>
    private bool isInit;
    /// <summary>
    /// Built in LoadHaveRewardAdverInfo; SaveHaveRewardAdverInfo writes to this path, so loading
    /// must happen before any save.
    /// </summary>
    private string saveRewardAdverInfoFileName;
    private int rewardCoin;
    /// <summary>
    /// Time of the last reward; the cooldown ends one hour after it.
    /// </summary>
    private DateTime dtHaveRewardAdver;

    private enum RewardState
    {
        /// <summary>
        /// None is only set by SetInit, and leaves the button disabled until another state is
        /// chosen.
        /// </summary>
        None = 0,
        Ready,
        Rewarding,
        CoolingDown,
    }
    private RewardState state;
    /// <summary>
    /// Fetched from coinTargetSprite on first use in OnStartRewardCoinCallback, then reused.
    /// </summary>
    private GarronixButtonScale letbButton;

    private sealed class DateTimeOnlyBinder : SerializationBinder
    {
        /// <summary>
        /// Allows only DateTime through deserialization; any other type in the file throws, which
        /// the load's catch turns into a message.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (typeName == typeof(DateTime).FullName)
            {
                return typeof(DateTime);
            }
            throw new SerializationException("Unexpected type in reward advert cache: " + typeName);
        }
    }
    
    private void SetInit()
    {
        isInit = true;
        state = RewardState.None;
        rewardCountLabel.gameObject.SetActive(false);
        cooldownLabel.gameObject.SetActive(true);
        cooldownLabel.text = "00:00";
        readySprite.gameObject.SetActive(false);
        rewardButton.isEnabled = false;
    }
    private void ChkState()
    {
        // Example: last reward at 10:00 and now 10:20 gives 40 minutes left, so CoolingDown; at
        // 11:00 or later the span is zero or negative, so Ready.
        TimeSpan ts = dtHaveRewardAdver.AddHours(1) - DateTime.Now;
        if(ts.TotalSeconds <= 0)
        {
            ChangeState(RewardState.Ready);
            return;
        }
        ChangeState(RewardState.CoolingDown);
    }
    private void ChangeState(RewardState changeState)
    {
        state = changeState;
        switch(state)
        {
        case RewardState.Ready:
            {
                rewardCountLabel.gameObject.SetActive(false);
                cooldownLabel.gameObject.SetActive(false);
                readySprite.gameObject.SetActive(true);
                coinTargetSprite.gameObject.SetActive(true);
                rewardButton.isEnabled = true;
            }
            break;
        case RewardState.Rewarding:
            {
                rewardCountLabel.gameObject.SetActive(true);
                cooldownLabel.gameObject.SetActive(false);
                readySprite.gameObject.SetActive(false);
                coinTargetSprite.gameObject.SetActive(true);
                rewardButton.isEnabled = true;
            }
            break;
        case RewardState.CoolingDown:
            {
                rewardCountLabel.gameObject.SetActive(false);
                cooldownLabel.gameObject.SetActive(true);
                readySprite.gameObject.SetActive(false);
                coinTargetSprite.gameObject.SetActive(false);
                rewardButton.isEnabled = false;
                // A coroutine cannot be started on an inactive GameObject, so in that case the
                // countdown is skipped and only a message is shown.
                if(!gameObject.activeSelf)
                {
                    MessageBox.GetInstance().ShowMessage("RewardAdverBtn inactive  !!!!");
                    return;
                }
                // Stops any earlier countdown so two never update the label at once.
                StopAllCoroutines();
                StartCoroutine(ChkCoolTime());
            }
            break;
        }
    }
    private void ShowAdver()
    {
        StopAllCoroutines();
        // The listener is added by method name only if not already registered, so repeated clicks
        // don't stack handlers; renaming the handler breaks this link.
        if (!ADManager.GetInstance().HasEventListener(ADManager.MediaCompleteEvent, gameObject, "OnCompleteUnityADSHandlerAtRewardAdverBtn"))
        {
            ADManager.GetInstance().AddEventListener(ADManager.MediaCompleteEvent, gameObject, "OnCompleteUnityADSHandlerAtRewardAdverBtn");
        }
        ADManager.GetInstance().PlayUnityAds();
    }
    private void RewardCoinAsCompleteAdver()
    {
        ChangeState(RewardState.Rewarding);

        Vector3 calFlyDestPos = IntroScript.Instance.CoinDisplay.GetCoinIconPos();
        // Takes the sprite's position into this button's local space, moves it 100 units along
        // local -z, and converts back to world space for the effect start.
        Vector3 calEffectStartPos = transform.TransformPoint(transform.InverseTransformPoint(coinTargetSprite.transform.position) + Vector3.back * 100f);

        float effectFlyTime = 1.5F;

        //  코인 값 랜덤 뽑기. 90 ~ 109
        rewardCoin = UnityEngine.Random.Range(90, 110);
        rewardCountLabel.text = string.Format("{0:#,0}", rewardCoin);

        // The coin count uses integer division before the float multiply: 95 / 10 gives 9, times 2
        // gives 18 coins. The three methods are handed over as callbacks for the effect.
        DispCoinEffect.FlyCoin(Mathf.CeilToInt(rewardCoin / 10 * 2f), coinTargetSprite.transform, calEffectStartPos, calFlyDestPos, effectFlyTime, ApplyDecreaseCoin, CompleteApplyDecreaseCoin, OnStartRewardCoinCallback);
    }
    public void LaunchPanel(bool work)
    {
        if(work)
        {
            gameObject.SetActive(true);
            // Later launches only re-check the saved time, which also restarts the countdown if
            // still cooling down.
            if(!isInit)
            {
                SetInit();
                LoadHaveRewardAdverInfo();
                AddEvent();
            }else
            {
                ChkState();
            }
        }
    }
    private void LoadHaveRewardAdverInfo()
    {
        saveRewardAdverInfoFileName = string.Format("{0}{1}{2}", Application.persistentDataPath, Path.DirectorySeparatorChar, FileHelper.StripFileName(GlobalConfig.GetInstance().GetEncryptFileNameString("cacheRewardAdverInfo")));
        // A file that fails to read leaves the state set by SetInit, with the button disabled.
        if (File.Exists(saveRewardAdverInfoFileName))
        {
            try
            {
                using (FileStream fs = new FileStream(saveRewardAdverInfoFileName, FileMode.Open))
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    bf.Binder = new DateTimeOnlyBinder();
                    dtHaveRewardAdver = (DateTime)bf.Deserialize(fs);    // 마지막 보상주고 광고 받은 시간    
                    ChkState();
                }
            }
            catch (System.Exception e)
            {
                MessageBox.GetInstance().ShowMessage(string.Format("RewardAdver>LoadHaveRewardAdverInfo Exception :{0} sf:{1}", e.Message, e.StackTrace));
            }
        }
        else
        {
            // No file yet: writing a time one hour back makes the first launch ready right away.
            SaveHaveRewardAdverInfo(true);
            ChangeState(RewardState.Ready);
        }
    }
    private void SaveHaveRewardAdverInfo(bool isInit = false)
    {
        try
        {
            using (FileStream fs = new FileStream(saveRewardAdverInfoFileName, FileMode.Create))
            {
                // With isInit true the stored time is an hour ago, so ChkState sees the cooldown
                // as already over; otherwise the cooldown starts now.
                dtHaveRewardAdver = isInit ? DateTime.Now.AddHours(-1) : DateTime.Now;                                      
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(fs, dtHaveRewardAdver);     // 현재 주고 받은 현재 시간
            }
        }
        catch(System.Exception e)
        {
            MessageBox.GetInstance().ShowMessage(string.Format("RewardAdver>SaveHaveRewardAdverInfo Exception :{0} sf:{1}", e.Message, e.StackTrace));
        }
    }
    private IEnumerator ChkCoolTime()
    {
        // Works from a copy of the reward time taken when the countdown starts.
        DateTime dtHaveRewardAdver = this.dtHaveRewardAdver;
        DateTime dtHaveRewardAdverValidTime = dtHaveRewardAdver.AddHours(1);
        TimeSpan coolTime = dtHaveRewardAdverValidTime - DateTime.Now;
        GarronixButtonScale letsbButton = cooldownLabel.GetComponent<GarronixButtonScale>();

        while(true)
        {
            coolTime = dtHaveRewardAdverValidTime - DateTime.Now;
            // Shows only minutes and seconds; the span stays under an hour, so 40 minutes 5
            // seconds reads "40:05".
            cooldownLabel.text = string.Format("{0:00}:{1:00}", coolTime.Minutes, coolTime.Seconds);
            // Pulses the cooldown label once per tick.
            letsbButton.OnHoverForce(true, 1.3f, 0.08f, 0.6f, 0.12f);
            if (coolTime.TotalSeconds <= 0) break;
            yield return new WaitForSeconds(1f);
        }

        // On expiry the timestamp is rewritten to an hour ago, so a reload before a new ad still
        // finds the button ready.
        SaveHaveRewardAdverInfo(true);
        ChangeState(RewardState.Ready);
    }
    private void AddEvent()
    {
        // Hooks up the handler by method name, so OnClickBtnHandler must keep that name.
        GameObjectHelper.MakeEventDelegate(this, rewardButton, "OnClickBtnHandler", rewardButton.onClick);
    }
    private void OnClickBtnHandler(UIWidgetContainer go)
    {
        // Clicks in any other state only play the warning sound.
        if (state == RewardState.Ready)
        {
            ShowAdver();
            SoundCenter.GetInstance().PlaySound("Sounds/Common/NormalClickSnd");
        }
        else
        {
            SoundCenter.GetInstance().PlaySound("Sounds/Common/WarningSnd");
        }
    }
    private void OnCompleteUnityADSHandlerAtRewardAdverBtn(AdCompleteArgs e)
    {
        RewardCoinAsCompleteAdver();
    }
    private void ApplyDecreaseCoin()
    {
        IntroScript.Instance.CoinDisplay.HitCoinEffect();
        // The enabled flag acts as a one-time guard: the first call disables the button and
        // credits the coins, later calls only play the hit effect.
        if(rewardButton.isEnabled)
        {
            rewardButton.isEnabled = false;
            GlobalConfig.GetInstance().RewardCoin(rewardCoin);
        }
    }
    private void CompleteApplyDecreaseCoin()
    {
        // Saving the current time here is what starts the one-hour cooldown.
        SaveHaveRewardAdverInfo();
        ChangeState(RewardState.CoolingDown);
    }
    private void OnStartRewardCoinCallback()
    {
        if (letbButton == null)
        {
            letbButton = coinTargetSprite.GetComponent<GarronixButtonScale>();
        }
        
        letbButton.OnHoverForce(true, 1.0f , 0,  .4f,.4f);
    }
}
