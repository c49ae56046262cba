/*
 * Runs the weekly friend-ranking popup. It reads the player's profile and friend list from the
 * Facebook Graph API, sends those ids to the server script at redisUrl, merges the returned weekly
 * scores into FriendScore entries, sorts them and feeds them to the rank list and a live countdown
 * in the status label. Scores are sent on game-over-type state changes. A last-week reward mode
 * reuses the same list, filtered to last week's scores, and a local cache file records the weeks
 * already rewarded. The request flags stop LaunchPanel from repeating requests already made, and
 * LaunchPanel(false) clears them.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System;
using UniLinq;
using Facebook.Unity;
using Facebook.MiniJSON;
using SimpleJSON;
using System.Globalization;

/// <summary>
/// 주간 랭킹 페이스북 서비스 class
/// </summary>
public class FacebookPanel : MonoBehaviour
{
  #region #enum
  /// <summary>
  /// Default is a third value that neither toggle maps to, so after ResetData the next
  /// SelectTab(RankTab) is not skipped by its equality check.
  /// </summary>
  private enum FriendTab { Default, RankTab, InviteTab };
  #endregion



  /// <summary>
  /// Set in Awake, so it holds whichever instance awoke last.
  /// </summary>
  public static FacebookPanel Instance;
  /// <summary>
  /// Static so list items can show the localized no-score text; it stays null until SetLaunchInit
  /// runs.
  /// </summary>
  public static string NoScoreText;

  #region #variable
  public FacebookRankList RankList;  //facebook rank list
  #region #갤럭시에서 gameobject 에대한 null reference발생하는관계로 gameobject로 대체
  public GameObject RankListObject;
  public GameObject InviteObject;
  #endregion
  public UILabel StatusLabel;     //상단 설명 정보
  public UILabel WeeklyRankLabel;     //페이스북 탭 하단 버튼 이름
  public UILabel InviteLabel;     //초대 페이스북 탭 하단 버튼 이름
  public UILabel TouchScreenLabel;     //하단 warming 글
  public UIToggle RankTabToggle;    //top toggle - facebook
  public UIToggle InviteTabToggle;    //top toggle - invite friends
  public UIButton CloseButton;    //상단 X(close) 버튼  
  public UIButton LogoutButton;    //페이스북 로그아웃 버튼
  public UIButton RewardButton;    //지난 주 랭킹 보상 받기 버튼
  public UISprite CharacterSprite;    //facebook charac
  /// <summary>
  /// Friend entries parsed from the last Graph reply, without the player's own entry; RankedFriends
  /// is rebuilt from it and the own entry is then appended.
  /// </summary>
  private List<CollectionItemBase> backupFriends;  //백업 facebook list
  /// <summary>
  /// Friends plus the player, sorted by descending score after each Redis reply; entries with
  /// negative scores count as having no score this week.
  /// </summary>
  public List<CollectionItemBase> RankedFriends;  //facebook list
  public FriendScore OwnPlayerEntry;//내 정보 
  public FacebookCompetitionTarget CompetitionTarget;//대결 목표
  public FacebookRewardLastweek RewardLastweek;//지난 주 보상 받기
  private FriendTab currentTab;  //현재 탭
  #endregion

  #region #flag
  /// <summary>
  /// Mirrors the last LaunchPanel argument; the Redis reply refreshes the UI when it is true and
  /// checks for a pending reward when it is false.
  /// </summary>
  private bool isPanelActive;         //객체 활성화 체크 flag
  private bool isInitialized;         //초기화 flag
  private bool isLaunchInitialized;         //exec 전 초기화 여부
  private bool isOwnInfoRequested;         //log in 후 본인 데이터를 읽은 초기 플래그
  private bool isRedisRequested;         //redis에 데이터 요청 여부 flag
  /// <summary>
  /// While true, LaunchPanel shows the reward-only view, the countdown shows the last-week title
  /// and IsPossibleCloseEscapeKey returns false.
  /// </summary>
  private bool isLastWeekRewardPending;         //마지막 주 보상을 메인화면에서부터 요청해야하는지 flag ( 자동으로 보상 요청해야 할 상황임) new
  #endregion

  #region #extra variable
  /// <summary>
  /// Added to UTC when computing this week's index and used as a base for the countdown's reset
  /// hour (offset plus 7, i.e. 19:00 UTC).
  /// </summary>
  private int timeOffsetHours = 12;     //기본 시간 차이.
  /// <summary>
  /// Zero-based position of the player's id in RankedFriends after sorting, or -1 when the id is
  /// not in the list.
  /// </summary>
  private int ownRankIndex;          //본인 위치
  private int stageChangeCheck;      //stage change 후 체크 여부
  /// <summary>
  /// playerCount is the size of RankedFriends after the last Redis merge, including entries with no
  /// score.
  /// </summary>
  private int playerCount, totalFriendsCount;      //current rank player / total friends of player
  private string ownName, ownId;    //id - facebook name, facebook ID
  private string redisUrl; //redis cache sever URL
  /// <summary>
  /// Passed through GlobalConfig's file-name encoding before use, so the stored file name differs
  /// from this string.
  /// </summary>
  private string rewardCacheFileName = "s_saveRewardInfo";    //지난주 보상 정보 체크 파일명
  private JSONNode redisContent; //redis info
  #endregion

  #region #property
  /// <summary>
  /// 본인 위치
  /// </summary>
  /// <value>The GE cur ranking.</value>
  public int MyRank { get { return ownRankIndex; } }
  /// <summary>
  /// 접속자 숫자
  /// </summary>
  /// <value>The GE actual player count.</value>
  public int RankCount { get { return playerCount; } }

/// <summary>
/// Null before login and again after logout; the score upload checks it before sending.
/// </summary>
public String OwnId { get { return ownId; } }
  #endregion


  #region #MonoBehaviour
  /// <summary>
  /// MonoBehaviour : awake
  /// </summary>
  void Awake() {
    Instance = this;
    stageChangeCheck = -1;
    // Button and game-state listeners are only attached once this version-data event fires, in
    // OnCompleteVersionDataAtFacebookPanel.
    IntroScript.Instance.AddEventListener(IntroScript.CompleteVersionDataEvent, gameObject, "OnCompleteVersionDataAtFacebookPanel");
  }

  /// <summary>
  /// MonoBehaviour
  /// </summary>
  void Start() {
    SetInit();
  }
  #endregion

  #region #method
  #region #initialize
  /// <summary>
  /// Runs once, guarded by isInitialized; LaunchPanel and the callbacks use the lists created here,
  /// so it must run before them.
  /// </summary>
  private void SetInit() {
    if(isInitialized)
      return;
    isInitialized = true;
    backupFriends = new List<CollectionItemBase>();
    RankedFriends = new List<CollectionItemBase>();
    StatusLabel.text = string.Empty;
    RankList.EmptyLabel.gameObject.SetActive(false);

    // Every request goes to this one URL, and the server tells requests apart by the requestType
    // form field.
    redisUrl = string.Format("{0}/QuaviZo/Redis/redis_info.php", GlobalConfig.ServerBaseUrl);
  }

  /// <summary>
  /// Runs on the first active LaunchPanel, not in Start, so the localization text is read only when
  /// the panel is first opened.
  /// </summary>
  private void SetLaunchInit() {
    isLaunchInitialized = true;
    WeeklyRankLabel.text = LocalizeModule.GetValue("WeeklyShortRank", "Ranking");
    InviteLabel.text = LocalizeModule.GetValue("InviteFriend", "Invite");
    NoScoreText = LocalizeModule.GetValue("NoScore", "no score");
    RewardButton.GetComponentInChildren<UILabel>().text = LocalizeModule.GetValue("Reward", "Reward");
    RankList.EmptyLabel.text = LocalizeModule.GetValue("FacebookGuide", "参加周排行的好友越多，补偿也更多，获取好友的方式是通过facebook来获取果冻哦！");

    // On Chinese systems the labels are switched to the localization module's default font, and
    // the touch prompt and logout text are replaced.
    if(LocalizeModule.GetInstance().IsChineseSystem) {
      Font font = LocalizeModule.GetInstance().DefaultFont;
      TouchScreenLabel.text = LocalizeModule.GetValue("WeeklyRank", "Please touch the screen");
      TouchScreenLabel.trueTypeFont = font;
      StatusLabel.trueTypeFont = font;
      UILabel logoutLabel = LogoutButton.transform.Find("Label").GetComponent<UILabel>();
      logoutLabel.text = LocalizeModule.GetValue("FacebookLogout", "Facebook\nLogout");
      logoutLabel.trueTypeFont = font;
      RankList.EmptyLabel.trueTypeFont = font;
      RewardButton.GetComponentInChildren<UILabel>().trueTypeFont = font;
    }
  }

  void ResetUI() {
    StatusLabel.text = string.Empty;
    LogoutButton.gameObject.SetActive(false);
    RewardButton.gameObject.SetActive(false);
  }

  void ResetData() {
    // Clearing both request flags makes the next LaunchPanel(true) fetch Facebook data again.
    isOwnInfoRequested = isRedisRequested = false;
    currentTab = FriendTab.Default;
  }
  #endregion

  /// <summary>
  /// 서비스를 시작합니다.
  /// </summary>
  /// <param name="isActive">초기화 판별.</param>
  public void LaunchPanel(bool isActive) {
    // Stops the countdown and character animation from any earlier launch, so only one of each
    // runs.
    StopAllCoroutines();
    isPanelActive = isActive;
    if(isActive) {
      ResetUI();
      // Runs before the branches below, so the rank list is active and bound before either view
      // fills it.
      SelectTab(FriendTab.RankTab);

      // 초기 초기화 코드
      if(!isLaunchInitialized)
        SetLaunchInit();

      //private값 초기화
      if(!isLastWeekRewardPending) {
        // Normal view: the list is emptied and rebound at once, and data arrives later through the
        // Graph callback and the Redis reply.
        backupFriends.Clear();
        RankedFriends = new List<CollectionItemBase>();
        RankList.DataProvider(RankedFriends, 0, 0);

        //기능 사용 활성화
        RankTabToggle.gameObject.SetActive(true);
        InviteTabToggle.gameObject.SetActive(true);
        CloseButton.gameObject.SetActive(true);

        // If the Graph request has not yet been issued, the whole chain starts; if it has but
        // Redis has not been asked, only the Redis step is repeated with the current list.
        if(!isOwnInfoRequested)
          LoadOwnNFriendInfo();
        else if(!isRedisRequested)
          CallOwnNFriendRedisInfo();

        //연출 용
        StartCoroutine(ExecCharacAni());
      } else {
        //기능 숨김
        LogoutButton.gameObject.SetActive(false);
        RewardButton.gameObject.SetActive(true);
        RankTabToggle.gameObject.SetActive(false);
        InviteTabToggle.gameObject.SetActive(false);
        CloseButton.gameObject.SetActive(false);

        // Reward view: the week index is taken from UTC now minus seven days, with no
        // timeOffsetHours added, so it names the previous calendar week.
        Calendar calendar = DateTimeFormatInfo.CurrentInfo.Calendar;
        var lastWeekIndex = calendar.GetWeekOfYear(DateTime.UtcNow.AddDays(-7), CalendarWeekRule.FirstDay, DayOfWeek.Sunday);

        for(int index = 0, count = RankedFriends.Count; index < count; index++) {
          //-1주 인덱스 보정
          ((FriendScore)RankedFriends[index]).UpdateConvertLastweekScore(lastWeekIndex);
        }

        // Keeps only entries with a non-negative last-week score, read from whichever slot,
        // current or previous, holds that week's index. For example, an entry whose current week
        // is 12 with score 50, when lastWeekIndex is 12, is kept.
        RankedFriends = RankedFriends.FindAll(item => {
          FriendScore friend = (FriendScore)item;

          if(friend.CurrentWeekIndex == lastWeekIndex)
            return friend.Score >= 0;
          else
            return friend.PreviousWeekIndex == lastWeekIndex && ((FriendScore)item).PreviousScore >= 0;
        });

        SortOwnNFriendsList();

        if(currentTab.Equals(FriendTab.RankTab))
          RankList.DataProvider(RankedFriends, 0, -1);

        // Rebuilds the status text and restarts the countdown, which shows the last-week title
        // because the pending flag is set.
        UpdateRankFiled();
      }
    } else {
      ResetData();
    }
  }

  /// <summary>
  /// toggle btn 선택 시 선택 변수 값 변경
  /// </summary>
  /// <param name="tab">choose tab</param>
  void SelectTab(FriendTab tab) {
    // Repeated selection of the same tab is ignored, so RankList is not initialized or rebound
    // twice.
    if(currentTab.Equals(tab))
      return;
    currentTab = tab;
    if(currentTab.Equals(FriendTab.RankTab)) {
      RankListObject.SetActive(true);
      // Init is called once with the list's id; later launches only reactivate it.
      if(!RankList.IsInitialized)
        RankList.Init("facebookRankList");
      else
        RankList.Active(true);

      RankList.DataProvider(RankedFriends, 0, -1);
      InviteObject.SetActive(false);

      RankTabToggle.value = true;
      InviteTabToggle.value = false;
    } else {
      // The invite branch leaves both toggles as they were for the rank tab and opens the
      // platform's app-invite dialog; the result is only logged.
      RankTabToggle.value = true;
      InviteTabToggle.value = false;

      string appLinkUrl = "YOUR_APP_LINK_ID";
      FB.Mobile.AppInvite(
              new Uri(string.Format("https://fb.me/{0}", appLinkUrl))
              , null, result => { Debug.Log("onComplete invitable friend :" + result); }
      );
    }
  }

  /// <summary>
  /// 로그인한 본인과 친구 리스트 정보를 가져옵니다.
  /// </summary>
  public void LoadOwnNFriendInfo() {
    // The progress overlay is hidden at the start of OnCompleteOwnNFriendsDataCallback.
    ProgressLoading.GetInstance().ShowProgress("loading own info !");

    // Set before the call so a relaunch during the request does not issue a second one; the
    // callback clears it again.
    isOwnInfoRequested = true;
    // One Graph call returns the player's id, name and picture plus the friends edge with names
    // and pictures, which the callback parses.
    FB.API("me?fields=id,name,picture,friends.fields(name,picture)", HttpMethod.GET, OnCompleteOwnNFriendsDataCallback);
  }

  /// <summary>
  /// 본인 , 친구 데이터로 Redis(database)에 요청합니다.
  /// </summary>
  void CallOwnNFriendRedisInfo() {
    isRedisRequested = true;

    // Sends every id in RankedFriends, the player's included, as a comma list such as
    // "id1,id2,id3"; the reply is handled in OncompleteRedisInfo under "getFriends".
    string friendIds = string.Join(",", RankedFriends.Select(item => ((FriendScore)item).Id).ToArray());
    var formFields = new Dictionary<string, string>();
    formFields.Add("requestType", "getFriends");
    formFields.Add("friendsInfo", friendIds);
    SendRedisData(formFields);
  }

  /// <summary>
  /// 랭크 점수를 Redis(database)에 요청합니다. 
  /// </summary>
  /// <param name="score">Score.</param>
  void SendFacebookScore(int score) {
    var formFields = new Dictionary<string, string>();
    // Uses the offset week index, so near the week boundary the score may be filed under the
    // following week.
    int weekIndex = GetThisweekIndex();

    formFields.Add("requestType", "saveScore");
    formFields.Add("id", ownId);
    formFields.Add("name", ownName);
    formFields.Add("score", score.ToString());
    // Sends UTC ticks, so the server gets a calendar-independent timestamp.
    formFields.Add("wdate", DateTime.UtcNow.Ticks.ToString());        //server does not service the calendar of Korea.
    formFields.Add("curWeekIndex", weekIndex.ToString());
    SendRedisData(formFields);
  }

  /// <summary>
  /// 전달된 값을 Redis(database)에 요청
  /// </summary>
  /// <param name="formFields">송신 데이터.</param>
  void SendRedisData(Dictionary<string, string> formFields) {
    // Every request type shares OncompleteRedisInfo as its completion handler.
    DownloadThreadInfo.MakeDownloadThreadInfo("loading info", redisUrl, OncompleteRedisInfo, true, formFields);
  }

  /// <summary>
  /// loght out 버튼 클릭
  /// </summary>
  void LogoutFacebook() {
    // Only the first button (yes) has an action; the no button just closes the message.
    MessageBox.GetInstance().ShowMessage(LocalizeModule.GetValue("FacebookLogout", "로그아웃 하시겠습니까?"), new string[] { LocalizeModule.GetValue("YES", "예"), LocalizeModule.GetValue("NO", "아니오") },
        new System.Action<object>[] {
        obj => {
          stageChangeCheck = -1;
          RankedFriends.Clear();
          FB.LogOut();
          PopupListManager.GetInstance().PopList(FacebookManager.Instance.ClosePopupPanelFromPopupListManager);
          // Clearing the id makes later game-over events skip the score upload and makes
          // ChkLastWeeklyReward find no entry.
          ownId = null;
          IntroScript.Instance.UpdateFacebookBtnState(false);
        }
    });
  }

  /// <summary>
  /// 지난 주 보상 페이지 노출
  /// </summary>
  void RewardLastweekData() {
    // Opens the reward view, which later calls ConfirmRewardLastWeekData with the amounts.
    RewardLastweek.LaunchPanel(true);
  }

   
  /// <summary>
  /// 최종 보상 처리 : 지난 주 보상 회수만큼 반복 호출됨.
  /// </summary>
  /// <param name="rewardCoin">reward coin</param>
  /// <param name="rewardStamp">reward stamp</param>
  /// <param name="rewardHeart">reward heart</param>

	public void ConfirmRewardLastWeekData(int rewardCoin, int rewardStamp, int rewardHeart){
    //보상 받기 플래그 스위치
    isLastWeekRewardPending = false;
    // Marking the own entry rewarded stops ChkLastWeeklyReward from forcing the reward view again
    // while this entry is used.
    OwnPlayerEntry.HasReward = true;

    //팝업 무조건 내려주기.
    FacebookManager.Instance.ClosePopupPanelFromPopupListManager(false);
    // send redis
    var formFields = new Dictionary<string, string>();
    formFields.Add("requestType", "rewardLastweekRank");
    formFields.Add("id", ownId);
    formFields.Add("wdate", DateTime.UtcNow.Ticks.ToString());        //server does not service the calendar of Korea.
    SendRedisData(formFields);

    // Coins, stamps (added to JewelWeight) and hearts are granted on the client right after the
    // server request is queued, without waiting for its reply.
    GlobalConfig.GetInstance().RewardCoin(rewardCoin,false);
    PlayerSettings.GetInstance().JewelWeight += rewardStamp;
    IntroScript.Instance.HeartView.RewardHeart(rewardHeart);
    //보상을 받았다면 지난주 정보를 완료용 캐시 영역에 수록하여 중복 처리를 방지함.
    WriteRewardCacheInfo();
  }

  /// <summary>
  /// 지난주 보상 처리 정보를 캐시 디렉토리에 기록함.
  /// </summary>
  void WriteRewardCacheInfo() {
    //write cache info
    string cachePath = string.Format("{0}/{1}", Application.persistentDataPath, GlobalConfig.GetInstance().GetEncryptFileNameString(rewardCacheFileName));
    // Reads existing "key=bool" lines into a map, skips malformed ones, sets last week's key and
    // rewrites the whole file, so earlier weeks are kept.
    Dictionary<string, bool> rewardCache = new Dictionary<string, bool>();
    if(File.Exists(cachePath)) {
      foreach(string line in File.ReadAllLines(cachePath)) {
        string[] pair = line.Split('=');
        bool value;
        if(pair.Length == 2 && bool.TryParse(pair[1], out value))
          rewardCache[pair[0]] = value;
      }
    }
    {
      // The key is the local year, an underscore and this week's offset index minus one, so when
      // the index is 10 it ends in "_9", and in week 1 it ends in "_0".
      string weekKey = string.Format("{0}_{1}", DateTime.Now.ToString("yyyy"), GetThisweekIndex() - 1);
      rewardCache[weekKey] = true;
      using(StreamWriter writer = new StreamWriter(cachePath, false)) {
        foreach(KeyValuePair<string, bool> entry in rewardCache)
          writer.WriteLine(entry.Key + "=" + entry.Value);
      }
    }
  }

  /// <summary>
  /// determine reward info from cache storage
  /// </summary>
  /// <returns><c>true</c> This is Already Rewaod for last week, <c>false</c> no Rewaod for last week</returns>
  bool GetRewardCacheInfo() {
    // Looks up the same year_week key that WriteRewardCacheInfo writes and returns its stored
    // value; with no file or no matching line it returns false.
    string cachePath = string.Format("{0}/{1}", Application.persistentDataPath, GlobalConfig.GetInstance().GetEncryptFileNameString(rewardCacheFileName));
    if(!File.Exists(cachePath))
      return false;

    string weekKey = string.Format("{0}_{1}", DateTime.Now.ToString("yyyy"), GetThisweekIndex() - 1);
    foreach(string line in File.ReadAllLines(cachePath)) {
      string[] pair = line.Split('=');
      bool value;
      if(pair.Length == 2 && pair[0] == weekKey && bool.TryParse(pair[1], out value))
        return value;
    }
    return false;
  }

  /// <summary>
  /// 최상단 순위 라벨 정보를 갱신함.
  /// </summary>
  void UpdateRankFiled() {
    //본인 데이터를 구하고
    CollectionItemBase ownEntry= RankedFriends.Find(item => {
      // The player is found by display name here, while ownRankIndex was found by id in
      // SortOwnNFriendsList.
      return ((FriendScore)item).DisplayName.Equals(ownName);
    });
    string rankText = string.Empty;
    if(ownEntry!=null){
      FriendScore ownScore = (FriendScore)ownEntry;
      // Shows the one-based rank, e.g. ownRankIndex 2 gives "3", or "-" when the player has no
      // score this week; if the player is not found the text stays empty.
      rankText = ownScore.Score >= 0 ? (ownRankIndex + 1).ToString() : "-";
    }

    string descFormat = LocalizeModule.GetValue("WeeklyDesc1", "0%님 현재 1%명 중 2%등 입니다.");
    string[] colors = { "c2700f", "f86915", "f86915" };    
    // The localized pattern is passed through ReplaceIncreasePattern2 with three colors and then
    // filled with the name, the count of entries with score of zero or more, and the rank text.
    // For scores 120, 40, -1, -1 the count is 2.
    var statusText = string.Format(StringUtil.ReplaceIncreasePattern2(descFormat, "%", 0, colors), this.ownName, RankedFriends.Sum(item => { return ((FriendScore)item).Score < 0 ? 0 : 1; }), rankText);

    StatusLabel.text = statusText;

    if(currentTab.Equals(FriendTab.RankTab)) {
      // Started and stopped by string name, because Unity's StopCoroutine with a string only stops
      // coroutines started with that same string.
      StopCoroutine("ChkEndWeeklyRank");
      StartCoroutine("ChkEndWeeklyRank", statusText);
    }
  }

  /// <summary>
  /// 주간 랭킹 종료 체크
  /// </summary>
  /// <returns>The end weekly rank.</returns>
  /// <param name="title">Message.</param>
  IEnumerator ChkEndWeeklyRank(string title) {
    // Days until the next Monday in UTC: Sunday (0) gives (8-0)%7 = 1, Wednesday (3) gives 5, and
    // Monday gives 0, meaning today.
    int daysUntilSunday = (8 - (int)DateTime.UtcNow.DayOfWeek) % 7;
    DateTime resetTime = DateTime.UtcNow.AddDays(daysUntilSunday);
    //time
    resetTime = new DateTime(resetTime.Year, resetTime.Month, resetTime.Day, timeOffsetHours + 7, 0, 0);

    // In reward mode only the static last-week title is shown, and the coroutine ends without
    // looping.
    if(isLastWeekRewardPending)
      StatusLabel.text  = string.Format("[94570f]{0}[-]"  ,LocalizeModule.GetValue("LastWeeklyTitle", "지난주 랭킹 결과"));
    else{
      // Escapes any "{" in the title, then wraps it and the four-slot countdown pattern in the
      // status color.
      string countdownFormat = string.Format("[94570f]{0}\n{1}[-]", title, StringUtil.ReplaceIncreasePattern2(LocalizeModule.GetValue("WeeklyDesc2", "주간 랭킹 종료까지 남은 시간\n0%일 1%시간 2%분 3%초 남았어요."), "%"));
      TimeSpan remainingSpan = new TimeSpan();

      while(true) {
        remainingSpan = resetTime - DateTime.UtcNow;

        // Past the target it moves a week ahead; if the gap is a full seven days it moves a week
        // back, keeping the countdown within one week.
        if(remainingSpan.TotalSeconds < 0)
          resetTime = resetTime.AddDays(7);
        else if((resetTime - DateTime.UtcNow).Days == 7)
          resetTime = resetTime.AddDays(-7);

        // The span shown is the one measured before any adjustment above, and the label refreshes
        // every half second until the coroutine is stopped.
        StatusLabel.text = string.Format(countdownFormat, remainingSpan.Days, remainingSpan.Hours, remainingSpan.Minutes, remainingSpan.Seconds);

        yield return new WaitForSeconds(.5f);
      }
    }
  }

  //본인의 주간 랭킹 시점 데이터로 지난 주 보상 처리 여부를 파악한다.
  void ChkLastWeeklyReward() {

    // The ownId null check comes after Id.Equals, so it only affects the result, and with a null
    // ownId no entry matches.
    var ownIndex = RankedFriends.FindIndex(item => {
      return ((FriendScore)item).Id.Equals(ownId) && ownId!=null;
    });

    isLastWeekRewardPending = false;
    // A pending reward needs an own entry whose current or previous slot holds last week's index,
    // no reward mark on that entry, no cache record for the week, and a closed panel.
    if(ownIndex != -1) {
      FriendScore ownScore = (FriendScore)RankedFriends[ownIndex];

      int weekIndex = GetThisweekIndex();

      //이전 수집 데이터가 있다면 : 오너의 지난주 정보를 조회함.
      if(ownScore.PreviousWeekIndex == weekIndex - 1 || ownScore.CurrentWeekIndex == weekIndex - 1) {
        //클라이언트에 지난주 보상정보를 표시하지  않았다면 캐시 정보를 보고 검출함.
        if(!ownScore.HasReward && !GetRewardCacheInfo() && !isPanelActive) {
          // 유니티 클라이언트가 클라이언트 패치 이후 최초 로딩 시점이었다면 강제로 지난 주 랭킹 결과 창을 띄운다.
          isLastWeekRewardPending = true;
          // The pending flag is set first, so a LaunchPanel(true) that follows takes the reward
          // branch.
          FacebookManager.Instance.LaunchFacebook();
        }
      }
    }
  }
  /// <summary>
  /// 점수 기준 정렬
  /// </summary>
  void SortOwnNFriendsList() {
    // Comparing right minus left sorts in descending score order, so -1 no-score entries go last;
    // List.Sort is unstable, so equal scores can swap between sorts.
    RankedFriends.Sort((left, right) => ((FriendScore)right).Score - ((FriendScore)left).Score);
    ownRankIndex = RankedFriends.FindIndex(item => ((FriendScore)item).Id.Equals(ownId));
  }

  public bool IsPossibleCloseEscapeKey() {
    // While a reward is pending, the escape key must not close the panel before the reward is
    // claimed.
    return !isLastWeekRewardPending;
  }
  #endregion

  #region #이벤트 핸들러
  private void AddEvent() {

    // Handlers are passed by name as strings, so these must stay in step with the method names
    // below.
    GameObjectHelper.MakeEventDelegate(this, RankTabToggle, "OnChangeToggleBtn", RankTabToggle.onChange);
    GameObjectHelper.MakeEventDelegate(this, InviteTabToggle, "OnChangeToggleBtn", InviteTabToggle.onChange);
    GameObjectHelper.MakeEventDelegate(this, CloseButton, "OnClickHandlerAtFacebookpanel", CloseButton.onClick);
    GameObjectHelper.MakeEventDelegate(this, LogoutButton, "OnClickHandlerAtFacebookpanel", LogoutButton.onClick);
    GameObjectHelper.MakeEventDelegate(this, RewardButton, "OnClickHandlerAtFacebookpanel", RewardButton.onClick);
  }
  #endregion

  #region #local method
  /// <summary>
  /// IResult 유효성 검사
  /// </summary>
  /// <returns><c>true</c> valid ,<c>false</c> valid.</returns>
  /// <param name="result">result class.</param>
  private bool IsValidResult(IResult result) {
    // A result counts as valid only when it has no error text and was not cancelled; both
    // callbacks parse RawText only in that case.
    return (string.IsNullOrEmpty(result.ErrorText) && !result.IsCancelled);
  }

  /// <summary>
  /// score data분리
  /// </summary>
  /// <returns>The scores data.</returns>
  /// <param name="parser">Parser.</param>
  int GetScoresData(object parser) {
    // Expects a "data" list and reads "score" from its first element; an empty list throws.
    List<object> dataList = (List<object>)((Dictionary<string, object>)parser)["data"];
    return Convert.ToInt32(((Dictionary<string, object>)dataList[0])["score"]);
  }

  /// <summary>
  /// 연출 용 메소드
  /// </summary>
  /// <returns>The character animation.</returns>
  IEnumerator ExecCharacAni() {
    //initialize
    int characterIndex = 0;
    // Swaps between two sprite frames until stopped: frame 1 stays 0.1 to 0.2 seconds, frame 0
    // stays 0.4 to 1.5 seconds.
    while(true) {
      CharacterSprite.spriteName = string.Format("WeeklyRankCharac{0}", characterIndex);

      if(characterIndex == 1)
        yield return new WaitForSeconds(UnityEngine.Random.Range(.1f, .2f));
      else
        yield return new WaitForSeconds(UnityEngine.Random.Range(.4f, 1.5f));

      characterIndex = ++characterIndex > 1 ? 0 : characterIndex;
    }
  }
	private int GetThisweekIndex()
	{
		Calendar calendar = DateTimeFormatInfo.CurrentInfo.Calendar;
		// Adds timeOffsetHours before taking the Sunday-based week number, so Saturday 13:00 UTC
		// becomes Sunday 01:00 and already counts as the next week.
		return calendar.GetWeekOfYear(DateTime.UtcNow.AddHours(timeOffsetHours), CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
	}
	#endregion

	#region #이벤트 핸들러
	private void OnClickHandlerAtFacebookpanel(UIWidgetContainer widget)
  {
    // Only the three panel buttons are handled; any other widget returns before the click sound.
    if(widget == CloseButton)
      PopupListManager.GetInstance().PopList(FacebookManager.Instance.ClosePopupPanelFromPopupListManager);
    else if(widget == LogoutButton)
      LogoutFacebook();
    else if(widget == RewardButton)
      RewardLastweekData();
    else
      return;

    SoundCenter.GetInstance().PlaySound("Sounds/Common/NormalClickSnd");
  }

  private void ChangeGameStateHandlerAtFacebookPanel(GameStateEvent gameEvent) {
    switch(gameEvent.State) {
      // Both states send the current top-panel score, but only in Challenge mode and only while
      // logged in.
      case GameStateEvent.GameState.FGEDHMMONIM:
      case GameStateEvent.GameState.GameOver:
        if(!string.IsNullOrEmpty(ownId) && MainPanelScript.Instance.CurrentMode == MainPanelScript.GameMode.Challenge)
          SendFacebookScore(UITopPanel.Instance.Score);
        break;
      case GameStateEvent.GameState.Start:
        CompetitionTarget.StartGame();
        break;
    }

  }

  private void OnChangeToggleBtn(UIWidgetContainer widget) {
    UIToggle toggle = (UIToggle)widget;
    // Only the toggle being switched on acts, so flipping the pair selects the tab once and plays
    // one click sound.
    if(!toggle.value)
      return;

    if(widget == RankTabToggle)
      SelectTab(FriendTab.RankTab);
    else
      SelectTab(FriendTab.InviteTab);

    SoundCenter.GetInstance().PlaySound("Sounds/Common/NormalClickSnd");
  }

  private void OnCompleteVersionDataAtFacebookPanel(GameEvent gameEvent) {
    // Game-state and button listeners are attached only after version data is complete, so earlier
    // clicks and state changes do nothing here.
    MainPanelScript.Instance.AddEventListener(GameStateEvent.ChangeGameState, gameObject, "ChangeGameStateHandlerAtFacebookPanel");
    AddEvent();
  }

  /// <summary>
  /// 로그인 성공 시 측정
  /// </summary>
  /// <param name="result">result Interface</param>
  private void OnCompleteOwnNFriendsDataCallback(IResult result) {

    try {
      // Cleared on entry whatever the result, so a failed request can be retried by the next
      // LaunchPanel.
      isOwnInfoRequested = false;

      string logMessage = "******************** FacebookPanel>OnCompleteOwnNFriendsDataCallback";
      Debug.Log(logMessage);
      ProgressLoading.GetInstance().HideProgress();

      if(IsValidResult(result)) {
        Dictionary<string, object> response = (Dictionary<string, object>)Json.Deserialize(result.RawText);

        // Missing keys or an unexpected shape throw and fall to the catch below, which shows the
        // exception text in a message box.
        ownName = (string)response["name"];
        ownId = (string)response["id"];
        Dictionary<string, object> picture = (Dictionary<string, object>)response["picture"];
        string pictureUrl = (string)((picture["data"] as Dictionary<string, object>)["url"]);

        // The player starts with score -1, meaning no score, until the Redis reply updates it.
        OwnPlayerEntry = new FriendScore(ownId, ownName, pictureUrl, -1);

        backupFriends.Clear();

        if(response.ContainsKey("friends")) {
          Dictionary<string, object> friends = response["friends"] as Dictionary<string, object>;

          object dataObject = null;
          // Friends without a picture get an empty URL; every friend starts at -1 until Redis
          // supplies a score.
          if(friends.TryGetValue("data", out dataObject)) {
            List<object> friendList = dataObject as List<object>;
            for(int index = 0; index < friendList.Count; index++) {
              Dictionary<string, object> friend = (Dictionary<string, object>)friendList[index];

              string friendPictureUrl = string.Empty;
              if(friend.ContainsKey("picture")) {
                Dictionary<string, object> friendPicture = (Dictionary<string, object>)friend["picture"];
                friendPictureUrl = (string)((Dictionary<string, object>)friendPicture["data"])["url"];
              }
              int score = -1;

              backupFriends.Add(new FriendScore((string)friend["id"], (string)friend["name"], friendPictureUrl,score));
            }
          }

          object summaryObject = null;
          if(friends.TryGetValue("summary", out summaryObject)) {
            Dictionary<string, object> summary = (Dictionary<string, object>)summaryObject;
            // total_count is only stored and logged here.
            totalFriendsCount = Convert.ToInt32(summary["total_count"]);
            Debug.Log("i_totalFriendsCnt :" + totalFriendsCount);
          }
        }

        // The copy keeps backupFriends free of the own entry, which is appended once at the end.
        RankedFriends = new List<CollectionItemBase>(backupFriends);
        RankedFriends.Add(OwnPlayerEntry);
        CallOwnNFriendRedisInfo();
      }else if(result.ErrorText != null) {
        string errorMessage = LocalizeModule.GetValue("CommonErrMsg", "FacebookPanel>OnCompleteOwnNFriendsDataCallback exception :%");
				// If the localized text has no "%" placeholder one is appended, so the error text
				// is always included.
				if(errorMessage.IndexOf("%") == -1)
					errorMessage += "   %";
				errorMessage = errorMessage.Replace("%", result.ErrorText);
        Debug.Log(errorMessage);
      }
    } catch(System.Exception ke) {
      string exceptionMessage = ke.Message;

      var messageBox = MessageBox.GetInstance();
      messageBox.ShowMessage(string.Format("FacebookPanel>OnCompleteOwnNFriendsDataCallback Exception :{0}", exceptionMessage));
        Debug.Log(string.Format("FacebookPanel>OnCompleteOwnNFriendsDataCallback s_ownName:{0} s_ownID:{1} \ns_err:{2} result:{3}", ownName, ownId, ke.Message+"  "+ke.StackTrace, result == null ? string.Empty : result.RawText));
    }
  }

  /// <summary>
  /// score 결과 노출
  /// </summary>
  /// <param name="result">result data</param>
  private void OnCompleteFriendDataCallback(IResult result) {
    if(IsValidResult(result)) {
      // Entries added before an exception stay in backupFriends, and the request below still runs
      // with them.
      backupFriends.Clear();
      Dictionary<string, object> response = (Dictionary<string, object>)Json.Deserialize(result.RawText);
      object dataObject = null;

      try {
        if(response.TryGetValue("data", out dataObject)) {
          List<object> friendList = dataObject as List<object>;
          for(int index = 0; index < friendList.Count; index++) {
            Dictionary<string, object> friend = (Dictionary<string, object>)friendList[index];

            Dictionary<string, object> friendPicture = null;
            if(((Dictionary<string, object>)friend).ContainsKey("picture"))
              friendPicture = (Dictionary<string, object>)friend["picture"];

            // Friends parsed here start at score 0, unlike the -1 used in the login callback.
            int score = 0;

            backupFriends.Add(new FriendScore((string)friend["id"], (string)friend["name"], friendPicture != null ? (string)((Dictionary<string, object>)friendPicture["data"])["url"] : string.Empty, score));
          }
        }
      } catch(System.Exception ke) {
        string exceptionMessage = ke.Message;
        exceptionMessage += ke.StackTrace;

        var messageBox = MessageBox.GetInstance();
        messageBox.ShowMessage(string.Format("FacebookPanel>OnCompleteFriendDataCallback Exception :{0}", exceptionMessage));
        Debug.Log(string.Format("FacebookPanel>OnCompleteFriendDataCallback Exception :{0} retult.RawResult:{1}", exceptionMessage, result.RawText));
      }


      RankedFriends = new List<CollectionItemBase>(backupFriends);
      RankedFriends.Add(OwnPlayerEntry);
      // Builds the same getFriends request as CallOwnNFriendRedisInfo, but does not set
      // isRedisRequested.
      string friendIds = string.Join(",", RankedFriends.Select(item => ((FriendScore)item).Id).ToArray());
      var formFields = new Dictionary<string, string>();
      formFields.Add("requestType", "getFriends");
      formFields.Add("friendsInfo", friendIds);
      SendRedisData(formFields);
    } else if(result.ErrorText != null) {
      MessageBox.GetInstance().ShowMessage("FacebookPanel>OnCompleteFriendDataCallback exception :" + result.ErrorText);
    }
  }

  private void CompleteSendScoreCallback(IResult result) {
    Debug.Log("FacebookPanel>CompleteSendScoreCallback result :" + result);
  }

  private void CompleteGetScoreCallback(IResult result) {
    Debug.Log("FacebookPanel>CompleteGetScoreCallback result :" + result);
  }

  /// <summary>
  /// 백앤드 정보 읽어 들임.
  /// </summary>
  /// <param name="downInfo">Thread info.</param>
  private void OncompleteRedisInfo(DownloadThreadInfo downInfo) {
    // On failure the text holds the error message, which is URL-unescaped and then dropped by the
    // early return.
    string responseText = (!downInfo.isSuccess ? downInfo.errorMessage :System.Text.Encoding.UTF8.GetString(downInfo.data));
    responseText = WWW.UnEscapeURL(responseText);

    Debug.Log("FacebookPanel>OncompleteRedisInfo -----------------");
    if(!downInfo.isSuccess) {
      Debug.Log("FacebookPanel>OnCompleteRedisInfo reject downInfo.b_successFlag is false !!!");
      return;
    }

    try {
      var response = SimpleJSON.JSON.Parse(responseText);
      // Only "getFriends" replies are handled; replies for saving scores and claiming rewards
      // match no case and are ignored.
      string requestType = response["requestType"].Value;
      switch(requestType) {
        case "getFriends":
          ProgressLoading.GetInstance().HideProgress();
          redisContent = response["content"];
          var calendar = DateTimeFormatInfo.CurrentInfo.Calendar;
          // This week number uses UTC now with no timeOffsetHours, unlike GetThisweekIndex.
          var weekOfYear = calendar.GetWeekOfYear(DateTime.UtcNow, CalendarWeekRule.FirstDay, DayOfWeek.Sunday);

          if(redisContent is JSONNode) {
            JSONNode friendNode = null;
            for(int index = 0, count = redisContent.Count; index < count; index++) {
              friendNode= redisContent[index];

              // Nodes whose id matches no entry are skipped; matching entries take their weekly
              // scores from the node.
              int friendIndex = RankedFriends.FindIndex(item => ((FriendScore)item).Id.Equals((string)friendNode["id"]));
              if(friendIndex != -1) {
                FriendScore friend = (FriendScore)RankedFriends[friendIndex];
                friend.UpdateRedisInfo(friendNode, weekOfYear);
              }
            }

            //로그인.
            LogoutButton.gameObject.SetActive(true);
            RewardButton.gameObject.SetActive(false);
            SortOwnNFriendsList();
            // Set after sorting, so RankCount includes players without a score.
            playerCount = RankedFriends.Count;

            //페이스북이 새로 로그인 되지 않아도, 홈버튼 대응한다
            if(isPanelActive) {
              //facebook로 탭되어 있다면 랭킹 갱신
              if(currentTab.Equals(FriendTab.RankTab))
                RankList.DataProvider(RankedFriends, 0, -1);

              // With the panel open the list and status are refreshed; with it closed the reply is
              // used only to decide whether a last-week reward must be forced open.
              UpdateRankFiled();
            } else
              ChkLastWeeklyReward();
          }
          break;
      }
    } catch(System.Exception ke) {
      string exceptionMessage = ke.Message;
      // Parse or merge errors are shown in a message box, and earlier changes to the list stay in
      // place.
      MessageBox.GetInstance().ShowMessage("System.Exception " + exceptionMessage);
    }
  }
  #endregion
}
