/*
 * Runs the in-game top panel: score and best-score tracking, a jewel progress bar that triggers
 * level-up block removal, a two-step score rollback, a blinking warning icon, and the particle
 * popups for crashed blocks. Start subscribes to game-state events, and the Start state calls
 * StartGame, which runs SetInit once and then SetStage each time. SetInit reads the XML tables,
 * builds the jewel root and registers the block, coin and button listeners, and SetStage resets
 * the round. A crash event flows through OnCrashBlockEventHandler into AddScore and sets a combo
 * bonus, which the next crashing AddJewelObj adds to the jewel count. When a jewel tween completes
 * the fill ratio is stored, and IsReadyLighting consumes it once it reaches 1, carrying any
 * overflow into the next threshold.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;


/// <summary>
/// Reached through the static Instance, which Awake assigns; the jewel counters are static as well,
/// so other code can read them without a reference.
/// </summary>
public class UITopPanel : EventDispatcher, IFeverHost {
    /// <summary>
    /// Assigned in Awake, so it is usable by other scripts' Start methods; if several panels exist,
    /// the last one to wake wins.
    /// </summary>
    public static UITopPanel Instance = null;
    /// <summary>
    /// Jewels counted toward the current level threshold. Zeroed by ResetJewelWeightDisp and set to
    /// the overflow after a level-up.
    /// </summary>
    public static int JewelCount = 0;
    /// <summary>
    /// Jewels gathered over the whole round; shown in JewelLabel and added to the saved JewelWeight
    /// when a Challenge round ends.
    /// </summary>
    public static int TotalJewels = 0;
    /// <summary>
    /// One weight per /Data/JewelWeight/CrashMatch/List node, in document order.
    /// </summary>
    private int[] JEWEL_WEIGHT_CRASH_MATCH_INFO;
    /// <summary>
    /// Indexed by combo count minus one in OnCrashBlockEventHandler, so combo 1 reads element 0 and
    /// the combo count must not exceed the number of FromCombo nodes.
    /// </summary>
    private int[] JEWEL_WEIGHT_COMBO_INFO;
    /// <summary>
    /// Passed with the score to GlobalConfig.ReportScore when a Challenge round ends.
    /// </summary>
    [HideInInspector] public string LeaderboardId;
    
    /// <summary>
    /// Event name used by AddScore when it dispatches ScoreEventArgs to listeners of this
    /// dispatcher.
    /// </summary>
    public static string AddScoreEventName = "addScoreEvent";
    /// <summary>
    /// Event name used by AddJewelObj for JelatineEventArgs.
    /// </summary>
    public static string AddJelatineEventName = "addJelatineEvent";
    
    /// <summary>
    /// Its _Color is lerped from BaseColor toward AlertColor while the warning icon blinks, and is
    /// set back to BaseColor when the warning stops or a stage starts.
    /// </summary>
    public Material FlashMaterial;
    public Color BaseColor;
    public Color AlertColor;
    public UILabel BestScoreTitleLabel;
    public UILabel BestScoreLabel;
    public UILabel ScoreLabel;
    public UILabel JewelLabel;
    public UISprite ScoreBackground;
    public UISprite NewRecordIcon;
    public UIProgressBar JewelProgressBar;
    public GameObject JewelPrefab;
    public GameObject ScoreRoot;
    public GameObject RankRoot;
    public UISprite[] LevelSprites;
    public JewelModelUITopObj TopJewel;
    /// <summary>
    /// Needs at least four entries: AddScore picks index 0 to 3 by score band.
    /// </summary>
    public Color[] ScoreColors;
    
    /// <summary>
    /// Indexed by Mathf.Min(4, block type), so it needs five entries; each inner array needs one
    /// texture per particle renderer of the explorer effect.
    /// </summary>
    public List<FragmentTexture> FragmentTextures;
    /// <summary>
    /// Indexed 0 to 3 by the blocker state of the crashed block in MakeExplorerDisturbBlockEffect.
    /// </summary>
    public List<DisturbExplodeTexture> DisturbTextures;
    
    public UIButton OptionButton;
    public UIOptionPanel OptionPanel;
    public ParticleObj_Garronix ExplorerEffect;
    public ParticleObj_Garronix VsExplorerEffect;
    public GameObject LevelUpEffect;
    public ParticleObj_Garronix ComboEffect;
    public ParticleObj_Garronix ScoreEffect;
    public ParticleObj_Garronix GoldEffect;
    public DispCoinEffect CoinEffect;
    
    public UISprite WarnIcon;
    
    public Camera UiCamera;
    
    private bool isInitialized = false;
    private bool isNewRecord = false;
    private int bestScore = 0;
    private int localBestScore = 0;
    private int score = 0;
    private int addScore = 0;
    /// <summary>
    /// Bonus jewels from the last combo; AddJewelObj adds them, and clears them, on the next call
    /// with isCrash set.
    /// </summary>
    private int plusItem = 0;
    /// <summary>
    /// Coins credited during the round, summed from reward-coin events and zeroed by SetStage.
    /// </summary>
    private int rewardCoins = 0;
    
    /// <summary>
    /// Half of the UI screen size, set in Start; popups are clamped inside plus or minus these
    /// values.
    /// </summary>
    private float posXLimit = 0.0f;
    private float posYLimit = 0.0f;
    /// <summary>
    /// Jewel threshold of the current level: the head of jewelWeightInfo_lv.
    /// </summary>
    private float maxWeight = 0.0f;
    /// <summary>
    /// Popup half-extents measured from the first popup placed; zero means not measured yet.
    /// </summary>
    private float calcTitleWidth = 0.0f;
    private float calcTitleHeight = 0.0f;
    /// <summary>
    /// Fill ratio stored when the last jewel tween ended; IsReadyLighting treats 1 or more as a
    /// finished level.
    /// </summary>
    private float addWeightComplete = 0.0f;
    
    /// <summary>
    /// TopJewel's position in this panel's local space, the target that flying jewels move to.
    /// </summary>
    private Vector3 dragArrowPosition = Vector3.zero;
    /// <summary>
    /// Panel's local position at Start; SetStage keeps only its y and z, while ReadyRematch and the
    /// Stop2 state restore all of it.
    /// </summary>
    private Vector3 jewelObjPosition = Vector3.zero;
    private Vector3 comboDispPos = Vector3.zero;

    public Transform JewelRoot;
    
    /// <summary>
    /// Current jewel snapshot stored with score rollbacks; rebuilt from TotalJewels by
    /// ResetJewelWeightDisp.
    /// </summary>
    private ScreenMargins rollback_jewelInfo;
    private List<JewelModelObj> jewelObjList;
    private RollbackStore scoreRollbackInfo;
    /// <summary>
    /// Per-round copy of the threshold list; IsReadyLighting removes its head on each level-up.
    /// </summary>
    private List<int> jewelWeightInfo_lv;
    private List<int> jewelWeightInfo_normal;
    private List<int> jewelWeightInfo_vs;
    
    public int BaseScoreValue = 500;

    public bool IsNewRecord {
        get { return isNewRecord; }
    }
    
    public int BestScore {
        get { return bestScore; }
    }
    
    public int LocalBestScore {
        get { return localBestScore; }
    }
    
    public int Score {
        get { return score; }
    }
    
    public int RewardCoins {
        get { return rewardCoins; }
    }
    
    public ScreenMargins CurrentWeight {
        get { return rollback_jewelInfo; }
    }

    /// <summary>
    /// Sets the singleton before any Start runs, so other scripts can reach the panel from their
    /// own Start.
    /// </summary>
    void Awake() {
        Instance = this;
    }

    /// <summary>
    /// Captures layout values and subscribes to game-state changes; the rest of the setup waits for
    /// the Start game state.
    /// </summary>
    void Start() {
        posXLimit = LayoutManager.UiScreenWidth * 0.5f;
        posYLimit = LayoutManager.UiScreenHeight * 0.5f;
        
        // The handler is bound by its method name string, so renaming ChangeGameStateHandler
        // silently breaks the subscription.
        MainPanelScript.Instance.AddEventListener(GameStateEvent.OANKGJBHFIO, gameObject, "ChangeGameStateHandler", -2, false, GetType().Name);
        
        // transform.Find returns null when the child is missing, and reading localPosition then
        // throws.
        comboDispPos = transform.Find("ComboDispPosObj").localPosition;
        // Captured before any round moves the panel, so later code can restore the original
        // placement.
        jewelObjPosition = transform.localPosition;
        JewelProgressBar.value = 0;
        
        
        // The developer button stays visible in the editor only and is hidden in player builds.
        var btn_Dev =  transform.Find("btn_Dev");
        if(btn_Dev != null) {
            btn_Dev.gameObject.SetActive(Application.isEditor ? true:false);
        }
    }

    /// <summary>
    /// SetInit runs on the first Start state only; SetStage runs every time. SetStage depends on
    /// the lists, pool and rollback store made in SetInit, so the order matters.
    /// </summary>
    private void StartGame() {
        if(isInitialized == false) {
            isInitialized = true;
            SetInit();
        }
        SetStage ();
    }

    private void SetInit() {
        // Only the XML reading is guarded: a failure shows the stack trace and setup goes on with
        // whatever arrays were filled.
        try {
            LeaderboardId = "YOUR_LEADERBOARD_ID";

            XmlDocument xmlDoc = PlayerSettings.GetInstance().ConfData.confXmlDoc;

            XmlNodeList crashMatchList = xmlDoc.SelectNodes("/Data/JewelWeight/CrashMatch/List");
            JEWEL_WEIGHT_CRASH_MATCH_INFO = new int[crashMatchList.Count];
            for(int i = 0; i < JEWEL_WEIGHT_CRASH_MATCH_INFO.Length; i++ ) {
                // Convert.ToInt32 throws on a missing or non-numeric weight attribute, which lands
                // in the catch below.
                JEWEL_WEIGHT_CRASH_MATCH_INFO[i] = Convert.ToInt32(crashMatchList[i].Attributes["weight"].Value);
            }

            XmlNodeList comboDataList = xmlDoc.SelectNodes("/Data/JewelWeight/FromCombo/List");
            JEWEL_WEIGHT_COMBO_INFO = new int[comboDataList.Count];
            for(int i = 0; i < JEWEL_WEIGHT_COMBO_INFO.Length; i++ ) {
                JEWEL_WEIGHT_COMBO_INFO[i] = Convert.ToInt32(comboDataList[i].Attributes["weight"].Value);
            }

            jewelWeightInfo_normal = new List<int>();
            // Jewel counts per level for every mode except Online; SetStage copies one of these
            // two lists.
            XmlNodeList levelUpJewelCountList = xmlDoc.SelectNodes("/Data/JelatinInfo/List");
            for(int i = 0, iMax = levelUpJewelCountList.Count; i < iMax; i++) {
                jewelWeightInfo_normal.Add(Convert.ToInt32(levelUpJewelCountList[i].Attributes["count"].Value));
            }
            
            jewelWeightInfo_vs = new List<int>();
            // Thresholds used in Online mode.
            XmlNodeList levelUpJewelCountList2 = xmlDoc.SelectNodes("/Data/VS/JelatinInfo/List");
            for(int i = 0, iMax = levelUpJewelCountList2.Count; i < iMax; i++) {
                jewelWeightInfo_vs.Add(Convert.ToInt32(levelUpJewelCountList2[i].Attributes["count"].Value));
            }
        } catch(Exception e) {
            MessageBox.GetInstance().ShowMessage("UITopPanel>SetInit Exception :" + e.StackTrace);
        }

        BlockOtherUI uiBlock = BlockManager.Instance.OtherUI;
        Transform tParent = WarnIcon.transform.parent;
        // The warning icon is placed at the block preview root, converted into the icon parent's
        // local space.
        Vector3 tPos = WarnIcon.transform.parent.InverseTransformPoint(uiBlock.PreviewRoot.transform.position);

        // Block spacing converted into the same local space, so the offset below matches the
        // preview's on-screen size.
        Vector3 tSize = tParent.InverseTransformVector(Vector3.one * BlockOtherUI.PreviewBlockSpacing);
        // For example, with a 100 by 50 icon and a spacing of 40 local units, x shifts by
        // jewelObjPosition.x + 50 - 20 and y by 25 + 20 = 45.
        Vector3 tAdd = new Vector3(
            jewelObjPosition.x + (WarnIcon.width * 0.5f) - tSize.x * 0.5f, 
            WarnIcon.height * 0.5f + (tSize * 0.5f).y, 
            0);
        tPos += tAdd;
        WarnIcon.transform.localPosition = tPos;

        // Creates the pool list that SetStage loops over, so it must run before the first
        // SetStage.
        MakeJewelInfo();
        // Read while TopJewel is still active, just before it is hidden.
        dragArrowPosition = transform.InverseTransformPoint(TopJewel.transform.position);
        TopJewel.gameObject.SetActive(false);
        OptionPanel.gameObject.SetActive (false);

        // A missing prefab is only reported; GetUsableJewel would fail on it later.
        if(JewelPrefab == null) {
            MessageBox.GetInstance().ShowMessage("UITopPanel>Start Exception jewelPrefabs is null ! ");
        }

        // Created here, so SetStage's ResetCacheData has a store to clear.
        scoreRollbackInfo = new RollbackStore();
        
        // On Chinese systems the title and icons switch sprites; IsChineseOriginal picks between
        // the two Chinese sprite sets.
        if(LocalizeModule.GetInstance().IsChineseSystem == true) {
            BestScoreTitleLabel.text = LocalizeModule.GetValue("BestScore", "BestScore");
            BestScoreTitleLabel.OBCMGAGLJNH = LocalizeModule.GetInstance().DefaultFont;
            bool isChinese = LocalizeModule.GetInstance().IsChineseOriginal();
            NewRecordIcon.spriteName = isChinese == false ? "newRecordIcon_cnTD" : "newRecordIcon_cn";
            WarnIcon.spriteName = isChinese == false ? "warning_cnTD" : "warning_cn";
        }
        
        // Listeners are registered inside the once-only setup, so repeated rounds do not add
        // duplicates.
        AddEvent();
    }

    /// <summary>
    /// Resets every per-round value and widget; StartGame calls it on each Start state.
    /// </summary>
    public void SetStage() {
        isNewRecord = false;
        addScore = 0;
        score = 0;
        JewelCount = 0;
        TotalJewels = 0;
        plusItem = 0;
        rewardCoins = 0;
        // A copy is made, so the level-ups that remove its head leave the config list intact for
        // later rounds.
        jewelWeightInfo_lv = new List<int>((
            MainPanelScript.Instance.CurrentMode != MainPanelScript.GameMode.Online ? jewelWeightInfo_normal : jewelWeightInfo_vs).ToArray());
        // First() throws if the chosen JelatinInfo list has no entries.
        maxWeight = jewelWeightInfo_lv.First();
        addWeightComplete = 0f;
        
        // Runs after TotalJewels is zeroed, so the new snapshot starts from zero.
        ResetJewelWeightDisp();
        
        // Tutorial and Challenge show the score and option button; Online hides them; other modes
        // leave the visibility as it was.
        switch(MainPanelScript.Instance.CurrentMode) {
            case MainPanelScript.GameMode.Tutorial:
            case MainPanelScript.GameMode.Challenge: {
                ScoreRoot.SetActive(true);
                RankRoot.SetActive(true);
                UpdateBestScoreProp();
                ScoreLabel.text = string.Format("{0:#,0}", score);
                // The score background is sized 150 units wider than the best-score label.
                ScoreBackground.width = BestScoreLabel.width + 150;
                OptionButton.gameObject.SetActive(true);
                
                break;
            }
            case MainPanelScript.GameMode.Online: {
                ScoreRoot.SetActive(false);
                RankRoot.SetActive(false);
                OptionButton.gameObject.SetActive(false);
                break;
            }
        }

        JewelLabel.text = "0";
        // Resets the jewel count and bar again 0.5 seconds later, by method name; jewels counted
        // in that half second are cleared from JewelCount.
        this.Invoke("ResetJewelWeightDisp", 0.5f);
        
        TopJewel.gameObject.SetActive(true);
        TopJewel.ApplyLevelupCrashOnegroup(false);
        
        // The blink tween is cancelled before hiding, so it cannot keep changing FlashMaterial.
        LeanTween.cancel(WarnIcon.gameObject);
        WarnIcon.gameObject.SetActive(false);
        NewRecordIcon.gameObject.SetActive(false);
        FlashMaterial.SetColor("_Color", BaseColor);
        
        // Returns every pooled jewel to its start state.
        for(int i =0; i <jewelObjList.Count;i++){
            jewelObjList[i].ResetJewelModel();
        }

        transform.localPosition = new Vector3(0, jewelObjPosition.y, jewelObjPosition.z);
        // Clears the rollback snapshots, so a rollback cannot return to the previous round.
        ResetCacheData();
    }

    /// <summary>
    /// Saves the round's result: Challenge updates bestScore, the saved jewel total and the
    /// leaderboard, and Tutorial updates the training best. Other modes save nothing.
    /// </summary>
    private void GameOut() {
        switch(MainPanelScript.Instance.CurrentMode) {
            case MainPanelScript.GameMode.Challenge: {
                // For example, with a best of 1200 and a score of 1500, bestScore becomes 1500,
                // isNewRecord is set and 1500 is saved.
                int curBestScore = bestScore;
                bestScore = Mathf.Max(score, bestScore);

                if(curBestScore < bestScore) {
                    isNewRecord = true;
                    PlayerSettings.GetInstance().BestScore = bestScore;
                }
                NewRecordIcon.gameObject.SetActive(isNewRecord);
                // Jewels are added to the saved total in Challenge only.
                PlayerSettings.GetInstance().JewelWeight += TotalJewels;
                if(GlobalConfig.ConfigEnabled == true && MainPanelScript.Instance.CurrentMode == MainPanelScript.GameMode.Challenge)
                {
                    GlobalConfig.GetInstance().ReportScore(Convert.ToInt64(score), LeaderboardId);
                }
                break;
            }
            case MainPanelScript.GameMode.Tutorial: {
                // Tutorial keeps its best in localBestScore, saved as BestScoreTraining.
                int curBestScore = localBestScore;
                localBestScore = Mathf.Max(score, localBestScore);
                if(curBestScore < localBestScore) {
                    PlayerSettings.GetInstance().BestScoreTraining = localBestScore;
                }
               
                break;
            }
        }

    }
    
    /// <summary>
    /// Pushes the current score and jewel state; the store keeps the two newest snapshots.
    /// </summary>
    public void CacheRollbackInfo() {
        scoreRollbackInfo.CacheData(score, JewelCount, TotalJewels, rollback_jewelInfo);
    }

    /// <summary>
    /// Restores the older of the two snapshots and empties the store, so another rollback needs two
    /// new caches. For example, after caching 800 and then 1000, with the score now at 1300, the
    /// score returns to 800 and the label animates down over 0.3 seconds.
    /// </summary>
    public void Rollback() {
        if(IsPossibleRollbackInfo() == true) {
            int curScore = score;
            RollbackStore.RollbackSnapshot tRollbackInfo = scoreRollbackInfo.Rollback();
            score = tRollbackInfo.Score;
            JewelCount = tRollbackInfo.JewelCount;
            TotalJewels = tRollbackInfo.TotalJewels;
            rollback_jewelInfo = tRollbackInfo.Weight;
            // Recomputes the bar from the restored JewelCount.
            UpdateJewelWeightDisp(tRollbackInfo.Weight);
            
            // Stops a running add-score tween, so it cannot overwrite the restored value.
            LeanTween.cancel(ScoreLabel.gameObject);
            LeanTween.value(ScoreLabel.gameObject, curScore, score, 0.3f)
                .setEase(LeanTweenType.easeOutExpo)
                .setOnUpdate(OnUpdateAddScoreHandler);
        }
    }
    
    public void ResetCacheData() {
        scoreRollbackInfo.ResetCacheData();
    }
    
    /// <summary>
    /// The store holds at most two snapshots, so true means both slots are filled.
    /// </summary>
    public bool IsPossibleRollbackInfo() {
        return scoreRollbackInfo.Snapshots.Count > 1;
    }

    /// <summary>
    /// Adds points, updates the new-record flag, notifies listeners, animates the label and, when
    /// crashed block groups are given, shows a popup per group and plays a sound by score size.
    /// </summary>
    public void AddScore(int i_addScore,bool isAnimation = true, List<BlockInfo[]> blockInfoList = null,BlockCrashEvent crashBlockEvent = null) {
        // A zero amount is logged and ignored; negative amounts are applied, and the score is
        // clamped at 0.
        if(i_addScore == 0) {
            Debug.Log("UITopPanel>AddScore  Exception i_addScore is zero ! ");
            return;
        }
        score += i_addScore;
        score = Mathf.Max(0,score);

        // Once set, the flag stays on until SetStage; the bar is the Challenge best outside
        // Tutorial and the local best inside it.
        if(isNewRecord == false) {
            int refScore = MainPanelScript.Instance.CurrentMode != MainPanelScript.GameMode.Tutorial ? bestScore : localBestScore;
            if(score > refScore) {
                isNewRecord = true;
                NewRecordIcon.gameObject.SetActive(true);
            }
        }
        NewRecordIcon.gameObject.SetActive(isNewRecord);
        // Counts the blocks past the first two in each group: groups of 3 and 5 give 1 + 3 = 4.
        int blockCount = 0;

        if(blockInfoList != null) {
            for(int i = 0, iMax = blockInfoList.Count; i < iMax; i++) {
                if(blockInfoList[i].Length > 2) {
                    blockCount += blockInfoList[i].Length - 2;
                }
            }
        }

        DispatchEvent(new ScoreEventArgs(AddScoreEventName, i_addScore, score, TotalJewels, blockCount));

        // The animated path cancels any earlier score tween, then counts up from the old score
        // after a 0.3 second delay; the other path sets the label at once.
        if(isAnimation == true) {
            LeanTween.cancel (ScoreLabel.gameObject);
            LeanTween.value(ScoreLabel.gameObject, score - i_addScore, score, 0.3f)
                .setDelay(0.3f)
                .setEase (LeanTweenType.easeOutSine)
                .setOnUpdate (OnUpdateAddScoreHandler);
        } else {
            OnUpdateAddScoreHandler(score);
        }
        if(blockInfoList != null && blockInfoList.Count > 0) {
            Vector3 v3_dispPos = Vector3.zero;

            // Uses the default crash kind when no event is passed.
            BlockCrashEvent.BlockCrashKind crashKind = (crashBlockEvent != null) ? (BlockCrashEvent.BlockCrashKind)crashBlockEvent.FBAPKFPJFNP : default(BlockCrashEvent.BlockCrashKind);
            Camera mainCam = Camera.main;

            // Each group's popup sits at the mean initial position of its non-null blocks; groups
            // with no valid block are skipped.
            for(int i = 0; i < blockInfoList.Count; i++) {
                v3_dispPos = Vector3.zero;
                int tValidInfoCount = 0;
                foreach(BlockInfo info in blockInfoList[i]) {
                    if(info != null) {
                        tValidInfoCount++;
                        v3_dispPos += info.v3_initPos;
                    }
                }
                if(tValidInfoCount == 0) continue;
                v3_dispPos /= tValidInfoCount;

                // Board-local position to world, to the main camera's viewport, then out through
                // the UI camera with z zeroed, and finally into this panel's local space.
                Vector3 particlePos = mainCam.WorldToViewportPoint(BlockManager.Instance.BlockRoot.transform.TransformPoint(v3_dispPos));
                particlePos.z = 0f;
                particlePos = UiCamera.ViewportToWorldPoint(particlePos);
                particlePos = transform.InverseTransformPoint(particlePos);
                // Outside a pending fever a group needs more than 2 blocks for a combo popup;
                // while one is pending, more than 1 is enough.
                int minComboLength = FeverControl.Instance.IsFeverPending == false ? 2 : 1;
                // The first group never shows a combo popup. For example, outside fever with a
                // positive CIEDBGEBADL, group index 1 with 3 blocks shows one and with 2 blocks
                // does not.
                bool isComboDisp = crashBlockEvent.CIEDBGEBADL > 0 && i > 0 && blockInfoList[i].Length > minComboLength;
                
                if(isComboDisp) {
                    ParticleObj_Garronix combo_paticle_obj = ParticleEffectManager.GetInstance()
                        .MakeParticle(ParticleKind.JKIFLHIBJAI, ScoreEffect, 
                            particlePos, Vector3.one, false, null, 0);
                    combo_paticle_obj.transform.parent = transform;
                    // Combo popups are lifted above the score popup placed at the same point.
                    AssignDispScoreNComboPos(combo_paticle_obj, particlePos, true);
                    ScoreDispScript tScoreDispScript = combo_paticle_obj.GetComponent<ScoreDispScript>();
                    tScoreDispScript.DispScore(blockInfoList[i],i,i, crashKind);

                    if(LocalizeModule.GetInstance().IsChineseSystem == true) {
                        UISprite comboSprite = tScoreDispScript.GetComponent<UISprite>();
                        comboSprite.spriteName = LocalizeModule.GetInstance().IsChineseOriginal() == false ? "ComboImg_cnTD" : "ComboImg_cn";
                        comboSprite.MakePixelPerfect();
                    }
                }
                
                ParticleObj_Garronix get_particle_obj = ParticleEffectManager.GetInstance()
                    .MakeParticle(ParticleKind.EJJNJOHBIKG, ComboEffect, 
                        particlePos, Vector3.one, false, null, 0);
                get_particle_obj.transform.parent = transform;
                AssignDispScoreNComboPos(get_particle_obj, particlePos, false);
                GetScoreDispScript tGetScoreDispScript = get_particle_obj.GetComponent<GetScoreDispScript>();

                // Bands use the whole amount, not the group's share: below 1000 uses index 0, then
                // 1000, 2000 and 3000 and up use 1 to 3; 2500 picks ScoreColors[2].
                Color dispLabelColor = ScoreColors[0];
                if(i_addScore >= 3000) {
                    dispLabelColor = ScoreColors[3];
                } else if(i_addScore >= 2000) {
                    dispLabelColor = ScoreColors[2];
                } else if(i_addScore >= 1000) {
                    dispLabelColor = ScoreColors[1];
                }
                tGetScoreDispScript.SetLabelColor(dispLabelColor);
                tGetScoreDispScript.DispScore(blockInfoList[i],i, (i <= 0 ? 0 : i), crashKind);

            }

            // One sound per call, with the same thresholds; amounts under 1000 play none.
            if(i_addScore >= 3000) {
                SoundCenter.GetInstance().PlaySound("Sounds/Common/GreateScoreSnd", false);
            } else if(i_addScore >= 2000) {
                SoundCenter.GetInstance().PlaySound("Sounds/Common/GoodScoreSnd", false);
            } else if(i_addScore >= 1000) {
                SoundCenter.GetInstance().PlaySound("Sounds/Common/YesScoreSnd", false);
            }
            
        }
    }

    /// <summary>
    /// Squashes the score block to 70% and springs it back to full size over 0.5 seconds.
    /// </summary>
    public void DispPlusItem(Vector3 tvec) {
        ScoreLabel.transform.parent.localScale = Vector3.one * 0.7f;
        LeanTween.scale(ScoreLabel.transform.parent.gameObject , Vector3.one, 0.5f)
            .setEase(LeanTweenType.easeOutBack);
    }

	/// <summary>
	/// Adds one jewel, plus the pending combo bonus when isCrash is set. For example, with plusItem
	/// 3 and isCrash true it adds 4 and clears plusItem; with isCrash false it adds 1 and keeps the
	/// bonus.
	/// </summary>
	public void AddJewelObj(int i_makeJewel, bool isAnimation = true, bool isCrash = false) {
        int add_jelatin = 1;
		if (plusItem > 0) {
            if(isCrash == true) {
    			add_jelatin = add_jelatin + plusItem;
    			plusItem = 0;
            }
		}
		JewelCount += add_jelatin;
		TotalJewels += add_jelatin;
        
        JewelLabel.text = string.Format("{0:#,0}", TotalJewels);
        if(isAnimation == true) {
            // Tweens on the progress bar's object, so cancelling score tweens on ScoreLabel
            // leaves it running.
            LeanTween.value(JewelProgressBar.gameObject, JewelCount - add_jelatin, JewelCount, 0.3f)
                .setEase(LeanTweenType.easeOutExpo)
                .setOnUpdate((float tvalue) =>{
                    // Each tick reads the already-updated JewelCount instead of the tweened value,
                    // so the tween mainly delays the completion handler by 0.3 seconds.
                    float ratio = JewelCount / maxWeight;
                    JewelProgressBar.value = ratio;
                })
                .setOnComplete(() =>{
                    // Stores the fill ratio that IsReadyLighting checks.
                    OnCompleteAddJewelHandler(JewelCount);
                });
        } else {
            OnCompleteAddJewelHandler(JewelCount);
        }

        // Dispatched at once, before the tween ends.
        DispatchEvent(new JelatineEventArgs(AddJelatineEventName, add_jelatin));
    }

	/// <summary>
	/// Credits coins and shows a gold popup at the source block's screen position; a null block is
	/// reported and nothing is credited.
	/// </summary>
	public void RewardGoldAsGiftCube(int goldAmount, BlockInfo tFromBlockInfo) {
		if (tFromBlockInfo == null) {
			MessageBox.GetInstance().ShowMessage("UITopPanel>RewardGoldAsGiftCube Exception : fromBlockInfo is null !!! ");
			return;
		}
		GlobalConfig.GetInstance().RewardCoin(goldAmount, false);

		// The same board-to-UI conversion as AddScore, without the popup clamping.
		Vector3 tempBlockPos = Camera.main.WorldToViewportPoint(BlockManager.Instance.BlockRoot.transform.TransformPoint(tFromBlockInfo.v3_initPos));
		tempBlockPos.z = 0;
		Vector3 particlePos = UiCamera.ViewportToWorldPoint(tempBlockPos);
		particlePos = transform.InverseTransformPoint(particlePos);

		ParticleObj_Garronix particleObj = ParticleEffectManager.GetInstance()
			.MakeParticle(ParticleKind.IHKEPILCOEE, GoldEffect,
			              particlePos, Vector3.one, false, null, 0);
		particleObj.transform.parent = transform;
		particleObj.transform.localPosition = particlePos;
		particleObj.transform.localScale = Vector3.one;

		particleObj.GetComponent<GetGoldDispScript>().DispGold(goldAmount);
	}

    public void LaunchOptionPanel(bool isLaunch) {
        OptionPanel.LaunchPanel(isLaunch);
    }
    /// <summary>
    /// Shielded blocks in state GFGMDKEMLIK get the explorer burst, and every non-VS block gets the
    /// standard crash particle at particlePos.
    /// </summary>
    public void PlayCrashBlockEffect(Block tBlock,Vector3 particlePos, int jewelCount, bool isVSPanel ,int i_combo) {
        Vector3 blockPos = tBlock.transform.position;
        Vector3 bombPos = JewelRoot.InverseTransformPoint(blockPos);
        
		if(tBlock.Info.blockShieldState.Equals(ShieldState.GFGMDKEMLIK)) {
            MakeExplorerBlockEffect(bombPos,tBlock);
		}

		if(tBlock as VSBlock == null) {
            ParticleEffectManager.GetInstance().MakeParticle(ParticleKind.CNLBCJJLHBG, 
                        BlockManager.Instance.CrashParticle, particlePos, Vector3.one, true, null, 0);
		}
    }


    /// <summary>
    /// Pool lookup: returns the first hidden jewel, or else instantiates one under JewelRoot and
    /// adds it to the list; the pool grows and is not trimmed.
    /// </summary>
    private JewelModelObj GetUsableJewel() {
        JewelModelObj tJewel = null;
        for(int i =0 ; i < jewelObjList.Count; i++) {
            if(jewelObjList[i].IsHidden) {
                tJewel = jewelObjList[i];
                break;
            }
        }
        if(tJewel == null) {
            GameObject tJewelObj = (GameObject)Instantiate(JewelPrefab);
            tJewelObj.transform.parent = JewelRoot;
            tJewelObj.transform.localPosition = Vector3.zero;
            tJewel = tJewelObj.GetComponent<JewelModelObj>();
            jewelObjList.Add(tJewel);
        }
        return tJewel;
    }

    /// <summary>
    /// Picks the normal or VS explorer effect, places it 116 units toward the camera, and gives
    /// each particle renderer its own fragment texture.
    /// </summary>
    public void MakeExplorerBlockEffect(Vector3 startPosition, Block tBlock) {
        int blockType = tBlock.Info.i_type;
        ParticleObj_Garronix base_effects = null;
        ParticleObj_Garronix effects = null;
		if (tBlock as VSBlock == null) {
			base_effects = ExplorerEffect;
            effects = ParticleEffectManager.GetInstance().MakeParticle(ParticleKind.MEGLFBIEPFJ,
				base_effects, 
				transform.parent.TransformPoint(startPosition + Vector3.back * 116f),
				Vector3.one,
				true,
				null, 
				0
				);
		} else {
            base_effects = VsExplorerEffect;
			effects = ParticleEffectManager.GetInstance().MakeParticle(ParticleKind.FFEHPCIJAGL,
                base_effects, 
				transform.parent.TransformPoint(startPosition + Vector3.back * 116f),
				Vector3.one,
				true,
				null, 
				0
				);
		}
        
        ParticleSystemRenderer[] parentSpriteAry = effects.gameObject.GetComponentsInChildren<ParticleSystemRenderer>();
        for (int i = 0; i < parentSpriteAry.Length; i++) {
            // Renderer i takes texture i of the type's set, so a block type of 6 uses set 4;
            // .material gives each renderer its own material instance.
            parentSpriteAry[i].GetComponent<Renderer>().material.SetTexture ("_MainTex", FragmentTextures[Mathf.Min(4,blockType)].a_texture [i]);
        }
    }
    
    
    /// <summary>
    /// Bursts a blocker block: Normal-mode blocks use the explorer effect 116 units forward, and
    /// others use the VS effect 50 units forward.
    /// </summary>
    public void MakeExplorerDisturbBlockEffect(BlockInfo  tBlockInfo) {
        ParticleObj_Garronix effects = null;
        bool isNormalBlock = tBlockInfo.block.Mode == Block.GameMode.Normal;
        Vector3 tPos = JewelRoot.InverseTransformPoint(tBlockInfo.block.transform.position);

        if (isNormalBlock) {
            effects = ParticleEffectManager.GetInstance().MakeParticle(ParticleKind.MEGLFBIEPFJ,
				ExplorerEffect, 
				transform.parent.TransformPoint(tPos + Vector3.back * 116f),
				Vector3.one,
				true,
				null, 
				0
				);
		} else {
			 effects = ParticleEffectManager.GetInstance().MakeParticle(ParticleKind.FFEHPCIJAGL,
                VsExplorerEffect, 
				transform.parent.TransformPoint(tPos + Vector3.back * 50f),
				Vector3.one,
				true,
				null, 
				0
				);
        }
        
        // The priority is lock, then shield OOAGCMGFCNK, then shield NIKHIDBHGCD, then buckler; a
        // block with none of these uses set 0.
        int parentIndex = 0;
        if(tBlockInfo.b_lock == true) {
            parentIndex = 0;
        } else if (tBlockInfo.blockShieldState.Equals(ShieldState.OOAGCMGFCNK) == true) {
            parentIndex = 1;
        } else if (tBlockInfo.blockShieldState.Equals(ShieldState.NIKHIDBHGCD) == true) {
            parentIndex = 2;
        } else if (tBlockInfo.b_buckler == true) {
            parentIndex = 3;
        }
        Texture[] parentSprites = DisturbTextures[parentIndex].a_texture;
        foreach (ParticleSystemRenderer obj in effects.gameObject.GetComponentsInChildren<ParticleSystemRenderer>()) {
            // Random.Range with int bounds excludes the upper bound, so each renderer gets one
            // texture from the set at random.
            obj.GetComponent<Renderer>().material.SetTexture("_MainTex", parentSprites[UnityEngine.Random.Range(0, parentSprites.Length)]);
        }
    }


    /// <summary>
    /// Zeroes the level counter and bar and rebuilds the snapshot from TotalJewels; SetStage also
    /// calls it by name through Invoke.
    /// </summary>
    private void ResetJewelWeightDisp() {
        JewelCount = 0;
        rollback_jewelInfo = new ScreenMargins(TotalJewels, 0, 0, 0, 0, 0);
        JewelProgressBar.value = 0;
    }
    
    /// <summary>
    /// The bar follows JewelCount over the current threshold.
    /// </summary>
    private void UpdateJewelWeightDisp(ScreenMargins tJewelInfo) {
        float tWeightRatio = (JewelCount / maxWeight);
        JewelProgressBar.value = tWeightRatio;
    }

    /// <summary>
    /// Performs at most one level-up per call: in state MHEPIKFOANK, or before the fill reaches 1,
    /// or with no visible block, it returns false and changes nothing.
    /// </summary>
    public bool IsReadyLighting(bool withEffect) {
        if(MainPanelScript.Instance.State.Equals(GameStateEvent.GameState.MHEPIKFOANK)) {
            return false;
        }
        if(addWeightComplete >= 1f && BlockManager.Instance.GetVisibleFirstBlockIndex() != -1) {
            addWeightComplete = 0;
            // Overflow carried to the next level: with a threshold of 10 and JewelCount 13, 3
            // remain.
            int tRemainCnt = JewelCount - Convert.ToInt32(maxWeight);
            ResetJewelWeightDisp();
            
            // The last threshold repeats once it is the only entry left. With [10, 15], the next
            // maxWeight is 15, and the bar shows 3/15 = 0.2.
            if(jewelWeightInfo_lv.Count > 1) {
                jewelWeightInfo_lv.RemoveAt(0);
                maxWeight = jewelWeightInfo_lv.First();
            }
            BlockManager.Instance.RemoveOneGroupBlockByLevelUp(withEffect);
            // Restored after ResetJewelWeightDisp zeroed it. addWeightComplete stays 0 even if the
            // overflow already fills the new level, until the next jewel tween completes.
            JewelCount = tRemainCnt;
			JewelProgressBar.value = JewelCount / maxWeight;
            SoundCenter.GetInstance().PlaySound("Sounds/Common/JewelLevelUpSnd", false);


            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Sends a pooled jewel flying from a crashed block toward TopJewel after the given delay;
    /// nothing happens while ItemManager.PKOPHIMMPKJ is set.
    /// </summary>
    public void CreateJellybeanFromCrashblock(Block sourceBlock, int jewelCount, int variant, float delay) {
        Block tBlockInstance = sourceBlock;
        int tJewelCount = jewelCount;
        
        int tIPcombo = variant;
        
        if(BlockManager.Instance.ItemManager.PKOPHIMMPKJ == true) {
            return;
        }
        
        float dispTime = delay;

        // A zero-length tween is used as a timer: onStart fires after the delay and reads the
        // block's position at that moment, not at call time.
        LeanTween.value(gameObject,0f,1f,0f)
            .setDelay(dispTime)
            .setOnStart(() =>{
                JewelModelObj usableJewel = GetUsableJewel();

                Vector3 tempBlockPos = Camera.main.WorldToViewportPoint(tBlockInstance.transform.position);
                tempBlockPos.z = 0;
                // JewelRoot sits at the panel origin with unit scale, so this start point and
                // dragArrowPosition share one coordinate space.
                Vector3 particlePos = JewelRoot.InverseTransformPoint(UICamera.DDMJHGKNJCJ.ViewportToWorldPoint (tempBlockPos));
                
                usableJewel.DispEffect(
                        particlePos, 
                        dragArrowPosition, 
                        tBlockInstance.Info.i_type,
                        tJewelCount, 
                        tIPcombo);
            });
    }


    /// <summary>
    /// Reloads the best score from PlayerSettings after sign-in and logs it.
    /// </summary>
    public void LoginGoogle(string loginName) {
        UpdateBestScoreProp();
        Debug.Log(string.Format("UITopPanel>LoginGoogle s_loginName:{0}  bestScore:{1}", loginName, bestScore));
    }
    public void UpdateBestscoreFromLeaderboard() {
        UpdateBestScoreProp();
    }
    
    /// <summary>
    /// Puts the panel back at its position from Start.
    /// </summary>
    public void ReadyRematch() {
        transform.localPosition = jewelObjPosition;
    }

    public void GamePauseFromAdManagerBottomAdClick() {
        MainPanelScript.Instance.GamePause(true);
        MainPanelScript.Instance.Pause.LaunchPanel(true);
    }

    /// <summary>
    /// All three handlers are bound by name strings, and the block crash handler listens at
    /// priority 0 and the state handler at -2.
    /// </summary>
    private void AddEvent() {
        BlockManager blockManager = BlockManager.Instance;
        blockManager.AddEventListener(BlockCrashEvent.JJAFGEJEOLH, gameObject, "OnCrashBlockEventHandler",0);
        blockManager.AddEventListener(BlockManager.ChangeProcessStateEvent, gameObject, "OnChangeBlockProcessStateAtUiTopHandler",-2);
        GlobalConfig.GetInstance().AddEventListener(GlobalConfig.RewardCoinEventName, gameObject ,"OnRewardCoinHandlerAtUiTopPanel");

        GameObjectHelper.MakeEventDelegate(this, OptionButton, "OnClickBtnAtUiTopPanelHandler", OptionButton.AEMFAPFKADG);
    }

    /// <summary>
    /// Creates the empty pool and a fresh root on the NGUILayer under this panel, at the origin
    /// with unit scale.
    /// </summary>
    private void MakeJewelInfo() {
        jewelObjList = new List<JewelModelObj>();
        JewelRoot = new GameObject().transform;
        JewelRoot.parent = transform;
        JewelRoot.localScale = Vector3.one;
        JewelRoot.localPosition = Vector3.zero;
        JewelRoot.gameObject.layer = LayerMask.NameToLayer("NGUILayer");
        JewelRoot.name = "jewelObjs";
    }

    /// <summary>
    /// Turns LevelUpEffect on, restarts every child particle system and plays the level-up sound;
    /// with isLevelUp false it does nothing.
    /// </summary>
    public void ApplyJewelDispEffect(bool isLevelUp = true, bool useIfBabyGin = false) {
        if (isLevelUp) {
            LevelUpEffect.gameObject.SetActive(true);
            ParticleSystem[] psAry = LevelUpEffect.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem ps in psAry) {
                ps.enableEmission = true;
                ps.Play();
            }
            SoundCenter.GetInstance().PlaySound("Sounds/Common/LevelUpEffectSnd", false);
        }
    }

    /// <summary>
    /// None asks BlockManager whether to warn; Active forces the warning on and Reset forces it
    /// off. The tween only starts or stops on a change of visibility, so repeated calls do not
    /// stack blink tweens.
    /// </summary>
    private void UpdateWarnIcon(WarnState tState = WarnState.None) {
        bool isWarn = false;
        if(tState.Equals(WarnState.None) == true) {
            isWarn = BlockManager.Instance.ChkWarnIndicate();
        } else {
            isWarn = tState.Equals(WarnState.Active);
        }
        if(isWarn == true && WarnIcon.gameObject.activeSelf == false) {
            // Alpha ping-pongs between 0 and 0.8, 0.3 seconds each way, until cancelled.
            LeanTween.value(WarnIcon.gameObject,0f,0.8f,0.3f)
                .setEase(LeanTweenType.linear)
                .setLoopType(LeanTweenType.pingPong)
                .setOnUpdate(OnUpdateWarnIconHandler);
            WarnIcon.gameObject.SetActive(true);
        } else if(isWarn == false && WarnIcon.gameObject.activeSelf == true) {
            LeanTween.cancel(WarnIcon.gameObject);
            WarnIcon.gameObject.SetActive(false);
            FlashMaterial.SetColor("_Color", BaseColor);
        }
    }

    private void OnUpdateWarnIconHandler(float tvalue) {
        WarnIcon.alpha = tvalue;
        // At the 0.8 peak the material colour is 80% of the way to AlertColor.
        FlashMaterial.SetColor("_Color",Color.Lerp(BaseColor, AlertColor, tvalue));
    }

    /// <summary>
    /// Maps TopJewel from the UI camera's viewport into main-camera world space at
    /// BlockManager.ViewportZ depth.
    /// </summary>
    public Vector3 GetUIJewelWorldPos () {
        Vector3 tempPos = UICamera.DDMJHGKNJCJ.WorldToViewportPoint(TopJewel.transform.position);
        tempPos.z = BlockManager.ViewportZ;
        return Camera.main.ViewportToWorldPoint(tempPos);
    }
    

    private void AssignDispScoreNComboPos(ParticleObj_Garronix particleObj, Vector3 tPos, bool isCombo) {
        // The first popup's bounds, scaled by 0.65, are cached and reused for every later popup.
        if(calcTitleWidth == 0) {
            Bounds titleBounds = WidgetBounds.CalculateRelativeWidgetBounds(particleObj.transform, true);
            calcTitleWidth = titleBounds.size.x * 0.65f;
            calcTitleHeight = titleBounds.size.y * 0.65f;
        }
        
        Vector3 calcPos = tPos;
        // Clamps inside the screen. With a half width of 360 and a cached width of 100, x stays
        // within -260 to 260, so 300 becomes 260.
        calcPos = new Vector3(
                Mathf.Max(-posXLimit + calcTitleWidth,
                    Mathf.Min(posXLimit - calcTitleWidth, calcPos.x)),
                Mathf.Max(-posYLimit + calcTitleHeight,
                    Mathf.Min(posYLimit - calcTitleHeight, calcPos.y)),
                calcPos.z);
        if(isCombo == true) {
            // Combo popups go up by twice the cached height plus 10 units.
            calcPos += Vector3.up * (calcTitleHeight * 2 + 10);
        }
        particleObj.transform.localPosition = calcPos;
        particleObj.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Loads the matching best score into the label; the tutorial branch also refreshes the play
    /// guide.
    /// </summary>
    private void UpdateBestScoreProp() {
        if(MainPanelScript.Instance.IsTutorial == false) {
            bestScore = PlayerSettings.GetInstance().BestScore;
            BestScoreLabel.text = string.Format("{0:#,0}", bestScore);
        } else {
            localBestScore = PlayerSettings.GetInstance().BestScoreTraining;
            BestScoreLabel.text = string.Format("{0:#,0}", localBestScore);
            MainPanelScript.Instance.PlayGuide.UpdateBestScoreProp();
        }
    }
    
    /// <summary>
    /// Stop2 restores the panel position, Start begins a round and FGEDHMMONIM ends one; the other
    /// listed states do nothing. The rollback cache is cleared before GameOut.
    /// </summary>
    private void ChangeGameStateHandler(GameStateEvent tevent) {
        switch(tevent.GNCCNKLADOE) {
            case GameStateEvent.GameState.Stop2: {
                transform.localPosition = jewelObjPosition;
                break;
            }
            case GameStateEvent.GameState.ANEGKJDNMAH: {
                break;
            }
            case GameStateEvent.GameState.Start: {
                StartGame();
                break;
            }
            case GameStateEvent.GameState.BPLBLFPMMFA: {
                break;
            }
            case GameStateEvent.GameState.PMJEABOEEHL: {
                break;
            }
            case GameStateEvent.GameState.FGEDHMMONIM: {
                ResetCacheData();
                GameOut();
                UpdateWarnIcon(WarnState.Reset);
                break;
            }
        }

    }

    private void OnUpdateAddScoreHandler(float tvalue) {
        // The #,0 format rounds the tweened float and adds group separators: 1234.6 shows as
        // 1,235.
        ScoreLabel.text = string.Format("{0:#,0}", tvalue);
    }
    private void OnUpdateAddJewelHandler(int currentJelatinCount) {
        float tRatio = JewelCount / maxWeight;
        JewelProgressBar.value = tRatio;
    }
    private void OnCompleteAddJewelHandler(int currentJelatinCount) {
        // The stored ratio is not clamped, so IsReadyLighting sees 12/10 = 1.2, while the bar caps
        // at 1.
        addWeightComplete = JewelCount / maxWeight;
        JewelProgressBar.value = Mathf.Min(1f, addWeightComplete);
    }
    private void OnCrashBlockEventHandler(BlockCrashEvent tevent) {
        int comboCnt = tevent.CIEDBGEBADL;
        // The config scores the crash from the combo count, the crashed groups and the crash kind.
        int crashScore = GlobalConfig.GetInstance().ConfigData.GetScore(comboCnt, tevent.DABKOEILGMK, tevent.FBAPKFPJFNP);
        AddScore(crashScore, true, tevent.DABKOEILGMK, tevent);
        // Each combo replaces the pending bonus instead of adding to it; combo 2 reads element 1.
        // A combo of 0 leaves the bonus as it was.
        if(comboCnt > 0) {
            plusItem = JEWEL_WEIGHT_COMBO_INFO[comboCnt - 1];
        }
    }
    
    private void RestoreTimeScale() {
        Time.timeScale = 1;
    }
    
    /// <summary>
    /// FailDisplay and BJOCKMPAINA store rollback snapshots; BJOCKMPAINA also refreshes the warning
    /// unless the event's HOEJCGGNGDL is FailDisplay.
    /// </summary>
    private void OnChangeBlockProcessStateAtUiTopHandler(BlockStateEvent tevent) {
        switch(BlockManager.Instance.ProcessStateProp) {
            case BlockManager.ProcessState.FailDisplay: {
                CacheRollbackInfo();
                break;
            }
	        case BlockManager.ProcessState.BJOCKMPAINA: {
                CacheRollbackInfo();
                if(tevent.HOEJCGGNGDL.Equals(BlockManager.ProcessState.FailDisplay) == false){
                    UpdateWarnIcon(WarnState.None);
                }
                break;
            }
            case BlockManager.ProcessState.ONDHBHBKPEC: {
                break;
            }
            case BlockManager.ProcessState.LevelUpRemoving: {
                TopJewel.ApplyLevelupCrashOnegroup(true);
                break;
            }
        }
        // Runs after the switch, so when HOEJCGGNGDL is LevelUpRemoving the level-up look on
        // TopJewel is turned off, even if the switch just turned it on.
        if(tevent.HOEJCGGNGDL.Equals(BlockManager.ProcessState.LevelUpRemoving) == true) {
            TopJewel.ApplyLevelupCrashOnegroup(false);
        }
    }

    private void OnRewardCoinHandlerAtUiTopPanel(RewardCoinEvent tevent) {
        rewardCoins += tevent.NAGIPNNEKAE;
    }

    /// <summary>
    /// Stops new emission and enables self-destruction, so the live particles fade out before the
    /// object is removed.
    /// </summary>
    private void OnCompletePlusItemMoveComplete(GameObject tgobj) {
        AutoDestroy_Garronix autoDestroySc = tgobj.GetComponent<AutoDestroy_Garronix>();
        autoDestroySc.enabled = true;
        ParticleSystem[] psAry = tgobj.GetComponentsInChildren<ParticleSystem>();
        foreach(ParticleSystem obj in psAry) {
            obj.enableEmission = false;
        }
    }
    
    public void OnClickDevMenuHandler() {
        BlockDebugManager.GetInstance().PanelOpen = true;
        SoundCenter.GetInstance().PlaySound("Sounds/Common/NormalClickSnd", false);
    }

	/// <summary>
	/// Refuses with a fail sound while dragging is blocked or a tutorial runs; otherwise it pauses
	/// the game before checking which button was pressed, and for the option button it hides the
	/// full banner and opens the pause panel.
	/// </summary>
	private void OnClickBtnAtUiTopPanelHandler(UIButton tbtn) {
		if (!BlockManager.Instance.IsDragPossible() || TutorialManager.isTutorialActive == true) {
			SoundCenter.GetInstance().PlaySound("Sounds/Common/ClickFailSnd", false);
			return;
		} else {
			MainPanelScript.Instance.GamePause(true);
			if (tbtn == OptionButton) {
				ADManager.GetInstance().SetVisibleFullBanner(false);
				MainPanelScript.Instance.Pause.LaunchPanel(true);
			} else {
				return;
			}
			SoundCenter.GetInstance().PlaySound("Sounds/Common/NormalClickSnd", false);
		}
	}
    
    
    /// <summary>
    /// Serializable, so the texture sets can be edited in the inspector.
    /// </summary>
    [System.Serializable]
    public class FragmentTexture {
        public Texture[] a_texture;
        
        public FragmentTexture (Texture[] textures) {
            a_texture = textures;
        }
    }
    
    [System.Serializable]
    public class DisturbExplodeTexture {
        
        public Texture[] a_texture;
    }
    
    /// <summary>
    /// Holds at most two snapshots, oldest first.
    /// </summary>
    private class RollbackStore {
        private List<RollbackSnapshot> scoreInfo_list_cache;
        
        public RollbackStore() {
            scoreInfo_list_cache = new List<RollbackSnapshot>();
        }
        
        public List<RollbackSnapshot> Snapshots {
            get { return scoreInfo_list_cache; }
        }
        
        /// <summary>
        /// A third snapshot pushes out the oldest: after caching A, B and C, the store holds B and
        /// C.
        /// </summary>
        public void CacheData(int tScore, int tJewelCount, int tTotalJewels, ScreenMargins tWeight) {
            RollbackSnapshot tScoreInfo = new RollbackSnapshot(tScore, tJewelCount, tTotalJewels, tWeight);
            scoreInfo_list_cache.Add(tScoreInfo);
            if(scoreInfo_list_cache.Count > 2) {
                scoreInfo_list_cache.RemoveAt(0);
            }
        }
        
        /// <summary>
        /// Calling First() on an empty list throws, so callers check IsPossibleRollbackInfo first.
        /// </summary>
        public RollbackSnapshot Rollback() {
            RollbackSnapshot tempScoreInfo = scoreInfo_list_cache.First();
            scoreInfo_list_cache.Clear();
            return tempScoreInfo;
        }
        
        public void ResetCacheData() {
            scoreInfo_list_cache.Clear();
        }
        
        /// <summary>
        /// The counters are copied by value when the snapshot is made.
        /// </summary>
        public struct RollbackSnapshot {
            public int Score;
            public int JewelCount;
            public int TotalJewels;
            public ScreenMargins Weight;
            
            public RollbackSnapshot(int tScore, int tJewelCount, int tTotalJewels, ScreenMargins tWeight) {
                this.Score = tScore;
                this.JewelCount = tJewelCount;
                this.TotalJewels = tTotalJewels;
                this.Weight = tWeight;
            }
        }
    }

    /// <summary>
    /// None asks BlockManager, Active forces the icon on, and Reset turns it off.
    /// </summary>
    private enum WarnState {
        None,
        Active,
        Reset
    }
}
