/*
 * Runs a per-turn countdown shown as a number label and a row of gage sprites, one sprite per
 * second. Turn lengths come from two XML config lists, one for regular play and one for online
 * play, picked by the current rollback count. Start registers listeners for block, item,
 * game-state, fever and touch events, and those handlers start, pause or stop turns. StartTurn
 * sets the turn length and restarts the StartTurnExec coroutine, which drains the gage each frame,
 * dispatches the start and time-out events and updates the timing fields read by the properties.
 * SetGageAlpha fades the label, gages and background through the ExecGageAlpha coroutine.
 */
using UnityEngine;
using System.Collections;

// ----------------------------------------------
// 게임 제한시간 UI 스크립트( TimeGageUI.cs )

using System;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// 게임 제한시간 UI 스크립트 클래스
/// </summary>
public class TimeGageUI : EventDispatcher, IFeverHost
{

	// 상수 선언부
	// ------------------------------------
	public static string TimeStartEventName					= "timeStartEvent";
	/// <summary>
	/// Dispatched from StartTurnExec when the turn's seconds run out, after fever mode is turned
	/// off and the label is set to 0.
	/// </summary>
	public static string TimeOutEventName						= "timeOutGageEvent";
	// ------------------------------------


	// 캐쉬 변수 선언부
	// ------------------------------------
	public UILabel TimeLabel;				// 타이머 텍스트
    /// <summary>
    /// StartTurnExec shows the first N sprites for an N-second turn and indexes up to N-1, so this
    /// array must hold at least as many entries as the longest configured turn.
    /// </summary>
    public UISprite[] GageSprites;


    public UISprite BackgroundSprite;           // 타임바 배경 이미지
	// ------------------------------------


	// 멤버변수 선언부
	// ------------------------------------
	bool _bInit = false;
	bool _bTimePause = false;				// 타임게이지 일시정지 유무
	/// <summary>
	/// Set when a countdown reaches zero and cleared by SetStage and StartTurn; while set, the
	/// touch handler does not pause and a rejected slide does not resume.
	/// </summary>
	bool _bOverTime = false;
	/// <summary>
	/// Turn length in seconds; the next field counts seconds elapsed in the current turn, leaving
	/// out paused frames.
	/// </summary>
	float _timeGageCnt = 0;
	float _fTimeGageCnt = 0;
	/// <summary>
	/// Seconds summed over all turns since SetStage, read through AccumulatedSeconds.
	/// </summary>
	float _fMAXTime = 0;
	List<TurnTimeEntry> _listTimeInfoRegular;
	List<TurnTimeEntry> _listTimeInfoVS;

	GameStateEvent.GameState m_curGameState;
	/// <summary>
	/// Stays -1 until the first StartTurn.
	/// </summary>
	int _nTurnTime = -1;
	// ------------------------------------


	/// <summary>
	/// 드래그횟수별로 타임 가져오기
	/// </summary>
	/// <param name="nBlockDragCount">블록 드래그 횟수</param>
	/// <returns>드래그횟수별 타임</returns>
	public int GetTurnTimePerDragCount(int nBlockDragCount)
	{
		List<TurnTimeEntry> listTimeInfo = (MainPanelScript.Instance.CurrentMode == MainPanelScript.GameMode.Online)? _listTimeInfoVS : _listTimeInfoRegular;

		// With no loaded entries, a turn lasts 9 seconds.
		if( listTimeInfo == null || listTimeInfo.Count == 0 )
			return 9;

		// The first entry whose UntilTurn is at least the count wins. With entries (10s until 3)
		// and (7s until 6), a count of 4 gives 7, and a count of 9 passes every entry and falls
		// through to the last one's 7.
		for( int i=0; i<listTimeInfo.Count; i++ )
		{
			if( nBlockDragCount <= listTimeInfo[i].UntilTurn )
			{
				TurnTimeEntry infoTime = listTimeInfo[i];
				return infoTime.Seconds;
			}
		}

		return listTimeInfo[listTimeInfo.Count-1].Seconds;
	}

	// Use this for initialization
	void Start () 
	{
		AddEvent();
	}

	private void SetInit()
	{
		// Runs once, so later GameStart calls reuse the lists already loaded.
		if( _bInit )
			return;

		_bInit = true;
		TimeLabel.text = string.Empty;

        try
		{
			// Every List node needs numeric time and untilTurn attributes. On any exception the
			// message box shows it and parsing stops, which can leave a list partly filled or
			// null; a null or empty list makes GetTurnTimePerDragCount return 9.
			XmlNodeList nodeList = PlayerSettings.GetInstance().ConfData.confXmlDoc.SelectNodes("/Data/PlayDefaultData/TurnTime/List");
			_listTimeInfoRegular = new List<TurnTimeEntry>(nodeList.Count);

			for( int i=0; i<nodeList.Count; i++ )
			{
				XmlAttributeCollection attributes = nodeList[i].Attributes;
				_listTimeInfoRegular.Add( new TurnTimeEntry(Convert.ToInt32(attributes["time"].Value), Convert.ToInt32(attributes["untilTurn"].Value)) );
			}


			nodeList = PlayerSettings.GetInstance().ConfData.confXmlDoc.SelectNodes("/Data/VS/PlayDefaultData/TurnTime/List");
			_listTimeInfoVS = new List<TurnTimeEntry>(nodeList.Count);

			for( int i=0; i<nodeList.Count; i++ )
			{
				XmlAttributeCollection attributes = nodeList[i].Attributes;
				_listTimeInfoVS.Add( new TurnTimeEntry(Convert.ToInt32(attributes["time"].Value), Convert.ToInt32(attributes["untilTurn"].Value)) );
			}
		}
		catch( Exception e )
		{
			MessageBox.GetInstance().ShowMessage("TimeGageUI>SetInit Exception :" + e.Message);
		}
	}

	private void SetStage()
	{
		_bTimePause = false;
		_bOverTime = false;
		_fMAXTime = 0;

        //sets all bars active
        for (int j = 0, jmax = GageSprites.Length; j < jmax; ++j)
        {
            GageSprites[j].gameObject.SetActive(true);
        }

        // A zero tween time hides the label, the gages and the background in the same call.
        SetGageAlpha(0f,0f);        // 초반 타임게이지가 100% 보이는 문제 해결
	}

	/// <summary>
	/// 게임 시작
	/// </summary>
	public void GameStart()
	{
		if( !_bInit )
			SetInit();

		SetStage();
	}

	/// <summary>
	/// 턴 시작
	/// </summary>
	public void StartTurn()
	{
		_bTimePause = false;

		_nTurnTime = GetTurnTimePerDragCount( BlockTouchControl.Instance.RollbackCount );

		_timeGageCnt = Convert.ToSingle(_nTurnTime);
		TimeLabel.text = Convert.ToString(_nTurnTime);
		_bOverTime = false;

		// During fever the label shows the new length but the countdown does not run; the
		// fever-end handler calls StartTurn again.
		if( FeverControl.Instance.IsFeverActive == false )
		{
			// The coroutine is started by name, so only a stop by name ends it; stopping first
			// keeps two countdowns from running at once.
			StopCoroutine("StartTurnExec");
			StartCoroutine("StartTurnExec");
		}
	}

	IEnumerator StartTurnExec()
	{
        int enumInt = Convert.ToInt32(_timeGageCnt);
        for(int i=0; i < GageSprites.Length; i++)
        {
            GageSprites[i].gameObject.SetActive(i < enumInt);
        }

        SetGageAlpha(0.3f, 1f);

        // Counting starts only after the 0.3 second fade-in, and TimeStartEventName goes out at
        // that point.
        yield return new WaitForSeconds(0.3f);

		int tempEnumInt = Convert.ToInt32(_timeGageCnt);
		_fTimeGageCnt = 0f;
		float curEnumTime = 0f;
		DispatchEvent(new GameEvent(TimeStartEventName));
		while(true)
		{
			// Paused frames yield without adding time, so neither the turn time nor the total time
			// moves.
			if( _bTimePause )
				yield return null;
			else
			{
				yield return null;

				_fTimeGageCnt += Time.deltaTime;
				_fMAXTime += Time.deltaTime;				// 게임 총 시간
				// curEnumTime is the time left, and its ceiling is the count of bars still shown.
				// Example: a 10 second turn starts with tempEnumInt 10; when the time left drops
				// from 9.0 to 8.99 the ceiling becomes 9, sprite index 9 is hidden and tempEnumInt
				// becomes 9.
				curEnumTime = _timeGageCnt - _fTimeGageCnt;

				int		iBarIndex = Mathf.CeilToInt(curEnumTime);

				if(		false == iBarIndex.Equals(tempEnumInt)	// 정수 체크
					)
				{
					GageSprites[tempEnumInt-1].gameObject.SetActive(false);
					tempEnumInt = iBarIndex;
				}
				
				// At the end the ceiling can reach 0, which has no bar to fade.
				if( 0 < iBarIndex )
				{
					// The fractional part fades the last shown bar over its second; 7.7 seconds
					// left gives alpha 0.7 on sprite index 7.
					GageSprites[ iBarIndex - 1 ].alpha = (curEnumTime % 1);
				}

				// Time-out sets the flag, ends fever, shows 0, fades out over 0.4 seconds,
				// dispatches the event, plays the sound and ends the coroutine.
				if(_fTimeGageCnt >= _timeGageCnt)
				{	// 종료
					_bOverTime = true;
					FeverControl.Instance.ApplyFeverMode(false, false);
					TimeLabel.text	= "0";
					SetGageAlpha(0.4f, 0f);
					
					DispatchEvent(new GameEvent(TimeOutEventName));
					
					SoundCenter.GetInstance().PlaySound("Sounds/Common/TimeOverSnd");
					break;
				}
				else
				{
					// In a tutorial the coroutine ends as soon as TutorialManager refuses the time
					// left, and the label keeps its last number.
					if( TutorialManager.isTutorialActive && false == TutorialManager.Instance.IsPossibleCountDown(curEnumTime) )
						break;
					
					TimeLabel.text = Convert.ToString(iBarIndex);
				}
			}
		}
	}

	/// <summary>
	/// 타이머 정지
	/// </summary>
	void StopTurn()
	{
		// This also cancels a running ExecGageAlpha fade, so the 0.5 second fade-out begins from
		// the current alpha.
		StopAllCoroutines();
		SetGageAlpha(0.5f, 0f);
	}



	/// <summary>
	/// 타이머 일시정지, 풀기
	/// </summary>
	/// <param name="blPause">일시정지 유무</param>
	public void PauseTime( bool blPause )
	{
		// Only StartTurnExec reads this flag, so it has no effect while no countdown runs.
		_bTimePause = blPause;
	}

	/// <summary>
	/// 시간초 리턴
	/// </summary>
	/// <returns>남은 타이머 시간(초)</returns>
	public int GetRemainTime()
	{
		// Whole seconds left, rounding elapsed time up: a 10 second turn with 2.3 seconds gone
		// gives 10 - 3 = 7.
		return	_nTurnTime - Mathf.CeilToInt(_fTimeGageCnt);
	}

	/// <summary>
	/// 롤백하기 전 정보 데이터 캐쉬
	/// </summary>
	public void CacheRollbackInfo()
	{
	}

	/// <summary>
	/// 롤백
	/// </summary>
	public void Rollback()
	{
		StopTurn();
	}

	/// <summary>
	/// 캐쉬 정보 삭제
	/// </summary>
	public void ResetCacheData()
	{
	}

	/// <summary>
	/// 피버타임 시작 가능여부
	/// </summary>
	/// <returns>오버 타임 유무</returns>
	public bool IsPossibleFeverCount()
	{
		int		intTime = Mathf.FloorToInt(_fTimeGageCnt);
		// Flooring keeps this true for almost a second past the turn length: with a 10 second
		// turn, 10.9 elapsed floors to 10 and still passes.
		return intTime <= _nTurnTime;
	}

	/// <summary>
	/// 이벤트 추가
	/// </summary>
	private void AddEvent()
	{
		// 블록 상태 변경시 체크
		BlockManager kBlockManager = BlockManager.Instance;
		kBlockManager.AddEventListener(BlockManager.ChangeProcessStateEvent, this.gameObject, "OnChangeBlockStateHandler");
		kBlockManager.ItemManager.AddEventListener(BlockItemManager.UseItemEventName, this.gameObject, "OnUseItemEventHandler");
		MainPanelScript.Instance.AddEventListener(GameStateEvent.CHANGE_STATE, this.gameObject, "OnChangeGameStateAtTimeGageHandler");
		FeverControl.Instance.AddEventListener(FeverControl.FeverModeChangedEvent, this.gameObject, "OnChangeFeverModeHandlerAtTimeGage");
		// Handlers are given by name as strings, so these names must stay in step with the private
		// methods below.
		BlockTouchControl.Instance.AddEventListener(BlockTouchEvent.END_TOUCH, this.gameObject, "OnBlockTouchAtTimegameHandler", 100);
	}

	/// <summary>
	/// 게임 상태 변경 이벤트 핸들러
	/// </summary>
	private void OnChangeGameStateAtTimeGageHandler(GameStateEvent state)
	{
		m_curGameState = state.State;

		switch(m_curGameState)
		{
			case GameStateEvent.GameState.Start :
				GameStart();
			break;
			// These three states end the countdown, and the bonus states below pause and resume it
			// without ending it.
			case GameStateEvent.GameState.Stop2 :
			case GameStateEvent.GameState.COMPLETE_CHECK_STATE :
			case GameStateEvent.GameState.GameOver :
				StopTurn();
			break;
			case GameStateEvent.GameState.BONUSING_START_STATE :
				PauseTime(true);
			break;
			case GameStateEvent.GameState.BONUSING_END_STATE :
				PauseTime(false);
			break;
		}
	}

	/// <summary>
	/// 블록 상태 변경시
	/// </summary>
	private void OnChangeBlockStateHandler(BlockStateEvent e)
	{
		// This stop runs before the check below, so it applies even when the handler returns
		// early.
		if( e.state.Equals(BlockManager.ProcessState.FailDisplay) )
		{	// 1차체크
			StopTurn();
		}
		
		// With no tutorial active and IsPossibleCountDown true for the turn length, the handler
		// returns here without starting or stopping a turn.
		if( !TutorialManager.isTutorialActive && TutorialManager.Instance.IsPossibleCountDown(_timeGageCnt) )
			return;

		switch( e.state )
		{
			case BlockManager.ProcessState.WaitingInput:
				// After a rejected slide, a countdown paused by the touch handler resumes where it
				// was instead of starting a new turn.
				if(e.data != null && e.data.Equals("rejectBlockMoveSlide")){
					if( !_bOverTime && _bTimePause){
						_bTimePause = false;
						return;
					}
				}
				StartTurn();
			break;
			case BlockManager.ProcessState.BlockMoving:
			case BlockManager.ProcessState.FailDisplay:
			case BlockManager.ProcessState.GameOverCheck:
				StopTurn();
			break;
		}
	}

	/// <summary>
	/// 피버타임 시작, 종료
	/// </summary>
	private void OnChangeFeverModeHandlerAtTimeGage(FeverEventArgs e)
	{
		// isChange true means fever has started: the label is cleared and the countdown stops.
		if( e.isChange )
		{	// 시작
            TimeLabel.text = string.Empty;
			StopTurn();
		}
		else
		{	// 종료
			StartTurn();
		}
	}

    /// <summary>
    /// Each call replaces the running fade; a tween time of 0 sets the alpha in the coroutine's
    /// first step.
    /// </summary>
    public void SetGageAlpha(float tweenTime, float alpha)
    {
        StopCoroutine("ExecGageAlpha");

        Hashtable hash = new Hashtable();
        hash.Add("f_tweenTime", tweenTime);
        hash.Add("f_alpha", alpha);
        StartCoroutine("ExecGageAlpha", hash);
    }
    IEnumerator ExecGageAlpha(Hashtable hash)
    {
        float elapseTime = 0;
        float factor = 0;

        float tweenTime = (float)hash["f_tweenTime"];
        // The label's alpha is the start value and decides the direction: above the target fades
        // out, otherwise fades in.
        float curAlpha = this.TimeLabel.alpha;
        float targetAlpha = (float)hash["f_alpha"];

        float result = 0;

        if (tweenTime == 0)
        {
            this.TimeLabel.alpha = targetAlpha;

            for (int i = 0, j = GageSprites.Length; i < j; ++i)
            {
                GageSprites[i].alpha = targetAlpha;
            }
            
            BackgroundSprite.alpha = targetAlpha;
        }
        else
        {
            if (curAlpha > targetAlpha)
            {    // fadeout
                while (true)
                {
                    elapseTime += Time.deltaTime;
                    // Clamping makes the last step use t = 1, so the loop ends exactly on the
                    // target; with tweenTime 0.3 and 0.15 seconds gone, t is 0.5.
                    elapseTime = Mathf.Min(tweenTime, elapseTime);

                    factor = GARRONIX.Easing.easeOutSine(0, 1, elapseTime / tweenTime);
                    result = Mathf.Lerp(curAlpha, targetAlpha, factor);
                    this.TimeLabel.alpha = result;     // 타임 라벨

                    //10바
                    for (int i = 0, j = GageSprites.Length; i < j; ++i)
                    {
                        // Fading out only lowers a gage's alpha, so a bar already faded by the
                        // countdown is never raised.
                        GageSprites[i].alpha = Mathf.Min(GageSprites[i].alpha, result);
                    }
                    
                    this.BackgroundSprite.alpha = result;

                    if (elapseTime >= tweenTime)
                        break;
                    yield return null;
                }
            }
            else
            {    // fadein
                while (true)
                {
                    elapseTime += Time.deltaTime;
                    elapseTime = Mathf.Min(tweenTime, elapseTime);

                    factor = GARRONIX.Easing.easeOutSine(0, 1, elapseTime / tweenTime);
                    result = Mathf.Lerp(curAlpha, targetAlpha, factor);
                    this.TimeLabel.alpha = result;

                    for (int i = 0, j = GageSprites.Length; i < j; ++i)
                    {
                        // Fading in sets every gage to the same alpha, including sprites that
                        // StartTurnExec has hidden.
                        GageSprites[i].alpha = result;
                    }
                    BackgroundSprite.alpha = result;

                    if (elapseTime >= tweenTime)
                        break;
                    yield return null;
                }
            }

        }
    }


    /// <summary>
    /// 턴 시간 정보
    /// </summary>
    private struct TurnTimeEntry
	{
        /// <summary>
        /// Seconds is the turn length; UntilTurn is the highest rollback count this entry covers.
        /// </summary>
        public int Seconds;
		public int UntilTurn;

		public TurnTimeEntry(int nTime, int nUntilTurn)
		{
			this.Seconds = nTime;
			this.UntilTurn = nUntilTurn;
		}
	}

	
	private void OnBlockTouchAtTimegameHandler(BlockTouchEvent e)
	{
		// The end of a touch pauses the countdown unless time has run out; a new turn or a
		// rejected slide starts it again.
		if(_bOverTime != true)
			_bTimePause = true;
	}

	private void OnUseItemEventHandler(BlockItemEvent e) {
		StopTurn();
	}
	
	public int AccumulatedSeconds{
		get{
			// Total time over all turns, rounded down.
			return Mathf.FloorToInt(_fMAXTime);
		}
	}

    public bool IsPaused
    {
        get
        {
            return this._bTimePause;
        }
    }

	public int GAJDEJONACE{ get{ return ElapsedSeconds; } }
	public bool CIKMKBAIIGA{ get{ return _bTimePause; } }
	public bool IsTimeOver{
		get{
			return _bOverTime;
		}
	}

	public int ElapsedSeconds{
		get{
			// Seconds elapsed in the current turn, cut to a whole number.
			return (int)_fTimeGageCnt;
		}
	}
}
