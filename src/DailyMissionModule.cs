using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;

public class DailyMissionModule : MonoBehaviour
{
	//----------static변수--------
	public static DailyMissionModule Instance ;
	
	//----------일반변수----------
	[HideInInspector]
	public string MissionIconName = "MissionClearIcon";
	private bool isFirst = true; //true: 처음 패널을 열 때 딜레이를 준다.
	private bool registerEvents = true; //true: Start에서 이벤트를 등록한다.
	
	private string cacheFileName = "saveDailyMissionCache";

	//----------public변수----------
	public bool CanLaunchPanel {
		get {
			// Before the tutorial is done, the panel may always launch.
			if (GlobalConfig.GetInstance().TutorialDone == false)
				return true;
			else
				return launchedIntroPanel;
		}
	}
	
	public int[] RewardGoldList {
		get {return this.okDailyMissionReward;}
	}

	public List<PlayMissionModule.MissionListData> ActiveMissionList {
		get {return this.curDailyMissionList;}
	}
	
	public UILabel TimeLabel;

	public UILabel TimeTitleLabel;

	public UILabel TitleLabel;

	public UIButton OpenButton;

	public UIButton CloseButton;

	public UISprite PanelSprite;

	public GameObject PanelObject;

	public GarronixElasticScale ElasticScale;
	
	public CoinDispObj CoinDisplay;

	public List<DailyMissionListItem> ListItems;

	[HideInInspector]
	public XmlDocument DataXml  ;

	public DailyMissionCompletePopup CompletePopup;
	
	//----------private변수--------
	private bool isInit = false; //미션 데이타 초기화 여부.
	private bool currentState = false; //true: 데일리 미션 보드창이 열려있음.
	private bool bSetIntroPanel = false; //데일리 미션 데이타가 할당 되었는지 확인.
	private bool bSetLabel = false; //현지화 Label 크기 조절이 되었는지 확인.
	private bool launchedIntroPanel = false; //데일리 미션 패널 실행 여부 확인.
	
	private int[] okDailyMissionReward;
	private int[] okDailyMissionBonusReward;
	
	/// <summary>
	/// The last index drawn from each pool, which is never drawn twice in a row. Each starts at 0.
	/// </summary>
	private int oldSubRnd;
	private int oldSubRnd2;
	private int oldSubRnd3;
	
	private string cacheFilePath; //데일리 미션 저장 파일 경로.
	
	/*
	 * 미션판에 할당시킬 데이타 리스트(0 = general mission, 1 : brick Mission, 2 : gem Mission)
	 */
	private List<PlayMissionModule.MissionListData> dailyMissionListData;
	private List<PlayMissionModule.MissionListData> brickMissionListData;
	private List<PlayMissionModule.MissionListData> gemMissionListData;
	private PlayMissionModule.MissionListData topDailyMissionListData;

	
	/// <summary>
	/// Index 0 is the top mission; 1, 2 and 3 are the general, brick and gem missions.
	/// </summary>
	private List<PlayMissionModule.MissionListData> curDailyMissionList;
	
	private DailyMissionCacheData dailyMissionCacheData;
	
	//----------inner class--------
	[Serializable()]
	private class DailyMissionCacheData
	{
		public DateTime startMissionTime;
		public List<PlayMissionModule.MissionListData> a_dailyMissionList;
		
		public DailyMissionCacheData() {}
		
		public void SetData(DateTime a, List<PlayMissionModule.MissionListData> b) {
			this.startMissionTime = a;this.a_dailyMissionList = b;
		}
	}
	
	//----------override & MonoBehaviour(Awake, Start, Update, LateUpdate)----------
	void Awake() {
		Instance = this;
	}
	
	void Start() {
		// Without registered events, the intro launch is treated as already done.
		if(registerEvents) AddEvent();
		else this.launchedIntroPanel = true;	
	}
	
	//----------public함수-------------
	//데일리 미션 초기 설정 함수.
	private void SetInit() {
		if (isInit) return;
		
		isInit = true;
		this.cacheFilePath = Application.persistentDataPath + Path.DirectorySeparatorChar + cacheFileName;
		this.curDailyMissionList = new List<PlayMissionModule.MissionListData>();
		this.DataXml = new XmlDocument();
		// A null resolver keeps LoadXml from fetching external DTDs or entities.
		this.DataXml.XmlResolver = null;
		
		try
		{
			if(UpdateModule.GetInstance().MissionInfoXml != null)
			{//업데이트 데이타 XML 문서가 null이 아닐 시
				this.DataXml.LoadXml(UpdateModule.GetInstance().MissionInfoXml);
				
				// The attribute is a slash-separated list, e.g. "100/200/300" becomes [100, 200,
				// 300]. Any piece that is not an integer throws, and the catch below then leaves
				// the later lists unassigned.
				okDailyMissionReward = UniLinq.Enumerable.ToArray(UniLinq.Enumerable.Select((this.DataXml.SelectSingleNode("/Data/DailyMission").Attributes["rewardGold"].Value).Split(new char[]{'/'}), value => Convert.ToInt32(value)));
				okDailyMissionBonusReward = UniLinq.Enumerable.ToArray(UniLinq.Enumerable.Select((this.DataXml.SelectSingleNode("/Data/DailyMission").Attributes["topRewardGold"].Value).Split(new char[]{'/'}), value => Convert.ToInt32(value)));
			
				// dailyType -1 holds the single top mission; 0, 1 and 2 hold the general, brick
				// and gem pools.
				topDailyMissionListData = new PlayMissionModule.MissionListData(this.DataXml.SelectSingleNode("/Data/DailyMission/List[@dailyType='" + (-1) + "']"), LocalizeModule.Instance.LocalizeDocument.SelectSingleNode("/Data/Mission/DailyMission/List[@dailyType='" + (-1) + "']"));
				this.topDailyMissionListData.SelectedPlayMission(0);
				
				MakeDailyMissionList(this.DataXml.SelectNodes("/Data/DailyMission/List[@dailyType='" + 0 + "']/List"), out dailyMissionListData, 0);
				MakeDailyMissionList(this.DataXml.SelectNodes("/Data/DailyMission/List[@dailyType='" + 1 + "']/List"), out brickMissionListData, 1);
				MakeDailyMissionList(this.DataXml.SelectNodes("/Data/DailyMission/List[@dailyType='" + 2 + "']/List"), out gemMissionListData, 2);
			}
		}
		catch(Exception error)
		{
			MessageBox.GetInstance().ShowMessage("DailyMissionModule>SetInit Exception :" + error.Message);
		}
		finally //에러 발생 여부 상관없이 수행되어야하는 영역.
		{
			LayoutManager.AdjustResizeUISprite(PanelSprite); //패널 위젯을 리사이징한다.
			PanelSprite.gameObject.SetActive(false);
		}

		// This runs outside the try, so localization is applied even when the data load failed.
		if (LocalizeModule.GetInstance().IsChineseSystem) { //현지화
			this.TitleLabel.DHOKCLIBBPF = LocalizeModule.GetValue("DailyMission","DailyMission");this.TitleLabel.OBCMGAGLJNH = LocalizeModule.GetInstance().DefaultFont;
			this.TimeLabel.OBCMGAGLJNH = this.TimeTitleLabel.OBCMGAGLJNH = LocalizeModule.GetInstance().DefaultFont;
			this.MissionIconName += !LocalizeModule.GetInstance().IsChineseOriginal() ? "_cnTD" : "_cn"; //한자 간체&번체 구분.
		}
	}
	
	//게임이 시작될 때 호출됨.
	void StartGame() {
		// An open board is closed before play starts.
		PopupListManager.GetInstance().PopList(new Func<bool, bool>(ClosePopupPanelFromPopupListManager), false); //열려 있는 미션판은 게임 시작 시 닫는다.
		if(IsPossibleApplyDailyMission() == false) return;
		// Assigns the board here if the intro never did.
		if(this.bSetIntroPanel == false) ChkLaunchPanel(); //인트로에서 미션판이 할당되지 않았으면 여기서 할당한다.

		IncreaseChkSubMission("playCnt", 1);
	}

	//게임이 끝날 때 호출됨.
	void GameOut() {
		if(!this.IsPossibleApplyDailyMission())
			return;
		
		SaveCurrentMissionData();
	}
	
	/*
	 * 조건을 체크하여 필요 시에만 일일 패널을 실행한다.
	 */
	void ChkLaunchPanel() {
		// Set first so CanLaunchPanel turns true even if reading the cache fails.
		launchedIntroPanel = true;
		// b starts true only while no board has been assigned yet; r becomes true only when a
		// cache was read and its day differs. With no cache file, b is true and r false, and
		// SetDailMissionData still builds fresh missions because the cache data is null.
		bool b = !this.bSetIntroPanel;
		bool r = false;
		try {
			if(File.Exists(this.cacheFilePath)) {
				using(FileStream stream = new FileStream(this.cacheFilePath, FileMode.Open)) {
				// If the file cannot be deserialized, the exception is reported below and b and r
				// keep their earlier values.
				BinaryFormatter formatter = new BinaryFormatter(); dailyMissionCacheData = (DailyMissionCacheData) formatter.Deserialize(stream);}
				if(dailyMissionCacheData != null) {
					if (!System.DateTime.Now.Day.Equals(this.dailyMissionCacheData.startMissionTime.Day)) {
						b = true;r = true; //오늘 날짜가 다르므로 미션을 새로 할당한다.
					}				
				}		
			}
		}
		catch(Exception error)
		{
			MessageBox.GetInstance().ShowMessage("DailyMissionModule>ChkLaunchPanel Exception :" + error.Message);
		}
		
		if(b) {
			SetDailMissionData(r);
			// The data is assigned even when the panel is not shown.
			if(IntroScript.Instance.IsLaunched == false) return; //게임이 시작된 뒤에는 패널을 띄우지 않는다.
			LaunchPanel(true);
			SoundCenter.GetInstance().PlaySound("Sounds/Common/DailyMissionPopupSnd", false, 1, 0, 1, null);
		}
	}
	
	/*
	 * 데일리 미션 패널을 실행한다.
	 */
	public bool LaunchPanel(bool isLaunch, bool isBonus = false) {
		if(UpdateModule.GetInstance().MissionInfoXml == null) {
			SoundCenter.GetInstance().PlaySound("Sounds/Common/WarningSnd", false, 1, 0, 1, null);
			
			return false;
		}
		
		// Requests for the state the panel is already in do nothing and return false.
		if(this.currentState == isLaunch) return false;
		this.currentState = isLaunch;
		
		PanelSprite.gameObject.SetActive(this.currentState); //검은 반투명 배경
		if(this.currentState == true)
		{
			PanelObject.SetActive(true); //보드 창 활성화
			PanelObject.transform.localScale = Vector3.zero;  //보드 창을 작게 만든다.
			float scaleTime = 0.4f;
			// The 0.1 s delay applies only to the first opening.
			LeanTween.scale(PanelObject, Vector3.one, scaleTime).setDelay(isFirst ? 0.1f : 0f).setEase(LeanTweenType.easeOutBack).setOnComplete(new Action(OnCompleteLaunchHandlerAtDailyMissionPanel)); //보드창 크기 애니메이션
			
			ElasticScale.transform.localScale = new Vector3(ElasticScale.ScaleXCurve.Evaluate(0.0f), ElasticScale.ScaleYCurve.Evaluate(0.0f), 1.0f);
			
			ElasticScale.PlayButtonAni(0.55f, -1, scaleTime * 0.5f, 1, true);
			this.CoinDisplay.UpdateCoinInfo(GlobalConfig.GetInstance().CoinCount, false);//코인정보 Refresh
			
			// This also stops any other coroutine on this component, not only the previous timer.
			this.StopAllCoroutines();
			this.StartCoroutine(RemainMissionTimeTick()); //남은 시간 표시
			
			// Registered so PopList can close the board through
			// ClosePopupPanelFromPopupListManager.
			PopupListManager.GetInstance().PushList(new Func<bool, bool>(ClosePopupPanelFromPopupListManager));
			
			this.isFirst = false;
		}
		else {
			// Closing skips the shrink animation and runs the completion step at once.
			OnCompleteLaunchHandlerAtDailyMissionPanel();
		}

		IntroScript.Instance.PauseAni(this.currentState, false);
		
		return true;
	}
	
	/// <summary>
	/// 데일리 미션 데이타를 할당하고 UI에 삽입한다.
	/// </summary>
	private void SetDailMissionData(bool isForce)
	{
		this.bSetIntroPanel = true;
		
		if(this.dailyMissionCacheData == null || isForce == true)//일일미션판에 데이타가 할당 안된 상태거나, 이전 일일미션 할당일이 다를때
		{
			// bSetIntroPanel is already true here, so without mission XML the board stays empty
			// until ReloadDevUpdateInfo clears the flag.
			if(UpdateModule.GetInstance().MissionInfoXml == null) return;
			
			curDailyMissionList.Clear();
			
			curDailyMissionList.Add(topDailyMissionListData);
			
			int rnd = -1;
			int temp;
						
			// Each list needs at least two entries: the draw repeats until it differs from the
			// previous pick, and with a single entry Range(0, 1) always gives 0, which equals the
			// starting value of oldSubRnd, so the loop never ends. The same holds for the brick
			// and gem draws below.
			do{temp = UnityEngine.Random.Range(0, this.dailyMissionListData.Count); rnd = temp;}			
			while(temp == this.oldSubRnd);	this.oldSubRnd = rnd;				
			curDailyMissionList.Add(this.dailyMissionListData[this.oldSubRnd]);
			
			//이전과 같은 미션이 선택되지 않도록 한다.
			do{temp = UnityEngine.Random.Range(0, this.brickMissionListData.Count); rnd = temp;}
			while(temp == this.oldSubRnd2); this.oldSubRnd2 = rnd;			
			curDailyMissionList.Add(brickMissionListData[this.oldSubRnd2]);
			
			do{temp = UnityEngine.Random.Range(0, this.gemMissionListData.Count); rnd = temp;}
			while(temp == this.oldSubRnd3); this.oldSubRnd3 = rnd;			
			curDailyMissionList.Add(gemMissionListData[this.oldSubRnd3]);
			
			// rewardSrc starts as {0, 1, 2} and is shuffled, so the three sub-missions get
			// distinct selections, e.g. {2, 0, 1}, while the top mission always gets 0. This
			// requires ListItems.Count to be at most 4.
			int[] rewardSrc = UniLinq.Enumerable.ToArray(UniLinq.Enumerable.Range(0, 3));
			
			ArrayHelper.ShuffleAry(rewardSrc);
			
			for(int i = 0; i < ListItems.Count; i++) {
				curDailyMissionList[i].SelectedPlayMission(i == 0 ? 0 : rewardSrc[i - 1]);
				ListItems[i].DataProvider(curDailyMissionList[i], i, (i == 0) ? okDailyMissionBonusReward : okDailyMissionReward);
			}
			
			this.dailyMissionCacheData = new DailyMissionCacheData();
			// The cache keeps the same list object as curDailyMissionList, so later count changes
			// are seen by the next save.
			this.dailyMissionCacheData.SetData(DateTime.Now, curDailyMissionList);
			
			// Saved at once so a restart on the same day restores these missions instead of
			// drawing new ones.
			SaveCurrentMissionData();
		}
		else
		{//저장된 데일리 미션 정보를 UI에 삽입함.
			// The saved list is reused, but names and descriptions are refreshed from the current
			// localization document.
			curDailyMissionList = this.dailyMissionCacheData.a_dailyMissionList;
			
			try {
				XmlNode baseNode; XmlNodeList mList2; string str;

				string d = LocalizeModule.Instance.LocalizeDocument.SelectSingleNode("/Data/Mission/DailyMission/List[@dailyType='" + (-1) + "']").InnerText;
				curDailyMissionList[0].s_desc = d;

				for (int i=1, iMax = curDailyMissionList.Count;i<iMax;i++) {
					// Entries 1 to 3 map to dailyType 0 to 2. If DataXml never loaded, baseNode is
					// null and the catch below only logs, but the list items are still filled at
					// the end.
					baseNode = this.DataXml.SelectSingleNode("/Data/DailyMission/List[@dailyType='" + (i - 1) + "']");
					mList2 = baseNode.ChildNodes;
					str = curDailyMissionList[i].s_type;

					int targetChildIndex = -1;
					for (int j=0, jMax = mList2.Count;j<jMax;j++){
						if (mList2[j].Attributes["type"].Value.Equals(str)) {
							targetChildIndex = j;
							break;
						}
					}

					if (targetChildIndex != -1) {
						// The localized entry is taken by the child index found in DataXml, so
						// both documents must list the missions of each type in the same order.
						XmlNode m = LocalizeModule.Instance.LocalizeDocument.SelectSingleNode("/Data/Mission/DailyMission/List[@dailyType='" + (i - 1) + "']").ChildNodes[targetChildIndex];
						curDailyMissionList[i].s_name = m.Attributes["name"].Value;
						curDailyMissionList[i].s_desc = m.InnerText;
					}
				}
			}catch(Exception e){
				string str = e.Message;
				Debug.Log("DailyMissionModule>SetDailMissionData Exception :" + str);
			}
			
			for(int i = 0; i < ListItems.Count; i++) {
				ListItems[i].DataProvider(this.curDailyMissionList[i], i, (i == 0) ? okDailyMissionBonusReward : okDailyMissionReward);
			}
		}
	}

	/*
	 * 미션 종류 key 값과 증가량을 입력하면, 일일 미션 갱신을 수행한다.
	 * [1] missionType : 갱신 기준 문자열, [2] count : 증가량.
	 */
	private void IncreaseChkSubMission(string missionType, int count) {
		if(IsPossibleApplyDailyMission() == false)
			return;
		
		PlayMissionModule.MissionListData b;
		
		for(int i = 0; i < this.curDailyMissionList.Count; i++) {
			b = curDailyMissionList[i];
			if(b.s_type.Equals(missionType))
			{		
				// The break means only the first mission with a matching type is counted.
				if(((this.curDailyMissionList[i]).IncreaseCnt(count) == true)) AchievementMission(i); //미션 달성 시 처리.
				break;
			}
		}
	}
	
	void AchievementMission(int index) {
		CompletePopup.AchievementMission(index); //미션 성공 팝업 UI 오픈

		// Each sub-mission completion adds one to the top mission at index 0.
		curDailyMissionList[0].IncreaseCnt(1); //최상위 미션 달성치 증가
		
		SaveCurrentMissionData(); //갱신된 데일리 미션현황 저장.
		
		SoundCenter.GetInstance().PlaySound("Sounds/Common/DailyAchievementSnd", false, 1, 0, 1, null);
	}

	/*
	 * 선택된 미션의 보상을 지급한다.
	 * [1] amount : 보상 코인 수, [2] index : 선택된 미션의 인덱스
	 */
	public void EarnReward(int amount, int index)
	{
		PlayMissionModule.MissionListData a = curDailyMissionList[index];

		a.EarnReward(); //보상을 받은 미션으로 표시.
		
		GlobalConfig.GetInstance().RewardCoin(amount, false);
		coinInfoUpdate(1.5f);

		dailyMissionCacheData.a_dailyMissionList = curDailyMissionList;
		
		SaveCurrentMissionData(); //일일 미션 현황을 저장함.
	}

	private void coinInfoUpdate(float duration) {
		CoinDisplay.UpdateCoinInfo(GlobalConfig.GetInstance().CoinCount, true, duration);
	}
	
	/*
	 * XML 파일의 일일 미션 XmlNodeList 로부터 미션 데이터 리스트를 만드는 함수. 
	 * [1] dataNodes : 미션 XmlNodeList, [2] list : 결과 리스트, [3] dailyType : 미션 분류
	 */	
	void MakeDailyMissionList(XmlNodeList dataNodes, out List<PlayMissionModule.MissionListData> list, int dailyType) {
		list = new List<PlayMissionModule.MissionListData>();
		
		XmlNodeList localizeNodes = LocalizeModule.Instance.LocalizeDocument.SelectNodes("/Data/Mission/DailyMission/List[@dailyType='" + dailyType + "']/List");
		XmlNode a;
		for(int i = 0; i < dataNodes.Count; i++) {
			a = dataNodes[i];
			// Data and localization nodes are paired by position, so both must have the same count
			// and order for each type.
			list.Add(new PlayMissionModule.MissionListData(a, localizeNodes[i]));
		}
	}
	
	//현재 데일리 미션 현황을 파일로 저장한다.
	void SaveCurrentMissionData() {
		// FileMode.Create truncates an existing file. dailyMissionCacheData must already exist,
		// either from SetDailMissionData or from a successful load.
		using(FileStream stream = new FileStream(cacheFilePath, FileMode.Create)) {
			this.dailyMissionCacheData.a_dailyMissionList = this.curDailyMissionList;
			DailyMissionCacheData data = this.dailyMissionCacheData; BinaryFormatter formatter = new BinaryFormatter();
			formatter.Serialize(stream,data);
		}
	}
	
	/*
	 * 매일미션 기능이 동작되도 좋은지의 여부
	 */
	private bool IsPossibleApplyDailyMission() {
		return MainPanelScript.Instance.IsTutorial==false && GlobalConfig.GetInstance().TutorialDone==true;
	}
	
	private bool ClosePopupPanelFromPopupListManager(bool bDoCommand) {
		LaunchPanel(false);

		return true;
	}
	
	public void ResetDailyMissionCacheData() {
		SetDailMissionData(true);
	}
	
	/// <summary>
	/// Clearing the flags makes the next version-data event run SetInit again and the next check
	/// re-read the cache.
	/// </summary>
	public void ReloadDevUpdateInfo(string info) {
		isInit = false;
		launchedIntroPanel = false;
		bSetIntroPanel = false;
	}
	
	//----------private함수----------	
	private void AddEvent() {
		// Handlers are given by name, so these strings must match the method names below.
		IntroScript.Instance.AddEventListener(IntroScript.CompleteVersionDataEvent, base.gameObject, "OnCompleteVersionDataHandlerAtDailyMissionModule", 0);
		IntroScript.Instance.AddEventListener(IntroScript.LaunchPanelEvent, base.gameObject, "OnCompleteIntroLaunchPanel", 0);
		
		MainPanelScript.Instance.AddEventListener(GameStateEvent.OANKGJBHFIO, base.gameObject, "OnChangeGameStateAtDailyMissionModule");
		PlayMissionModule.Instance.AddEventListener(PlayMissionModule.AchievementEventName, base.gameObject, "OnAchievementPlayMission");
		UITopPanel.Instance.AddEventListener(UITopPanel.AddScoreEventName, base.gameObject, "OnAddScoreHandlerAtDailyMissionModule");
		UITopPanel.Instance.AddEventListener(UITopPanel.AddJelatineEventName, base.gameObject, "OnAddJelatineAtDailyMissionModule");
		FeverControl.Instance.AddEventListener(FeverControl.FeverModeChangedEvent, base.gameObject, "ApplyFeverModeAtDailyMissionModule");
		BlockManager.Instance.AddEventListener(BlockCrashEvent.JJAFGEJEOLH, base.gameObject, "OnBlockCrashEventAtDailyMissionModule");
		BlockManager.Instance.ItemManager.AddEventListener(BlockItemManager.UseItemEventName, base.gameObject, "OnUseItemAtDailyMission");
		
		GlobalConfig.GetInstance().AddEventListener(GlobalConfig.BuyCoinEventName, base.gameObject, "OnCompleteBuyCoinHandlerAtDailyMission", 0, false);

		GameObjectHelper.MakeEventDelegate(this, CoinDisplay.button, "OnClickBtnHandlerAtDailyMission", CoinDisplay.button.AEMFAPFKADG);
		GameObjectHelper.MakeEventDelegate(this, OpenButton, "OnClickBtnHandlerAtDailyMission", this.OpenButton.AEMFAPFKADG);
		GameObjectHelper.MakeEventDelegate(this, CloseButton, "OnClickBtnHandlerAtDailyMission", this.CloseButton.AEMFAPFKADG);
	}	

	IEnumerator RemainMissionTimeTick()
	{
		if (!this.bSetLabel)
				SetResizeLocalizeLabel();

		DateTime start = dailyMissionCacheData.startMissionTime;
		// The countdown ends at 23:59:59 of the day the missions were drawn. For example, a start
		// at 14:00 shows 3h 29m 49s at 20:30:10.
		DateTime end = new DateTime(start.Year, start.Month, start.Day, 23, 59, 59);

		TimeTitleLabel.DHOKCLIBBPF = LocalizeModule.GetValue("DailyPanelTimeLabel","데일리 미션 제한시간:");
		string[] timeUnitStr = LocalizeModule.GetValue("DailyPanelTimeUnit","시/분/초").Split('/');
		TimeSpan remainTime;
		while(true) {
			remainTime = end - DateTime.Now;			
			TimeLabel.DHOKCLIBBPF = string.Format("{0}{3} {1}{4} {2}{5}", remainTime.Hours, remainTime.Minutes, remainTime.Seconds, timeUnitStr[0], timeUnitStr[1], timeUnitStr[2]);
			// Once the end has passed, zeros are shown and the coroutine stops; it starts again
			// only when the panel is reopened.
			if (remainTime.Ticks <= 0)
			{
				TimeLabel.DHOKCLIBBPF = string.Format("{0}{3}{1}{4}{2}{5}", 0, 0, 0, timeUnitStr[0], timeUnitStr[1], timeUnitStr[2]);
				break;
			}

			yield return new WaitForSeconds(1f);
		}
	}
	
	private bool IsContainKeyMission(string missionType) {
		if(IsPossibleApplyDailyMission() == false)	return false;

		PlayMissionModule.MissionListData a;
		for(int i=0, iMax=curDailyMissionList.Count; i<iMax; i++) {
			a = curDailyMissionList[i];
			if(a.s_type.Equals(missionType)) return true;
		}

		return false;
	}
	
	
	void SetResizeLocalizeLabel() {
		bSetLabel = true;
		
		int befW, befH;
		
		//매일 미션 : 제한 시간 라벨
		befW = this.TimeTitleLabel.NPIJMLNJFEE;
		befH = this.TimeTitleLabel.BCDNFBMGNMO;
		// befW and befH hold the size before the text changes and are restored if the new text
		// needs more width.
		this.TimeTitleLabel.JBEOIHOEBEE = UILabel.NFKECNJMFKH.DGNLNFKMOOF; //현지화 언어에 의해 가로세로 길이가 변경될 수 있도록 처리
		this.TimeTitleLabel.DHOKCLIBBPF = LocalizeModule.GetValue("DailyPanelTimeLabel", "데일리 미션 제한시간:");
		if(this.TimeTitleLabel.NPIJMLNJFEE > befW) {
			this.TimeTitleLabel.JBEOIHOEBEE = UILabel.NFKECNJMFKH.GIEOEGFMKKA; //현지화된 언어에 대해 라벨사이즈를 조절함
			this.TimeTitleLabel.NPIJMLNJFEE = befW; this.TimeTitleLabel.BCDNFBMGNMO = befH; //이전 위젯의 폭과 높이로 강제 조절
		}
		
		//매일 미션 : 남은 시간 시/분/초 라벨
		befW = this.TimeLabel.NPIJMLNJFEE;
		befH = this.TimeLabel.BCDNFBMGNMO;
		string[] timeUnitStr = LocalizeModule.GetValue("DailyPanelTimeUnit","시/분/초").Split('/');
		this.TimeLabel.JBEOIHOEBEE = UILabel.NFKECNJMFKH.DGNLNFKMOOF; //현지화 언어에 의해 가로세로 길이가 변경될 수 있도록 처리
		this.TimeLabel.DHOKCLIBBPF = "00"+timeUnitStr[0]+" 00"+timeUnitStr[1]+" 00"+timeUnitStr[2];
		if(this.TimeLabel.NPIJMLNJFEE > befW) {
			this.TimeLabel.JBEOIHOEBEE = UILabel.NFKECNJMFKH.GIEOEGFMKKA; //현지화된 언어에 대해 라벨사이즈를 조절함
			this.TimeLabel.NPIJMLNJFEE = befW; this.TimeLabel.BCDNFBMGNMO = befH; //이전 위젯의 폭과 높이로 강제 조절
		}
		
		// The pair is spread around zero. For example, a 200-wide title and a 100-wide time label
		// give a half width of 150, so the title sits at x = 45 and the time label at x = 55.
		float halfMaxPosX = (this.TimeTitleLabel.NPIJMLNJFEE + this.TimeLabel.NPIJMLNJFEE) * 0.5f;
		
		Vector3 temp = TimeTitleLabel.transform.localPosition;TimeTitleLabel.transform.localPosition = new Vector3( ( -(halfMaxPosX-this.TimeTitleLabel.NPIJMLNJFEE) - 5.0f), temp.y, temp.z);
		
		temp = this.TimeLabel.transform.localPosition; this.TimeLabel.transform.localPosition = new Vector3((halfMaxPosX-this.TimeLabel.NPIJMLNJFEE + 5.0f), temp.y, temp.z);

	}
	
	//----------callback함수---------
	void OnCompleteVersionDataHandlerAtDailyMissionModule(GameEvent e) {
		if(isInit == false) SetInit();
	}
	
	void OnCompleteIntroLaunchPanel(GameEvent e) {
		if(this.IsPossibleApplyDailyMission() == false)
			return;
		
		// The check runs 1.5 s after the intro panel event.
		Invoke("ChkLaunchPanel", 1.5f);
	}
	
	void OnCompleteLaunchHandlerAtDailyMissionPanel()
	{//애니메이션 완료 후 실행되는 함수.
		if(this.currentState)
		{
			for(int i=0, iMax=ListItems.Count; i<iMax; i++) ListItems[i].LaunchPanel(i, true);
		}
		else
		{
			LeanTween.cancel(PanelObject); PanelObject.SetActive(false);
			
			for(int i=0, iMax=ListItems.Count; i<iMax; i++) ListItems[i].LaunchPanel(i, false);
		}
	}
	
	//게임 상태가 변경될 때 호출된다.
	void OnChangeGameStateAtDailyMissionModule(GameStateEvent e) {
		if(e.GNCCNKLADOE == GameStateEvent.GameState.Start) StartGame();
		else if(e.GNCCNKLADOE == GameStateEvent.GameState.FGEDHMMONIM) GameOut();	
	}
	
	/*
	 * 데일리 미션 창의 열기 버튼, 창닫기 버튼, 코인 버튼에 대한 조치를 취하는 핸들러.
	 */
	void OnClickBtnHandlerAtDailyMission(UIWidgetContainer ObjName)
	{
		if(ObjName == this.OpenButton)
		{//일일 미션 보드 오프닝 버튼에 대한 동작 수행.
			if(this.launchedIntroPanel == false)
				ChkLaunchPanel();
			
			LaunchPanel(true);
		}
		else if(ObjName == this.CloseButton)
		{//일일 미션 보드 내 닫기 버튼에 대한 동작 수행.
			PopupListManager.GetInstance().PopList(new Func<bool, bool>(ClosePopupPanelFromPopupListManager), false);
		}
		else if(ObjName == CoinDisplay.button) {
			MainPanelScript.Instance.GoldShop.LaunchPanel(true);
		}
		else return;

		SoundCenter.GetInstance().PlaySound("Sounds/Common/NormalClickSnd", false, 1, 0, 1, null);
	}
	
	/*
	 * 미션 갱신 핸들러. 설정된 일일 미션 달성을 체크하는 부분.
	 */
	void OnAchievementPlayMission(GameEvent e) {
		this.IncreaseChkSubMission("playMissionCnt", 1);
	}
	
	void OnAddScoreHandlerAtDailyMissionModule(ScoreEventArgs e) {
		this.IncreaseChkSubMission("accScore", e.EIOGCELECNM);
	}
	
	/*
	 * 미션 갱신 핸들러. 설정된 일일 미션 달성을 체크하는 부분.
	 */	
	void OnAddJelatineAtDailyMissionModule(JelatineEventArgs e) {
		this.IncreaseChkSubMission("accJelatine", e.NDCCECJCFJA);		
	}
	
	/*
	 * 미션 갱신 핸들러. 설정된 일일 미션 달성을 체크하는 부분.
	 */	
	void ApplyFeverModeAtDailyMissionModule(FeverEventArgs e) {
		if (e.KLKCHJALCHI)
			this.IncreaseChkSubMission("accFever", 1);
	}
	
	/*
	 * 미션 갱신 핸들러. 블럭 터짐 이벤트로 넘어온 터지는 블럭 2차원 배열에 대하여 일일 미션 달성을 체크한다.
	 */	
	void OnBlockCrashEventAtDailyMissionModule(BlockCrashEvent e) {
		if(e.PKLDNDJBLCP > 0) this.IncreaseChkSubMission("quaviZo", e.PKLDNDJBLCP); //잼큐브 갯수 증가 수행.
		if(e.HIHBFJNFLDB > 0) this.IncreaseChkSubMission("combineCnt", e.HIHBFJNFLDB); //콤보 갯수 증가 수행.
		
		// The scan runs only when an active mission uses this key, so no LINQ pass is made
		// otherwise.
		if(this.IsContainKeyMission("disturbCnt") == true) {//사용되는 키값만 체크
			// Counts matching blocks across every row of the jagged array.
			int i = UniLinq.Enumerable.Sum(e.DABKOEILGMK, row => Array.FindAll(row, block => block.IsDisturbBlockBeforeExplorer()).Length);
			if(i > 0) this.IncreaseChkSubMission("disturbCnt", i); //방해 블럭 터짐 갯수 증가 수행.
		}
		
		if(this.IsContainKeyMission("specialCube") == true) {//사용되는 키값만 체크
			// Counts every block whose e_itemIndex is not SpecialItemType.JKGKGBGBMFJ.
			int specialCubeCount = UniLinq.Enumerable.Sum(e.DABKOEILGMK, row => Array.FindAll(row, block => !block.e_itemIndex.Equals(SpecialItemType.JKGKGBGBMFJ)).Length);
			if(specialCubeCount > 0) this.IncreaseChkSubMission("specialCube", specialCubeCount);	
		}		
		
		if(this.IsContainKeyMission("accCombo") && e.CIEDBGEBADL > 0) 
			this.IncreaseChkSubMission("accCombo", e.CIEDBGEBADL);
		if(this.IsContainKeyMission("4match")) {
			// One is counted for each row of four or more blocks, however long the row is.
			int i = UniLinq.Enumerable.Sum(e.DABKOEILGMK, row => row.Length < 4 ? 0 : 1);
			if(i > 0) this.IncreaseChkSubMission("4match", i);
		}
	}
	
	void OnUseItemAtDailyMission(GameEvent e) {
		this.IncreaseChkSubMission("useItem", 1);
	}
	
	/*
	 * 코인 구매 완료 시 코인 정보를 UI에 갱신시킴.
	 */
	void OnCompleteBuyCoinHandlerAtDailyMission(GameEvent e) {
		CoinDisplay.UpdateCoinInfo(GlobalConfig.GetInstance().CoinCount, true, 0.5f);
		SoundCenter.GetInstance().PlaySound("Sounds/Common/DropCoinSnd", false, 1, 0, 1, null);
	}
	
	public void ContinueGame() {
		// Before the board exists there is nothing to count or save.
		if(this.curDailyMissionList == null || this.curDailyMissionList.Count == 0) return;
		
		IncreaseChkSubMission("continueGame", 1);
		SaveCurrentMissionData();
	}
	
	public void PlayGacha() {
		if(this.curDailyMissionList == null || this.curDailyMissionList.Count == 0) return;
		
		IncreaseChkSubMission("gacha", 1);
		SaveCurrentMissionData();
	}
	
	public void EarnNewJellyBean() {
		if(this.curDailyMissionList == null || this.curDailyMissionList.Count == 0) return;
		
		IncreaseChkSubMission("getJellyBean", 1);
		SaveCurrentMissionData();
	}
}
