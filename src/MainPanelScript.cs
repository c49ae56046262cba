/*
 * Runs one play session: it holds the game mode and a game state that is broadcast to listeners as
 * a GameStateEvent, and it drives the panels, sounds, ads and back-key handling around start,
 * pause, game over, continue and return to the intro. StartGame switches the mode and checks the
 * tutorial data, then RealStartGame counts the play and moves the state to Start after 0.2
 * seconds. GameOut leads to the continue panel or to the results, and GotoIntroPanel returns to
 * the title. A play counter stored in PlayerPrefs drives a review request, and its coin reward is
 * granted when the app resumes after the store page was opened.
 */
using UnityEngine;
using Vectrosity;
using System.Collections;
using GooglePlayGames;

public class MainPanelScript : EventDispatcher
{
    /// <summary>
    /// The first Awake sets this; a later instance leaves it unchanged and only shows an error
    /// message.
    /// </summary>
    public static MainPanelScript Instance;

    public enum GameMode
    {
        Tutorial,
        Challenge,
        Online
    }

    public bool IsTutorial;

    public IntroScript IntroPanel;
    public ResultPanel ResultPanel;
    public VSResultPanel VsResultPanel;
    public ResultContinuePanel ContinuePanel;
    public PlayGuideModule PlayGuide;
    public BuyItemPanel ItemShop;
    public BuyGoldPanel GoldShop;
    public PausePanel Pause;

    public GameMode CurrentMode;
    public GameMode PreviousMode;

    /// <summary>
    /// This PlayerPrefs flag keeps review prompts on while it is 1, which is also the default when
    /// it is unset; DontShowReview writes 0 to stop them.
    /// </summary>
    private string DontShowReviewKey = "dontShowRequestReview";
    /// <summary>
    /// Counts game starts since the last prompt: RealStartGame adds one, and ChkRecommendReview
    /// resets it once it reaches 5.
    /// </summary>
    public string RecommendCountKey = "chkRequestReviewCnt";

    private bool isPaused = false;
    private int playCount = 0;

    /// <summary>
    /// Set when the store page is opened from the review prompt. While it stays true, every resume
    /// shows the reward message again until OK clears it.
    /// </summary>
    private bool isWaitingReviewReward = false;
    private int reviewReward = 0;

    public GameStateEvent.GameState State { get; private set; }

    public bool IsSpecialModeChanged
    {
        get {
            // Example: Challenge to Online gives true, Tutorial to Challenge gives false, and
            // Online to Online gives false.
            return (CurrentMode != PreviousMode) && ((CurrentMode == GameMode.Online) || (PreviousMode == GameMode.Online));
        }
    }

    public bool IsPaused
    {
        get { return isPaused; }
    }

    public int PlayCount
    {
        get { return playCount; }
    }

    public static string EscapeIntroPopupEvent = "dispEscapeIntroPopupEvent";
    public static string ChangeGameModeEvent = "changeGameModeAtMainPanel";

    void Awake()
    {
        if (Instance) {
            MessageBox.GetInstance().ShowMessage("MainPanel>Awake Exception instance is not null ! ");
            return;
        }
        Instance = this;
        State = GameStateEvent.GameState.Stop2;

        // Turns off physics collisions between these two layers for the whole scene.
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("NGUILayer"), LayerMask.NameToLayer("BlockBGPanelLayer"));
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (isWaitingReviewReward && !pauseStatus) {
            Debug.Log("BuyItemPanel>OnApplicationPause pauseStatus :" + pauseStatus + "  reward at review !");

            string message = LocalizeModule.GetValue("RewardReview", "소중한 리뷰를 작성해 주셔서 감사합니다");
            // Each "%" becomes the grouped reward, so 1500 becomes "1,500". The coins are granted
            // only when OK runs RewardAsReview.
            message = message.Replace("%", string.Format("{0:#,0}", reviewReward));

            MessageBox.GetInstance().ShowMessage(message, new string[]{
                LocalizeModule.GetValue("OK", "확인")
            }, new System.Action<object>[]{
                RewardAsReview
            }, null, 0f, false, null, false);
        }
    }

    public void StartGame(GameMode mode)
    {
        ChangeGameMode(mode);

        // If the tutorial info file is missing, the mode has already changed but play does not
        // start; the only button reloads the version data.
        if (!System.IO.File.Exists(UpdateModule.GetInstance().tutorialInfoPath)) {
            MessageBox.GetInstance().ShowMessage("MainPanelScript>StartGame Exception tutorial not exist persistPath !", new string[]{
                "reload"
            }, new System.Action<object>[]{
                (object arg) =>
                {
                    UpdateModule.GetInstance().LoadVersionData(false);
                }
            });
            return;
        }

        isPaused = false;

        TutorialManager.Instance.StartGame();
        ItemShop.StartGame();
        ContinuePanel.GameStart();

        // This dispatches a state other than Start; RealStartGame moves to Start later.
        ChangeGameState(GameStateEvent.GameState.ANEGKJDNMAH, false);
    }

    public void RealStartGame (bool force = false)
    {
        // Online starts only when force is true, while Tutorial and Challenge always start.
        bool canStart = force;
        switch (CurrentMode) {
        case GameMode.Tutorial:
        case GameMode.Challenge:
            canStart = true;
            break;
        case GameMode.Online:
            break;
        }
        if (canStart) {
            if (IntroScript.Instance.IsLaunched) {
                IntroScript.Instance.LaunchPanel(false);
            }
            if (CurrentMode != GameMode.Tutorial) {
                playCount++;
            }

            AddRecommendCnt();

            // State keeps its previous value during the 0.2-second delay, while the banner,
            // back-key handler and start sound below are set up at once.
            StartCoroutine(ExecChangeGameState(GameStateEvent.GameState.Start, 0.2f));

            // This initial value is kept only if CurrentMode matches none of the three cases.
            AnalyticsScreen screen = AnalyticsScreen.GFGMDKEMLIK;
            switch (CurrentMode) {
            case GameMode.Tutorial:
                screen = AnalyticsScreen.GNCEJEBABHJ;
                break;
            case GameMode.Challenge:
                screen = AnalyticsScreen.CCIEHHCALGG;
                break;
            case GameMode.Online:
                screen = AnalyticsScreen.LGFFHDJKHEB;
                break;
            }
            IntroScript.Instance.LogScreenAtAnalytics(screen);

            ADManager.GetInstance().SetVisibleBottomBanner(true);
            
            // While playing, the back key reaches ClosePopupPanelFromPopupListManager, which asks
            // whether to return to the main screen.
            PopupListManager.GetInstance().PushList(ClosePopupPanelFromPopupListManager);
            SoundCenter.GetInstance().PlaySound("Sounds/Common/GameStartSnd");
        }
    }

    public bool GameOut()
    {
        // A repeated call returns false and does not dispatch the state again or reopen any panel.
        if (State.Equals(GameStateEvent.GameState.FGEDHMMONIM)) {
            return false;
        }
        ChangeGameState(GameStateEvent.GameState.FGEDHMMONIM, false);

        // A continue is offered only in Challenge and only when ContinuePanel allows it; every
        // other case goes to the results through GameOverBonusCount.
        if (ContinuePanel.IsPossibleContinueGame() && CurrentMode == GameMode.Challenge) {
            ContinuePanel.LaunchPanel(true);
            PlayGameOutSnd();
        } else {
            ShowResultPanel();
        }
        return true;
    }

    public void GamePause(bool pause)
    {
        // The event flag is true only for pause changes, and isPaused is updated after listeners
        // have been notified.
        ChangeGameState(pause ? GameStateEvent.GameState.OHIGEAFBJAI : GameStateEvent.GameState.IINELCEAEAH, true);
        isPaused = pause;
    }

    public void ContinueGame()
    {
        // A continue counts as another play in playCount but not in the review counter.
        playCount++;

        ChangeGameState(GameStateEvent.GameState.PMJEABOEEHL, false);
        BlockManager.Instance.ContinueGameAtGameOut();

        IntroScript.Instance.LogScreenAtAnalytics(AnalyticsScreen.NOEEKLPOAAB);

        PlayBGSnd();
        DailyMissionModule.Instance.ContinueGame();
    }

    public void ChangeGameState(GameStateEvent.GameState state, bool flag = false)
    {
        switch (state) {
        case GameStateEvent.GameState.PMJEABOEEHL:       // ContinueGame
            // State records a continue as Start so that IsPlayGame sees play again, while the
            // dispatched event keeps the original value so listeners can tell a continue from a
            // fresh start.
            this.State = GameStateEvent.GameState.Start;
            break;
        default:
            this.State = state;
            break;
        }
        DispatchEvent(new GameStateEvent(GameStateEvent.OANKGJBHFIO, state, flag));
    }

    public IEnumerator ExecChangeGameState(GameStateEvent.GameState state, float delay)
    {
        yield return new WaitForSeconds(delay);
        ChangeGameState(state, false);
    }

    public bool ChkViewFullBannerAtGameStart()
    {
        return false;
    }

    private void AddRecommendCnt()
    {
        int count = GlobalConfig.GetInstance().GetPlayerPrefs(RecommendCountKey, 0);
        ++count;
        GlobalConfig.GetInstance().SetPlayerPrefs(RecommendCountKey, count);
    }

    private void MinusRecommendChkCount()
    {
        // Decrements only while prompts are on, and never takes the count below 0.
        if (GlobalConfig.GetInstance().GetPlayerPrefs(DontShowReviewKey, 1) == 1) {
            int count = GlobalConfig.GetInstance().GetPlayerPrefs(RecommendCountKey, 0);
            if (count > 0) {
                --count;
                GlobalConfig.GetInstance().SetPlayerPrefs(RecommendCountKey, count);
            }
        }
    }

    private void ChkRecommendReview()
    {
        if (GlobalConfig.GetInstance().GetPlayerPrefs(DontShowReviewKey, 1) == 1) {
            int count = GlobalConfig.GetInstance().GetPlayerPrefs(RecommendCountKey, 0);
            // Example: after the fifth RealStartGame since the last reset, the next return to the
            // intro sets the count to 0 and shows the prompt 0.8 seconds later. Invoke finds the
            // method by its name string.
            if (count >= 5) {
                count = 0;
                GlobalConfig.GetInstance().SetPlayerPrefs(RecommendCountKey, count);

                Invoke("RecommendReview", 0.8f);
            }
        }
    }

    private void RecommendReview()
    {
        string message = string.Empty;
        try {
            // The reward comes from the reviewReward attribute of /Data/BuyItemPanel in the config
            // XML. A missing node or attribute, or text that is not an integer, falls back to 300
            // and shows the error text.
            reviewReward = global::System.Convert.ToInt32(PlayerSettings.GetInstance().ConfData.confXmlDoc.SelectSingleNode("/Data/BuyItemPanel").Attributes["reviewReward"].Value);
            message = LocalizeModule.GetValue("RequestReview", "젤리 큐브를 플레이 해주셔서 정말 감사합니다\n플레이 소감을 리뷰로 남겨 주시면\n젤리큐브를 더욱 재미있게 만드는데 힘이 됩니다.");
            // A reward of 300 becomes "[i]300[/i]" here, with no thousands grouping, unlike the
            // thank-you message.
            message = message.Replace("%", string.Format("[i]{0}[/i]", reviewReward));
        } catch (global::System.Exception e) {
            string errorMessage = e.Message;

            reviewReward = 300;
            MessageBox.GetInstance().ShowMessage("BuyItemPanel>RecommendReview Exception :" + errorMessage);
        }

        // The buttons map by order: the first opens the store page and the second turns prompts
        // off.
        MessageBox.GetInstance().ShowMessage(message, new string[]{
            LocalizeModule.GetValue("OK", "확인"), LocalizeModule.GetValue("DontShow", "그만보기")
        }, new System.Action<object>[]{
            GotoWriteReview, DontShowReview
        }, null, 0f, false, null, true, null, true);
    }

    private void GotoWriteReview(object sender)
    {
        // The store page id comes from GlobalConfig's AppPackage.
        string url = "https://play.google.com/store/apps/details?id=" + GlobalConfig.GetInstance().AppPackage;
        // The flag is set before the store opens, so the resume on returning triggers the reward
        // message in OnApplicationPause.
        isWaitingReviewReward = true;
        Application.OpenURL(url);
    }

    private void DontShowReview(object sender)
    {
        GlobalConfig.GetInstance().SetPlayerPrefs(DontShowReviewKey, 0);
    }

    private void RewardAsReview(object sender)
    {
        isWaitingReviewReward = false;
        // The flag is cleared first so that later resumes do not repeat the message, and then
        // future prompts are switched off as well.
        GlobalConfig.GetInstance().RewardCoin(reviewReward);
        DontShowReview(null);
    }

    public void ShowResultPanel(bool immediate = false)
    {
        GameOverBonusCount.Instance.ChkGameOverCount(immediate);
    }

    public void PlayBGSnd(float delay = 0.0f)
    {
        // Stopping the current track first means that a continue restarts the main track.
        SoundCenter.GetInstance().BGStopSound();
        SoundCenter.GetInstance().BGPlaySound("Sounds/Common/MainBGSnd", true, null, true, true, delay, 1.0f, OnStartMainBGSndHandler);
    }

    public void PlayGameOutSnd()
    {
        // Pauses the current background track, then starts the game-over track and two one-shot
        // effects.
        SoundCenter.GetInstance().BGPauseSound(true);
        SoundCenter.GetInstance().BGPlaySound("Sounds/Common/GameOverBGSnd", true, null, false, true, 1.5f);
        SoundCenter.GetInstance().PlaySound("Sounds/Common/GameOverSnd", false, 1.0f, 1.0f);
        SoundCenter.GetInstance().PlaySound("Sounds/Common/GameOverEffectSnd");
    }

    public void DispEscapeIntropopup()
    {
        DispatchEvent(new GameEvent(EscapeIntroPopupEvent));
    }

    public void ChangeGameMode(GameMode mode)
    {
        // CompleteTutorial and GotoIntroPanel clear IsTutorial without changing CurrentMode.
        IsTutorial = mode == GameMode.Tutorial;
        // PreviousMode is recorded before the event, so listeners can read IsSpecialModeChanged.
        PreviousMode = CurrentMode;
        CurrentMode = mode;
        DispatchEvent(new GameEvent(ChangeGameModeEvent));
    }

    public void GotoIntroPanel()
    {
        IsTutorial = false;
        // Stop2 is dispatched before the intro relaunches, so listeners stop play first.
        ChangeGameState(GameStateEvent.GameState.Stop2, false);
        // Removes the back-key handler pushed by RealStartGame (once stopped, as it refuses after game over).
        PopupListManager.GetInstance().PopList(ClosePopupPanelFromPopupListManager, false);
        IntroScript.Instance.LaunchPanel(true);

        PlayGuide.ChkEnableChallengeMode(true);

        ADManager.GetInstance().SetVisibleBottomBanner(false);
        SoundCenter.GetInstance().BGPlaySound("Sounds/Common/TitleBGSnd");

        // The review check runs last, so its prompt appears over the title screen.
        ChkRecommendReview();
    }

    public void ResumeAfterFullBanner()
    {
        
    }

    private bool ClosePopupPanelFromPopupListManager(bool showConfirm)
    {
        // Returning false refuses the back key during the tutorial, in the FGEDHMMONIM or GameOver
        // state, or in Online mode while Play Games is signed in.
        if (TutorialManager.isTutorialActive ||
            State.Equals(GameStateEvent.GameState.FGEDHMMONIM) ||
            State.Equals(GameStateEvent.GameState.GameOver)) {
            return false;
        }

        if (CurrentMode == GameMode.Online && PlayGamesPlatform.Instance.IsAuthenticated()) {
            return false;
        }

        // With showConfirm false, the request is accepted with no dialog.
        if (showConfirm) {
            MessageBox.GetInstance().ShowMessage(LocalizeModule.GetValue("GotoMain", "게임을 중지 하고\n메인 화면으로 이동 하시겠습니까?"), new string[] {
                LocalizeModule.GetValue("YES", "예"),LocalizeModule.GetValue("NO", "아니오")
            }, new System.Action<object>[] {
                (object arg) =>
                {
                    GotoIntroPanel();
                },
                (object arg) =>
                {
                    // Choosing No pushes this handler onto PopupListManager again, so the back key
                    // can ask once more.
                    PopupListManager.GetInstance().PushList(ClosePopupPanelFromPopupListManager); 
                }
            }, null, 0f, false, null, true, ClosePopupPanelFromPopupListManagerAsEscapeKey, false);

            DispEscapeIntropopup();
        }
        return true;
    }

    private bool ClosePopupPanelFromPopupListManagerAsEscapeKey(bool showConfirm)
    {
        PopupListManager.GetInstance().PushList(ClosePopupPanelFromPopupListManager);
        return true;
    }

    public void CompleteTutorial()
    {
        IsTutorial = false;
    }

    public bool IsPlayGame()
    {
        // True only in the Start state while TimeGage.CIKMKBAIIGA is false.
        return (State == GameStateEvent.GameState.Start) && !BlockManager.Instance.TimeGage.CIKMKBAIIGA;
    }

    public bool IsBonusCountMode()
    {
        return State.Equals(GameStateEvent.GameState.MHEPIKFOANK);
    }

    private void OnStartMainBGSndHandler()
    {
        
    }
}
