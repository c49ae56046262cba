/*
 * Drives a popup of collection pages. On open it scales in and borrows the shared touch background
 * texture. It then loads the collection catalogue, from the bundled XML or, when a newer version
 * is listed, from a remote XML. The catalogue is merged with a binary cache of per-page reward and
 * item state and handed to the list view. Taking items and claiming rewards update that data,
 * rewrite the cache and keep "list_item" records of new takes in a player preference that drives
 * the collection button's new marker; closing restores the texture, clears those records and
 * switches the music back.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml;
using UniLinq;
using System.Text;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;

public class CollectionPanel : MonoBehaviour
{
	
	public UILabel			titleLabel;
	public UIButton			closeButton;
	public UITexture		backgroundTexture;
	
	public CollectionList	collectionList;		// 컬렉션 리스트 뷰 
	public CoinDispObj		coinDisplay;			// 코인 정보 
	public Transform		coinEffectRoot;	
	public GarronixButtonScale coinButtonScale;

	/// <summary>
	/// Set once in SetInit: the XML copy of the catalogue and the binary cache of per-page state,
	/// both under the persistent data path.
	/// </summary>
	private string			m_localCollectionInfoPath;
	private string			m_cacheCollectionDataFilePath;
	// 최초 컬렉션창을 열때 리모트에서 컬렉션 정보를 로드한다.

	private bool 			m_isOpenPanel			= false;
	/// <summary>
	/// Guards so SetInit runs its body once, whether reached from Start or from LoadCollectionInfo.
	/// </summary>
	private bool 			m_isMadePanel			= false;
	/// <summary>
	/// True while a catalogue load is in progress; repeated LoadCollectionInfo calls return early
	/// until it is cleared.
	/// </summary>
	private bool 			m_isLoadedCollectionData	= false;
	/// <summary>
	/// Once true, reopening the panel shows the list directly instead of loading again.
	/// </summary>
	private bool 			m_loadedRemoteCollectionInfo = false;
	/// <summary>
	/// Set by GetReward so the coin-event handler skips its label update, leaving the count change
	/// to ApplyIncreaseRewardCoin after the fly effect.
	/// </summary>
	private bool			m_isRewardedCoin 		= false;

	/// <summary>
	/// Identifies one taken item by page index and item index within that page.
	/// </summary>
	public struct TakeGachaRecord
	{
		public int ListIndex;
		public int ItemIndex;
		
		public TakeGachaRecord(int ListIndex, int ItemIndex) 
		{
			this.ListIndex 	= ListIndex;
			this.ItemIndex	= ItemIndex;
		}

		/// <summary>
		/// Serialises as "list_item", for example page 2, item 5 gives "2_5"; LoadnewTakeGachaInfo
		/// splits on '_' to read it back.
		/// </summary>
		public string ToSaveTakeGachaInfo()
		{
			return string.Format("{0}_{1}", ListIndex ,ItemIndex);
		}
	}

	private int				m_originalDepth;
	private float			m_offsetX;

	private Transform		m_parentOfBGTex;
	
	private XmlDocument		m_remoteCollectionInfoDoc;
	/// <summary>
	/// One CollectionItemData per /Data/List node, in node order; other methods cast entries back
	/// to CollectionItemData by index.
	/// </summary>
	private List<CollectionItemBase>	m_collectionPageInfoList;
	
	// 텍스춰 다운로드쓰레드의 부하를 줄이기 위해서 
	private List<GameObject> m_cachedJelatinObj;
	// 보상 버튼을 누른 컬렉션 인덱스를 저장한다.
	private List<TakeGachaRecord> m_takeGachaInfoList;

	/// <summary>
	/// Invoked once by MakeCollectionListData after the list is built, then cleared.
	/// </summary>
	private Action			m_callback;
	
	public bool	IsInfoLoaded { get { return m_loadedRemoteCollectionInfo; } }

	public List<CollectionItemBase> CollectionItems { get { return m_collectionPageInfoList; } }

	public List<TakeGachaRecord> NewTakeGachaRecords { get { return m_takeGachaInfoList; } }

	/// <summary>
	/// Player preference key holding the comma-joined take records.
	/// </summary>
	private string gachaResultInfo = "CollectionTakeGachaInfo";
	
	// Use this for initialization
	void Start ()
	{
		SetInit();	
		LayoutManager.AdjustResizeUISprite(backgroundTexture);

		collectionList.gameObject.SetActive(false);		
		
		AddEvent();
	}
	
	void SetInit()
	{
		if(m_isMadePanel)
		{
			return;
		}
		m_isMadePanel 				= true;
		m_localCollectionInfoPath	= string.Format("{0}{1}{2}", Application.persistentDataPath, Path.DirectorySeparatorChar, "CollectionInfo.xml");
		m_cacheCollectionDataFilePath 		= Application.persistentDataPath + Path.DirectorySeparatorChar + "getCollectionInfo";
		m_cachedJelatinObj			= new List<GameObject>();
		
		// 다국어 처리
		if(LocalizeModule.GetInstance().IsChineseSystem)
		{
			titleLabel.text 	= LocalizeModule.GetValue("YourCollection", "YourCollection");
			titleLabel.trueTypeFont 	= LocalizeModule.GetInstance().DefaultFont;
		}
	}

	/// <summary>
	/// Repeated calls with the current state return at once, so opening twice or closing twice does
	/// nothing.
	/// </summary>
	public void LaunchPanel(bool isShow, bool isEffect = true, float offsetX = 0.0f)
	{
		if (m_isOpenPanel.Equals(isShow))
		{
			return;
		}
		
		m_isOpenPanel = isShow;
		
		UITexture bgTex = IntroScript.Instance.TouchPanelTexture;
		
		if (m_isOpenPanel)
		{
			// Stored negated; ShowList clamps it into the list's scroll range.
			m_offsetX		= -offsetX;
			m_isRewardedCoin= false;
			
			gameObject.SetActive(true);
			coinDisplay.UpdateCoinInfo(GlobalConfig.GetInstance().CoinCount, false, 0.3f);

			if (isEffect)
			{
				transform.localScale = Vector3.zero;
				// The list is shown only after the scale-in completes; without the effect the
				// completion handler runs at once.
				LeanTween.scale(gameObject, Vector3.one, 0.4f).setEase(LeanTweenType.easeOutBack).setOnComplete(OnCompleteLaunchHandlerAtCollectionPanel);
			}
			else
			{
				transform.localScale = Vector3.one;
				OnCompleteLaunchHandlerAtCollectionPanel();
			}

			// The background's original parent and depth are captured only on the first open, so
			// later opens cannot overwrite them with this panel's values.
			if (m_parentOfBGTex == null)
			{
				m_parentOfBGTex	= bgTex.transform.parent;
				m_originalDepth	= bgTex.depth;
			}
		
			Vector3 bgScale = bgTex.transform.localScale;

			// 부모를 넘기는건데 bgTex.transform.parent = transform; 이렇게 하면 안됨 
			// 엔진에서 UITexture에 ParentHasChanged()이벤트 호출이 일어나지 않아서 add 리스트에 등록되지 않음 
			// 씬에 처음부터 붙어 있어서 찾아온 경우라 그런거 같음 
			
			bgTex.transform.parent = transform; 
			// Places the borrowed texture one depth above this panel's own "BG" texture.
			bgTex.depth = transform.Find("BG").GetComponent<UITexture>().depth + 1;
			// Re-applies the scale read before reparenting.
			bgTex.transform.localScale = bgScale;
			
			WidgetFactory.MarkParentAsChanged(bgTex.gameObject);
			IntroScript.Instance.LogScreenAtAnalytics(AnalyticsScreen.COLLECTIONPAGE);
			// Pushes the close delegate so the popup manager can close this panel; the close
			// button pops the same delegate.
			PopupListManager.GetInstance().PushList(ClosePopupPanelFromPopupListManager);

			SoundCenter.GetInstance().BGPlaySound("Sounds/Common/GachaBGSnd", true, null, true, true);
		}
		else
		{
			// Stopping coroutines and deactivating the list before hiding halts any loading still
			// running for the list.
			StopAllCoroutines();
			// 창을 닫을때 로드 하는 쓰레드가 있다면 중단시켜야한다.
			collectionList.Active(false);
			collectionList.gameObject.SetActive(false);
			gameObject.SetActive(false);
			bgTex.transform.parent = m_parentOfBGTex;
			bgTex.depth = m_originalDepth;
			
			// 창을 닫을때만 갱신시켜준다 
			if (m_takeGachaInfoList == null)
			{
				LoadnewTakeGachaInfo();
			}
			m_takeGachaInfoList.Clear();

			// 보상 버튼을 누른 정보 갱신시키기 
			SaveNewTakeGachaInfo();
			
			SoundCenter.GetInstance().BGPlaySound("Sounds/Common/TitleBGSnd", true, null, true, true);
		}
		
		IntroScript.Instance.PauseAni(m_isOpenPanel, true);
	}
	
	/// <summary>
	/// The catalogue is taken from the bundled text asset when its version is not older than the
	/// one in the update info. Otherwise a remote download is set up, and list building is deferred
	/// to OnCompleteCollectionRemoteInfoHandler.
	/// </summary>
	public void LoadCollectionInfo(Action callback)
	{
		if(m_isLoadedCollectionData)
		{
			return;
		}
		m_callback = callback;
		if(!m_isMadePanel)
		{
			SetInit();
		}
		m_isLoadedCollectionData 	= true;	

		bool isRequiredUpdate 	= false;
		
		try
		{
			// The required version comes from the "ver" attribute of /Data/Collection in the
			// update info XML.
			string	strOfMainInfoVer = UpdateModule.updateInfoXml.SelectSingleNode( "/Data/Collection" ).Attributes["ver"].Value;;

			// 1. Startup에서 다운로드 받은 것이 있다면 다운로드 
			string fileName			= Path.GetFileName(m_localCollectionInfoPath);
			// Strips the extension, so "CollectionInfo.xml" becomes "CollectionInfo" for the
			// resource and remote names.
			string noExtensionName	= fileName.Substring(0, fileName.LastIndexOf('.'));
			
			var	textAsset = Resources.Load("Data/" + noExtensionName) as TextAsset;
			
			// 로컬에 xml 파일이 없을 경우 강제로 리모트를 호출 
			if(textAsset != null)
			{
				string xmlText = textAsset.text;
				m_remoteCollectionInfoDoc = new XmlDocument();
				m_remoteCollectionInfoDoc.LoadXml(xmlText);
				string	strOfRemoteInfoVer = m_remoteCollectionInfoDoc.SelectSingleNode("/Data").Attributes["ver"].Value;			
				// Compares the bundled "/Data" version with the required one; when no update is
				// needed the bundled text is also written to the local path.
				isRequiredUpdate	= StringUtil.IsNeedUpdate(strOfRemoteInfoVer, strOfMainInfoVer);

				if(!isRequiredUpdate)
				{
					GARRONIX.FileHelper.WriteFileContent(m_localCollectionInfoPath, xmlText);
				}
			}
			else
			{
				isRequiredUpdate = true;
			}		
			// 2. 리모트에서 로드한다.
			if(isRequiredUpdate)
			{
				// http://localhost/QuaviZo/data/collection/CollectionInfo_v.xml
				string filePath 	= string.Format("{0}{1}{2}_{3}.xml"
					,GlobalConfig.ServerBaseUrl, "/QuaviZo/data/collection/", noExtensionName, strOfMainInfoVer);
				
				// The completion handler parses the downloaded text and builds the list.
				DownloadThreadInfo downInfo = DownloadThreadInfo.
					MakeDownloadThreadInfo("loading collection info !", filePath, OnCompleteCollectionRemoteInfoHandler);
			}
			// 3. 이전 데이터랑 통합한다.
			else
			{			
				// The bundled document is used as is, and the list is built synchronously.
				m_loadedRemoteCollectionInfo = true;
				MakeCollectionListData();
			}
		}
		catch(Exception ex)
		{
			MessageBox.GetInstance().ShowMessage("CollectionPanel>LoadCollectionInfo Exception :" + ex.Message);
		}
	}

	void MakeCollectionListData()
	{
		// Cleared here so the catalogue can be reloaded once a load has finished; a failed
		// download clears it in the download handler instead.
		m_isLoadedCollectionData 				= false;
		// Cache entries are matched to catalogue pages by position, not by a stored key.
		List<CacheCollectionInfo> cacheCollectionInfoList 	= GetCacheCollectionInfo();
		XmlNodeList nodeList	= m_remoteCollectionInfoDoc.SelectNodes("/Data/List");
		m_collectionPageInfoList	= new List<CollectionItemBase>();
		XmlNodeList collectionSDataList = LocalizeModule.GetInstance().LocalizeDocument.SelectNodes("/Data/Collection/List");
		
		for(int index = 0; index < nodeList.Count; index++)
		{
			// Pages beyond the cache get null; for example 3 cached entries and 5 nodes leave
			// pages 3 and 4 without cached state.
			CacheCollectionInfo cacheCollectionInfo = cacheCollectionInfoList.Count - 1 >= index ? cacheCollectionInfoList[index] : null;
			// Uses the localized name at the same position when the localize document has one,
			// otherwise the remote node's inner text.
			string imageName 			= collectionSDataList == null || collectionSDataList[index] == null ? nodeList[index].InnerText : collectionSDataList[index].InnerText;
			XmlAttributeCollection attr	= nodeList[index].Attributes;
			// rewardCoin and collectLen attributes must be present and numeric; a missing one
			// throws here.
			m_collectionPageInfoList.Add(new CollectionItemData(index, "name" + index, Convert.ToInt32(attr["rewardCoin"].Value)
			                                         ,Convert.ToInt32(attr["collectLen"].Value), cacheCollectionInfo, imageName));
		}

		if(m_callback != null)
		{
			m_callback();
			m_callback	= null;
		}
	}

	/// <summary>
	/// Returns an empty list when the cache file does not exist or cannot be read; a read failure
	/// also shows a message box.
	/// </summary>
	private List<CacheCollectionInfo> GetCacheCollectionInfo()
	{
		List<CacheCollectionInfo> cacheCollectionInfoList	= new List<CacheCollectionInfo>();

		try 
		{
			if(!File.Exists(m_cacheCollectionDataFilePath))
			{
				return cacheCollectionInfoList;
			}
			using (Stream openFileStream = new FileStream(m_cacheCollectionDataFilePath, FileMode.Open))
			{
				var bf = new BinaryFormatter();
				cacheCollectionInfoList = (List<CacheCollectionInfo>)bf.Deserialize(openFileStream);
			}
		}
		catch(Exception ex)
		{
			MessageBox.GetInstance().ShowMessage(string.Format("CollectionPanel>GetCacheCollectionInfo Exception :{0} sf :{1}", ex.Message, ex.StackTrace));
		}
		
		return cacheCollectionInfoList;
	}

	/// <summary>
	/// Rewrites the whole cache file from the current pages, one entry per page index, in the same
	/// order MakeCollectionListData reads it back.
	/// </summary>
	public void SaveCacheCollectionInf()
	{
		List<CacheCollectionInfo> saveCollectionInfoList = new List<CacheCollectionInfo>();
		
		for(int index = 0; index < m_collectionPageInfoList.Count; index++)
		{
			CollectionItemData pageInfo = (CollectionItemData)m_collectionPageInfoList[index];
			
			saveCollectionInfoList.Add(new CacheCollectionInfo(index, pageInfo.IsRewarded, pageInfo.JelatinTaken));
		}
		
		try
		{
	        using (Stream openFileStream = new FileStream(m_cacheCollectionDataFilePath, FileMode.Create))
	        {
				var bf = new BinaryFormatter();
				bf.Serialize(openFileStream, saveCollectionInfoList);
			}
		}
		catch (Exception ex)
		{
			MessageBox.GetInstance().ShowMessage(string.Format("CollectionPanel>SaveCacheCollectionInf Exception :{0} sf :{1}", ex.Message, ex.StackTrace));
		}
	}

	/// <summary>
	/// Parses the stored "a_b,c_d" text; an empty stored value splits into one empty element, which
	/// is skipped.
	/// </summary>
	private void LoadnewTakeGachaInfo()
	{
		string tempNewInfoText = GlobalConfig.GetInstance().GetPlayerPrefs(gachaResultInfo, string.Empty);
		string[] tempNewInfoArray = tempNewInfoText.Split(',');
		
		m_takeGachaInfoList = new List<TakeGachaRecord>();
		try
		{
			for (int i = 0, length = tempNewInfoArray.Length; i < length; i++)
			{
				if (string.IsNullOrEmpty(tempNewInfoArray[i]))
				{
					continue;
				}
				
				string[] tempInfo = tempNewInfoArray[i].Split('_');
				// A malformed record throws; it is caught and logged, and records parsed before it
				// stay in the list.
				m_takeGachaInfoList.Add(new TakeGachaRecord(Convert.ToInt32(tempInfo[0]), Convert.ToInt32(tempInfo[1])));
			}
			
			if (m_takeGachaInfoList.Count > 0)
			{
				IntroScript.Instance.UpdateCollectionBtnNewState(true);
			}
		}
		catch (Exception ex)
		{
			Debug.Log(string.Format("CollectionPanel>LoadnewTakeGachaInfo parse takeGachaInfo Exception:{0}", ex.Message));
		}
	}
	
	private void SaveNewTakeGachaInfo()
	{
		// Joins every record, for example "1_3,2_0"; an empty list stores an empty string.
		GlobalConfig.GetInstance().SetPlayerPrefs(gachaResultInfo
			, string.Join(",", m_takeGachaInfoList.Select(x => x.ToSaveTakeGachaInfo()).ToArray(), 0, m_takeGachaInfoList.Count));

		IntroScript.Instance.UpdateCollectionBtnNewState(m_takeGachaInfoList.Count > 0);
	}

	void ShowList()
	{
		// 스크롤 초기화
		if(!collectionList.IsInitialized)
		{
			collectionList.Init("collectionList");
		}
		else
		{
			collectionList.Active(true);
		}
		if (m_takeGachaInfoList == null)
		{
			LoadnewTakeGachaInfo();
		}

		// Clamps the offset between the list's minimum cue point and zero, for example with
		// MinCuePoint -4 an offset of -6 becomes -4 and 2 becomes 0; the line value is one unit
		// past it.
		m_offsetX = Mathf.Max(collectionList.MinCuePoint, Mathf.Min(0.0f, m_offsetX));
		float line = m_offsetX + 1.0f;

		collectionList.DataProvider(m_collectionPageInfoList, m_offsetX, line);
		
		// Reset so a later ShowList without a new LaunchPanel starts from zero.
		m_offsetX = 0.0f;
	}
	
	// 젤레틴 아이템 획득을 기록 시킨다 
	public void TakeGacha(int indexOfCollection, int indexOfJellyItem)
	{
		CollectionItemData pageInfo = (CollectionItemData)m_collectionPageInfoList[indexOfCollection];
		
		// Only an item taken for the first time becomes a new record, so retaking one does not add
		// duplicates.
		if (!pageInfo.JelatinTaken[indexOfJellyItem])
		{
			if (m_takeGachaInfoList == null)
			{
				LoadnewTakeGachaInfo();
			}
			m_takeGachaInfoList.Add(new TakeGachaRecord(indexOfCollection, indexOfJellyItem));
			SaveNewTakeGachaInfo();
		}

		pageInfo.TakeJelatin(indexOfJellyItem);

		AchievementModule.Instance.OnAddJellybeanHandlerAtAchievement(1);
		
		// Every take rewrites the binary cache, so item state survives a restart.
		SaveCacheCollectionInf();

		SoundCenter.GetInstance().PlaySound("Sounds/Common/GetJellyBeanSnd");
		SoundCenter.GetInstance().PlaySound("Sounds/Common/GetJellyBeanFromHuman");
	}

	// 보상버튼을 누른 경우
	public void GetReward(int collectionIndex, CollectionListItem listItem)
	{
		m_isRewardedCoin 	= true;
		
		CollectionItemData pageInfo = (CollectionItemData)m_collectionPageInfoList[collectionIndex];
		pageInfo.IsRewarded = true;
		
		listItem.UpdateRewardBtnState();

		// The coin is credited at once; only the label update waits for the fly effect.
		GlobalConfig.GetInstance().RewardCoin(pageInfo.CoinAmount, false);
		SaveCacheCollectionInf();

		PlayRewardCoinEffect(listItem);
	}

	private void PlayRewardCoinEffect(CollectionListItem listItem)
	{
		Vector3 flyEffectStartPos 	= listItem.GetRewardBtnCoinPos();
		Vector3 flyEffectTargetPos	= coinDisplay.GetCoinIconPos();

		// Flies 15 coins over 1.8 seconds from the reward button to the coin icon, then calls
		// ApplyIncreaseRewardCoin.
		DispCoinEffect.FlyCoin(15, coinEffectRoot, flyEffectStartPos, flyEffectTargetPos, 1.8f, ApplyIncreaseRewardCoin);
		
		SoundCenter.GetInstance().PlaySound("Sounds/Common/DropCoinSnd");
	}
	
	public void ApplyIncreaseRewardCoin()
	{
		// Only the first call after a reward refreshes the label, because the flag is cleared
		// here.
		if(m_isRewardedCoin)
		{
			m_isRewardedCoin	= false;
			
			coinDisplay.UpdateCoinInfo(GlobalConfig.GetInstance().CoinCount, true, 0.3f);
		}
		
		coinButtonScale.OnHoverForce(true, 1.0f, 0.0f, 0.4f, 0.4f);
	}
	
	/*----------------------------------------------------------------------------------------
		Event Handler
	 ----------------------------------------------------------------------------------------*/
	// 버튼 클릭 이벤트 등록 AddButtonEventDelegate
	void AddEvent()
	{
		// Both buttons route to OnClickHandlerAtCollection, which checks which one sent the click.
		GameObjectHelper.MakeEventDelegate(this, closeButton, "OnClickHandlerAtCollection" ,closeButton.onClick);
		GameObjectHelper.MakeEventDelegate(this, coinDisplay.button, "OnClickHandlerAtCollection", coinDisplay.button.onClick);

		GlobalConfig.GetInstance().AddEventListener(GlobalConfig.RewardCoinEventName, gameObject, "OnCompleteBuyCoinHandlerAtCollectionPanel");				
		// Rolling events from the list arrive in OnListRollingCompleteHandler.
		collectionList.AddEventListener(CuePointChangedEvent.ROLLING_LIST_COMPLETE, gameObject, "OnListRollingCompleteHandler");
	}
	
	bool ClosePopupPanelFromPopupListManager(bool isForce)
	{
		LaunchPanel(false);		
		
		return true;
	}

	// Launch 하고 
	void OnCompleteLaunchHandlerAtCollectionPanel()
	{
		if(m_isOpenPanel)
		{
			if(!m_loadedRemoteCollectionInfo)
			{
				// ShowList is passed as the load callback, so the list is shown once the data is
				// built, even when that happens after a download.
				LoadCollectionInfo(ShowList);
			}
			else
			{
				ShowList();
			}
		}
	}

	void OnClickHandlerAtCollection(UIWidgetContainer target)
	{
		if(target == closeButton)
		{
			PopupListManager.GetInstance().PopList(ClosePopupPanelFromPopupListManager);
		}
		else if(coinDisplay.button)
		{	
			MainPanelScript.Instance.GoldShop.LaunchPanel(true);
		}
		
		SoundCenter.GetInstance().PlaySound("Sounds/Common/NormalClickSnd");
	}

	// 리모트를 호출 
	void OnCompleteCollectionRemoteInfoHandler(DownloadThreadInfo downInfo)
	{
		if(downInfo.isSuccess)
		{
			string remoteInfoText = Encoding.UTF8.GetString(downInfo.data);
			GARRONIX.FileHelper.WriteFileContent(m_localCollectionInfoPath, remoteInfoText);
						
			m_remoteCollectionInfoDoc = new XmlDocument();
			// Clearing the resolver stops the parser from fetching external DTDs or entities named
			// in the downloaded text.
			m_remoteCollectionInfoDoc.XmlResolver = null;
			m_remoteCollectionInfoDoc.LoadXml(remoteInfoText);			
			m_loadedRemoteCollectionInfo = true;
			
			MakeCollectionListData();
		}
		else
		{
			// Clearing the in-progress flag lets a later open try the load again.
			m_isLoadedCollectionData = false;
			MessageBox.GetInstance().ShowMessage("CollectionPanel>OnCompleteCollectionRemoteInfoHandler loading fail ! :" + downInfo.errorMessage);
		}
	}

	// 컬렉션 페이지 리스트 롤링이 끝나면 이 이벤트 핸들러를 호출 시킨다. 
	void OnListRollingCompleteHandler(CuePointChangedEvent evt)
	{
		// Only the move-end event runs the animation, and it plays for every item in the list, not
		// just the selected one.
		if(evt.m_type.Equals(CuePointChangedEvent.ROLLING_MOVE_END))
		{
			// 실제 선택되어진 아이템과는 상관없이 리스트에 있는 젤레틴 효과는 실행시키자 
			
			for(int index = 0; index < collectionList.ItemArray.Length; index++)
			{
				((CollectionListItem)collectionList.ItemArray[index]).PlayJelatinAni();
			}
		}
	}
	
	void OnCompleteBuyCoinHandlerAtCollectionPanel(GameEvent infoList)
	{
		// Skipped while a reward fly effect is pending, so the label does not jump ahead of the
		// animation.
		if(!m_isRewardedCoin)
		{
			coinDisplay.UpdateCoinInfo(GlobalConfig.GetInstance().CoinCount, true, 0.3f);
		}
	}	
}
