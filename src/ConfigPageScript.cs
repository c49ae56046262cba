/*
 * Drives a settings page that slides in and out with a TweenTransform. LaunchPage shows or hides
 * the page: on first show it runs the one-time SetInit, then snapshots the three tile popups and
 * wires handlers through AddEvent. Hiding plays the tween back, and
 * OnCompletePageTransitionHandler unwires the handlers and deactivates the object once the tween
 * ends. Changes to the tile popups only enable or disable the confirm button against that
 * snapshot, while the two toggles write to PlayerSettings at once. Update closes the page on
 * Escape and raycasts held mouse presses onto four buttons that move score and jewels in steps of
 * 3.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ConfigPageScript : EventDispatcher {
	/// <summary>
	/// Name of the GameEvent dispatched on every real show or hide change; being static, it is
	/// shared by all instances.
	/// </summary>
	public static string PageEventName;
	public Camera MainCamera;

	public GameObject TileSizeRoot;				//Tile Size Data 
	public GameObject TileSizePanel;
	public GameObject TileTypeRoot;				//Tile Type Data ::blockCode
	public GameObject TileTypePanel;
	public GameObject TileMatchRoot;				//Tile Match Data :: matchCode
	public GameObject TileMatchPanel;
	
	public UIToggle OptionToggle;
	public UIToggle UseItemToggle;										//UseItem
	public UIToggle UseTiltToggle;										//UseTilt

	public UIButton ScoreUpButton;						//Change Score Add
	public UIButton ScoreDownButton;					//Chaneg Score Minus
	public UIButton JewelUpButton;
	public UIButton JewelDownButton;

	public GameObject BottomLeftObject;
	public GameObject ConfirmButtonObject;

	public UIButton CloseButton;

	public Transform AnchorTransform;
	public Transform SecondAnchorTransform;

	/// <summary>
	/// Switched at the start of LaunchPage, before the tween has finished, so it reflects the
	/// requested state rather than the visible one.
	/// </summary>
	private bool b_showPanel = false;
	/// <summary>
	/// Set only at the end of SetInit, after a frame end; it stops SetInit from running twice and
	/// gates the click sound in the change handlers.
	/// </summary>
	private bool b_setInit = false;

	/// <summary>
	/// Physics layer mask holding only the bit of "DebugButtonLayer"; if that layer were number 8
	/// the mask would be 1 &lt;&lt; 8 = 256.
	/// </summary>
	private int m_uBtnLayerValue;
	private UIPopupList m_popTileSizeList;
	private UIPopupList m_popBlockTypeList;
	private UIPopupList m_popMatchTypeList;

	private EventDelegate m_onTileSizeDataEvt;
	private EventDelegate m_onTileSizeBtnEvt;
	private EventDelegate m_onTileTypeDataEvt;
	private EventDelegate m_onTileTypeBtnEvt;
	private EventDelegate m_onMatchTypeDataEvt;
	private EventDelegate m_onMatchTypeBtnEvt;

	private EventDelegate m_onOptionEvt;
	private EventDelegate m_onUseItemEvt;
	private EventDelegate m_onUseTiltEvt;

	private EventDelegate m_onClickBottomBtnEvt;
	private EventDelegate m_onClickConfirmBtnEvt;

	private EventDelegate m_onCompleteTransitionEvt;

	/// <summary>
	/// Popup values captured on each show, in the order tile size, block type, match count;
	/// ChkChangeTileProp compares against them.
	/// </summary>
	private string[] m_s_prevTileProp;


	private TweenTransform m_tweenTrans;

	public bool IsShowing { 
		get { return b_showPanel; }
	}
	
	//Set Init	
	IEnumerator SetInit() {                
		DebugLogUI.GetInstnace().AddLogMsg("ConfigPageScript>SetInit ______");

		m_uBtnLayerValue = 1 << LayerMask.NameToLayer("DebugButtonLayer");
		//for UI event....
		m_onTileSizeDataEvt = MakeEventDelegate("OnChangePropDataHandler", TileSizeRoot, typeof(GameObject));
		m_onTileSizeBtnEvt  = MakeEventDelegate("OnClickBtnHandler", TileSizeRoot, typeof(GameObject));
		m_popTileSizeList = TileSizeRoot.GetComponent<UIPopupList>();
		SetPopupListData(m_popTileSizeList, "tileSize");

		m_onTileTypeDataEvt = MakeEventDelegate("OnChangePropDataHandler", TileTypeRoot, typeof(GameObject));
		m_onTileTypeBtnEvt  = MakeEventDelegate("OnClickBtnHandler", TileTypeRoot, typeof(GameObject));
		m_popBlockTypeList = TileTypeRoot.GetComponent<UIPopupList>();
		SetPopupListData(m_popBlockTypeList, "tileType");

		m_onMatchTypeDataEvt = MakeEventDelegate("OnChangePropDataHandler", TileMatchRoot, typeof(GameObject));
		m_onMatchTypeBtnEvt  = MakeEventDelegate("OnClickBtnHandler", TileMatchRoot, typeof(GameObject));
		m_popMatchTypeList = TileMatchRoot.GetComponent<UIPopupList>();
		SetPopupListData(m_popMatchTypeList, "tileMatch");

		m_onUseItemEvt = new EventDelegate(OnChangeUseItemPropHandler);
		// Toggle start states are copied from PlayerSettings before AddEvent attaches their
		// handlers.
		UseItemToggle.PGKFCILHKEF = PlayerSettings.GetInstance().UseLockItem;
		
		m_onUseTiltEvt = new EventDelegate(OnChangeUseTiltPropHandler);
		UseTiltToggle.PGKFCILHKEF = PlayerSettings.GetInstance().UseDragSelection;

		m_onClickBottomBtnEvt = MakeEventDelegate("OnClickBottomBtnHandler", BottomLeftObject, typeof(GameObject));  
		m_onClickConfirmBtnEvt = MakeEventDelegate("OnClickBottomBtnHandler", ConfirmButtonObject, typeof(GameObject));  
		m_onCompleteTransitionEvt = new EventDelegate(OnCompletePageTransitionHandler);

		m_tweenTrans = GetComponent<TweenTransform>();
		EventDelegate del = MakeEventDelegate("OnClickBtnHandler", CloseButton.gameObject, typeof(GameObject));
		// The close button handler is attached here once and is not part of the set that
		// RemoveEvent takes off.
		EventDelegate.Add(CloseButton.AEMFAPFKADG, del);

		yield return new WaitForEndOfFrame ();   
		
		b_setInit = true;
    }
	
    /// <summary>
    /// Calls that don't change the state return at once, so repeated shows neither re-snapshot nor
    /// add handlers twice; the tween and the page event run for both directions.
    /// </summary>
    public void LaunchPage (bool b_show) { 
		if (b_showPanel == b_show) {
			return;
		}
		b_showPanel = b_show;

		if (b_showPanel) {
			gameObject.SetActive(true);

			if (b_setInit == false) {
				StartCoroutine (SetInit ());
			}			
			m_s_prevTileProp = new string[3];
			m_s_prevTileProp[0] = m_popTileSizeList.PGKFCILHKEF;
			m_s_prevTileProp[1] = m_popBlockTypeList.PGKFCILHKEF;
			m_s_prevTileProp[2] = m_popMatchTypeList.PGKFCILHKEF;
			// Sets CJPPPEFGLJB on the confirm button to true on every show;
			// OnChangePropDataHandler later sets it from ChkChangeTileProp.
			ConfirmButtonObject.GetComponent<UIButton>().CJPPPEFGLJB = true;
				
			//Add Event function
			AddEvent();
			Debug.Log("IsPlayBGSnd :" + SoundCenter.GetInstance().IsPlayBGSnd());
			// The background sound is paused when the page opens; resuming it is not done in this
			// class.
			if (SoundCenter.GetInstance().IsPlayBGSnd()) {
				SoundCenter.GetInstance().BGPauseSound(true);
			}
		}
				
		m_tweenTrans.Play(b_showPanel);
		DispatchEvent(new GameEvent(PageEventName));
	}
	

	/// <summary>
	/// Called on each show; RemoveEvent takes off exactly this set when the hide tween completes,
	/// which keeps handlers from piling up over show and hide cycles.
	/// </summary>
	void AddEvent(){
		
		EventDelegate.Add(TileSizeRoot.GetComponent<UIPopupList>().BHPEEKGDBCL, m_onTileSizeDataEvt);
		EventDelegate.Add(TileSizeRoot.GetComponent<UIButton>().AEMFAPFKADG, m_onTileSizeBtnEvt);

		EventDelegate.Add(TileTypeRoot.GetComponent<UIPopupList>().BHPEEKGDBCL, m_onTileTypeDataEvt);
		EventDelegate.Add(TileTypeRoot.GetComponent<UIButton>().AEMFAPFKADG, m_onTileTypeBtnEvt);

		EventDelegate.Add(TileMatchRoot.GetComponent<UIPopupList>().BHPEEKGDBCL, m_onMatchTypeDataEvt);
		EventDelegate.Add(TileMatchRoot.GetComponent<UIButton>().AEMFAPFKADG, m_onMatchTypeBtnEvt);

		EventDelegate.Add(OptionToggle.BHPEEKGDBCL, m_onOptionEvt);
		EventDelegate.Add(UseItemToggle.BHPEEKGDBCL, m_onUseItemEvt);
		
		EventDelegate.Add(UseTiltToggle.BHPEEKGDBCL, m_onUseTiltEvt);
		EventDelegate.Add(BottomLeftObject.GetComponent<UIButton>().AEMFAPFKADG, m_onClickBottomBtnEvt);
		EventDelegate.Add(ConfirmButtonObject.GetComponent<UIButton>().AEMFAPFKADG, m_onClickConfirmBtnEvt);
		// The tween's finish callback is what completes a hide, through
		// OnCompletePageTransitionHandler.
		EventDelegate.Add(m_tweenTrans.FDDNCBFHNFH, m_onCompleteTransitionEvt);

	}

	void RemoveEvent(){ 
		EventDelegate.Remove(TileSizeRoot.GetComponent<UIPopupList>().BHPEEKGDBCL, m_onTileSizeDataEvt);
		EventDelegate.Remove(TileSizeRoot.GetComponent<UIButton>().AEMFAPFKADG, m_onTileSizeBtnEvt);
		
		EventDelegate.Remove(TileTypeRoot.GetComponent<UIPopupList>().BHPEEKGDBCL, m_onTileTypeDataEvt);
		EventDelegate.Remove(TileTypeRoot.GetComponent<UIButton>().AEMFAPFKADG, m_onTileTypeBtnEvt);
		
		EventDelegate.Remove(TileMatchRoot.GetComponent<UIPopupList>().BHPEEKGDBCL, m_onMatchTypeDataEvt);
		EventDelegate.Remove(TileMatchRoot.GetComponent<UIButton>().AEMFAPFKADG, m_onMatchTypeBtnEvt);

		EventDelegate.Remove(OptionToggle.BHPEEKGDBCL, m_onOptionEvt);
		EventDelegate.Remove(UseItemToggle.BHPEEKGDBCL, m_onUseItemEvt);
		
		EventDelegate.Remove(UseTiltToggle.BHPEEKGDBCL, m_onUseTiltEvt);
		EventDelegate.Remove(BottomLeftObject.GetComponent<UIButton>().AEMFAPFKADG, m_onClickBottomBtnEvt);
		EventDelegate.Remove(ConfirmButtonObject.GetComponent<UIButton>().AEMFAPFKADG, m_onClickConfirmBtnEvt);
		EventDelegate.Remove(m_tweenTrans.FDDNCBFHNFH, m_onCompleteTransitionEvt);	

	}

	void Update() {        
        // Escape closes the page only while it is shown; otherwise a held left button is checked.
        if(Input.GetKeyDown(UnityEngine.KeyCode.Escape) && b_showPanel) {          
			LaunchPage(false);
			SoundCenter.GetInstance().PlaySound("Sounds/Common/NormalClickSnd");
		}
		else if (Input.GetMouseButton(0)) {
			RaycastHit hit;
			Ray ray =  MainCamera.ScreenPointToRay(Input.mousePosition);
			// Only colliders on the debug button layer are hit, and the match is by name, so each
			// button's collider must carry its UIButton's name.
			if(Physics.Raycast(ray, out hit, Mathf.Infinity, m_uBtnLayerValue)){              
				string szObjectName = hit.collider.name;
				if(szObjectName == ScoreUpButton.name){
					OnChangeScoreNWeightHandler(ScoreUpButton);				
				}else if(szObjectName == ScoreDownButton.name){
					OnChangeScoreNWeightHandler(ScoreDownButton);				
				}else if(szObjectName == JewelUpButton.name){
					OnChangeScoreNWeightHandler(JewelUpButton);				
				}else if(szObjectName == JewelDownButton.name){
					OnChangeScoreNWeightHandler(JewelDownButton);				
				}				
			}
		}
    }
	
	/// <summary>
	/// Builds a delegate that calls the named method on this object with obj fixed as its first
	/// argument, so renaming a handler whose name is passed in SetInit breaks its binding.
	/// </summary>
	EventDelegate MakeEventDelegate(string str_method, UnityEngine.Object obj, System.Type type) {
		EventDelegate eventDlg = new EventDelegate(this, str_method);
		EventDelegate.Parameter param = new EventDelegate.Parameter();
		param.obj = obj;
		param.expectedType = type;
		eventDlg.parameters[0] = param;
		return eventDlg;
	}

	/// <summary>
	/// Fills a popup with fixed options and selects the one matching the current setting, e.g. tile
	/// size 7 becomes "7x7" at index 2. The setting must be one of the listed strings, since a miss
	/// makes IndexOf return -1, which the List indexer rejects with an exception.
	/// </summary>
	void SetPopupListData(UIPopupList popupList, string s_prop) {
		PlayerSettings tGM = PlayerSettings.GetInstance();
		List<string> listObj = new List<string>();
		int selectedIndex = -1;
		switch(s_prop) {
		case "tileSize":      //Board Size
			listObj = new List<string>{"5x5","6x6","7x7","8x8"};							
			string strTileSize = Convert.ToString(tGM.TileSize);
			strTileSize += "x"+strTileSize;
			selectedIndex = listObj.IndexOf(strTileSize);
			break;
			
		case "tileType":   //Block Tile Type 
			listObj = new List<string>{"3","4","5","6","7","8"};
			selectedIndex = listObj.IndexOf(Convert.ToString(tGM.TileTypeNew));
			break;			
			
		case "tileMatch":  //Block Match Count
			listObj = new List<string>{"3","4","5"};
			selectedIndex = listObj.IndexOf(Convert.ToString(tGM.MatchCount));
			break;			

		default:
			MessageBox.GetInstance().ShowMessage("ConfigPageScript>SetPopupListData not match case s_prop :" + s_prop, null, null, null, 0f, false, null, true, null, false);
			break;
		}
			
		// The label gets the same value so the popup shows the current setting before any change
		// event.
		popupList.LPDMBEBHKKN = listObj;
		popupList.PGKFCILHKEF = listObj[selectedIndex];
		popupList.GetComponent<UILabel>().DHOKCLIBBPF = popupList.PGKFCILHKEF;
	}

	/// <summary>
	/// True when any of the three popups differs from the show-time snapshot; setting a value back
	/// to its original makes it false again.
	/// </summary>
	bool ChkChangeTileProp() { 
		bool b_chk = 
			(m_s_prevTileProp[0] != m_popTileSizeList.PGKFCILHKEF || 
			 m_s_prevTileProp[1] != m_popBlockTypeList.PGKFCILHKEF || 
			 m_s_prevTileProp[2] != m_popMatchTypeList.PGKFCILHKEF);
		return b_chk;
	}

	/// <summary>
	/// A click on a tile root plays its panel animation and restarts its color tween from the
	/// beginning. The close button instead starts DisplayFailNewBlock on BlockManager with false
	/// and hides the page. The click sound plays for every call, matched or not.
	/// </summary>
	void OnClickBtnHandler(GameObject obj) {		
		DebugLogUI.GetInstnace().AddLogMsg("ConfigPageScript>OnClickBtnHandler  name :"+obj.name);
		GameObject t_popup = null;
		if(obj == TileSizeRoot) {
			t_popup = TileSizePanel;
		}else if (obj == TileTypeRoot) {
			t_popup = TileTypePanel;
		}else if(obj == TileMatchRoot) {
			t_popup = TileMatchPanel;
		}
		
		if(t_popup) {
			UIPlayAnimation animation = t_popup.GetComponent<UIPlayAnimation>();
			animation.Play(true, false);
			TweenColor tColor = t_popup.GetComponent<TweenColor>();
			if(tColor) {
				tColor.ResetToBeginning();
				tColor.Play(true);
			}
		}else if(obj == CloseButton.gameObject) {
			BlockManager.Instance.StartCoroutine("DisplayFailNewBlock", false);
			LaunchPage(false);
		}
		SoundCenter.GetInstance().PlaySound("Sounds/Common/NormalClickSnd");
	}

	void OnClickBottomBtnHandler(GameObject obj) { 		
		
	}

	/// <summary>
	/// Copies the new popup value to its label, then enables the confirm button only while some
	/// tile property differs from the snapshot, and colors the button's label to match.
	/// </summary>
	void OnChangePropDataHandler(GameObject changeObj) {
		string debugMsg = "ConfigPageScript>OnChangePropDataHandler changeObj :"+changeObj.name+"---------------\n";
		if(changeObj != null) {
			UIPopupList tPopupList = changeObj.GetComponent<UIPopupList>();
			if(tPopupList != null) {
				DebugLogUI.GetInstnace().AddLogMsg(debugMsg + "\t\t changeData :" + tPopupList.PGKFCILHKEF +"  b_setInit :"+b_setInit);
				changeObj.GetComponent<UILabel>().DHOKCLIBBPF = tPopupList.PGKFCILHKEF;
				ConfirmButtonObject.GetComponent<UIButton>().CJPPPEFGLJB = ChkChangeTileProp() == false ? false : true;
				ConfirmButtonObject.GetComponentInChildren<UILabel>().HPDBIJHOPOF =
						!ConfirmButtonObject.GetComponent<UIButton>().CJPPPEFGLJB ?
						new Color(110,110,110) : new Color(0,249,239);
								
				// Changes raised before b_setInit is true make no sound.
				if(b_setInit) {
					SoundCenter.GetInstance().PlaySound("Sounds/Common/NormalClickSnd");
				}
			}
		}		
	}

	/// <summary>
	/// Writes the toggle straight into PlayerSettings, so unlike the tile popups it takes effect
	/// without confirm.
	/// </summary>
	void OnChangeUseItemPropHandler() {
		PlayerSettings.GetInstance().UseLockItem = UseItemToggle.PGKFCILHKEF;
		if(b_setInit) {
			SoundCenter.GetInstance().PlaySound("Sounds/Common/NormalClickSnd");
		}
	}

	/// <summary>
	/// Same pattern as the item toggle, for UseDragSelection.
	/// </summary>
	void OnChangeUseTiltPropHandler() {
		PlayerSettings.GetInstance().UseDragSelection = UseTiltToggle.PGKFCILHKEF;
		if(b_setInit) {
			SoundCenter.GetInstance().PlaySound("Sounds/Common/NormalClickSnd");
		}
	}

	/// <summary>
	/// Runs when the tween finishes in either direction; only on hide does it unwire handlers and
	/// deactivate, so the page stays visible while sliding out.
	/// </summary>
	void OnCompletePageTransitionHandler () {
		DebugLogUI.GetInstnace().AddLogMsg("ConfigPage>OnCompletePageTransitionHandler b_showFlag :"+ b_showPanel);
		if(b_showPanel == false) {
			RemoveEvent();
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Public handler that passes a message name and argument to AndroidManagerScript.
	/// </summary>
	public void OnClickChangeBlockBtnHandler() {
		AndroidManagerScript.GetInstance().CallAndroidMessage("ShowMessage", "Do not use !");
	}

	public void OnClickTestBtnHandler() {
		AndroidManagerScript.GetInstance().CallAndroidMessage("LauchFullBanner", string.Empty);									
	}
	/// <summary>
	/// Each call moves score or jewels by 3 and is reached once per frame while a button is held.
	/// </summary>
	void OnChangeScoreNWeightHandler(UIButton button) {
		if(button == ScoreUpButton) {
			UITopPanel.Instance.AddScore(3);
		}else if(button == ScoreDownButton) {
			UITopPanel.Instance.AddScore(-3);
		}else if(button == JewelUpButton) {
			UITopPanel.Instance.AddJewelObj(3);
		}else if(button == JewelDownButton) {
			UITopPanel.Instance.AddJewelObj(-3);
		}
    }

	public void OnClickMakeShieldBlockBtnHandler() {		
	}
	
	public void OnClickItemEnableBtnHandler() {
	}
	
	public void OnClickShuffleitemBtnHandler() {	
	}
	
	public void OnClickSamecoloritemBtnHandler() {
	}
	
	public void OnClickCrossitemBtnHandler() {		
	}
	
	public void OnClickLockBlockitemBtnHandler() {
	}
}
