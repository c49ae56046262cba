/*
 * Drives one row of a collection list: each row shows a numbered entry, a coin reward, a set of
 * jelly slots and a reward button. LoadImg and UpdateCollectionOneList both read a
 * CollectionItemData, push its taken flags into each CollectionJelatinObj, and then refresh the
 * button. LoadImg reads CollectionDataHolder.panelDataList, while the OnList methods read
 * IntroScript.Instance.CollectionView.CollectionItems. CollectionItemData starts from a
 * CacheCollectionInfo when one is given, and from an all-false array otherwise.
 */
using System.Collections.Generic;
using System.Net.Json;
using System.Linq;
using UnityEngine;
using System;

public class CollectionListItem : ViewListItem
{
	public UILabel IndexLabel;//風味编号文本组件
	public UILabel ContentLabel;//风味名文本组件(已经领取)
	public UILabel CoinCountLabel;
	public UILabel RewardLabel;
	public UIButton RewardButton;//按钮精灵
	public UILabel CompleteLabel;//完成文本
	public GameObject RewardReadyObject;//完成图片
	public CollectionJelatinObj[] JelatinItems;
	
	/// <summary>
	/// Hides the ready marker and initialises every jelly slot before the reward button handler is
	/// attached; on a Chinese system the labels switch to the localized default font.
	/// </summary>
	protected override void Init()
	{
		base.Init();
		RewardReadyObject.SetActive( false );
		for (int i=0; i<JelatinItems.Length; i++)
		{
			JelatinItems[i].Init();
		}
		if( LocalizeModule.GetInstance().IsChineseSystem )
		{
			this.CompleteLabel.text = LocalizeModule.GetValue( "Complete" , "Complete" ); // 完成
			Font colFon = LocalizeModule.GetInstance().DefaultFont;
			this.RewardLabel.trueTypeFont = colFon;
			this.ContentLabel.trueTypeFont = colFon;
			this.CompleteLabel.trueTypeFont = colFon;
		}
		AddEvent();
	}

	/// <summary>
	/// Ignores L and H and takes the row size from the BoxCollider's world bounds, converted into
	/// this row's local scale.
	/// </summary>
	protected override void GetListWH (float L, float H)
	{
		BoxCollider boxC = this.GetComponent<BoxCollider>();
		Vector3 tempSkjArea = this.transform.InverseTransformVector( boxC.bounds.size );
		this.listW = tempSkjArea.x;
		this.listH = tempSkjArea.y;
	}

	public override bool LoadImg (int listIndex, bool needRefresh = false)
	{
		// When the base load declines, the row is left untouched and false is passed on.
		if( ! base.LoadImg( listIndex, needRefresh ) ) return false;

		CollectionItemData collectionData = (CollectionItemData)CollectionDataHolder.panelDataList[index];
		IndexLabel.text = string.Format( "{0}" , listIndex + 1 );
		ContentLabel.text = collectionData.ContentText.Trim();
		CoinCountLabel.text = string.Format( "{0:#,0}" , collectionData.CoinAmount );

		bool[] needGet = collectionData.JelatinTaken;
		List<CollectionPanel.TakeGachaRecord> helpList = IntroScript.Instance.CollectionView.NewTakeGachaRecords;
		for (int i=0; i<JelatinItems.Length; i++)
		{
			bool isLoad = needGet[i];
			// Only taken slots can be marked as helper, and only when CollectionView has a recent
			// take record for this row and this slot.
			bool isHelper = isLoad && ( helpList.FindIndex( q=>{ return q.ListIndex == this.index && q.ItemIndex == i; } ) != -1 );
			JelatinItems[i].LoadImg( index, i, isLoad, isHelper );
		}
		UpdateRewardBtnState();
		return true;
	}


	protected override void UnLoadImg()
	{
		base.UnLoadImg();

		for( int i = 0 ; i < JelatinItems.Length ; ++ i )
		{
			JelatinItems[i].StopJelatinAni();
		}
	}


	public void UpdateRewardBtnState()
	{
		CollectionItemData collectionData = (CollectionItemData)CollectionDataHolder.panelDataList[index];
		// Counts taken slots; for example, flags true,true,false,true,true give 4, which shows the
		// ready marker and enables the button unless IsRewarded is set.
		int curGet = collectionData.JelatinTaken.Sum( q => { return q ? 1 : 0; } );
		bool isShowBtn = !collectionData.IsRewarded && curGet >= 4;
		RewardReadyObject.SetActive( curGet >= 4 );
		RewardButton.normalSprite = "btn_rewardDeactive";
		// The key and fallback text are "Get" once rewarded and "Reward" before that.
		string orderLang = collectionData.IsRewarded ? "Get" : "Reward";
		RewardLabel.text = LocalizeModule.GetValue( orderLang, orderLang );

		RewardButton.isEnabled = isShowBtn;
		// The coin amount is dimmed to 0.4 alpha whenever the button is disabled.
		CoinCountLabel.alpha = isShowBtn ? 1f : 0.4f;
	}
	
	public void PlayJelatinAni()
	{
		// Inactive rows skip the animation.
		if( ! this.gameObject.activeSelf ) return;
		for( int i = 0 ; i < JelatinItems.Length ; ++ i )
		{
			JelatinItems[i].PlayJelatinAni( index, i, isLeftGet );
		}
	}

	public void GetJelatin( int listIndex, int gelatinIndex )
	{
		// The daily mission is credited only when this slot was not already unlocked, so it must
		// be checked before the slot's own GetJelatin runs.
		if( ! JelatinItems[gelatinIndex].IsUnlocked )
		{
			DailyMissionModule.Instance.EarnNewJellyBean();
		}
		JelatinItems[gelatinIndex].GetJelatin( listIndex, gelatinIndex );
		UpdateCollectionOneList( listIndex );
		UpdateRewardBtnStateOnList( listIndex );
	}
	
	private void AddEvent()
	{
		GameObjectHelper.MakeEventDelegate( this, RewardButton, "OnClickRewardBtnHandler" , RewardButton.onClick );
	}
	
	public void UpdateCollectionOneList( int listIndex )
	{
		// Unlike LoadImg, reads the entry from CollectionView.CollectionItems by the given list
		// position.
		CollectionItemData collectionData = (CollectionItemData)IntroScript.Instance.CollectionView.CollectionItems[listIndex];
		
		// 更新item数据
		this.index = listIndex;
		IndexLabel.text = string.Format( "{0}" , listIndex + 1 );
		ContentLabel.text = collectionData.ContentText.Trim();
		CoinCountLabel.text = string.Format( "{0:#,0}" , collectionData.CoinAmount );
		ContentLabel.gameObject.SetActive( false );

		
		bool[] needGet = collectionData.JelatinTaken;
		List<CollectionPanel.TakeGachaRecord> helpList = IntroScript.Instance.CollectionView.NewTakeGachaRecords;
		for (int i=0; i<JelatinItems.Length; i++)
		{
			bool isLoad = needGet[i];
			bool isHelper = isLoad && ( helpList != null && helpList.FindIndex( q=>{ return q.ListIndex == this.index && q.ItemIndex == i; } ) != -1 );
			JelatinItems[i].LoadImg( listIndex, i, needGet[i], isHelper );
		}
		UpdateRewardBtnStateOnList( collectionData );
		// The ready marker is cleared here even when four or more slots are taken.
		RewardReadyObject.SetActive( false );
	}


	public void UpdateRewardBtnStateOnList( int listIndex )
	{
		CollectionItemData collectionData = (CollectionItemData)IntroScript.Instance.CollectionView.CollectionItems[listIndex];
		UpdateRewardBtnStateOnList( collectionData );
	}


	/// <summary>
	/// Uses the same button rule as UpdateRewardBtnState but leaves RewardReadyObject alone.
	/// </summary>
	private void UpdateRewardBtnStateOnList( CollectionItemData collectionData )
	{

		// 更新按钮
		bool isShowBtn = !collectionData.IsRewarded && collectionData.JelatinTaken.Sum( q => { return q ? 1 : 0; } ) >= 4;
		RewardButton.normalSprite = "btn_rewardDeactive";
		string orderLang = collectionData.IsRewarded ? "Get" : "Reward";
		RewardLabel.text = LocalizeModule.GetValue( orderLang, orderLang );
		
		RewardButton.isEnabled = isShowBtn;
		CoinCountLabel.alpha = isShowBtn ? 1f : 0.4f;
	}
	
	public Vector3 GetJelatinRelativePos( int gelatinIndex )
	{
		// Gives the slot texture's position in this row's local space.
		return this.transform.InverseTransformPoint( JelatinItems[gelatinIndex].JelatinTexture.transform.position );
	}
	
	public Vector3 GetRewardBtnCoinPos()
	{
		// Offsets the button's local position by 95 left and 100 back, then converts the result to
		// world space through this row's transform.
		return this.transform.TransformPoint( RewardButton.transform.localPosition + Vector3.left * 95 + Vector3.back * 100 );
	}

	
	void OnClickRewardBtnHandler(UIWidgetContainer w)
	{
		// Passes this row's current index and the row itself to CollectionView.
		IntroScript.Instance.CollectionView.GetReward( index,this ); // 领取奖励
		SoundCenter.GetInstance().PlaySound("Sounds/Common/NormalClickSnd"); // 声效
	}
}

public class CollectionItemData : ViewListItemData
{
	public bool IsRewarded;//是否已经领取奖励
	public int CoinAmount;//奖励数
	public int JelatinCount;//风味数量
	public bool[] JelatinTaken;//每个果冻是否得到
	public string ContentText;
	
	public CollectionItemData( int _index, string _content, int _reward, int _jelatinNum, CacheCollectionInfo _cacheData, string _url ) : base( _index, _url )
	{
		this.ContentText = _content;
		this.CoinAmount = _reward;
		this.JelatinCount = _jelatinNum;
		// Without a cache every slot starts untaken; with one, the cached array is used directly,
		// so TakeJelatin also changes the cache's a_getJelatin.
		if( _cacheData == null )
		{
			this.JelatinTaken = new bool[ _jelatinNum ];
			IsRewarded = false;
		}
		else
		{
			this.JelatinTaken = _cacheData.a_getJelatin;
			this.IsRewarded = _cacheData.b_getReward;
		}
	}
	
	// 获得果冻
	public void TakeJelatin( int i )
	{
		JelatinTaken[i] = true;
	}
}

[System.Serializable]
public class CacheCollectionInfo
{
	public bool b_getReward;
	public int i_index;
	public bool[] a_getJelatin;
	
	public CacheCollectionInfo( int i , bool forReward , bool[] forJelatin )
	{
		this.i_index = i;
		this.b_getReward = forReward;
		this.a_getJelatin = forJelatin;
	}
}
