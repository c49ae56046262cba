/*
 * Shows one daily mission as a list row with text, reward amount, completion mark and progress
 * slider. DataProvider fills the row from a mission record and a per-level reward table, and
 * stores the row index and reward gold that EarnedReward later uses. LaunchPanel reloads the
 * record from the module's active list and animates the slider after a staggered delay. A reward
 * click, wired in Start, marks the row done, flies coins to the coin display and credits the gold
 * through the module.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using GARRONIX;

public class DailyMissionListItem : MonoBehaviour {
	
	public UILabel		DescriptionLabel	;
	public UILabel		ProgressLabel		;
	public UILabel		RewardAmountLabel	;
	public UILabel		RewardStatusLabel	;
	public UIButton		RewardButton		;

	public UISlider		ProgressSlider		;

	public UISprite		CoinIcon			;
	public UISprite		CompletedMark		;
	
	int		_Index			;
	int		_RewardGold		;
	
	// 데이타.
	PlayMissionModule.MissionListData		_MissionListData	;
	
	// 시작시.
	void	Start() {
		// The button is bound by the handler's name as a string, so renaming
		// OnClickRewardBtnHandler breaks the click.
		AddEvent() ;
	}
	
	// 리스트 정보를 세팅한다.
	public void	DataProvider(PlayMissionModule.MissionListData missionListData, int index, int[] indexVal) {
		
		_Index			= index ;
		// The reward table is indexed by challenge level, so the level must lie inside indexVal.
		_RewardGold		= indexVal[missionListData.i_challengeLevel] ;
		
		// 데이타 저장.
		_MissionListData			= missionListData ;
		
		DescriptionLabel.text		= missionListData.GetChallengeMsg() ;
		if(LocalizeModule.GetInstance().IsChineseSystem) {
			DescriptionLabel.trueTypeFont		= LocalizeModule.GetInstance().DefaultFont ;
			CompletedMark.spriteName			= DailyMissionModule.Instance.MissionIconName ;
		}
		
		// Min caps the shown count at the target, so 12 done of 10 shows "10 / 10".
		ProgressLabel.text		= string.Format("{0:#,0} / {1:#,0}",
			Mathf.Min(missionListData.i_challengeCnt, missionListData.i_challengeCurCnt), missionListData.i_challengeCnt) ;
		RewardAmountLabel.text		= string.Format("{0:#,0}", _RewardGold) ;
		
		RewardStatusLabel.text		= missionListData.b_earnReward == false ? "Reward" : "Get" ;
		CompletedMark.gameObject.SetActive(missionListData.b_earnReward) ;
		
		// The slider starts empty here; only LaunchPanel fills it.
		ProgressSlider.sliderValue	= 0.0f ;
		
		// 리워드 획득 가능으로 변경 추가.
		RewardButton.isEnabled		= (missionListData.b_earnReward == false && missionListData.i_challengeCurCnt >=  missionListData.i_challengeCnt) ;
		
		// On Chinese systems this replaces the English status text set above with the localized
		// value.
		if(LocalizeModule.GetInstance().IsChineseSystem) {
			RewardStatusLabel.text			= LocalizeModule.GetValue((missionListData.b_earnReward == false ? "Reward" : "Get"), "Reward") ;
			RewardStatusLabel.trueTypeFont	= LocalizeModule.GetInstance().DefaultFont ;
		}
	}
	
	// 패널을 띄운다.
	public	void	LaunchPanel(int index, bool paceEffect) {
		
		ProgressSlider.sliderValue = 0.0f ;
		
		// Cancels any slider animation still running from an earlier launch.
		StopAllCoroutines() ;
		
		if(paceEffect) {
			// The row index picks the record and also staggers the animation, so row 3 waits 0.3
			// seconds.
			_MissionListData		= DailyMissionModule.Instance.ActiveMissionList[index] ;
			RewardButton.isEnabled	= (_MissionListData.b_earnReward == false && _MissionListData.i_challengeCurCnt >=  _MissionListData.i_challengeCnt) ;
			
			ProgressLabel.text	= string.Format("{0:#,0} / {1:#,0}",
				Mathf.Min(_MissionListData.i_challengeCnt, _MissionListData.i_challengeCurCnt), _MissionListData.i_challengeCnt) ;
				
			CompletedMark.gameObject.SetActive(_MissionListData.b_achievement) ;
			CompletedMark.gameObject.SetActive(_MissionListData.b_earnReward) ;
			
			// 값 설정.
			StartCoroutine(DispSliderMotion(index * 0.1f, (float)_MissionListData.i_challengeCurCnt / (float)_MissionListData.i_challengeCnt)) ;
		}
	}

	// 리워드를 취득했다.
	public void EarnedReward() {
		
		// 텍스트 교체.
		RewardStatusLabel.text = "Get" ;
		if(LocalizeModule.GetInstance().IsChineseSystem) {
			RewardStatusLabel.text			= LocalizeModule.GetValue("Get", "Get") ;
			RewardStatusLabel.trueTypeFont	= LocalizeModule.GetInstance().DefaultFont ;
		}
		
		// 버튼 비활성화, 체크 활성화.
		CompletedMark.gameObject.SetActive(true) ;
		// The coin count is at least 10, otherwise a fifth of the reward: 200 gold flies 40 coins,
		// 30 gold flies 10.
		RewardButton.isEnabled = false ;
		
		// 파티클.
		DispCoinEffect.FlyCoin(Mathf.Max(10, (int)(_RewardGold * 0.2f)), transform, CoinIcon.transform.position,
			DailyMissionModule.Instance.CoinDisplay.GetCoinIconPos(), 2.5f, OnCompleteMoveRewardCoin) ;

		// 보상 재화를 적립한다.
		DailyMissionModule.Instance.EarnReward(_RewardGold, _Index) ;
		
		SoundCenter.GetInstance().PlaySound("Sounds/Common/DropCoinSnd") ;
	}
	
	// 슬라이더 동작.
	private	IEnumerator	DispSliderMotion(float delay, float To) {
		
		// The animation is skipped when the target already equals the slider value, so a mission
		// with no progress never animates.
		float	targetSliderValue = To ;
		float	targetDelay		  = delay ;
		
		// 값이 다를때만 체크.
		if(!targetSliderValue.Equals(ProgressSlider.sliderValue)) {
			
			yield return new WaitForSeconds(targetDelay) ;
			
			// 변수 초기화.
			float	progressTime   = 0.0f ;
			// The animation lasts 0.65 seconds, and the eased value is written once more in the
			// frame where the ratio reaches 1.
			float	dispDelayTime  = 0.65f ;
			float	progressRto    = 0.0f ;
			float	resultVal	   = 0.0f ;
			
			while(true) {
				
				progressRto = (progressTime += Time.deltaTime) / dispDelayTime ;
				resultVal	= Easing.easeOutBounce(0.0f, targetSliderValue, progressRto) ;
				
				ProgressSlider.sliderValue = resultVal ;
				
				if(progressRto >= 1.0f) {
					break ;
				}
				
				yield return null ;
			}
		}
	}
	
	// 이벤트 구성.
	private void AddEvent() {
		
		// 리워드 버튼.
		GameObjectHelper.MakeEventDelegate(this, RewardButton, "OnClickRewardBtnHandler", RewardButton.onClick) ;
	}
	
	// 리워드 버튼.
	private void OnClickRewardBtnHandler(UIWidgetContainer go) {
		
		// 리워드 수취 체크.
		EarnedReward() ;
	}

	// 화폐 도착시.
	void OnCompleteMoveRewardCoin() {
		
		// Runs when the flying coins arrive.
		DailyMissionModule.Instance.CoinDisplay.HitCoinEffect() ;
	}
}
