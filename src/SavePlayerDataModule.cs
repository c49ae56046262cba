/*
 * Collects per-game play statistics from game events and, when the game ends, sends them as one
 * JSON string inside an SQL insert through DBUtil. GetInstance lazily creates a persistent
 * GameObject carrying the single instance, and its Start subscribes the private handlers to main
 * panel, top panel, block manager, fever and item manager events. A GAME_STATE_CHANGE to Start
 * runs ResetData, which zeroes the counters and creates the lists. The block, score, fever and
 * item handlers then update those fields during play. GAME_OVER runs GameOut, which reads the
 * final score and builds the JSON through GetPlayerSaveDataToString and the AddJsonData overloads.
 */
using System;
using System.Collections.Generic;
using System.Net.Json;
using MySql.Data.MySqlClient;
using UnityEngine;

public class SavePlayerDataModule : MonoBehaviour {

  /// <summary>
  /// Instance handed out by GetInstance; it stays null until the first call.
  /// </summary>
  private static SavePlayerDataModule _inst = null;

  private DateTime gameStartTime; // ゲーム開始時間
  private int gameTurnCount;    // ゲームのターン経過数
  private int blockMatchCount;  // ブロックマッチ回数
  private int blockFailMatchCount; // ブロックマッチ失敗回数
  private int gameScore;        // ゲームスコア
  private int getJewelCarat;    // ゲーム終了までに何カラット分集めたか。
  private int feverCount;       // フィーバー発動回数
  private int comboCount;       // コンボ発生回数
  private int jokerCount;       // 万能石出現回数
  private int giftCount;        // ギフト出現回数
  private int bombCount;        // ボム出現回数
  private int sameColorCubeRemoveCount; // 同色キューブ削除発生回数
  private int removeDisturbCount; // 妨害消去存在時間アイテムの使用回数
  private int disturb_lockCubeCount; // 妨害キューブ・固定の設置回数
  private int disturb_onceCubeCount; // 妨害キューブ・2種類除外（一度消し）の設置回数
  private int disturb_twiceCubeCount; // 妨害キューブ・2種類除外（二度消し）の設置回数
  private int disturb_bucklerCubeCount; // 妨害キューブ・防壁（消去無効）の設置回数
  /// <summary>
  /// Created by ResetData and filled with gameTurnCount each time a LevelUpRemoving state is
  /// reported.
  /// </summary>
  private List<int> levelupJewelTurnCounts; // 宝石のLvがUPしたターン経過数
  private int combineMatchCrashCount;   // 複数ブロック同時消去回数
  private int continueMatchBlockCount; // ブロックマッチ連続成功回数
  private int maxContinueMatchBlockCount; // ブロックマッチ連続成功の最大回数
  private int maxAddScorePerTurn; // 一手で上記が最大何スコア獲得したか
  private int maxGetJelatineCount; // 一手での最大ジュエレーン発生数
  /// <summary>
  /// Rebuilt empty by ResetData and appended to by each GameOut, so index 0 is the score of the
  /// first game over since the last Start.
  /// </summary>
  private List<int> previousScores;   // コンティニューする時の、点数
  private List<string> observeUserData; // 観察ユーザーの抽選データが含まれているか。

  // １０００点加算する度にデータを保存する。
  private int savePoint;             // 現在の1000の位

  /// <summary>
  /// Each entry is a pair {score, gameTurnCount}; all five lists stay null until the first Start
  /// state runs ResetData.
  /// </summary>
  List<int[]> scoreUpTurnCounts = null;             // スコアが+x1000になったターン数
  List<int> useUndoTurnCounts = null;               // 一手戻すを使用したターン数
  List<int> useRemoveDisturbTurnCounts = null;      // 妨害消去アイテムを使用したターン数
  List<int> useShuffleitemTurnCounts = null;        // シャッフルアイテムを使用したターン数
  List<int> useRemoveTwolineTurnCounts = null;      // 十字削除アイテムを使用したターン数
  
  /// <summary>
  /// Rebuilt by each GetPlayerSaveDataToString call; the AddJsonData overloads append to it, so
  /// they can only run after it has been created there.
  /// </summary>
  JsonObjectCollection jsonObjects;
  
  /// <summary>
  /// Lazily creates a GameObject with this component and marks it DontDestroyOnLoad, so later calls
  /// and scene loads return the same instance; event subscription waits until Unity calls Start on
  /// it.
  /// </summary>
  public static SavePlayerDataModule GetInstance() {
    if (_inst == null) {
      var rootObject = new GameObject();
      rootObject.name = "SavePlayerDataModuleObj";
      _inst = rootObject.AddComponent<SavePlayerDataModule>();
      DontDestroyOnLoad(rootObject);
    }
    return _inst;
  }
  
  void Start () {
    AddEvent();
  }
  
  // 「プレイヤー・ユーザーデータの保存」パネルイベント時に送信されるゲームデータ
  private void GameOut () {
    // The final score and carats are read from UITopPanel here rather than accumulated by the
    // handlers.
    gameScore = UITopPanel.Instance.Score;
    getJewelCarat = UITopPanel.TotalJewels;
    
    // Added before serialization so that previousScores[0] exists when GetPlayerSaveDataToString
    // reads it for a continued game.
    this.previousScores.Add(gameScore);
    
    // 雛形
    string query = string.Format("insert into SaveUserData (name , playdata , ip ,gender, score) " +
      "values ('{0}','{1}','{2}','{3}',{4})",
      GlobalConfig.GetInstance().PlayerIpAddress,
      GetPlayerSaveDataToString(),
      GlobalConfig.GetInstance().PlayerIpAddress,
      "male",
      gameScore
    );
    DBUtil.GetInstace().RequestQuery(query, "GameOut", OnCompleteQueryResult);
  }
  
  /// <summary>
  /// Runs on each Start state; every list is replaced by a new empty one, and gameStartTime is set
  /// to local now, which the elapsed-time field is measured from.
  /// </summary>
  private void ResetData() {
    gameStartTime   = DateTime.Now;
    gameTurnCount   = 0;
    blockMatchCount = 0;
    blockFailMatchCount   = 0;
    gameScore       = 0;
    getJewelCarat   = 0;
    feverCount      = 0;
    comboCount      = 0;
    jokerCount      = 0;
    giftCount       = 0;
    bombCount       = 0;
    sameColorCubeRemoveCount = 0;
    removeDisturbCount       = 0;
    disturb_lockCubeCount = 0;
    disturb_onceCubeCount = 0;
    disturb_twiceCubeCount = 0;
    disturb_bucklerCubeCount = 0;
    levelupJewelTurnCounts = new List<int>();
    combineMatchCrashCount = 0;
    continueMatchBlockCount= 0;
    maxContinueMatchBlockCount = 0;
    maxAddScorePerTurn = 0;
    maxGetJelatineCount = 0;
    observeUserData = new List<string>();
    this.savePoint = 0;
    scoreUpTurnCounts   = new List<int[]>();               // スコアが+x1000になったターン数
    useUndoTurnCounts   = new List<int>();                 // 一手戻すを使用したターン数
    useRemoveDisturbTurnCounts = new List<int>();          // 妨害消去アイテムを使用したターン数 
    useShuffleitemTurnCounts   = new List<int>();          // シャッフルアイテムを使用したターン数
    useRemoveTwolineTurnCounts = new List<int>();          // 十字削除アイテムを使用したターン数
    previousScores = new List<int>();                   // コンティニュー前の点数
  }
  
  /// <summary>
  /// Builds a flat JSON object in which every scalar is stored as a string; the mission keys and
  /// continue keys are added only when their conditions hold.
  /// </summary>
  private string GetPlayerSaveDataToString () {
    jsonObjects = new JsonObjectCollection();
    
    
    AddJsonData("userID", PlayerSettings.GetInstance().UserName);
    AddJsonData("revision", GlobalConfig.GetInstance().AppVersion);
    AddJsonData("continueGameFlag", MainPanelScript.Instance.ContinuePanel.ContinueUsed);
    TimeSpan gap = DateTime.Now - this.gameStartTime;
    // Elapsed time since ResetData as hh:mm:ss; whole days are dropped, e.g. 1 h 5 min 3 s gives
    // 01:05:03.
    AddJsonData("gameStartTime", string.Format("{0:D2}:{1:D2}:{2:D2}", gap.Hours, gap.Minutes, gap.Seconds));
    // Formatted with group separators, e.g. 12345 becomes 12,345 where the culture uses commas.
    AddJsonData("gameTurnCnt", string.Format("{0:#,0}", this.gameTurnCount));
    AddJsonData("blockMatchCnt", this.blockMatchCount);
    AddJsonData("blockFailMatchCnt", this.blockFailMatchCount);
    AddJsonData("gameScore", this.gameScore);
    AddJsonData("getJewelCarat", this.getJewelCarat);
    AddJsonData("getGoldReward", UITopPanel.Instance.RewardCoins);
    AddJsonData("feverCount", this.feverCount);
    AddJsonData("comboCount", this.comboCount);
    AddJsonData("jokerCount", this.jokerCount);
    AddJsonData("giftCount", this.giftCount);
    AddJsonData("bombCount", this.bombCount);
    AddJsonData("sameColorCubeRemoveCount", this.sameColorCubeRemoveCount);
    AddJsonData("removeDisturbCount", this.removeDisturbCount);
    AddJsonData("disturb_lockCubeCount", this.disturb_lockCubeCount);
    AddJsonData("disturb_onceCubeCount", this.disturb_onceCubeCount);
    AddJsonData("disturb_twiceCubeCount", this.disturb_twiceCubeCount);
    AddJsonData("disturb_bucklerCubeCount", this.disturb_bucklerCubeCount);
    AddJsonData("levelupJewelTurnCounts", this.levelupJewelTurnCounts);
    AddJsonData("combineMatchCrashCount", this.combineMatchCrashCount);
    // The current streak is folded into the maximum only on a failed move, so the unfinished
    // streak is compared here too, e.g. max 4 and a current 6 give 6.
    AddJsonData("continueMatchBlockCount", Mathf.Max(this.maxContinueMatchBlockCount, this.continueMatchBlockCount));
    AddJsonData("maxAddScorePerTurn", this.maxAddScorePerTurn);
    AddJsonData("maxGetJelatineCount", this.maxGetJelatineCount);
    
    // 挑戦系ゲームだったらそのミッション情報
    if(MainPanelScript.Instance.CurrentMode ==  MainPanelScript.GameMode.Challenge) {
      // Index and challenge level are zero-based, so 1 is added to report them counting from 1.
      AddJsonData("playMissionNumber", PlayMissionModule.Instance.CurrentMissionIndex + 1);
      PlayMissionModule.MissionListData missionData = PlayMissionModule.Instance.CurrentMission;
      AddJsonData("PlayMissionDifficulty",  missionData.i_challengeLevel + 1);
      AddJsonData("PlayMissionSuccessFlag", missionData.b_achievement);
    }
    ResultContinuePanel rcPanel = MainPanelScript.Instance.ContinuePanel;
    if(rcPanel.ContinueUsed) {
      AddJsonData("ContinueGameDragTurnCount", BlockTouchControl.Instance.ItemUseCount);
      // Score added by the first GameOut since the last reset.
      AddJsonData("ContinueGamePreScore", this.previousScores[0]);
      AddJsonData("ContinueGameType", (int)rcPanel.CurrentContinueState);
    }
    
    // 変数から呼び出さないといけないので
    AddJsonData("scoreUpTurnCounts", this.scoreUpTurnCounts);
    AddJsonData("useUndoTurnCounts", this.useUndoTurnCounts);
    AddJsonData("useRemoveDisturbTurnCounts", this.useRemoveDisturbTurnCounts);
    AddJsonData("useShuffleitemTurnCounts", this.useShuffleitemTurnCounts);
    AddJsonData("useRemoveTwolineTurnCounts", this.useRemoveTwolineTurnCounts);
    

    return this.jsonObjects.ToString();
  }

  private void AddEvent() {
    // Handlers are named by string, so each string must match a private method name below.
    MainPanelScript.Instance.AddEventListener(GameStateEvent.GAME_STATE_CHANGE, this.gameObject, "OnChangeGameStateHandlerAtSaveDataPanel");
    UITopPanel.Instance.AddEventListener(UITopPanel.AddScoreEventName, this.gameObject, "OnAddScoreHandlerAtSaveDataPanel");
    UITopPanel.Instance.AddEventListener(UITopPanel.AddJelatineEventName, this.gameObject, "OnAddJelatineAtSaveDataPanel");
    BlockManager.Instance.AddEventListener(BlockManager.ChangeProcessStateEvent, this.gameObject, "OnChangeBlockProcessHandler");
    BlockManager.Instance.AddEventListener(BlockCrashEvent.CRASH_BLOCK, this.gameObject, "OnCrashBlockHandler");
    BlockManager.Instance.AddEventListener(BlockManager.NotingCrashBlockEvent, this.gameObject, "OnNothingCrashBlockHandler");
    FeverControl.Instance.AddEventListener(FeverControl.FeverModeChangedEvent, this.gameObject, "OnApplyFeverModeHandler");
    
    BlockItemManager itemManager = BlockManager.Instance.ItemManager;
    itemManager.AddEventListener(BlockItemManager.UseItemEventName, this.gameObject, "OnUseBlockItemHandler");
  }
  
  /// <summary>
  /// Scalar overloads wrap the value as a JSON string, so 42 is stored as "42".
  /// </summary>
  private void AddJsonData(string p_key, string p_value) {
    var tempData = new JsonStringValue(p_key, p_value);
    this.jsonObjects.Add(tempData);
  }
  
  private void AddJsonData(string p_key, bool p_value) {
    // A bool becomes "True" or "False" through Convert.ToString.
    var tempData = new JsonStringValue (p_key, Convert.ToString (p_value));
    this.jsonObjects.Add(tempData);
  }

  private void AddJsonData(string p_key, int p_value) {
    var tempData = new JsonStringValue (p_key, Convert.ToString(p_value));
    this.jsonObjects.Add(tempData);
  }

  /// <summary>
  /// Builds a named array of unnamed string elements, e.g. {3, 7} gives ["3","7"]; an empty array
  /// gives an empty JSON array.
  /// </summary>
  private void AddJsonData(string p_key, int[] p_value) {
    var tempData = new JsonArrayCollection(p_key);
    JsonStringValue a = null;
    for (int i = 0; i < p_value.Length; i++) {
      var s = Convert.ToString (p_value [i]);
      a = new JsonStringValue (null, s);
      tempData.Add(a);
    }
    this.jsonObjects.Add(tempData);
  }

  private void AddJsonData(string p_key, List<int> p_value) {
    AddJsonData(p_key, p_value.ToArray());
  }

  /// <summary>
  /// Each inner int[] becomes an unnamed nested array, e.g. {{2500, 7}} gives [["2500","7"]].
  /// </summary>
  private void AddJsonData(string p_key, List<int[]> p_value) {
    var tempData = new JsonArrayCollection(p_key);
    for (int i = 0; i < p_value.Count; i++) {
      var qqq = new JsonArrayCollection();
      for (int j = 0; j < p_value[i].Length; j++) {
        qqq.Add(new JsonStringValue(null, Convert.ToString(p_value[i][j])));
      }
      tempData.Add(qqq);
    }
    this.jsonObjects.Add(tempData);
  }

  private void AddJsonData(string p_key, List<string> p_value) {
    var tempData = new JsonArrayCollection(p_key);
    for (int i = 0; i < p_value.Count; i++) {
      var a = new JsonStringValue(null, p_value[i]);
      tempData.Add(a);
    }
    this.jsonObjects.Add(tempData);
  }

  //
  // Events
  //

  private void OnChangeGameStateHandlerAtSaveDataPanel(GameStateEvent p_event) {
    // Start resets the counters and GAME_OVER sends them; other states are ignored.
    switch(p_event.State)
    {
    case GameStateEvent.GameState.GAME_OVER:
      GameOut();
      break;
    case GameStateEvent.GameState.Start:
      ResetData();
      break;
    default:
      // なにもしない。
      break;
    }
  }

  private void OnAddScoreHandlerAtSaveDataPanel(ScoreEventArgs p_event) {
    // The lists are null until the first Start reset, so score events before that are ignored.
    if (scoreUpTurnCounts == null) {
      return;
    }
    int NUM = 1000;
    int score = UITopPanel.Instance.Score;
    
    // Records at most one milestone per event and moves savePoint up by 1000 each time, e.g. with
    // savePoint 0 a jump to 2500 records [2500, turn] and sets savePoint to 1000, so a following
    // event at 2600 records again.
    if (score - this.savePoint >= NUM) {
        this.scoreUpTurnCounts.Add(new int[] {
          score, // スコア
          this.gameTurnCount // ターンカウント
        });
      // 次の999が来たら、２週目にもログが残る。ので、２週目に残らないように判定。
      this.savePoint += NUM;
      
    }
    
    // Keeps the largest baseValue seen in any single score event.
    this.maxAddScorePerTurn = Mathf.Max(this.maxAddScorePerTurn, p_event.baseValue); // 大きいほうを入れる。
  }

  private void OnAddJelatineAtSaveDataPanel(JelatineEventArgs p_event) {
    this.maxGetJelatineCount = Mathf.Max(this.maxGetJelatineCount, p_event.addValue);
  }

  private void OnChangeBlockProcessHandler(BlockStateEvent p_event) {
    // 変わった時に実行
    switch(p_event.changeState) {
      // Each completed move counts as one turn; the turn lists record this counter.
      case BlockManager.ProcessState.CompleteMove :
        this.gameTurnCount += 1; // カウント増やす
        break;
      case BlockManager.ProcessState.LevelUpRemoving :
        this.levelupJewelTurnCounts.Add(this.gameTurnCount);
        break;
      default:
        // 上と下以外は特になし
        break;
    }
  }

  private void OnCrashBlockHandler(BlockCrashEvent p_event) {
    // Only normal matches count as matches and add combos, but every crash event extends the
    // streak below.
    if (p_event.crashType.Equals(BlockCrashEvent.BlockCrashKind.NORMAL_MATCHING))
    {
      this.blockMatchCount += 1;
      this.comboCount += p_event.comboCount;
    }

    if (p_event.combineCount >= 1) {
      this.combineMatchCrashCount ++;
    }

    this.continueMatchBlockCount ++; // ここが連続カウントの加算になる。
  }

  private void OnNothingCrashBlockHandler(GameEvent p_event) {
    this.blockFailMatchCount ++;
    // Ends the streak: its length is kept if it is the longest so far, then it restarts from zero.
    this.maxContinueMatchBlockCount = Mathf.Max(this.maxContinueMatchBlockCount, this.continueMatchBlockCount);
    this.continueMatchBlockCount = 0;
  }

  private void OnApplyFeverModeHandler(FeverEventArgs p_event) {
    // Only the switch into fever mode is counted, not the switch out.
    if (p_event.isModeOn) {
      this.feverCount ++;
    }
  }
  
  /// <summary>
  /// Appends the current turn count to the list for the item kind; each kind maps to one list, and
  /// other kinds are ignored.
  /// </summary>
  private void OnUseBlockItemHandler(BlockItemEvent p_event) {
    switch(p_event.blockItemType) {
    case BlockItemKind.REMOVE_PARALYZE:
      this.useUndoTurnCounts.Add(this.gameTurnCount);
      break;
    case BlockItemKind.TOUR_REMOVE_DISTURB:
      this.useRemoveDisturbTurnCounts.Add(this.gameTurnCount);
      break;
    case BlockItemKind.REMOVE_1COLOR:
      this.useShuffleitemTurnCounts.Add(this.gameTurnCount);
      break;
    case BlockItemKind.REMOVE_CROSS:
      this.useRemoveTwolineTurnCounts.Add(this.gameTurnCount);
      break;
    default:
      break;
    }
  }

  private void OnCompleteQueryResult(bool result ,string returnString) {
    
  }
  

}
