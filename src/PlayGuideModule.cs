using System.Collections.Generic;
using System.Xml;
using UniLinq;
using UnityEngine;

/// <summary>
/// 플레이 가이드를 담당합니다.
/// </summary>
public class PlayGuideModule : MonoBehaviour 
{
	/// <summary>
	/// 하나의 블럭을 정의했는지 여부
	/// </summary>
	bool isInitialized;
	/// <summary>
	/// 챌린지 모드가 열렸는지 여부
	/// </summary>
	bool isChallengeOpen;
	/// <summary>
	/// Vs 모드가 열렸는지 여부
	/// </summary>
	bool isVsOpen;
	/// <summary>
	/// 2:2 병합 적용되었는지에 대한 여부
	/// </summary>
	bool isHintShown;
	/// <summary>
	/// 버전정보가 로딩되었는지에 대한 여부
	/// </summary>
	bool isVersionDataLoaded;
	/// <summary>
	/// 최소한 4종류 1개씩은 있어야 함
	/// </summary>
	int guideCubeTypeCount;
	/// <summary>
	/// 챌린지 모드로 넘어가기 위한 최소 점수
	/// </summary>
	int challengeOpenScore;
	/// <summary>
	/// Vs 모드로 넘어가기 위한 최소 점수
	/// </summary>
	int vsOpenScore;
	/// <summary>
	/// 배치 추천 기준이 되는 점수
	/// (추천 결과가 안 나오면 배치 횟수 셈)
	/// </summary>
	int properAssignScore;
	/// <summary>
	/// 손가락 포인터 노출 기준이 되는 점수
	/// </summary>
	int dispHintScore;
	/// <summary>
	/// 2:2 병합 노출 기준이 되는 점수
	/// </summary>
	int combineHintScore;
	/// <summary>
	/// 저장된 베스트 스코어
	/// </summary>
	int bestScore;
	/// <summary>
	/// 배치추천시 점수 조건일때 유저턴수는 5보다 적어야 함
	/// </summary>
	int properAssignTurnCount;
	/// <summary>
	/// 팁 관련 코드 true
	/// </summary>
	bool isTipEnabled = true;
	/// <summary>
	/// 가이드뷰가 나타날때까지 대기시간(초)
	/// </summary>
	float hintDelay = 2f;
	/// <summary>
	/// 블럭 관련 매니저입니다.
	/// </summary>
	BlockManager blockManager;
	/// <summary>
	/// 그냥 블럭 저장용
	/// </summary>
	BlockInfo[] guideBlocks;
	/// <summary>
	/// 이동방향별 가능한 블록 리스틀 가지고 있음
	/// </summary>
	Dictionary<BlockTouchControl.TouchDirection, List<BlockInfo[]>> matchesByDirection;
	/// <summary>
	/// 블럭 타일 증감 체크
	/// </summary>
	List<TileLengthRule> tileLengthRules;
	/// <summary>
	/// 챌린지 모드 오픈 여부를 갖고 있습니다.
	/// </summary>
	/// <value><c>true</c> if challenge mode is open; otherwise, <c>false</c>.</value>
	public bool IsChallengeModeOpen
	{
		get { return isChallengeOpen; }
	}
	/// <summary>
	/// VS 모드 오픈 여부를 갖고 있습니다.
	/// </summary>
	/// <value><c>true</c> if VS mode is open; otherwise, <c>false</c>.</value>
	public bool IsVsModeOpen
	{
		get { return isVsOpen; }
	}
	
	void Start()
	{
		blockManager = BlockManager.Instance;
		
		// 이벤트 추가
		AddEvent();
	}
	/// <summary>
	/// 가이드 관련 매니저에 필요한 객체를 설정합니다.
	/// </summary>
	void SetInit()
	{
		if(isInitialized) return;
		isInitialized = true;
		
		BlockInfo[] _Blocks = blockManager.BlockArray;
		// guideBlocks is sized from the board once; later snapshot and restore loops index both
		// arrays by the same position, so the board length must not change afterwards.
		guideBlocks = new BlockInfo[_Blocks.Length];
		
		for(int i=0, iLen=guideBlocks.Length; i < iLen; i++)
		{
			guideBlocks[i] = _Blocks[i].Clone();
		}
		
		matchesByDirection = new Dictionary<BlockTouchControl.TouchDirection, List<BlockInfo[]>>();
		matchesByDirection.Add(BlockTouchControl.TouchDirection.Left, null);
		matchesByDirection.Add(BlockTouchControl.TouchDirection.Right, null);
		matchesByDirection.Add(BlockTouchControl.TouchDirection.Up, null);
		matchesByDirection.Add(BlockTouchControl.TouchDirection.Down, null);
		
		if(tileLengthRules == null)
		{
			tileLengthRules = new List<TileLengthRule>();
		}
	}
	/// <summary>
	/// 챌린지 모드로 넘어갈 수 있는지 점수 판단여부를 체크합니다.
	/// </summary>
	public void ChkEnableChallengeMode(bool showPopup = false)
	{
		UpdateBestScoreProp();
		
		//챌린지 체크
		bool pbefore = isChallengeOpen;	// 이전 값
		
		isChallengeOpen = bestScore >= challengeOpenScore;
		
		//오픈된 레벨
		int lv = PlayerSettings.GetInstance().BestScore;
		//지난 레벨이 오픈됐으면 오픈시킴
		//챌린지 오픈 플래그는 VS오픈에 영향 있으므로 오픈 플래그는 나누지 말 것 (VS 챌린지 오픈 플래그 별도 관리)
		string opstr = "challengeOpenFlag";
		if(!isChallengeOpen)
		{
			// A challenge that is closed can still open from the stored best score or a saved open
			// flag, for example after signing in on another device.
			isChallengeOpen = lv >= challengeOpenScore || GlobalConfig.GetInstance().GetPlayerPrefs(opstr, 0) == 1;
			if(isChallengeOpen)
			{
				TutorialManager.Instance.CompleteTutorialData();
			}
		}
		
		if(showPopup && !pbefore && isChallengeOpen)  // 오픈 시점에 팝업 출력
		{
			string key = string.Format("{0}_{1}", PlayerSettings.GetInstance().UserName, "challengeOpen");
			if(GlobalConfig.GetInstance().GetPlayerPrefs(key, 0) == 0)
			{
				GlobalConfig.GetInstance().SetPlayerPrefs(key, 1);
				MessageBox.GetInstance().ShowMessage(LocalizeModule.GetValue("OpenChallengeMode", "축하합니다. 챌린지 모드가 오픈되었습니다.\n챌린지 모드를 플레이하여 최고 점수에 도전하고\n다양한 보상을 획득하세요"));
				
			}
			// The open flag is saved whenever the popup path runs, even when this user has already
			// seen the popup.
			GlobalConfig.GetInstance().SetPlayerPrefs(opstr, 1);
		}		
		
		if(IntroScript.Instance.IsVsEnabled)
		{
			//vs모드 체크
			string opstr2 = "vsOpenFlag";
			bool pbefore2 = isVsOpen;	// 이전 값
			
			// Once VS mode is open it stays open until the process restarts, because the score
			// check here only runs while it is closed.
			if(!isVsOpen)
				isVsOpen = lv >= vsOpenScore || GlobalConfig.GetInstance().GetPlayerPrefs(opstr2, 0) == 1;
			
			if(showPopup && !pbefore2 && isVsOpen)  // 오픈 시점에 팝업 출력
			{
				string key = string.Format("{0}_{1}", PlayerSettings.GetInstance().UserName, "vsOpen");
				if(GlobalConfig.GetInstance().GetPlayerPrefs(key, 0) == 0)
				{
					GlobalConfig.GetInstance().SetPlayerPrefs(key, 1);
					MessageBox.GetInstance().ShowMessage(LocalizeModule.GetValue("VSOpenMsg", "축하합니다.VS모드가 오픈되었습니다.\n전 세계 유저 또는 친구들과  1대1대전에서 승리하고 다양한 보상을 획득하세요."));
					GlobalConfig.GetInstance().SetPlayerPrefs(opstr2, 1);
				}
			}
		}
		IntroScript.Instance.UpdateChallengeModeNVSModeBtnState(isChallengeOpen,isVsOpen);
	}
	/// <summary>
	/// 가이드를 보여주기 시작합니다.
	/// </summary>
	System.Collections.IEnumerator StartDispHint(float delay)
	{
		yield return new WaitForSeconds(delay);
			
		var combineResult = new HintResult();//합칠수있는곳
		var dragResult = new HintResult();//찾을수있는곳
		
		DispCombineHint(out combineResult);
		DispHint(out dragResult);
		
		// bestResult is not read; the branch below chooses instead, and on equal scores the swipe
		// hint wins over the combine hint.
		var bestResult=(dragResult.score < combineResult.score)?   combineResult : dragResult;
		
		// When both scores are 0 nothing is shown, and any cursor already hidden by ClearHint
		// stays hidden.
		if(dragResult.score > 0 || combineResult.score>0)
		{
			if(combineResult.score > 0 && combineResult.score > dragResult.score)
			{
					
				TutorialManager.Instance.DispCombineHintCursor(combineResult);
			}
			else
			{
				
				TutorialManager.Instance.DispHandCursor(dragResult.direction);
			}
		}
	}
	/// <summary>
	/// 가이드뷰를 판단해서 보여줍니다.
	/// </summary>
	/// <returns><c>true</c>, if hint was found, <c>false</c> otherwise.</returns>
	bool DispHint(out HintResult result, bool force=false, BlockInfo[] blocks=null)
	{
		result = new HintResult(false, 0, default(BlockTouchControl.TouchDirection), new BlockInfo[0]);
		if(!IsPossibleHint() && !force) 						return false;
		if(UITopPanel.Instance.Score >= dispHintScore)	return false;
		if(blocks == null) blocks  				= BlockManager.Instance.BlockArray;
		
		// guideBlocks must hold a snapshot of the live board before any simulated move, since
		// every restore below copies from it.
		CloneBlocksProp(false, blocks);
		ChkDragMatch(guideBlocks,null,blocks);
		
		// Each direction is ranked by the total number of blocks in its groups, and a null entry
		// counts as 0; with four entries First() always exists, even when every count is 0.
		var hint = matchesByDirection
						.Select(pair => new { pair, count = pair.Value != null ? pair.Value.Sum(group => group.Length) : 0 })
						.OrderByDescending(entry => entry.count)
						.Select(entry => entry.pair)
						;
		
		var bestGroups = hint.First().Value;
		int matchCount = bestGroups != null ? bestGroups.Sum(group => group.Length) : 0;
		
		// The board is put back from guideBlocks before the result is read, because ChkDragMatch
		// left blocks in the state of the last simulated swipe, Down.
		RestoreBlocksProp(false, guideBlocks, blocks);
			
		if(matchCount == 0) 
		{
			TutorialManager.Instance.HideHandCursor();
			return false;
		}
		
		var hintBlocks                           = hint.First().Value;
		result = new HintResult( false, 
				hintBlocks.Sum(group => group.Length), 
              	hint.First().Key, 
				hintBlocks.SelectMany(group => group).ToArray()
			);
		
		isHintShown = true;
		
		return true;
	}
	/// <summary>
	/// 합치는 가이드뷰를 판단해서 얻어냅니다.
	/// </summary>
	bool DispCombineHint(out HintResult result, bool force=false, BlockInfo[] blocks=null)
	{
		result = new HintResult(true, 0, default(BlockTouchControl.TouchDirection), new BlockInfo[0]);
		if(!force)
		{
			if(!IsPossibleHint())						return false;
			if(UITopPanel.Instance.Score >= combineHintScore)	return false;
			if(FeverControl.Instance.IsFeverActive)	return false;//피버에선 2:2가이드 안 나옴
		}
		
		if(blocks == null) blocks  = BlockManager.Instance.BlockArray;
		
		List<BlockInfo[]> combineGroups = GetPossibleCombineblock(blocks);
		
		if(combineGroups.Count == 0) return false;
		
		CloneBlocksProp(false, blocks);
		
		List<HintResult> results = new List<HintResult>();
		for(int i=0,iLen=combineGroups.Count; i < iLen; i++)
		{
			// Applying one pair's ice display changes blocks, which is why guideBlocks is restored
			// after every pair so the next pair starts from the original board.
			blockManager.SameBlockToIceDisp(combineGroups[i][0], true, blocks);
			// A fresh copy is taken after the ice display, so the four direction trials below
			// start from the board with this pair applied rather than from guideBlocks.
			var copiedBlocks = CloneBlocksProp(true, blocks);
			
			ChkDragMatch(copiedBlocks,combineGroups[i],blocks);
			
			
			var hint = matchesByDirection
							.Select(pair => new { pair, count = pair.Value != null ? pair.Value.Sum(group => group.Length) : 0 })
							.OrderByDescending(entry => entry.count)
							.Select(entry => entry.pair)
							;
			
			var w = hint.First();
			var matchCount = w.Value != null ? w.Value.Sum(group => group.Length) : 0;

			
			if(matchCount > 0)
			{
				RestoreBlocksProp(false, guideBlocks, blocks);
				results.Add(new HintResult(true, matchCount, hint.First().Key, combineGroups[i]));	
			}
			else
			{
				RestoreBlocksProp(false, guideBlocks, blocks);
			}
		}
		
		RestoreBlocksProp(false, guideBlocks, blocks);
		if(results.Count>0)
		{
			var ordered = results.OrderByDescending(item => item.score);
			result = ordered.First();
			isHintShown = true;
			return true;
		}
		
		return false;
	}
	/// <summary>
	/// 드래그 매칭이 가능한 블럭 가지고 있음
	/// </summary>
	void ChkDragMatch(BlockInfo[] sourceBlocks, BlockInfo[] combineBlocks=null, BlockInfo[] blocks=null)
	{
		if(blocks == null) blocks = BlockManager.Instance.BlockArray;
		
		// While fever is pending two blocks in a row are enough; otherwise the player's match
		// count from settings applies.
		int matchCount =  FeverControl.Instance.IsFeverPending ? 2 : PlayerSettings.GetInstance().MatchCount;//피버중엔 무조건 2매칭
		// 왼쪽
		RestoreBlocksProp(true, sourceBlocks, blocks);
		
		var movedBlocks = blockManager.GetMoveBlocksToDir(BlockTouchControl.TouchDirection.Left , false, true, blocks);
		List<BlockInfo[]> sameGroups = blockManager.CheckSameBlock(matchCount, true, blocks);
		
		// In a combine trial a direction only counts if one of its matched groups contains a block
		// standing where a combine block lands after moving; dirX and dirY give the step for that
		// direction, e.g. Left is (1, 0) and Up is (0, -1).
		if(combineBlocks != null && sameGroups.Count>0 && !FindCombineBlock2(sameGroups, combineBlocks, 1, 0))
		{
			sameGroups = null;
		}
		
		// A direction in which no block moves is stored as null even when CheckSameBlock found
		// groups, because a swipe that moves nothing is not a real move.
		matchesByDirection[BlockTouchControl.TouchDirection.Left] = (movedBlocks.Count <= 0) ? null : sameGroups;
		
		// 오른
		RestoreBlocksProp(true, sourceBlocks, blocks);
		
		movedBlocks = blockManager.GetMoveBlocksToDir(BlockTouchControl.TouchDirection.Right , false, true, blocks);
		sameGroups = blockManager.CheckSameBlock(matchCount, true, blocks);
		if(combineBlocks != null && sameGroups.Count>0 && !FindCombineBlock2(sameGroups, combineBlocks, -1, 0))
		{
			sameGroups = null;
		}

		matchesByDirection[BlockTouchControl.TouchDirection.Right] = (movedBlocks.Count <= 0) ? null : sameGroups;
		
		// 위
		RestoreBlocksProp(true, sourceBlocks, blocks);
		
		movedBlocks = blockManager.GetMoveBlocksToDir(BlockTouchControl.TouchDirection.Up, false, true, blocks);
		sameGroups = blockManager.CheckSameBlock(matchCount, true, blocks);
		
		if(combineBlocks != null && sameGroups.Count>0 && !FindCombineBlock2(sameGroups, combineBlocks, 0, -1))
		{
			sameGroups = null;
		}
		
		matchesByDirection[BlockTouchControl.TouchDirection.Up] = (movedBlocks.Count <= 0) ? null : sameGroups;
        
		// 아래
        RestoreBlocksProp(true, sourceBlocks, blocks);
		
		movedBlocks = blockManager.GetMoveBlocksToDir(BlockTouchControl.TouchDirection.Down, false, true, blocks);
		sameGroups = blockManager.CheckSameBlock(matchCount, true, blocks);
		
		if(combineBlocks != null && sameGroups.Count>0 && !FindCombineBlock2(sameGroups, combineBlocks, 0, 1))
		{
			sameGroups = null;
		}
		
		matchesByDirection[BlockTouchControl.TouchDirection.Down] = (movedBlocks.Count <= 0) ? null : sameGroups;
	}
	/// <summary>
	/// 보드 상태를 상관하지 않고 꼭 병합이 되도록 처리
	/// </summary>
	public List<BlockInfo> AssignMatchPos(List<BlockInfo> emptyBlocks, int count, BlockInfo[] blocks=null)
	{
		if(blocks == null) blocks = blockManager.BlockArray;
		
		CloneBlocksProp(false, blocks);
		
		BlockInfo[] boardBlocks = blocks;
		int tryCount = 0;
		while(true)
		{
			// At most count empty cells are filled, taken from the front of the list, which is
			// shuffled after each failed try so later tries pick other cells.
			var assigned = emptyBlocks.GetRange(0,Mathf.Min(count,emptyBlocks.Count));
			
			// A nonzero value on the first board block switches to the VS block type list, so
			// boards of both modes can be filled here.
			var newBlockTypes = (boardBlocks[0].block.MAAEEFDLILP != 0) ? VSBlockManager.Instance.NewBlockTypes : blockManager.NewBlockTypeArray;
			
			for(int i=0, iLen=assigned.Count; i<iLen; i++)
			{
				assigned[i].MakeNewBlock(newBlockTypes[i],i,false,null,true);
			}
			
			ChkDragMatch(boardBlocks,null,blocks);
			
			var hint = matchesByDirection
						.Select(pair => new { pair, count = pair.Value != null ? pair.Value.Sum(group => group.Length) : 0 })
						.OrderByDescending(entry => entry.count)
						.Select(entry => entry.pair)
						;
			
			var bestGroups = hint.First().Value;
			int matchCount = bestGroups != null ? bestGroups.Sum(group => group.Length) : 0;
			
			RestoreBlocksProp(false, guideBlocks, blocks);
				
			if(matchCount > 0) 
			{
				return assigned;
			}
			
			// Cells that gave no match are emptied again before the retry so the next try starts
			// from the same board.
			assigned.ForEach(block => block.b_empty = true);
			
			// The list is put in a random order in place (the caller reads it too), by one random key a cell.
			var shuffled = emptyBlocks.OrderBy(block => UnityEngine.Random.value).ToList();
			emptyBlocks.Clear();
			emptyBlocks.AddRange(shuffled);
			
			// After five failed tries an empty list is returned and the caller has no placement.
			if(++tryCount >= 5)  break;			
		}
		return new List<BlockInfo>();
	}
	/// <summary>
	/// 원본 데이타를 가이드용 임시 data에 넣어줌
	/// </summary>
	BlockInfo[] CloneBlocksProp(bool makeCopy=false, BlockInfo[] blocks=null)
	{
		if(blocks == null) blocks = blockManager.BlockArray;
		
		BlockInfo[] sourceBlocks = blocks;
		
		if(makeCopy==false)
		{
			for(int i=0, iLen=sourceBlocks.Length;i < iLen; i++)
			{
				guideBlocks[i].UpdateBlockProp(sourceBlocks[i], sourceBlocks[i].block, false,false);
			}
			
			return guideBlocks;
		}
		
		BlockInfo[] copiedBlocks = new BlockInfo[sourceBlocks.Length];

		// The loop bound is guideBlocks.Length and not sourceBlocks.Length, so it relies on
		// SetInit having already sized guideBlocks to the board.
		for(int i=0, iLen=guideBlocks.Length; i < iLen; i++)
		{
			copiedBlocks[i] = sourceBlocks[i].Clone();
			copiedBlocks[i].UpdateBlockProp(sourceBlocks[i], sourceBlocks[i].block,false,false);
		}
		
		return copiedBlocks;
	}
	/// <summary>
	/// 가이드에서 사용한 데이타를 되돌림
	/// </summary>
	void RestoreBlocksProp(bool clearNewFlag, BlockInfo[] source, BlockInfo[] blocks=null)
	{
		if(blocks == null) blocks = blockManager.BlockArray;
		
		BlockInfo[] targetBlocks = blocks;
		for(int i=0, iLen=targetBlocks.Length; i < iLen; i++)
		{
			var sourceBlock = source[i];
			targetBlocks[i].UpdateBlockProp(sourceBlock, sourceBlock.block, false,false);
			if(clearNewFlag) targetBlocks[i].b_isNew = false;
		}
	}
	/// <summary>
	/// 모든 가이드를 비활성화 시킴
	/// </summary>
	void ClearHint()
	{
		StopAllCoroutines();
		isHintShown = false;
		TutorialManager.Instance.HideHandCursor();
	}
	/// <summary>
	/// 가이드를 볼 수 있는 상황인지 판단
	/// </summary>
	/// <returns><c>true</c> if this instance is possible hint; otherwise, <c>false</c>.</returns>
	bool IsPossibleHint()
	{
		if (!isTipEnabled)				return false;
		if (!GlobalConfig.GetInstance().TutorialDone)	return false;
		
		return true;
	}
	/// <summary>
	/// 블럭타일수 관련 가이드
	/// </summary>
	/// <returns>블럭 배치(맞춤)</returns>
	public int GetBlockTileLen()
	{
		
		// While placement help is active, or before any rules have loaded, the fixed guide count
		// from configuration is used.
		if(IsPossibleMatchAssignPos() || tileLengthRules == null ||tileLengthRules.Count == 0)
		{
			//한번도.. 배치 보드위에서는.. 배치 일밖에 볼수 없다.
			return guideCubeTypeCount;
		}
		
		var nu = BlockTouchControl.Instance.RollbackCount;
		
		if(tileLengthRules!=null)
		{
			// A rollback count above the last rule's tile length returns that length at once.
			// Otherwise the first rule whose threshold is at least the count is used, e.g. rules
			// with thresholds 3 and 6 and a count of 4 pick the second rule.
			if(nu > tileLengthRules[tileLengthRules.Count-1].tileLength)
			{
				var rule=tileLengthRules[tileLengthRules.Count-1];
				return rule.tileLength;
			}
		}
		for(int i=0, iLen=tileLengthRules.Count; i < iLen; i++)
		{
			var rule = tileLengthRules[i];
			if(nu <= rule.scoreThreshold)
			{
				return rule.tileLength;
			}
		}
		return tileLengthRules[tileLengthRules.Count-1].tileLength;
		
	}
	/// <summary>
	/// 챌린지 모드 가능 여부 판단
	/// </summary>
	/// <returns><c>true</c> if this instance is possible challenge mode; otherwise, <c>false</c>.</returns>
	public bool IsPossibleChallengeMode(bool showMessage)
	{
		//메세지 출력
		if(showMessage && !isChallengeOpen)
		{
			string message = LocalizeModule.GetValue("MustbeTraining", "트레이닝 모드 %만점 이상을 달성해야만\n챌린지 모드가 오픈 됩니다.");
			message = message.Replace("%",string.Format("[i][ce0000] {0:#,0} [-][/i]",challengeOpenScore));
			MessageBox.GetInstance().ShowMessage(message);
			
			//경고음재생
			SoundCenter.GetInstance().PlaySound("Sounds/Common/WarningSnd");
		}
		
		return isChallengeOpen;
	}
	/// <summary>
	/// Vs모드 도전 가능 여부 판단
	/// </summary>
	/// <returns><c>true</c> if this instance is possible VS mode; otherwise, <c>false</c>.</returns>
	public bool IsPossibleVSMode(bool showMessage)
	{
		//메세지 출력
		if(showMessage && !isVsOpen)
		{
			string message = LocalizeModule.GetValue("MustbeTrainingATVS", "챌린지 모드 %만점 이상을 달성해야만\nVS 모드가 오픈 됩니다.");
			message = message.Replace("%",string.Format("[i][ce0000] {0:#,0} [-][/i]",vsOpenScore));
			MessageBox.GetInstance().ShowMessage(message);
			
			//경고음재생
			SoundCenter.GetInstance().PlaySound("Sounds/Common/WarningSnd");
		}
		
		return isVsOpen;
	}
	/// <summary>
	/// 배치 추천을 시도해야하는 상황인지 판단
	/// </summary>
	/// <returns><c>true</c> if this instance is possible match assign position; otherwise, <c>false</c>.</returns>
	public bool IsPossibleMatchAssignPos()
	{
		if (!isTipEnabled)				return false;
		if (!GlobalConfig.GetInstance().TutorialDone)	return false;
		
		// Within the first properAssignTurnCount uses, placement help is kept even when the score
		// is at or above properAssignScore.
		if(MainPanelScript.Instance.ContinuePanel.EKEPALBIKAG && BlockManager.Instance.TouchControl.ItemUseCount<properAssignTurnCount)
		{
			return true;
		}
		
		if(UITopPanel.Instance.Score >= properAssignScore)	return false;
		
		return true;		
	}
	/// <summary>
	/// 현재 베스트 스코어 갱신
	/// </summary>
	public void UpdateBestScoreProp()
	{
		bestScore = PlayerSettings.GetInstance().BestScoreTraining;
	}
	/// <summary>
	/// 가장 상황이 좋은 경우의 드래그 가이드 정보를 구함
	/// </summary>
	public HintResult GetBestDragInfo(BlockInfo[] blocks)
	{
		HintResult combineResult;//이 가이뷰가 뜨면
		
		DispCombineHint(out combineResult, true, blocks);
		
		HintResult dragResult;//이 가이드뷰가 뜨는게 이득
		
		DispHint(out dragResult, true, blocks);
		
		HintResult bestResult = (dragResult.score < combineResult.score)?  combineResult : dragResult;
		
		if(dragResult.score > 0 || combineResult.score>0)
		{
			if(combineResult.score > 0 && combineResult.score > dragResult.score)
			{
				return combineResult;
			}
			else
			{
				return dragResult;
			}
		}
		// When nothing scores, a random one of the four directions is returned with no blocks, so
		// callers must not read blocks without checking score.
		return new HintResult(false, 0, (BlockTouchControl.TouchDirection)System.Enum.ToObject(typeof(BlockTouchControl.TouchDirection), UnityEngine.Random.Range(0, 4)), null);
	}
	/// <summary>
	/// 보드에서 병합 가능한 블럭 리스트를 얻어냄
	/// </summary>
	public List<BlockInfo[]> GetPossibleCombineblock(BlockInfo[] blocks)
	{
		List<BlockInfo[]> combineGroups = blockManager.CheckSameBlock(2, true, blocks);
		// Pairs that already hold a combined block or the given special item are left out, so one
		// block is never merged twice.
		combineGroups = combineGroups.FindAll(group => System.Array.FindIndex(group, block => block.b_sameCombine || block.e_itemIndex == SpecialItemType.AJNGFBGDHHA) == -1);
		return combineGroups;
	}
	/// <summary>
	/// 필요한 이벤트만 추가시킵니다.
	/// </summary>
	void AddEvent()
	{
		if(!IntroScript.Instance.HasEventListener(IntroScript.CompleteVersionDataEvent, gameObject, "OnCompleteVersionDataHandlerAtPlayguide"))
		{
			IntroScript.Instance.AddEventListener(IntroScript.CompleteVersionDataEvent, gameObject, "OnCompleteVersionDataHandlerAtPlayguide");
			MainPanelScript.Instance.AddEventListener(GameStateEvent.OANKGJBHFIO, gameObject, "ChangeGameStateHandlerAtPlayguide");
			MainPanelScript.Instance.AddEventListener(MainPanelScript.EscapeIntroPopupEvent, gameObject, "OnEscapeDispPopupHandler");
			
			// googlePlus 로그인 성공 이벤트
			GlobalConfig.GetInstance().AddEventListener(GlobalConfig.SignInSuccessEventName, gameObject, "OnSignInAtPlayguide");
			GlobalConfig.GetInstance().AddEventListener(GlobalConfig.SignInFailEventName, gameObject, "OnSignInFailAtPlayguide");
		}
	}
	/// <summary>
	/// 필요한 이벤트만 추가시킵니다.
	/// </summary>
	void AddSubEvent()
	{
		if(!blockManager.TimeGage.HasEventListener(TimeGageUI.TimeStartEventName, gameObject, "OnTimestartHandlerAtPlayguide"))
		{
			blockManager.TimeGage.AddEventListener(TimeGageUI.TimeStartEventName, gameObject, "OnTimestartHandlerAtPlayguide");
			blockManager.TimeGage.AddEventListener(TimeGageUI.TimeOutEventName, gameObject, "OnTimeoutHandlerAtPlayguide");
			blockManager.AddEventListener(BlockManager.ChangeProcessStateEvent, gameObject, "OnChangeBlockStateAtPlayguide");
			UITopPanel.Instance.AddEventListener(UITopPanel.AddScoreEventName, gameObject, "OnAddScoreAtPlayguide");
			blockManager.ItemManager.AddEventListener(BlockItemManager.UseItemEventName, gameObject, "OnUseItemAtPlayguide");
		}	
	}
	/// <summary>
	/// 가이드가 필요없는 경우에 이벤트를 지원줌(시간 기준)
	/// </summary>
	void RemoveSubEvent()
	{
		if(blockManager.TimeGage.HasEventListener(TimeGageUI.TimeStartEventName, gameObject, "OnTimestartHandlerAtPlayguide"))
		{
			blockManager.TimeGage.RemoveEventListener(TimeGageUI.TimeStartEventName, gameObject, "OnTimestartHandlerAtPlayguide");
			blockManager.TimeGage.RemoveEventListener(TimeGageUI.TimeOutEventName, gameObject, "OnTimeoutHandlerAtPlayguide");
			blockManager.RemoveEventListener(BlockManager.ChangeProcessStateEvent, gameObject, "OnChangeBlockStateAtPlayguide");
			UITopPanel.Instance.RemoveEventListener(UITopPanel.AddScoreEventName, gameObject, "OnAddScoreAtPlayguide");
			blockManager.ItemManager.RemoveEventListener(BlockItemManager.UseItemEventName, gameObject, "OnUseItemAtPlayguide");
		}	
	}

	/// <summary>
	/// 한 개의 블럭으로 식에 맞는 것을 찾음
	/// </summary>
	bool FindCombineBlock(List<BlockInfo[]> candidateGroups, BlockInfo[] targetBlocks)
	{
		int groupCount = candidateGroups.Count;
		for(int i=0; i<groupCount; i++)
		{
			for(int j=0; j<candidateGroups[i].Length; j++)
			{
				if(System.Array.FindIndex(targetBlocks, block => block.IsSame(candidateGroups[i][j].block.CIBNHHMAJHP.MDNOJOFAHCG)) != -1)
				{
					return true;
				}
			}
		}
		
		return false;
	}
	/// <summary>
	/// 한 개의 블록에 합치기 타겟이 있는지
	/// </summary>
	bool FindCombineBlock2(List<BlockInfo[]> candidateGroups, BlockInfo[] targetBlocks, int dirX, int dirY)
	{
		BlockInfo target = null;
		for(int i=0, iLen=targetBlocks.Length; i < iLen; i++)//방향에 다음 블록으로 찾는다 
		{
			target = targetBlocks[i];
			System.Predicate<BlockInfo[]> matchGroup = group =>
			{
				// IsSamePlus is asked about the target shifted by the block's own move count along
				// the direction, so a block that slid three cells Left is compared with the target
				// offset by 3 * dirX.
				System.Predicate<BlockInfo> matchBlock = block => block.IsSamePlus(target, block.i_moveBlockCnt * dirX, block.i_moveBlockCnt * dirY);
				return System.Array.FindIndex(group, matchBlock) == -1 ? false : true;
			};
			if(candidateGroups.FindIndex(matchGroup) != -1) return true;
		}
		return false;
	}
	#region ▣ Event Handler
	/// <summary>
	/// 모든 버전 관련 데이터가 로딩된 상태에서 넘어옴
	///  XML : /Data/PlayDefaultData/PlayGuideInfo>InformationList>?
	/// </summary>
	void OnCompleteVersionDataHandlerAtPlayguide(GameEvent evt)
	{
		try
		{
			isVersionDataLoaded = true;
			XmlDocument confXmlDoc = PlayerSettings.GetInstance().ConfData.confXmlDoc;
			XmlAttributeCollection guideAttributes = confXmlDoc.SelectSingleNode("/Data/PlayDefaultData/PlayGuideInfo").Attributes;

			if(guideAttributes != null)
			{
				challengeOpenScore				= System.Convert.ToInt32((string)guideAttributes["untilScore"].Value);
				// untilVSScore is optional and falls back to 100000; the other attributes are
				// required, and a missing one throws and reaches the catch below.
				vsOpenScore				= (guideAttributes["untilVSScore"] == null)? 100000 : System.Convert.ToInt32((string)guideAttributes["untilVSScore"].Value);
				properAssignScore  			= System.Convert.ToInt32((string)guideAttributes["properAssignScore"].Value);
				dispHintScore 				= System.Convert.ToInt32((string)guideAttributes["dispHintScore"].Value);
				combineHintScore 		 	= System.Convert.ToInt32((string)guideAttributes["combineHintScore"].Value);
				properAssignTurnCount  			= System.Convert.ToInt32((string)guideAttributes["properAssignTurnCnt"].Value);
				
				ChkEnableChallengeMode();
			}
			//블록 가지수 셋팅
			var cubeTypeNode = confXmlDoc.SelectSingleNode("/Data/PlayDefaultData/Cube/CubeType");
				
			guideCubeTypeCount   		= System.Convert.ToInt32(cubeTypeNode.Attributes["guideCubeType"].Value);	
			
			var cubeTypeList = cubeTypeNode.ChildNodes;
			
			// The rules list is replaced, not appended to, so reloading the configuration does not
			// create duplicates.
			tileLengthRules   = new List<TileLengthRule>();
			
			for(int i=0,iLen=cubeTypeList.Count;i<iLen;i++)
			{
				var ruleAttributes  = cubeTypeList[i].Attributes;
		
				tileLengthRules.Add(new TileLengthRule(System.Convert.ToInt32((string)ruleAttributes["cnt"].Value)    ,
																System.Convert.ToInt32((string)ruleAttributes["turnCnt"].Value)));
			}
		}
		catch(System.Exception exception)
		{
			// Any parse failure clears the loaded flag, so sign-in handlers will not rerun mode
			// checks on data that is only half read.
			isVersionDataLoaded = false;
			string errorMessage=exception.Message;
			MessageBox.GetInstance().ShowMessage("PlayGuideModule>OnCompleteVersionDataHandlerAtPlayguide Exception :" + errorMessage);
            
		}
	}
	/// <summary>
	/// 게임 상태가 바뀜에 따른 처리(메인상태는 두곳)
	/// </summary>
	void ChangeGameStateHandlerAtPlayguide(GameStateEvent evt)
	{
		switch(evt.GNCCNKLADOE)
		{
			case GameStateEvent.GameState.Start:
				// SetInit runs on the first Start, after the board exists, because the snapshot
				// array takes its size from the board.
				if(!isInitialized) SetInit();//한번만 초기화되도록
				if(IsPossibleHint())
				{
					AddSubEvent();
				}
			//드래드 선을 보이게 한다.
			
				Vectrosity.VectorLine.canvas.gameObject.SetActive(true); // 드래그 선 보이기
				break;
			
			case GameStateEvent.GameState.Stop2:
			case GameStateEvent.GameState.FGEDHMMONIM:
			case GameStateEvent.GameState.GameOver:
				
				// Sub-event listeners are removed on stop and game over so hint coroutines do not
				// start between games.
				RemoveSubEvent();
				ClearHint();
				
				break;
			
			case GameStateEvent.GameState.BPLBLFPMMFA:
                
				Vectrosity.VectorLine.canvas.gameObject.SetActive(false); // 드래그 선 감추기
				
				ClearHint();
				
				break;
			case GameStateEvent.GameState.PMJEABOEEHL:
			
				Vectrosity.VectorLine.canvas.gameObject.SetActive(true); // 드래그 선 보이기
				OnTimestartHandlerAtPlayguide(null);
			
				break;
		}
	}
	/// <summary>
	/// 구글 로그인 성공 이벤트
	/// </summary>
	void OnSignInAtPlayguide(GameEvent evt)
	{
		// 로딩완료된 상태에서 오면 즉시 설정
		if(isVersionDataLoaded)
		{
			ChkEnableChallengeMode(true);
		}
		
		Debug.Log("PlayGuideModule>OnSignInAtPlayguide  b_loadedVersionData:"+isVersionDataLoaded);
	}
	/// <summary>
	/// 구글 로그인실패 이벤트
	/// </summary>
	void OnSignInFailAtPlayguide(GameEvent evt)
	{
		// 로딩완료된 상태에서 오면 로컬데이타로 설정
		if(isVersionDataLoaded)
		{
			ChkEnableChallengeMode();
		}
	}
	/// <summary>
	/// 팝업이 나오는 상황일때 시간체크 이벤트 자체를 없앰
	/// </summary>
	void OnEscapeDispPopupHandler(GameEvent evt)
	{
		if(MainPanelScript.Instance.State.Equals(GameStateEvent.GameState.Start))
		{
			ClearHint();
		}
	}
	/// <summary>
	/// 유저턴이 시작하면 가이드 시작
	/// </summary>
	void OnTimestartHandlerAtPlayguide(GameEvent evt)
	{
		// Stopping first means repeated turn starts never leave more than one delayed hint
		// pending.
		StopAllCoroutines();
		if(!TutorialManager.isTutorialActive)
			StartCoroutine(StartDispHint(hintDelay));
	}
	/// <summary>
	/// 유저턴 시간이 초과되면 가이드 끝냄
	/// </summary>
	void OnTimeoutHandlerAtPlayguide(GameEvent evt)
	{
		ClearHint();
	}
	/// <summary>
	/// 게임 상태가 바뀜에 따른 보드상태관리(조각이동중에는 가이드 관련 삭제 처리)
	/// </summary>
	void OnChangeBlockStateAtPlayguide(BlockStateEvent evt)
	{
		switch(evt.PJLKJKNMNAC)
		{
			case BlockManager.ProcessState.BlockMoving:
				ClearHint();
			break;
			case BlockManager.ProcessState.WaitingInput:
				// A hint is only scheduled when input is awaited right after new blocks were
				// checked, meaning the board has settled.
				if(evt.HOEJCGGNGDL.Equals(BlockManager.ProcessState.MakeNewBlockCheck))
				{
					OnTimestartHandlerAtPlayguide(null);
				}
				break;
			case BlockManager.ProcessState.MakeNewBlockCheck:
				ClearHint();
				break;
			case BlockManager.ProcessState.FailDisplay:
			case BlockManager.ProcessState.GameOverCheck:
				ClearHint();
				break;
		}
	}
	/// <summary>
	/// 점수 변화 발생
	/// </summary>
	void OnAddScoreAtPlayguide(ScoreEventArgs evt)
	{
		//베스트 점수 갱신 for 배치 추천
		bestScore = Mathf.Max(UITopPanel.Instance.Score,bestScore);
		//점수가 갱신될수 있으므로 일단 가이드를 없앰
		ClearHint();
	}
	/// <summary>
	/// 아이템 사용
	/// </summary>
	void OnUseItemAtPlayguide(BlockItemEvent evt)
	{
		ClearHint();
		// An item can change the board, so the hint is found again from scratch.
		OnTimestartHandlerAtPlayguide(null);
	}
	#endregion
	
	public struct HintResult
	{
		public bool hasResult;
		public int score;
		public BlockTouchControl.TouchDirection direction;
		public BlockInfo[] blocks;

		
		public HintResult(bool hasResult, int score, BlockTouchControl.TouchDirection direction, BlockInfo[] blocks)
		{
			this.hasResult  = hasResult;
			this.score  = score;
			this.direction = direction;
			this.blocks = blocks;
		}
	}
	/// <summary>
	/// 블럭수에 따라서 타일수 정도를 정해줌
	/// tileLength:타일 수
	/// scoreThreshold:블럭 수
	/// </summary>
	struct TileLengthRule
	{
		public int tileLength;
		public int scoreThreshold;
		public TileLengthRule(int tileLength, int scoreThreshold)
		{
			this.tileLength  = tileLength;
			this.scoreThreshold  = scoreThreshold;
		}
	}
}
