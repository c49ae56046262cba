/*
 * Tracks the game's achievements: on Start it builds a fixed table from store achievement ids to
 * internal keys and gold rewards, then subscribes its handlers to game, score, block-crash and
 * block-state events. LoadAchievementData asks the social platform for the player's achievements
 * and rebuilds a cache of CacheAchievement entries keyed by internal key, keeping only ids found
 * in the table. Each handler looks up entries by key and advances the locked ones through
 * CacheAchievement.IncreaseAchievement. That method calls back into the module through the static
 * Instance to mark an entry complete and report it to the platform. Start must run before any
 * handler, and the cache stays empty, so nothing advances, until the load callback has filled it.
 */
using System;
using System.Collections.Generic;
using System.Net.Json;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SocialPlatforms.GameCenter;

//
// @Script AchievementModule.cs
//업적을 제어하는 클래스 메인 페이지에서 새상이 될경우 발급 한다.
//

public class AchievementModule : MonoBehaviour {

	/// <summary>
	/// Set in Start; CacheAchievement calls back through this field, so an entry update before
	/// Start runs would throw a NullReferenceException.
	/// </summary>
	public static AchievementModule Instance;
	/// <summary>
	/// Local mirror of one achievement's state, stored in the cache under its internal key rather
	/// than under its store id.
	/// </summary>
	[Serializable]
	public class CacheAchievement {

		public string id;
		public string name;
		public string s_key;
		public bool b_unlocked;
		public bool b_incremental;
		public int i_stepAchievement;
		public int i_stepTotal;
		public int i_rewardPoint;
		public int i_rewardGold;
		public string s_desc;
		
		public CacheAchievement(){
		}
		
		/// <summary>
		/// Step fields are read only for incremental records; otherwise both stay 0.
		/// </summary>
		public CacheAchievement (JsonObjectCollection data, int i_rewardGold){

			id = (string)data["id"].GetValue ();
			name = (string)data["name"].GetValue ();
			b_unlocked = (bool)data["unlocked"].GetValue ();
			if( data.Contains(data["incremental"]) )	// 증가형 이냐 ?
				b_incremental = Convert.ToBoolean (data["incremental"].GetValue ());

			if( b_incremental ){
				i_stepAchievement = Convert.ToInt32(data["i_stepAchievement"].GetValue ());
				i_stepTotal = Convert.ToInt32(data["i_stepTotal"].GetValue ());
			}

			i_rewardPoint = Convert.ToInt32 (data["rewardPoint"].GetValue ());
			this.i_rewardGold = i_rewardGold;
			s_desc = (string)data["desc"].GetValue ();
		}
		
		//게임센터 업적 정보로 업적정보를 만든다.
		public CacheAchievement (IAchievement iAchievement, int i_rewardGold)
		{
			// The platform object must be a PlayGamesAchievement; otherwise the as-cast yields
			// null and the property reads below throw.
			PlayGamesAchievement iAchievement_temp = iAchievement as PlayGamesAchievement;		

			id = iAchievement.id;
			// Left empty because no name is read from the platform object.
			name = String.Empty;
			this.b_unlocked = iAchievement.completed;
			this.b_incremental = iAchievement_temp.isIncremental;
			if( b_incremental ){
				i_stepAchievement = iAchievement_temp.currentSteps;
				i_stepTotal = iAchievement_temp.totalSteps ;
			}
			i_rewardPoint = iAchievement_temp.points ;
			this.i_rewardGold = i_rewardGold;
			s_desc = iAchievement_temp.achievedDescription;
		
		}

		/// <summary>
		/// Merges an incoming record into an existing entry without losing local progress: unlocked
		/// never goes back from true to false, and steps take the larger value, so local 7 against
		/// incoming 5 keeps 7.
		/// </summary>
		public void UpdateAchievementData(JsonObjectCollection data, int i_rewardGold){	//업적 데이터를 업데이트한다.
			id = (string)data["id"].GetValue ();	
			name = (string)data["name"].GetValue ();	
			bool b_temp = (bool)data["unlocked"].GetValue ();
			b_unlocked = (b_unlocked == true ? true : b_temp);	//add에서 언락이 되었다면 ㅓㅄ데이트를 안한다.
			if( b_incremental ){
				i_stepAchievement = Mathf.Max(i_stepAchievement,Convert.ToInt32(data["i_stepAchievement"].GetValue ()) );
				i_stepTotal = Convert.ToInt32(data["i_stepTotal"].GetValue ());	
				// If the record still says locked but the merged steps reach the total (say 10 of
				// 10), completion is reported here, and that also sets b_unlocked.
				if( !b_temp && i_stepAchievement >= i_stepTotal ){
					AchievementModule.Instance.CallCompleteAchievement(this);
					Debug.Log ("AchievementModule UpdateAchievementData  cacheData is Complete unlock ! ");
				}
			}
				
			i_rewardPoint = Convert.ToInt32 (data["rewardPoint"].GetValue ());
			this.i_rewardGold = i_rewardGold;
			s_desc = (string)data["desc"].GetValue ();
		}
		
		
		/// <summary>
		/// Adds the count and completes the entry once steps reach the total; otherwise it reports
		/// progress. For example, 18 of 20 plus 3 gives 21, which completes it. A non-incremental
		/// entry has a total of 0, so its first call completes it.
		/// </summary>
		public void IncreaseAchievement(int i_increaseCnt = 1, bool b_reward=false ){
			if( b_unlocked )	// 이미 완료된 업적이라면 업데이트 x
				return;
			i_stepAchievement+= i_increaseCnt ;	//업데이트 하고
			if( i_stepAchievement >= i_stepTotal ){
				AchievementModule.Instance.RewardGoldAsMission(this, b_reward);		
			}else{
				AchievementModule.Instance.CallIncreaseAchievement(this, i_increaseCnt );		
			}
		}
		
		public override string ToString ()	
		{
			return string.Format ("id:{0} name:{1} b_unlocked :{2} b_incremental:{3} i_stepAchievement:{4} i_stepTotal:{5} i_rewardPoint:{6} i_rewardGold:{7} s_desc:{8}", id, name, b_unlocked, b_incremental, i_stepAchievement, i_stepTotal, i_rewardPoint, i_rewardGold, s_desc);
		}
		
	}
	
	// key는 클라우드 서버에서 레코드의 이름으로 변경에 따른 미스매칭을 막기위해 삽입, id는 스토어 서버에서 발급된 id
	private struct AchievementEntry {
		/// <summary>
		/// Internal key under which the cache entry is stored; RewardGold is copied into that
		/// entry's i_rewardGold.
		/// </summary>
		public string AchievementKey;
		public int RewardGold;
		public AchievementEntry(string AchievementKey, int RewardGold){
			this.AchievementKey = AchievementKey;
			this.RewardGold = RewardGold;
		}
	}
	
	/// <summary>
	/// Keyed by store-issued id; filled once in Start and only read afterwards.
	/// </summary>
	private Dictionary <string, AchievementEntry> m_dicAchievements;
	/// <summary>
	/// Keyed by internal key and replaced wholesale on each load; lookups against it simply miss
	/// until the load has run.
	/// </summary>
	private Dictionary <string, CacheAchievement> m_cacheAchievementDatas	;

	/// <summary>
	/// Every still-locked tier in a group gets the same increment from one event, so the tiers
	/// progress side by side and complete at their own totals.
	/// </summary>
	string[] BrainAchievementKey 	= {"brain_20", "brain_50", "brain_100"};
	string[] MatchAchievementKey 	= {"match_beginner", "match_normal", "match_master"};
	string[] JellybeanAchievementKey 	= {"collection_beginner", "collection_normal", "collection_master", "collection_greatMaster"};
	
	
	bool b_endGame = false;	// 게임오버 되면 체크 업적 스킵;
	/// <summary>
	/// Counts CompleteMove block states since the last game start; StartGame resets it.
	/// </summary>
	int	 i_turnCnt;
	void Start ()
	{
		Instance = this;
		m_dicAchievements =new Dictionary<string, AchievementEntry > ();
		// Dictionary.Add throws on a duplicate key, so each store id may appear only once.
		m_dicAchievements.Add ("CgkI0pP1gtgQEAIQAQ", new AchievementEntry("amateur",20));            
		m_dicAchievements.Add ("CgkI0pP1gtgQEAIQAg", new AchievementEntry("minorLeague",40));            
		m_dicAchievements.Add ("CgkI0pP1gtgQEAIQDw", new AchievementEntry("majorLeague",60));            
		m_dicAchievements.Add ("CgkI0pP1gtgQEAIQCA", new AchievementEntry("allStar",80));            
		m_dicAchievements.Add ("CgkI0pP1gtgQEAIQCg", new AchievementEntry("mvp",100));            
		m_dicAchievements.Add ("CgkI0pP1gtgQEAIQCw", new AchievementEntry("legend",120));            
		m_dicAchievements.Add ("CgkI0pP1gtgQEAIQDg", new AchievementEntry("brain_20",30));            
		m_dicAchievements.Add ("CgkI0pP1gtgQEAIQEA", new AchievementEntry("brain_50",60));            
		m_dicAchievements.Add ("CgkI0pP1gtgQEAIQEQ", new AchievementEntry("brain_100",100));            
		m_dicAchievements.Add ("CgkI0pP1gtgQEAIQEg", new AchievementEntry("match_beginner",30));            
		m_dicAchievements.Add ("CgkI0pP1gtgQEAIQEw", new AchievementEntry("match_normal",60));            
		m_dicAchievements.Add ("CgkI0pP1gtgQEAIQFA", new AchievementEntry("match_master",100));            
		m_dicAchievements.Add ("CgkI0pP1gtgQEAIQFQ", new AchievementEntry("collection_beginner",30));            
		m_dicAchievements.Add ("CgkI0pP1gtgQEAIQFg", new AchievementEntry("collection_normal",60));            
		m_dicAchievements.Add ("CgkI0pP1gtgQEAIQFw", new AchievementEntry("collection_master",90));            
		m_dicAchievements.Add ("CgkI0pP1gtgQEAIQGA", new AchievementEntry("collection_greatMaster",120));            
		m_dicAchievements.Add ("CgkI0pP1gtgQEAIQGQ", new AchievementEntry("perfectGameover",30));            
		m_dicAchievements.Add ("CgkI0pP1gtgQEAIQGg", new AchievementEntry("cleanScreen",30));            
		m_dicAchievements.Add ("CgkI0pP1gtgQEAIQGw", new AchievementEntry("scream",30));            
		m_dicAchievements.Add ("CgkI0pP1gtgQEAIQHA", new AchievementEntry("lightGrace",30));            
		m_dicAchievements.Add ("CgkI0pP1gtgQEAIQHQ", new AchievementEntry("superPurpose",30));            
		m_cacheAchievementDatas = new Dictionary<string, CacheAchievement> ();
		// Runs after both dictionaries exist because the handlers read them; it also needs the
		// other managers' Instance fields to be set already.
		AddEvent ();
	}

	public void StartGame(){
		b_endGame = MainPanelScript.Instance.IsTutorial;
		i_turnCnt = 0;
	}
	//업적데이터를 읽어온다.
	public void LoadAchievementData(){
		// Returns without loading when config is disabled; in the editor nothing is loaded either,
		// so the cache from Start stays empty.
		if(  !GlobalConfig.ConfigEnabled )
			return;	
		if (!Application.isEditor){

			Social.LoadAchievements(iAchievements =>
			{
				// A new dictionary, not a cleared one, so entries the platform no longer returns
				// disappear; Add would throw if two table ids shared an internal key.
				m_cacheAchievementDatas = new Dictionary<string, CacheAchievement> ();
				foreach (IAchievement achievement in iAchievements)
				{
					string id = achievement.id;
					AchievementEntry cache_temp;
					if( m_dicAchievements.TryGetValue(id, out cache_temp) ){ //우리무리의 업적
						m_cacheAchievementDatas.Add(cache_temp.AchievementKey, new CacheAchievement(achievement, cache_temp.RewardGold));
					}
				}
			});
		}
	}	
	
	/// <summary>
	/// Completion path for entries whose steps reached the total and for one-shot score
	/// achievements.
	/// </summary>
	private void RewardGoldAsMission (CacheAchievement cacheInfo, bool b_reward = false){
		CallCompleteAchievement (cacheInfo);
	}
	

	private void CallCompleteAchievement(CacheAchievement cacheInfo){
		// Marked unlocked before the config and editor checks, so the entry counts as complete
		// locally even when nothing is reported, and later increments return early.
		cacheInfo.b_unlocked = true;
		if(  !GlobalConfig.ConfigEnabled )
			return;	
		// 게임센터에 업적 완료 
		if (!Application.isEditor){
			(Social.Active as PlayGamesPlatform).ReportProgress (cacheInfo.id, 100.0, (bool b_success) => {
						Debug.Log(string.Format("AchievementModule>CallCompleteAchievement b_success:{0} id:{1}",b_success,cacheInfo.id));	
			});
		}
	}

	private void CallIncreaseAchievement(CacheAchievement cacheInfo, int i_increaseCnt ){
		if(  !GlobalConfig.ConfigEnabled )
			return;	

		if (!Application.isEditor){
			// Progress as a percentage, e.g. 3 of 20 steps gives 15; it is only logged.
			float f_ratio = ((float)cacheInfo.i_stepAchievement/(float)cacheInfo.i_stepTotal)*100;
				Debug.Log("AchievementModule>CallIncreaseAchievement   i_increaseCnt :" +i_increaseCnt+"  f_ratio :"+f_ratio);	
		}
		
	}

	private void AddEvent(){
		// Handlers are registered by method-name strings, so the handler methods must keep exactly
		// these names.
		MainPanelScript.Instance.AddEventListener(GameStateEvent.EventName, gameObject, "OnChangeGameStateHandlerAtAchievement");

		UITopPanel.Instance.AddEventListener(UITopPanel.AddScoreEventName, gameObject, "OnAddScoreHandlerAtAchievement");	//스코어추가
		//사용하는 업적이벤트
		BlockManager.Instance.AddEventListener (BlockCrashEvent.EventName , gameObject, "OnBlockCrashEventAtAchievement");
		BlockManager.Instance.AddEventListener (BlockManager.ChangeProcessStateEvent, gameObject, "OnChangeBlockStateAtAchievement");
	}

	private bool IsPossibleChkAchievement(){
		// Achievement checks run only when all three conditions hold.
		return  !TutorialManager.isTutorialActive && !b_endGame && GlobalConfig.ConfigEnabled;
	}

	//게임 상태변경
	private void OnChangeGameStateHandlerAtAchievement(GameStateEvent obj){
		// Start resets the per-game state; Idle, reached after each turn, runs the two board and
		// turn checks; other states are ignored.
		switch (obj.State) {
		case GameStateEvent.GameState.Start :
			StartGame ();
			break;
		case GameStateEvent.GameState.Idle: //한턴 완료시
			if (b_endGame) //종료되었다면 체크 하지 x
				return;
			OnClearGameOverAchievementChk ();
			OnGameOverTurnCntAchievementChk ();
			break;
		}
	}

	//스코어 업데이트 핸들러 (신규업적)
	private void OnAddScoreHandlerAtAchievement(ScoreEventArgs obj){
		// Uses its own gate instead of IsPossibleChkAchievement, so the tutorial manager's flag is
		// not consulted here.
		if (b_endGame || !GlobalConfig.ConfigEnabled)
			return;
		//최고 점수 업적 체크
		int i_totalScore = UITopPanel.Instance.Score;		
		string s_key=string.Empty;

		// Picks only the highest tier reached: a score of 180000 selects majorLeague and leaves
		// lower tiers untouched by this call. Below 50000 it returns.
		if( i_totalScore >= 300000 ){
			s_key = "legend";
		}else if( i_totalScore >= 250000 ){
			s_key = "mvp";
		}
		else if( i_totalScore >= 200000 ){
			s_key = "allStar";
		}
		else if( i_totalScore >= 150000 ){
			s_key = "majorLeague";
		}
		else if( i_totalScore >= 100000 ){
			s_key = "minorLeague";
		}
		else if( i_totalScore >= 50000 ){
			s_key = "amateur";
		}else{
			return;
		}

		CacheAchievement cacheInfo = null;
		if ( m_cacheAchievementDatas.TryGetValue (s_key, out cacheInfo)) {
			// Only locked, non-incremental entries are completed here.
			if( !cacheInfo.b_incremental && !cacheInfo.b_unlocked ){	//단순 업적
				RewardGoldAsMission(cacheInfo);
			}			
		}
	}
	

	//젤리 추가핸들러(연속형 업적)
	public void OnAddJellybeanHandlerAtAchievement(int i_changeValue){
		if (!IsPossibleChkAchievement ())
			return;

		//젤리비 업적 체크
		for(int i = 0; i< JellybeanAchievementKey.Length;i++){
			CacheAchievement cacheDataTemp = null;
			if (m_cacheAchievementDatas.TryGetValue (JellybeanAchievementKey [i], out cacheDataTemp)) {
				//실제 업적을 완료했는지 체크해서 +를 시킬필요가 있다.			
				if( !cacheDataTemp.b_unlocked)
					cacheDataTemp.IncreaseAchievement(1);
			}
		}
	}	

	private void OnBlockCrashEventAtAchievement(BlockCrashEvent crashEvent){
		if (!IsPossibleChkAchievement ())
			return;

		
		List<BlockInfo[]> blockcrashList = crashEvent.CrashLines;
		
		// Brain tiers advance by the number of crashed blocks, e.g. 4 blocks gives +4 to each
		// locked tier.
		int blocklistcount = crashEvent.CrashCount;
		//브레인 업적 체크		
		if ( blocklistcount > 0 ){
			for(int i = 0; i< BrainAchievementKey.Length;i++){
				CacheAchievement cacheDataTemp = null;
				if (m_cacheAchievementDatas.TryGetValue (BrainAchievementKey [i], out cacheDataTemp)) {
					//실제 업적을 완료했는지 체크해서 +를 시킬필요가 있다.				
					if(!cacheDataTemp.b_unlocked)			
						cacheDataTemp.IncreaseAchievement(blocklistcount);
				}
			}
		}

		// 매치 업적 체크  
		if ( crashEvent.Kind != BlockCrashEvent.BlockCrashKind.Special ){
			//모든 라인체크 
			int temp_i_matchCnt  = 0;
			// Counts crashed lines of five or more blocks: lines of 5, 3 and 6 give 2, which is
			// added to each locked match tier. Special crashes are excluded.
			for( int k = 0 ; k < blockcrashList.Count ; k++  ){
				if(blockcrashList[k].Length >= 5 ){
					temp_i_matchCnt++;
				}				
			}
						
			// 5라인 이상 포팡 업적 체크
			if(temp_i_matchCnt > 0 ){		
				for(int i = 0; i< MatchAchievementKey.Length;i++){
					CacheAchievement cacheDataTemp= null;
					if (m_cacheAchievementDatas.TryGetValue (MatchAchievementKey [i], out cacheDataTemp)) {
						//실제 업적을 완료했는지 체크해서 +를 시킬필요가 있다.				
						if(!cacheDataTemp.b_unlocked)				
							cacheDataTemp.IncreaseAchievement(temp_i_matchCnt);			
					}
				}
			}			
		}
			
		//모두제거 업적체크 (한턴으로  블럭이 한나도 없는경우)
		if(BlockManager.Instance.GetCntVisibleBlock() == 0 ){
			// Checked after every crash whatever its kind; an empty board adds one cleanScreen
			// step.
			CacheAchievement cacheDataTemp = null;
			if (m_cacheAchievementDatas.TryGetValue ("cleanScreen", out cacheDataTemp)) {
				//실제 업적을 완료했는지 체크해서 +를 시킬필요가 있다.			
				if(!cacheDataTemp.b_unlocked)
					cacheDataTemp.IncreaseAchievement();
			}
		}		
	}
	
	private void OnClearGameOverAchievementChk(){
		if (!IsPossibleChkAchievement ())
			return;		
		//해피엔딩 업적 체크 
		if( BlockManager.Instance.GetCntVisibleBlock() == 25  ){
			if( MainPanelScript.Instance.State.Equals( GameStateEvent.GameState.AddBlock) )	//게임 오버직전엔 체크 스킵
				return;
			CacheAchievement cacheDataTemp = null;
			if (m_cacheAchievementDatas.TryGetValue ("perfectGameover", out cacheDataTemp)) {
				//실제 업적을 완료했는지 체크해서 +를 시킬필요가 있다.			
				if(!cacheDataTemp.b_unlocked)
					cacheDataTemp.IncreaseAchievement();
			}
		}
	}

	//stable 로서 게임종료 
	private void OnGameOverTurnCntAchievementChk(){
		if (!IsPossibleChkAchievement ())
			return;		
		//비극 업적 체크 
		if( i_turnCnt <= 10  ){
			// Evaluated at every Idle, so each turn ended within the first 10 moves adds a scream
			// step.
			CacheAchievement cacheDataTemp = null;
			if (m_cacheAchievementDatas.TryGetValue ("scream", out cacheDataTemp)) {
				//실제 업적을 완료했는지 체크해서 +를 시킬필요가 있다.			
				if(!cacheDataTemp.b_unlocked)
					cacheDataTemp.IncreaseAchievement();
			}
		}
	}
	
	/// <summary>
	/// CompleteMove counts turns whenever the game has not ended, independent of the other gate
	/// conditions; LevelUpRemoving advances lightGrace only when the full check passes.
	/// </summary>
	private void OnChangeBlockStateAtAchievement(BlockStateEvent obj){
		if(b_endGame )
			return;
		switch( obj.State ){
			case BlockManager.ProcessState.CompleteMove :
				i_turnCnt++;
				break;
			case BlockManager.ProcessState.LevelUpRemoving 	:
				if (!IsPossibleChkAchievement ())
					return;		
				//썬더볼트
				CacheAchievement cacheDataTemp = null;
				if (m_cacheAchievementDatas.TryGetValue ("lightGrace", out cacheDataTemp)) {
					//실제 업적을 완료했는지 체크해서 +를 시킬필요가 있다.			
					if(!cacheDataTemp.b_unlocked)
						cacheDataTemp.IncreaseAchievement();
				}
				break;
		}
	}

	/// <summary>
	/// Called from outside; it advances superPurpose by one step with the reward flag set.
	/// </summary>
	public void ContinueGame(){
		if (!IsPossibleChkAchievement ())
			return;		
		CacheAchievement cacheDataTemp = null;
		if (m_cacheAchievementDatas.TryGetValue ("superPurpose", out cacheDataTemp)) {
			//실제 업적을 완료했는지 체크해서 +를 시킬필요가 있다.			
			if(!cacheDataTemp.b_unlocked)
				cacheDataTemp.IncreaseAchievement(1, true);	//트리거에 해당되긴하는데 추가 골드 지급이 되지 않도록 한다.
		}
	}
	
}
