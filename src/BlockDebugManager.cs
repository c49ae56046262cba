/*
 * Runs an in-game debug panel that can be dragged around and lets a tester change board settings,
 * graphics quality, score and jewels, and overlay per-cell block state on the board. GetInstance
 * creates a single panel from a prefab. Start wires NGUI buttons, toggles and popup lists to
 * handlers through delegates that pass the sender, and LaunchPanel opens or closes the panel. The
 * board size, type and match choices are snapshotted when the panel opens and are written to the
 * player settings on close only if they changed; the first two setting toggles apply at once.
 * Score and jewel buttons are polled by raycast on every frame the mouse is held.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;

public class BlockDebugManager : MonoBehaviour { 
	public UIPopupList	TileSizeList;
	public UIPopupList 	TileTypeList;
	public UIPopupList 	TileMatchList		;

		public UIToggle		ThirdSettingToggle;
		public UIToggle		FirstSettingToggle;
		public UIToggle		SecondSettingToggle;

		public UIButton     AddScoreButton;
		public UIButton     SubtractScoreButton;
		public UIButton     AddJewelButton;
		public UIButton     SubtractJewelButton;

		public UIButton		LayerButtonC;
		public UIButton		LayerButtonA;
		public UIButton		SpecialBlockButton;
		public UIButton		ResetButton;

		public UILabel		InfoLabel;
		public UIInput		VersionInput;

		public UIScrollView ContentScrollView;

		/// <summary>
		/// Shared instance, set by Awake or by GetInstance when it creates the panel from the
		/// prefab.
		/// </summary>
		private static BlockDebugManager	instance;

		/// <summary>
		/// Whether the panel is open; read through PanelOpen and set only by LaunchPanel.
		/// </summary>
		private bool	m_isLaunch;
		/// <summary>
		/// Stays false until 0.2 seconds after Start, so the change events fired while the panel
		/// sets itself up play no click sound.
		/// </summary>
		private bool	m_isResponseAble;

		private int 	m_col;	   // Column count of intf board configuration
		private int 	m_row;	   // Row count of intf board configuration

		/// <summary>
		/// Raycast mask holding only "DebugButtonLayer", which SetInit assigns to the score, jewel
		/// and layer buttons.
		/// </summary>
		private int 	m_layerMask			;
		/// <summary>
		/// Size, type and match values captured when the panel opens, in that order;
		/// ChkChangeTileProp compares against them on close.
		/// </summary>
		private string[]	m_curTileProp	;

		/// <summary>
		/// One label per board cell in row-major order, so cell (row i, column j) sits at index
		/// i*m_col+j.
		/// </summary>
		private UILabel[]	m_labels;
		GameObject	m_blockIndexObj;
		Camera m_uiCamera;
		
		public bool	PanelOpen
		{
			get{return m_isLaunch;}
			set{LaunchPanel(value);}
		}

		void Awake()
		{
			DebugLogUI.GetInstnace().AddLogMsg("BlockDebugManager>Awake ! ");
			
			if(instance==null)
			{
				instance=gameObject.GetComponent<BlockDebugManager>();
			}
		}

		// Use this for initialization
		IEnumerator Start () 
		{
			SetInit();
			
			var tempPos		=this.transform.localPosition;
			// Moves the panel far back off-screen so the four content pages can be switched on
			// briefly without being seen.
			this.transform.localPosition=Vector3.one+Vector3.back*1000;
			
			for(var i=0;i<4;i++)
			{
				// The pages must be active while AddEvent runs, because GetComponentsInChildren
				// skips inactive objects by default and would miss their buttons.
				transform.Find("Contents/Content"+i).gameObject.SetActive(true);
			}
			
			AddEvent();
			
			for(var i=0;i<4;i++)
			{
				transform.Find("Contents/Content"+i).gameObject.SetActive(false);
			}
			
			this.transform.localPosition=tempPos;
			
			// Selects tab btn2 as the page shown first.
			var mainBtn	=transform.Find("TabBtns/btn2").GetComponent<UIToggle>();
			
			if(mainBtn!=null)
			{
				mainBtn.value=true;
			}
			
			yield return new WaitForSeconds(0.2f);
			
			m_isResponseAble=true;
		}
		
		private void SetInit()
		{
			// Bit mask for a single layer, e.g. layer 9 gives 1<<9 = 512.
			m_layerMask			= 1<<LayerMask.NameToLayer("DebugButtonLayer");
			m_uiCamera			= UICamera.mainCamera;
			
			SetPopupListData(TileSizeList	,"tileSize");
			SetPopupListData(TileTypeList	,"tileType");
			SetPopupListData(TileMatchList,"tileMatch");
			
			// The first two toggles start from the saved settings; the third is given no starting
			// value here.
			FirstSettingToggle.value	=PlayerSettings.GetInstance().UseLockItem;
			SecondSettingToggle.value	=PlayerSettings.GetInstance().UseDragSelection;
			
			int	debugObjLayer	=LayerMask.NameToLayer("DebugButtonLayer");
			var holeCtrlObj		=AddScoreButton.transform.gameObject;
			
			// Chained assignment puts all six buttons on the debug layer so the raycast in Update
			// can hit them; AddScoreButton is set through holeCtrlObj.
			LayerButtonA		.gameObject.layer=
			LayerButtonC		.gameObject.layer=
			SubtractJewelButton	.gameObject.layer=
			AddJewelButton		.gameObject.layer=
			SubtractScoreButton	.gameObject.layer=
			holeCtrlObj				.layer=debugObjLayer;
		}

		static public BlockDebugManager GetInstance() 
		{
			if(instance==null)
			{
				// Creates the panel from the prefab the first time it is asked for, keeps it
				// across scene loads and leaves it inactive until LaunchPanel opens it.
				GameObject blockDebugManagerObj	=Instantiate(Resources.Load("Prefabs/DebugKeyManagerObj")) as GameObject;
						
				blockDebugManagerObj.name		="BlockDebugManagerObj";
				blockDebugManagerObj.transform.parent=IntroScript.Instance.transform.parent;
				blockDebugManagerObj.transform.localScale =Vector3.one;
							
				instance		=blockDebugManagerObj.GetComponent<BlockDebugManager>();
				DontDestroyOnLoad (blockDebugManagerObj);
				blockDebugManagerObj.SetActive(false);
			}
			return instance;
		}

		/// <summary>
		/// NGUI press callback on this object: pressing starts dragging the panel and releasing
		/// stops it. Stopping by name works because the coroutine is started by name.
		/// </summary>
		private void OnPress(bool pressed)
		{
			if(pressed==true)
			{
				StopCoroutine("StartDragPanel");
				StartCoroutine("StartDragPanel");
			}
			else
			{
				StopCoroutine("StartDragPanel");
			}
		}
		
		/// <summary>
		/// Adds the mouse movement since the press, in screen pixels, to the panel's starting local
		/// position every frame until it is stopped. For example, starting at (100,0) and moving
		/// the mouse 20 pixels right gives (120,0).
		/// </summary>
		private IEnumerator StartDragPanel()
		{
			var tempBtnPos	=transform.localPosition;
			var tempMousePos=Input.mousePosition;
			
			while(true)
			{
				transform.localPosition =tempBtnPos + (Input.mousePosition - tempMousePos);
				yield return new WaitForEndOfFrame();
			}
		}

		/// <summary>
		/// Connects the four tab toggles, every button under Contents, the close button, the three
		/// popup lists and the three toggles to handlers chosen by method name.
		/// </summary>
		private void AddEvent()
		{
			UIToggle tabBtn=null;
			
			for(var i=0;i<4;i++)
			{
				tabBtn=transform.Find("TabBtns/btn"+i).GetComponent<UIToggle>();
				EventDelegate.Add(tabBtn.onChange,MakeEventDelegate(tabBtn,"OnClickTabBtnHandler"));
			}
			
			var contents	=transform.Find("Contents");
			var contentBtns	=contents.GetComponentsInChildren<UIButton>();
			
			foreach(var btn in contentBtns)
			{
				EventDelegate.Add(btn.onClick,MakeEventDelegate(btn,"OnClickHandlerAtBlockDebug"));
			}
			
			var closeBtn	=transform.Find("btn_close").GetComponent<UIButton>();
			EventDelegate.Add(closeBtn.onClick,MakeEventDelegate(closeBtn,"OnClickHandlerAtBlockDebug"));
			
			EventDelegate.Add(TileSizeList		.onChange,MakeEventDelegate(TileSizeList	,"OnChangePropDataHandler"));
			EventDelegate.Add(TileTypeList		.onChange,MakeEventDelegate(TileTypeList	,"OnChangePropDataHandler"));
			EventDelegate.Add(TileMatchList		.onChange,MakeEventDelegate(TileMatchList	,"OnChangePropDataHandler"));
			EventDelegate.Add(ThirdSettingToggle	.onChange,MakeEventDelegate(ThirdSettingToggle	,"OnChangePropDataHandler"));
			EventDelegate.Add(FirstSettingToggle	.onChange,MakeEventDelegate(FirstSettingToggle	,"OnChangePropDataHandler"));
			EventDelegate.Add(SecondSettingToggle	.onChange,MakeEventDelegate(SecondSettingToggle	,"OnChangePropDataHandler"));
			
			GameObjectHelper.MakeEventDelegate(this,SpecialBlockButton,"OnClickHandlerAtBlockDebug",SpecialBlockButton.onClick);
		}

		/// <summary>
		/// If the requested state equals the current one, the request is flipped, so repeating a
		/// call toggles the panel. Opening registers a close callback with PopupListManager,
		/// snapshots the popup values and shows the config version, or an empty string when there
		/// is no config data.
		/// </summary>
		public bool LaunchPanel(bool a_bOn,bool isURLPageOver=false)
		{
			if(m_isLaunch==a_bOn)
			{
				a_bOn=!a_bOn;
			}
            
			m_isLaunch = a_bOn;
			
			gameObject.SetActive(m_isLaunch);
			
			if(m_isLaunch==true)
			{
				PopupListManager.GetInstance().PushList(ClosePopupPanelFromPopupListManager);
				
				m_curTileProp=new [] { TileSizeList.value,TileTypeList.value,TileMatchList.value };
				
				QuaviZoConfData	cubeData=PlayerSettings.GetInstance().ConfData;
				
				VersionInput.value	=cubeData==null ? string.Empty:cubeData.s_version;
			}
			else if(isURLPageOver==false)
			{
				// On a close with isURLPageOver false, changed choices are parsed and applied; for
				// example "7x7" splits on 'x' to give 7 columns.
				if(ChkChangeTileProp()==true)
				{
					int col		=Convert.ToInt32(TileSizeList	.value.Split('x')[0]);
					int tileType=Convert.ToInt32(TileTypeList	.value);
					int heavyMatch=Convert.ToInt32(TileMatchList.value);
					
					PlayerSettings.GetInstance().ChangeBlockProp(col,tileType,heavyMatch);
				}
			}

			return true;
		}

		/// <summary>
		/// Builds a hidden overlay with one label per cell over the board. If the overlay already
		/// exists, the call only toggles it and returns false, and it returns true only when it has
		/// just built it.
		/// </summary>
		public bool MakeBlockIndexObj()
		{
			if(m_blockIndexObj!=null)
			{
				m_blockIndexObj.SetActive(!m_blockIndexObj.activeSelf);
				
				return false;
			}
			
			if(BlockManager.Instance.BlockArray==null)
			{
				MessageBox.GetInstance().ShowMessage("BlockDebugManager>MakeBlockInfoObj Exception blocks length is zero ! ");
				return false;
			}
			
			// The board is treated as square, so the row count is copied from the column count.
			m_col	=PlayerSettings.GetInstance().TileSize;
			m_row	=m_col;
			
			m_blockIndexObj		=new GameObject();
			m_blockIndexObj.name="blockIndexObj_debug";
			m_blockIndexObj.transform.parent=UICamera.mainCamera.transform.root;
			m_blockIndexObj.transform.localScale=Vector3.one;
			m_blockIndexObj.transform.localPosition=Vector3.zero;
			
			m_blockIndexObj.layer			=LayerMask.NameToLayer("NGUILayer");
			
			m_labels=new UILabel[m_col*m_row];
			
			var curIdx=0;
			UILabel label;
			var blockSize	=BlockManager.Instance.BoardBounds.size.x;
			var blockGap	=BlockManager.BlockSize;
			
			// Moves from the board pivot to its top-left corner by half the board size, then half
			// a block right and down to the first cell centre, and one block toward the camera.
			var tempOrigin	=BlockTouchControl.Instance.BlockPivot.position +
							Vector3.left*blockSize*.5f+Vector3.up*blockSize*.5f+
							Vector3.back*blockGap		+Vector3.right*blockGap*.5f+Vector3.down*blockGap*.5f	;
				
			// Maps the point from the main camera's world space into the UI camera's world space
			// through viewport coordinates.
			var viewPortPos	=Camera.main.WorldToViewportPoint(tempOrigin);
			
			tempOrigin		=UICamera.mainCamera.ViewportToWorldPoint(viewPortPos);
			
			// Label spacing is the UI-space distance between the projections of two points one
			// BlockSize apart at the origin's depth.
			var interval=Vector3.Distance(UICamera.mainCamera.ViewportToWorldPoint(Camera.main.WorldToViewportPoint(new Vector3(0,0,tempOrigin.z))),
										UICamera.mainCamera.ViewportToWorldPoint(Camera.main.WorldToViewportPoint(new Vector3(BlockManager.BlockSize,0,tempOrigin.z))));
			
			for(var i=0;i<m_row;i++)
			{
				for(var j=0;j<m_col;j++)
				{
					label=MakeLabel(m_blockIndexObj);
					label.name				=j+":"+i;
					
					// Each label is placed j intervals right and i down; on a 6x6 board, row 1
					// column 2 gets index 8 and the name "2:1".
					label.transform.position=tempOrigin+Vector3.right*j*interval+Vector3.down*i*interval;
					label.text				=string.Empty;
					m_labels[curIdx++]		=label;
				}
			}
			
			m_blockIndexObj.SetActive(false);
			return true;
		}
		
		/// <summary>
		/// Assembles a text dump: a header, the block manager and touch control state, a grid of
		/// each cell's i_type row by row, then each cell's full ToString grouped by row.
		/// </summary>
		public void ShowBlockInfo()
		{
			if(BlockManager.Instance.BlockArray==null)
			{
				MessageBox.GetInstance().ShowMessage("BlockDebugManager>ShowBlockInfo Exception :a_blocks is null ! ");
				return;
			}

			if(m_blockIndexObj==null && MakeBlockIndexObj()==false)
			{
 				return;
			}
			
			var tempBuilder=new StringBuilder("BlockInfo_________________\n");
			tempBuilder.Append(BlockManager.Instance.GetStateInfo());
			
			tempBuilder.Append(BlockManager.Instance.TouchControl.GetStateInfo());

			for(var i=0;i<m_row;i++)
			{
				for(var j=0;j<m_col;j++)
				{
					// Assumes BlockArray is row-major with at least m_row*m_col entries.
					tempBuilder.Append(BlockManager.Instance.BlockArray[i*m_col+j].i_type+", ");
				}
				
				tempBuilder.Append("\n");
			}
			
			tempBuilder.Append("---------------------------------------\n");
			
			for(var i=0;i<m_row;i++)
			{
				tempBuilder.Append(i+" ::"+"\n");

				for(var j=0;j<m_col;j++)
				{
					tempBuilder.Append("   "+BlockManager.Instance.BlockArray[i*m_col+j].ToString()+"\n");
				}
				
				tempBuilder.Append("\n");
			}
		}
		
		/// <summary>
		/// Builds the overlay if needed, then toggles it. A new overlay starts inactive, so the
		/// first call shows it. When it is shown, each label is refreshed from the block at the
		/// same index.
		/// </summary>
		public void ShowBlockInfoNGUILabel(bool a_isResponseAble)
		{
			if(m_blockIndexObj==null && MakeBlockIndexObj()==false)
			{
				return;
			}
			
			if(BlockManager.Instance.BlockArray==null)
			{
				MessageBox.GetInstance().ShowMessage("BlockDebugManager>ShowBlockInfo Exception :a_blocks is null ! ");
				return;
			}
			
			m_blockIndexObj.SetActive(!m_blockIndexObj.activeSelf);
			if(m_blockIndexObj.activeSelf)
			{
				var tempBlocks	=BlockManager.Instance.BlockArray;
				var tempErrColor=new Color(0.5f,0,0,1);
				
				for(int i=0;i<m_labels.Length;i++)
				{
					// Assumes BlockArray has at least as many entries as there are labels.
					m_labels[i].text				=tempBlocks[i].ToStringCompact();
					// Empty cells are drawn in dark red (0.5,0,0) and filled cells in black.
					m_labels[i].color				=!tempBlocks[i].b_empty ? Color.black : tempErrColor;
				}
				
				ShowBlockInfo();
			}
		}

		/// <summary>
		/// Close callback that LaunchPanel hands to PopupListManager when the panel opens.
		/// </summary>
		private bool ClosePopupPanelFromPopupListManager(bool a_pushBool)
		{
			LaunchPanel(false);
			return true;
		}

		/// <summary>
		/// Builds an NGUI delegate to a method on this component and fills its first parameter with
		/// the sender, so the handler receives the component that fired. The target method must
		/// take exactly one parameter compatible with that type.
		/// </summary>
		private EventDelegate	MakeEventDelegate(UnityEngine.Object obj,string methodName)
		{
			var tempEventDel			=new EventDelegate(this,methodName);
			var tempParameter			=new EventDelegate.Parameter();
			
			tempParameter.obj			=obj;
			tempParameter.expectedType	=obj.GetType();
			
			tempEventDel.parameters[0]	=tempParameter;
			
			return tempEventDel;
		}

		/// <summary>
		/// Returns a square one block wide, in local units, whose position is the first cell's
		/// centre measured from the centre of the board's local-space bounds.
		/// </summary>
		private Rect GetBlockOffsetInfo(int col,int row)
		{
			var tempBlockMgr=BlockManager.Instance;
			
			var outerGap	=transform.root.InverseTransformVector(Vector3.one*BlockManager.BlockSize).x;
			var targetRange	=transform.InverseTransformVector(tempBlockMgr.BoardBounds.size);
			
			return new Rect(-targetRange.x*.5f+outerGap*.5f,targetRange.y*.5f -outerGap*.5f,outerGap,outerGap);
		}
		
		/// <summary>
		/// Projects blocks 0 and 1 through the UI camera and returns their on-screen distance in
		/// pixels; needs at least two blocks.
		/// </summary>
		private float UnitsPerPixel()
		{
			var blockArr	=BlockManager.Instance.BlockArray;
			
			var aAx			=UICamera.mainCamera.WorldToScreenPoint(blockArr[0].block.transform.position);
			var aBx			=UICamera.mainCamera.WorldToScreenPoint(blockArr[1].block.transform.position);
			
			return Vector3.Distance(aAx,aBx);
		}
		
		/// <summary>
		/// Creates a centred 150x150 label with the built-in Arial font at depth 2000, so it draws
		/// above lower-depth widgets.
		/// </summary>
		private UILabel MakeLabel(GameObject localParent)
		{
			UILabel label				=WidgetFactory.AddWidget<UILabel>(localParent);
			label.name					="label";
			label.trueTypeFont			=Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
			
			label.fontSize				=30;
			label.fontStyle				=FontStyle.Normal;
			label.supportEncoding		=false;
			label.pivot					=UIWidget.Pivot.Center;
			label.alignment				=ThemeColors.Alignment.Center;
			label.width					=150;
			label.height				=150;
			label.depth					=2000;
			
			label.color					=Color.black;
			
			return label;
		}
		
		private void MakeSpecialBlock(int a_itemType)
		{
		}

		/// <summary>
		/// Lists every Texture2D, including assets, largest first. The list is sorted ascending by
		/// runtime memory size and walked from the end, so rank Count-i gives 1 to the largest.
		/// Names starting with "d" are skipped but still use up a rank.
		/// </summary>
		private void FindObjectsAll(UILabel label=null)
		{
			var tempType=typeof(Texture2D);
			var tempEntiryObjects=UnityEngine.Object.FindObjectsOfTypeIncludingAssets(tempType)
						.OrderBy(o=>Profiler.GetRuntimeMemorySize(o)).ToList();
			
			var tempMsg	=new StringBuilder(string.Empty);
			var tempTotalSize=0;
			
			for(var i=tempEntiryObjects.Count-1;i>=0;i--)
			{
				if(tempEntiryObjects[i].name.StartsWith("d")==true)
				{
					continue;					
				}
				tempTotalSize+=Profiler.GetRuntimeMemorySize(tempEntiryObjects[i]);	
				
				tempMsg.Append(tempType.ToString()+" Size#"+(tempEntiryObjects.Count-i)+" : "+tempEntiryObjects[i].name+
								" / Instance ID : "+tempEntiryObjects[i].GetInstanceID()+" / Mem : "+
								(Profiler.GetRuntimeMemorySize(tempEntiryObjects[i])/1024) +"KB / Total : "+tempTotalSize/1024 + "KB "+"\n");	
			}
			if(label!=null)
			{
				label.text=tempMsg.ToString();
			}
		}
		
		/// <summary>
		/// Needs LaunchPanel(true) to have filled m_curTileProp first.
		/// </summary>
		private bool ChkChangeTileProp()
		{
			var changeProp	=m_curTileProp[0]!=TileSizeList	.value || 
							 m_curTileProp[1]!=TileTypeList	.value ||
							 m_curTileProp[2]!=TileMatchList.value;
							 
			return changeProp;			
		}
		
		private void SetPopupListData(UIPopupList popupList,string cloumnName)
		{
			var gameInfoMgrTemp=PlayerSettings.GetInstance();
			
			var tempListData=new List<string>();
			
			var tempIdx=-1;
			
			// Each list offers fixed choices, and the entry matching the current setting is
			// selected; a board size of 6 becomes "6x6" and matches index 1.
			switch(cloumnName)
			{
				case "tileSize":
					tempListData=new List<string>(){ "5x5","6x6","7x7","8x8" };
					              
					string colRow=System.Convert.ToString(gameInfoMgrTemp.TileSize);
					         
					colRow=colRow+"x"+colRow;
					
					tempIdx=tempListData.IndexOf(colRow);
				break;
				case "tileType":
					tempListData=new List<string>(){"3","4","5","6","7","8"};
					tempIdx=tempListData.IndexOf(System.Convert.ToString(gameInfoMgrTemp.TileTypeNew));
				break;
				case "tileMatch":
					tempListData=new List<string>(){"2","3","4","5"};
					tempIdx=tempListData.IndexOf(System.Convert.ToString(gameInfoMgrTemp.MatchCount));
				break;
				default:
					MessageBox.GetInstance().ShowMessage("ConfigPageScript>SetPopupListData not match case s_prop :"+cloumnName);
				break;
			}
			
			popupList.items				=tempListData;
			popupList.value=tempListData[tempIdx];
			popupList.GetComponent<UILabel>().text=popupList.value;
		}

		public void OnClickTabBtnHandler(UIToggle sendBtn)
		{
			if(m_isResponseAble==true) SoundCenter.GetInstance().PlaySound("Sounds/Common/NormalClickSnd");
		}
		
		private void OnClickHandlerAtBlockDebug(UIButton btnObj)
		{
			// Buttons are told apart by GameObject name. Names not listed return without a sound,
			// and every listed case, including those with empty bodies, ends with the click sound.
			switch(btnObj.name)	
			{
				case "btn_close":
					// Goes through LaunchPanel(false), which applies any changed board choices,
					// then removes the close callback registered on open.
					PanelOpen=false;
					
					PopupListManager.GetInstance().PopList(ClosePopupPanelFromPopupListManager);
				break;
				case "btn_resetBlock":
				break;
				case "btn_gameOver":
					BlockManager.Instance.StartCoroutine("DisplayFailNewBlock",false);
				break;
				case "btn_clearAllCache":
					MessageBox.GetInstance().ShowMessage("Are you clear cache ! ",new []{"Yes","No"},new System.Action<object>[]{ obj=>{
						GlobalConfig.GetInstance().ClearCache();
					}});	
				break;
				case "btn_clearTutorial":
					TutorialManager.Instance.ClearTutorialCacheData();
				break;
				case "btn_makeBlockIndicate":
					MakeBlockIndexObj();
				break;
				case "btn_Faster":
				case "btn_Fast":
				case "btn_Simple":
				case "btn_Good":
				case "btn_Beautiful":
				case "btn_Fantastic":
					
					// Picks the first quality level whose name is contained in the button name;
					// "btn_Good" matches a level named "Good" and selects its index.
					var tempQualityNames=QualitySettings.names;
					
					for(var i=0;i<tempQualityNames.Length;i++)
					{
						Debug.Log(i+"  :"+tempQualityNames[i]);
						
						if(btnObj.name.IndexOf(tempQualityNames[i])!=-1)
						{
							QualitySettings.SetQualityLevel(i,true);
							
							MessageBox.GetInstance().ShowMessage("QualityLevel :"+i);
							break;
						}
					}
					
				break;
				case "btn_sizeChk":
					FindObjectsAll(transform.Find("Contents/Content1/SizeChkLabel").GetComponent<UILabel>());
				break;
				case "btn_plusScore":
					MakeSpecialBlock(0);
				break;
				case "btn_joker":
					MakeSpecialBlock(1);
				break;
				case "btn_crossItem":
					MakeSpecialBlock(2);
				break;
				case "btn_makeBlock":
					BlockManager.Instance.gameObject.SendMessage("MakeNewBlock");
				break;
				case "btn_enableItem":
				break;
				case "btn_showMsg":
					MessageBox.GetInstance().ShowMessage(Application.systemLanguage==SystemLanguage.Korean? "더 이상 놓을 자리가 없습니다":"No more blocks can be moved.");
					
					AndroidManagerScript.GetInstance().CallAndroidMessage("ShowMessage","Show Message Test curTime:"+Time.time);
				break;
				case "btn_generateConf":
					MessageBox.GetInstance().ShowMessage("윈도우 버전에서만 가능 !");
				break;
				case "btn_viewCollectionInfo":
				break;
				default:
					return;
			}
					SoundCenter.GetInstance().PlaySound("Sounds/Common/NormalClickSnd");
		}
		
		/// <summary>
		/// A popup change only mirrors the new value onto its label, since board choices are
		/// applied on close. The first and second toggles write their setting immediately; the
		/// third only plays the sound.
		/// </summary>
		private void OnChangePropDataHandler(UnityEngine.Component changeObj)
		{
			var tempType=changeObj.GetType();
			
			if(tempType.Equals(typeof(UIPopupList)))
			{
				var tempPopupList	=changeObj.GetComponent<UIPopupList>();
				changeObj.GetComponent<UILabel>().text	=tempPopupList.value;
				Debug.Log("value :"+tempPopupList.value+"  changeObj.name :"+changeObj.name);
			}
			else if(tempType.Equals(typeof(UIToggle)))
			{
				var tempToggle=changeObj.GetComponent<UIToggle>();
				
				if(tempToggle==FirstSettingToggle)
				{
					PlayerSettings.GetInstance().UseLockItem=FirstSettingToggle.value;
				}
				else if(tempToggle==SecondSettingToggle)
				{
					PlayerSettings.GetInstance().UseDragSelection=SecondSettingToggle.value;
				}
			}
			
			if(m_isResponseAble==true) SoundCenter.GetInstance().PlaySound("Sounds/Common/NormalClickSnd");
		}

		// Update is called once per frame
		void Update () 
		{
			if(Input.GetMouseButton(0))
			{ 
				RaycastHit hit;
				
				Ray ray=this.m_uiCamera.ScreenPointToRay(Input.mousePosition);
				
				if(Physics.Raycast(ray,out hit,Mathf.Infinity,m_layerMask))
				{
					var tempObjName=hit.collider.name;
					
					if(tempObjName==AddScoreButton.name)	
					{
						OnChangeScoreNWeightHandler(AddScoreButton);
					}
					else if(tempObjName==SubtractScoreButton.name)	
					{
						OnChangeScoreNWeightHandler(SubtractScoreButton);
					}
					else if(tempObjName==AddJewelButton.name)	
					{
						OnChangeScoreNWeightHandler(AddJewelButton);
					}
					else if(tempObjName==SubtractJewelButton.name)	
					{
						OnChangeScoreNWeightHandler(SubtractJewelButton);
					}
				}
			}
		}
		
		/// <summary>
		/// Score buttons change the score by 3 each call. Jewel buttons add or remove an amount
		/// derived from the current weight count through ReturenEquation, with Convert.ToInt32
		/// rounding the float to the nearest integer.
		/// </summary>
		private void OnChangeScoreNWeightHandler(UIButton btnObj)
		{
			if(btnObj==AddScoreButton)
			{
				UITopPanel.Instance.AddScore(3);
			}
			else if(btnObj==SubtractScoreButton)
			{
				UITopPanel.Instance.AddScore(-3);	
			}
			else if(btnObj==AddJewelButton)
			{
				var convertScore=System.Convert.ToInt32( GARRONIX.Easing.ReturenEquation(1f,3f,30f,10f,
				UITopPanel.Instance.CurrentWeight.Count) );
				
				UITopPanel.Instance.AddJewelObj(convertScore);
			}
			else if(btnObj==SubtractJewelButton)
			{
				var convertScore=System.Convert.ToInt32( GARRONIX.Easing.ReturenEquation(1f,3f,30f,10f,
				UITopPanel.Instance.CurrentWeight.Count) );
	
				UITopPanel.Instance.AddJewelObj(-convertScore);
			}
		}
	}
