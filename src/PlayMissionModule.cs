/*
 * Runs one randomly chosen challenge per round. After version data arrives it subscribes to block,
 * score, jelly, fever and game-state events, and on each StandBy it picks a mission from XML,
 * shows its challenge text and slides a progress panel in. Handlers feed counts into the current
 * mission through ChkAchievement, gated by IsNeedChkAchievement, and reaching the target
 * dispatches AchievementEventName. When the result panel finishes launching, a clear or fail mark
 * flies along _path, and on a clear outside the tutorial the coin reward is granted. _curMission
 * and _mdx carry the round's state, while _isSetInit and _isAddEvent make setup one-shot.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UniLinq;

public class PlayMissionModule : EventDispatcher
{
	#region public constant
	/// <summary>
	/// Dispatched by AchieveMission to listeners of this EventDispatcher.
	/// </summary>
	public static string AchievementEventName = "achievementPlayMissionEvent";
	#endregion // public constant

	#region public static field
	public static PlayMissionModule Instance;
	#endregion // public static field

	#region public field
	public GameObject PanelObject;
	public UILabel MissionNameLabel;
	public UILabel MissionCountLabel;
	public UISprite AchieveIcon; 
	public UISprite BackgroundSprite;
	public UILabel RewardLabel;
	public UISprite ClearIconMark;
	public UISprite CoinIcon;
	public GarronixButtonScale RewardButton;
	#endregion // public field

	#region private field
	/// <summary>
	/// When true, Start waits for IntroScript's version-data event before subscribing; otherwise it
	/// hides the clear mark and reward label.
	/// </summary>
	bool _isLoadXmlData = true;
	bool _isSetInit = false;
	bool _isAddEvent = false;
	bool _isLaunchPanel = false;
	/// <summary>
	/// Set when the result shows a cleared mission and consumed once by ApplyIncreaseRewardCoin, so
	/// the result panel gets the reward once per clear.
	/// </summary>
	bool _isFlyClearIcon = false;
	/// <summary>
	/// Starts at -1 so the first pick has no previous index to avoid.
	/// </summary>
	int _mdx = -1;
	Vector3 _basePos;
	
	/// <summary>
	/// Three control points built in SetInit; the last is the mark's own placed position, so the
	/// flight ends where the layout put it.
	/// </summary>
	Vector3[] _path;
	
	MissionListData _curMission;
	List<MissionListData> _missionsList;
	#endregion // private field

	#region public property
	public int CurrentMissionIndex{get{return _mdx;}}
	public MissionListData CurrentMission{get{return _curMission;}}
	#endregion // public property

	#region cs system method
	void Awake ()
	{
		Instance = this;
	}
	
	// Use this for initialization
	void Start ()	
	{
	    if (_isLoadXmlData)
	    {
			IntroScript.Instance.AddEventListener(IntroScript.CompleteVersionDataEvent, 
			                                      gameObject, "OnCompleteVersionDataHandlerAtPlayMissionModule");
		}
		else
		{
			ClearIconMark.gameObject.SetActive(false);
			RewardLabel.gameObject.SetActive(false);
		}
		// Captured before hiding; LaunchPanel slides relative to this resting position.
		_basePos = PanelObject.transform.localPosition;
		PanelObject.SetActive(false);
	}
	#endregion // cs system method

	#region private method
	void SetInit()
	{
		if(_isSetInit)
			return ;
		_isSetInit = true;
		
		Vector3 p = ClearIconMark.transform.localPosition;
		// Example: with the mark at (0,0,0), the path is (-600,100,0), (-200,500,0), (0,0,0).
		_path = new Vector3[]{p + Vector3.left * 600f + Vector3.up * 100f, p + Vector3.left * 200f + Vector3.up * 500f, p};
		_missionsList = new List<MissionListData>();
		
		// Definitions come from this XML and texts from the localized document, and they are
		// paired by index, so both lists must be in the same order.
		XmlDocument xml = DailyMissionModule.Instance.DataXml;
		try
		{
			//待遇値
			XmlNode node = xml.SelectSingleNode(@"/Data/PlayMission");
			// One coin amount applies to every play mission.
			_rewardCoin = Convert.ToInt32(node.Attributes["rewardGold"].Value);
			
			//比較値
			XmlNodeList nodes = xml.SelectNodes(@"/Data/PlayMission/List");
			XmlNodeList nodes_2 = LocalizeModule.Instance.LocalizeDocument.SelectNodes(@"/Data/Mission/PlayMission/List");
			
			for(int i = 0; i < nodes.Count; ++i)
			{
				_missionsList.Add(new MissionListData(nodes[i], nodes_2[i]));
			}
		
			if(LocalizeModule.GetInstance().IsChineseSystem)
			{
				AchieveIcon.spriteName = string.Format("Clear_playMissionLabel_{0}",
				                                          LocalizeModule.GetInstance().IsChineseOriginal() ? "cn" : "cnTD");
			}
		}
		catch(System.Exception e)
		{
			// A missing node or attribute ends up here, and _missionsList keeps whatever entries
			// were added before the failure.
			MessageBox.GetInstance().ShowMessage("MissionModule>SetInit Exception :" + e.Message);
		}
		
		// The font swap runs even when loading the XML failed.
		if(LocalizeModule.GetInstance().IsChineseSystem)
		{
			UILabel _l = MissionCountLabel;
			Font _f = LocalizeModule.GetInstance().DefaultFont;
			MissionNameLabel.trueTypeFont = _f;
			_l.trueTypeFont = _f;
		}
	}
	
	void GameStart()
	{
		if(TutorialManager.isTutorialActive)
			return ;
		
		// Slides the panel out and hides the achieve icon; PopupPlayMission slides it back in
		// later.
		LaunchPanel(false);
		SetStage();
	}
	
	void GameOut()
	{
		ClearIconMark.gameObject.SetActive(false);

		RewardLabel.text = string.Empty;
	}
	
	void SetStage()
	{
		AchieveIcon.gameObject.SetActive(false);
	}

	IEnumerator PopupPlayMission()
	{
		// With no missions loaded, nothing is shown and _curMission stays as it was.
		if(_missionsList == null || _missionsList.Count == 0)
			yield break ;
		
		int dx = UnityEngine.Random.Range(0, _missionsList.Count);
		do
		{
			dx = UnityEngine.Random.Range(0, _missionsList.Count);
		}while(dx == _mdx && _missionsList.Count > 1);
		_mdx = dx;
		_curMission = _missionsList[_mdx];

		// SelectedPlayMission picks the difficulty and target, and the count is reset for the new
		// round.
		_curMission.SelectedPlayMission();
		_curMission.i_challengeCurCnt = 0;
		
		MissionNameLabel.text = _curMission.s_name;
		Bounds b = WidgetBounds.CalculateRelativeWidgetBounds(MissionNameLabel.transform);
		// The background tracks the name width: a 300-wide label gives 440.
		BackgroundSprite.width = (int)(b.size.x  + 140f);
				
		UpdatePlayMissionCnt();

		yield return new WaitForSeconds(1.2f);
		
		// If play left the Start state during the wait, no message is shown and the panel stays
		// hidden.
		if(!MainPanelScript.Instance.State.Equals(GameStateEvent.GameState.Start))
			yield break;
		
		MissionMessageBox.GetInstance().ShowMessage(_curMission.GetChallengeMsg(), null, null, null,
		                                      1, false, 2.2f);
		SoundCenter.GetInstance().PlaySound("Sounds/Common/PlayMissionStartSnd");
		
		yield return new WaitForSeconds(2.5f);

		OnCompleteClosePlayMissionPopup();
	}
	#endregion // private method

	#region public method
	public void LaunchPanel(bool isLaunch)
	{
		// A repeated call with the same state is ignored, so the tween is not restarted.
		if(_isLaunchPanel.Equals(isLaunch))
			return ;
		
		_isLaunchPanel = isLaunch;
		
		// Activated even when hiding so the slide-out is visible;
		// OnCompleteLaunchPanelAtMissionModule deactivates it afterwards.
		PanelObject.SetActive(true);
		if(_isLaunchPanel)
		{
			// Starts 1.3 background heights above rest, for example 130 units for a height of 100,
			// then eases down over 0.6 s.
			PanelObject.transform.localPosition = _basePos + Vector3.up * (float)BackgroundSprite.height * 1.3f;
			LeanTween.moveLocal(PanelObject, _basePos, 0.6f).setEase(LeanTweenType.easeOutBack);
		}
		else
		{
			LeanTween.moveLocal(PanelObject, _basePos + Vector3.up * (float)BackgroundSprite.height * 1.3f, 0.4f).setEase(LeanTweenType.easeOutBack).setOnComplete(OnCompleteLaunchPanelAtMissionModule);
		}
	}
	#endregion // public method

	//ポップアップで判定するもの
	#region ChkAchievement
	bool IsNeedChkAchievement(string type)
	{
		// Counting happens only in a running, offline, non-tutorial game for a current mission of
		// the matching type that is not yet achieved.
		if(TutorialManager.isTutorialActive)
			return false;
		
		if(!MainPanelScript.Instance.State.Equals(GameStateEvent.GameState.Start))
			return false;
		if(MainPanelScript.Instance.CurrentMode == MainPanelScript.GameMode.Online)
			return false;
		
		if(_curMission == null)
			return false;
		
		return (_curMission.s_type.Equals(type) && !_curMission.b_achievement);
	}
	
	void ChkAchievement(int increaseCnt)
	{
		// IncreaseCnt clamps to the target, so with a target of 50, current 45 and +8, the label
		// shows 50 and AchieveMission runs.
		_curMission.IncreaseCnt(increaseCnt);
		UpdatePlayMissionCnt();
		
		if(_curMission.i_challengeCurCnt >= _curMission.i_challengeCnt)
		{
			AchieveMission();
		}
	}
	
	void UpdatePlayMissionCnt()
	{
		// The "#,0" format groups thousands: 1200 of 5000 shows "1,200 /5,000".
		MissionCountLabel.text = string.Format("{0:#,0} /{1:#,0}", _curMission.i_challengeCurCnt, _curMission.i_challengeCnt);
	}
	
	void AchieveMission()
	{
		AchieveIcon.gameObject.SetActive(true);
		// Marks the mission achieved, so IsNeedChkAchievement stops further counting this round.
		_curMission.AchievementMission();
		DispatchEvent(new GameEvent(AchievementEventName));
		SoundCenter.GetInstance().PlaySound("Sounds/Common/AchievementSnd");
	}
	#endregion // ChkAchievement
	
	//リロードする必要 StandBy時に行う
	#region AddEvent
	void AddEvent()
	{
		// Subscribes only once, so repeated version-data events add no duplicate handlers.
		if(_isAddEvent)
			return ;
		_isAddEvent = true;
		
		BlockManager _bm = BlockManager.Instance;
		// Handlers are passed by method name, so these strings must match the method names in this
		// class.
		_bm.AddEventListener(BlockManager.ChangeProcessStateEvent, gameObject, "OnChangeBlockStateAtMissionModule"); 
		_bm.AddEventListener(BlockCrashEvent.CStruct_crash_str, gameObject, "OnBlockCrashEventAtMissionModule"); //jelatine, 積みきゅぶ, colored cube, score
		_bm.AddEventListener(BlockManager.CleanGameBlockEvent, gameObject, "OnCleanGameBlockAtMissionModule"); //clean

		MainPanelScript.Instance.ResultPanel.AddEventListener(ResultPanel.CompleteLaunchEventName, 
		                                                gameObject, "OnCompleteLaunchResultPanel");
		MainPanelScript.Instance.AddEventListener(GameStateEvent.CStruct_change_str, gameObject,
		                                          "OnChangeGameStateAtMissionModule");
		
		UITopPanel.Instance.AddEventListener(UITopPanel.AddScoreEventName, 
		                         gameObject, "OnAddScoreHandlerAtMissionModule");
		UITopPanel.Instance.AddEventListener(UITopPanel.AddJelatineEventName, 
		                         gameObject, "OnAddJelatineAtMissionModule");
		
		FeverControl fever = FeverControl.Instance;
		fever.AddEventListener(FeverControl.FeverModeChangedEvent, gameObject, "ApplyFeverModeAtMissionModule");
	}
	
	bool IsPossiblePlayMission()
	{
		if(TutorialManager.isTutorialActive || UpdateModule.GetInstance().MissionInfoXml == null || 
		   MainPanelScript.Instance.CurrentMode == MainPanelScript.GameMode.Online)
			return false;
		
		return true;
	}
	#endregion // AddEvent
	
	#region event handler
	void OnCompleteVersionDataHandlerAtPlayMissionModule(GameEvent e)
	{
		if(UpdateModule.GetInstance().MissionInfoXml != null)
		{
			AddEvent();
		}
	}
	
	//ポップアップ表示
	void OnChangeBlockStateAtMissionModule(BlockStateEvent e)
	{
		switch(e.state)
		{
			case BlockManager.ProcessState.StandBy:
			// The start sound still plays online, although missions do not run there.
			if(MainPanelScript.Instance.CurrentMode == MainPanelScript.GameMode.Online)
			{
				SoundCenter.GetInstance().PlaySound("Sounds/Common/PlayMissionStartSnd");
			}

			if(!IsPossiblePlayMission())
				return ;
			
			// Mission data is loaded lazily on the first StandBy, after version data has arrived.
			if(!_isSetInit)
				SetInit();
			
			// Stopping by name cancels a popup still waiting from an earlier StandBy, so only one
			// runs.
			StopCoroutine("PopupPlayMission");
			StartCoroutine("PopupPlayMission");
			break;
			
			default:
			break;
		}
	}
	
	//ブロック衝突時に処理するもの
	void OnBlockCrashEventAtMissionModule(BlockCrashEvent e)
	{
		if(!IsPossiblePlayMission())
			return ;
		
		switch(_curMission.s_type)
		{
			case "turnCombo": //コンボ
			{
				if(!IsNeedChkAchievement(_curMission.s_type))
					return ;
				
				int combo = e.combo;
				// turnCombo counts only positive combos; accCombo below adds any value.
				if(combo > 0)
				{
					ChkAchievement(combo);
				}
				break;
			}
			
			case "accCombo":
			{
				if(!IsNeedChkAchievement(_curMission.s_type))
					return ;
				
				int combo = e.combo;
				ChkAchievement(combo);
				break;
			}
			
			case "combine": //合体
			{
				if(!IsNeedChkAchievement(_curMission.s_type))
					return ;
				
				int combine = e.combineCnt;
				if(combine > -_curMission.i_challengeCnt)
				{
					ChkAchievement(combine);
				}
				break;
			}
			
			case "disturbCube": //邪魔するcube
			{
				if(!IsNeedChkAchievement(_curMission.s_type))
					return ;
				
				// Counts disturbing blocks across every block group in the crash.
				int cnt = e.blockInfoList.Sum((blocks) => 
				                                   Array.FindAll(blocks, (block) => block.IsDisturbBlockBeforeExplorer()).Length);
				
				if(cnt > 0)
				{
					ChkAchievement(cnt);
				}

				break;
			}
			
			case "specialCube": //ミッションアイテムを使っているか
			{
				if(!IsNeedChkAchievement(_curMission.s_type))
					return ;
				
				// Counts blocks carrying any special item.
				int cnt = e.blockInfoList.Sum((blocks) => 
				                                   Array.FindAll(blocks, (block) => !block.e_itemIndex.Equals(SpecialItemType.None)).Length);
				
				if(cnt > 0)
				{
					ChkAchievement(cnt);
				}

				break;
			}
			
			case "quaviZo":
			{
				if(!IsNeedChkAchievement(_curMission.s_type))
					return ;
				
				int jellyCnt = e.jelatineCnt;
				ChkAchievement(jellyCnt);
				break;
			}
			
			case "yellowCube": //黄色cube破壊
			{
				// The number is compared with BlockInfo.i_type in ChkCrashColorCube.
				ChkCrashColorCube(3, e.blockInfoList);
				break;
			}
			
			case "greenCube": //緑cube破壊
			{
				ChkCrashColorCube(1, e.blockInfoList);
				break;
			}
			
			case "blueCube": //青cube破壊
			{
				ChkCrashColorCube(0, e.blockInfoList);
				break;
			}
			
			case "redCube": //赤cube破壊
			{
				ChkCrashColorCube(2, e.blockInfoList);
				break;
			}
			
			case "magentaCube": //紫cube破壊
			{
				ChkCrashColorCube(4, e.blockInfoList);
				break;
			}
		}
	}
	
	//ブロックのクリア時
	void OnCleanGameBlockAtMissionModule(GameEvent e)
	{
		if(_curMission != null && _curMission.s_type == "clean")
		{
			if(!IsNeedChkAchievement(_curMission.s_type))
				return ;
			
			// Each board clear counts as one.
			ChkAchievement(1);
		}
	}
	
	void ChkCrashColorCube(int type, List<BlockInfo[]> blockList)
	{
		if(!IsNeedChkAchievement(_curMission.s_type))
			return ;
		
		// Sums matching blocks over all groups, so two groups with 3 and 2 matches add 5.
		int cnt = blockList.Sum((blocks) => 
		                             Array.FindAll(blocks, (block) => block.i_type.Equals(type)).Length);
		
		if(cnt > 0)
		{
			ChkAchievement(cnt);
		}
	}
	
	void OnCompleteLaunchResultPanel(GameEvent e)
	{
		if(_curMission == null)
			return ;
		// The round counts as cleared once the count has reached the target.
		bool b = _curMission.i_challengeCurCnt >= _curMission.i_challengeCnt;
		_isFlyClearIcon = b;
		
		string iconName = !b ? "MissionFailIcon" : "MissionClearIcon";
		if(LocalizeModule.GetInstance().IsChineseSystem)
		{
			if(LocalizeModule.GetInstance().IsChineseOriginal())
			{
				// The suffix picks the localized sprite, for example "MissionClearIcon_cn".
				iconName += "_cn";
			}
			else
			{
				iconName += "_cnTD";
			}
		}
		
		ClearIconMark.spriteName = iconName;
		
		// A 0-to-1 value over 1 s drives the mark's position on _path and its scale; easeOutBack
		// overshoots, so the scale briefly passes 1.
		LeanTween.value(gameObject, 0f, 1f, 1f).setEase(LeanTweenType.easeOutBack).setOnStart(OnStartClearIconMarkMoveHandler).setOnUpdate(OnUpdateClearIconMarkMoveHandler);
		
		if(!MainPanelScript.Instance.IsTutorial)
		{
			RewardLabel.text = string.Format("{0:#,0}", _rewardCoin);
			
			if(b)
			{
				// Coins are granted right away; the animation is capped at 10 coins, so a reward
				// of 50 flies 10.
				GlobalConfig.GetInstance().RewardCoin(_rewardCoin, false);
				
				// Offsets 100 units backward in this transform's local space before converting
				// back to world space.
				Vector3 flyCoinPos = transform.TransformPoint(transform.InverseTransformPoint(CoinIcon.transform.position) + 
				                                                Vector3.back * 100f);
				DispCoinEffect.FlyCoin(Mathf.Min(10, _rewardCoin), transform, flyCoinPos,
				                       MainPanelScript.Instance.ResultPanel.ExtraRoot.transform.position,
				                       2.5f, ApplyIncreaseRewardCoin);
				SoundCenter.GetInstance().PlaySound("Sounds/Common/DropCoinSnd");
			}
		}
		else
		{
			// In the tutorial the amount is wrapped in NGUI strikethrough tags and no coins are
			// granted.
			RewardLabel.text = string.Format("[s]{0:#,0}[/s]", _rewardCoin);
		}
	}
	
	#endregion // event handler
	//可変値を保持するもの
	#region ChkVariable
	void OnChangeGameStateAtMissionModule(GameStateEvent e)
	{
		switch(e.State)
		{
			case GameStateEvent.GameState.Start: //game start
			GameStart();
			break;
			
			case GameStateEvent.GameState.GameOut: //game out
			GameOut();
			break;
			
			default:
			break;
		}
	}
	
	void OnAddScoreHandlerAtMissionModule(ScoreEventArgs e)
	{
		// Score, jelly and fever missions are counted from these UI and fever events, not from
		// block crashes.
		if(IsNeedChkAchievement("score"))
		{
			ChkAchievement(e.score);
		}
	}
	
	void OnAddJelatineAtMissionModule(JelatineEventArgs e)
	{
		if(IsNeedChkAchievement("jelatine"))
		{
			ChkAchievement (e.jelatine);
		}
	}
	
	void ApplyFeverModeAtMissionModule(FeverEventArgs e)
	{
		// Only entering fever counts; leaving it is ignored.
		if(e.isActiveFever)
		{
			if(IsNeedChkAchievement("fever"))
			{
				ChkAchievement(1);
			}
		}
	}
	#endregion // ChkVariable
	
	/// <summary>
	/// The parameter is ignored; the signature only fits callback use.
	/// </summary>
	void OnCompleteClosePlayMissionPopup(object param = null)
	{
		LaunchPanel(true);
	}
	
	void OnCompleteLaunchPanelAtMissionModule()
	{
		// If LaunchPanel(true) ran during the slide-out, the panel is left active.
		if(!_isLaunchPanel)
		{
			PanelObject.SetActive(false);
		}
	}
	
	private int _rewardCoin;
	public void ApplyIncreaseRewardCoin()
	{
		// Clearing the flag keeps a second callback from rewarding the result panel again.
		if(_isFlyClearIcon)
		{
			_isFlyClearIcon = false;
			MainPanelScript.Instance.ResultPanel.RewardCoin(_rewardCoin);
		}
		
		// The button pulses only when it is visible.
		if(RewardButton.gameObject.activeInHierarchy)
			RewardButton.OnHoverForce(true, 1f, 0f, 0.4f, 0.4f);
	}

	void OnStartClearIconMarkMoveHandler()
	{
		ClearIconMark.gameObject.SetActive(true);
	}
	
	void OnUpdateClearIconMarkMoveHandler(float scale)
	{
		// The mark grows from 0 to full size as it moves along the path.
		ClearIconMark.transform.localPosition = iTween.PointOnPath(_path, scale);
		ClearIconMark.transform.localScale = Vector3.one * scale;
	}

	#region inner class
	[System.Serializable]
	public class MissionListData
	{
		#region public field
		public string s_type;
		public string s_name;
		public string s_desc;
		public int i_challengeLevel;
		public int i_challengeCnt;
		public int i_challengeCurCnt;
		/// <summary>
		/// Targets per difficulty from the "challenge" attribute: "10/20/30" gives [10,20,30].
		/// </summary>
		public int[] a_challengeCnt;
		public bool b_achievement; //達成
		public bool b_earnReward; //報酬獲得済み
		#endregion // public field
		
		#region cs system method
		public MissionListData(XmlNode node, XmlNode str_node)
		{
			b_achievement = false;
			XmlAttributeCollection attrs = node.Attributes;
			s_type = attrs["type"].Value;
			XmlAttribute nameAttr = str_node.Attributes["name"];
			// Prefers the localized name and falls back to the base XML name.
			s_name = (nameAttr == null) ? attrs["name"].Value : nameAttr.Value;
			s_desc = str_node.InnerText;
			
			string[] strs = attrs["challenge"].Value.Split('/');
			a_challengeCnt = strs.Select((s) => Convert.ToInt32(s)).ToArray();
			
			b_earnReward = false;
			i_challengeLevel = 0;
			i_challengeCnt = 0;
			i_challengeCurCnt = 0;
		}
		#endregion // cs system method
		
		#region public method
		public void SelectedPlayMission(int challengeLevel = -1)
		{
			b_achievement = false;
			this.i_challengeLevel = (challengeLevel != -1) ? challengeLevel : 
									UnityEngine.Random.Range(0, 3); //easy, normal, hell
			i_challengeCnt = this.a_challengeCnt[this.i_challengeLevel];
			
		}
		
		public string GetChallengeMsg()
		{
			// Example: "Make % combos" with a target of 1000 becomes "Make 1,000 combos".
			return s_desc.Replace("%", string.Format("{0:#,0}", a_challengeCnt[this.i_challengeLevel]));
		}
		 
		public bool IncreaseCnt(int point)
		{
			// Once achieved or rewarded, further points are ignored and false is returned.
			if(b_achievement || b_earnReward)
				return false;
			
			// Clamped to the target: with a target of 20, current 18 and +5, the count becomes 20.
			i_challengeCurCnt = Mathf.Min(i_challengeCnt, i_challengeCurCnt + point);
			b_achievement = i_challengeCurCnt >= i_challengeCnt;
			
			return b_achievement;
		}
		
		public void AchievementMission()
		{
			b_achievement = true;
		}
		
		public void EarnReward()
		{
			b_earnReward = true;
		}
		
		public override string ToString()
		{
			return string.Format("type:{0}, name:{1}, desc:{2} , challengeLevel:{3}, challengeCnt:{4} , challengeCurCnt:{5} , b_achievement:{6} , b_earnReward:{7}",
			                     s_type, s_name, s_desc, this.i_challengeLevel, i_challengeCnt, i_challengeCurCnt, b_achievement, b_earnReward);
		}
		#endregion // public method
	}
	#endregion // inner class
}
