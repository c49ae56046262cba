/*
 * Runs a scripted first-run tutorial, and after it is done, shows a one-off explanation the first
 * time the player meets each special block, disturb block or combine situation. The scripted part
 * reads a list of XML steps and swaps in localized texts. It applies one List node at a time; each
 * node's "type" attribute sets up outlines, drag permissions and messages. A later touch, combine
 * or message-box callback then calls NextReadTutorialData to schedule the next index. The
 * block-spawn patterns for that run are parsed from NewBlockInfo nodes, and the block manager
 * pulls them through i_makeNewBlockIndex. Individual explanations are queued as TutorialQueueEntry
 * items when the item manager raises events, and they are shown message by message while the board
 * waits for input. Their completion flags persist in a binary file under the persistent data path.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Vectrosity;

public class TutorialManager : MonoBehaviour {
	/// <summary>
	/// Set in Awake; TutorialQueueEntry reads individualTutorialNode and tutorialIndividualText
	/// through it, so Awake must have run before any entry is built.
	/// </summary>
	public static TutorialManager Instance;
	
	/// <summary>
	/// True while the scripted tutorial or an individual message is in progress. The special and
	/// disturb block handlers ignore events while it is set, and GetTutorialCubePattern returns an
	/// empty array while it is false.
	/// </summary>
	public static bool isTutorialActive;
	public Animator tutorialAnimator;
	public GameObject handCursorObject;
	public GameObject dragHandObject;
	public GameObject completeEffectPrefab;
	
	/// <summary>
	/// Width, texture scale, texture and colour are applied to every emphasis outline that
	/// DrawDotLine creates.
	/// </summary>
	public float dotLineWidth;
	public float dotLineTextureScale;
	public Texture dotLineTexture;
	public Color dotLineColor;
	public Material dotLineMaterial;
	
	/// <summary>
	/// Outlines currently on screen, created lazily by DrawDotLine. AnimateDottedlineOffset walks
	/// it by index alongside its own block list, so entry i must belong to block i.
	/// </summary>
	private List<VectorLine> a_emphasisLines;
	
	/// <summary>
	/// The /Data/IndividualTutorial node of the tutorial info file, loaded by SetInitIndividual.
	/// Every TutorialQueueEntry selects its message list beneath it, so it must be loaded before
	/// any entry is created.
	/// </summary>
	[HideInInspector] public XmlNode individualTutorialNode;
	/// <summary>
	/// Pending individual explanations. AddQueueIndividual keeps at most one entry per type, and
	/// the head entry is the one displayed.
	/// </summary>
	private List<TutorialQueueEntry> a_individualQueueInfo;
	/// <summary>
	/// Localized /Data/Tutorial/Individual node, fetched by the first TutorialQueueEntry that needs
	/// it and reused afterwards.
	/// </summary>
	private XmlNode tutorialIndividualText;
	/// <summary>
	/// Persisted completion flags. The field is null until OpenIndividualTutorialInfo loads the
	/// flags or a fresh all-false set is created.
	/// </summary>
	private IndividualTutorialInfo individualTutorialInfo;
	
	/// <summary>
	/// Box of the individual message now showing. While it is non-null, DispIndividualMsg opens
	/// nothing new; the click handler sets it back to null.
	/// </summary>
	private TutorialMessageBox dispIndividualMsgBox;
	/// <summary>
	/// Makes SetInit run once. ClearTutorialCacheData clears it so the next StartGame initializes
	/// again.
	/// </summary>
	private bool b_inited;
	/// <summary>
	/// Set by the leftDragPanel step and cleared by the matchCube callback;
	/// OnCompleteBlockMoveHandler reports it to callers.
	/// </summary>
	private bool b_clickStartMsg;
	private bool b_possibleMakeBlock;//새 블럭 생성할 수 있는지 체크 
	private bool b_possibleCountDown;//피버모드 시 줄어들 수 있는지 체크 
	
	/// <summary>
	/// Index of the spawn entry last handed out. ResetData sets it to -1 so the first pre-increment
	/// reads entry 0.
	/// </summary>
	private int i_makeNewBlockIndex;
	
	/// <summary>
	/// Position of the current step in tutorialTextList; ExecNextReadTutorialData stops once it
	/// equals Count.
	/// </summary>
	private int i_listInfoIndex;
	/// <summary>
	/// Layer given to each emphasis line in DrawDotLine.
	/// </summary>
	private int i_depth;
	/// <summary>
	/// Text of the last localized basic-tutorial entry, shown as a click message when fever mode
	/// changes during the tutorial.
	/// </summary>
	private string completeMsg;
	/// <summary>
	/// Location of the serialized individual flags: persistent data path, a separator, then the
	/// file name.
	/// </summary>
	private string localFilePath;
	/// <summary>
	/// Drag direction the current step waits for. None makes every drag fail the checks, and
	/// AnyDirection makes every drag pass.
	/// </summary>
	private TutorialDragType cursorGuideDir;
	
	/// <summary>
	/// Current step node. NextReadTutorialData reads its delay from it, ChkDispAnimation its "ani",
	/// and IsPossibleCombine its "isCombine".
	/// </summary>
	private XmlNode tutorialInfo;
	private XmlNodeList tutorialTextList;
	
	/// <summary>
	/// Last box opened without buttons. DispMsg closes it before showing the next message, and step
	/// handlers close it on success.
	/// </summary>
	private TutorialMessageBox dispMsgBox;
	
	/// <summary>
	/// One inner list per spawn. Each int[] comes from an "a_b_c" token: the first two values are
	/// column and row (cell = row * Columns + column), and GetMakeNewBlockType returns the third.
	/// </summary>
	private List<List<int[]>> a_tutorialNewBlockInfo;
	
	private void Awake() { Instance = this; }
	
	// Use this for initialization
	void Start () {
		// Puts the animator at state -1 and hides both hand objects before anything else can show
		// them.
		HideAni();
		
		// The animator stays off until SetInit enables it on the first StartGame.
		tutorialAnimator.enabled = false;
		
		localFilePath = string.Format("{0}{1}{2}", Application.persistentDataPath, Path.DirectorySeparatorChar, "TutorialLearnInfo_new");
	}
	
	/// <summary>
	/// Runs once. Before the tutorial is done it prepares the scripted steps; after that it loads
	/// or creates the individual flags and switches to individual mode.
	/// </summary>
	private void SetInit() {
		if(b_inited) return;
		b_inited = true;
		tutorialAnimator.enabled = true;
		
		if(GlobalConfig.GetInstance().TutorialDone == false) {//튜토리얼 완료 전 
			XmlDocument xmlCompletedTutorial = new XmlDocument();
			// The tutorial info file at the path UpdateModule supplies is parsed as XML.
			xmlCompletedTutorial.LoadXml(GARRONIX.FileHelper.ReadFileContent(UpdateModule.GetInstance().tutorialInfoPath));
			tutorialTextList = xmlCompletedTutorial.SelectNodes("/Data/List");
		
			// Localized texts are matched to steps by index. This list must be at least as long as
			// tutorialTextList, or the loop throws.
			XmlNodeList listCompletedTutorial = LocalizeModule.Instance.LocalizeDocument.SelectNodes("/Data/Tutorial/Basic/List");
			for(int i=0, i_loof=tutorialTextList.Count; i<i_loof; ++i) {
				XmlNode node = tutorialTextList[i];
				// When a step's first child is a Msg element, only that child's text is replaced,
				// so the step's other children survive; otherwise the whole node text is
				// overwritten.
				if(node.HasChildNodes && node.ChildNodes[0].Name.Equals("Msg")) {
					node.ChildNodes[0].InnerText = listCompletedTutorial[i].InnerText;
				} else {
					node.InnerText = listCompletedTutorial[i].InnerText;
				}
			}
			
			a_tutorialNewBlockInfo = MakeNewBlockInfo(xmlCompletedTutorial);
			// The last localized entry is kept as the closing message for
			// OnChangeFevermodeHandler.
			completeMsg = listCompletedTutorial[listCompletedTutorial.Count - 1].InnerText;
			
			// Touch, combine, start-motion and fever listeners are registered only in this branch;
			// CompleteTutorial removes them again.
			AddEvent();	
		} else {
			// Loads the flags from disk; when no file can be read, a fresh all-false set is
			// created and saved.
			if(individualTutorialInfo == null) {
				if(OpenIndividualTutorialInfo() == null) {
					SetCacheIndividualTutorialInfo();
				}
			}
			
			SetInitIndividual();
		}
	}
	
	/// <summary>
	/// Switches to individual mode. It registers the item-manager listeners, empties the queue and
	/// the shown-box reference, and reloads the IndividualTutorial node. A load failure is reported
	/// through MessageBox and leaves the previous node in place.
	/// </summary>
	private void SetInitIndividual() {
		AddEvent_individualTutorial();
		
		a_individualQueueInfo = new List<TutorialQueueEntry>();
		dispIndividualMsgBox = null;
		
		XmlDocument xmlCompletedTutorial = new XmlDocument();
		try {
			xmlCompletedTutorial.LoadXml(GARRONIX.FileHelper.ReadFileContent(UpdateModule.GetInstance().tutorialInfoPath));
			individualTutorialNode = xmlCompletedTutorial.SelectSingleNode("/Data/IndividualTutorial");		
		} catch(Exception e) {
			MessageBox.GetInstance().ShowMessage(string.Format("TutorialManager>SetInitIndividual Exception :{0}", e.Message));
		}
		// With an empty list, IsPossibleGetMakeNewBlockType checks i_makeNewBlockIndex < -1, which
		// is false for -1 and above, so no scripted spawns are offered.
		a_tutorialNewBlockInfo = new List<List<int[]>>();
	}
	
	/// <summary>
	/// Per-run state: spawning is allowed, fever countdown is off, and step and spawn indexes
	/// restart.
	/// </summary>
	private void ResetData() {
		b_clickStartMsg = false;
		b_possibleMakeBlock = true;
		b_possibleCountDown = false;
		
		i_listInfoIndex = 0;
		
		i_makeNewBlockIndex = -1;
	}
	
	/// <summary>
	/// Initializes on first use, then returns early once the tutorial is done. The first step is
	/// not applied here; OnCompleteGameStartMotionHandler starts it after the board's start motion.
	/// </summary>
	public void StartGame() {
		if(b_inited == false) SetInit();
		
		Debug.Log("TutorialManager>StartGame  b_doneTutorial :------------------" + GlobalConfig.GetInstance().TutorialDone);
		if(GlobalConfig.GetInstance().TutorialDone) return;
		
		isTutorialActive = true;
		
		ResetData();
		
		IntroScript.Instance.LogScreenAtAnalytics(AnalyticsScreen.Tutorial);
	}
	
	/// <summary>
	/// Invoked by name. It applies the step at the current index, which is 0 after ResetData.
	/// </summary>
	private void StartTutorialList() {
		ApplyTutorialListData(tutorialTextList[i_listInfoIndex]);
	}
	
	/// <summary>
	/// Applies one step according to its "type" attribute. Some steps advance immediately; others
	/// wait for a drag, a combine or a message click. After the switch, a Msg child is shown with
	/// the callback the case picked, or the default one that advances.
	/// </summary>
	private void ApplyTutorialListData(XmlNode node) {
		if(node == null) return;
		tutorialInfo = node;
		XmlAttributeCollection att = node.Attributes;
		Action<object> msgCallback = null;
		List<BlockInfo> a_blockInfos = new List<BlockInfo>();
		// A node without a "type" attribute throws here; unknown types only fall through to the
		// Msg and animation handling.
		switch(att["type"].Value) {
		// No setup needed, so it schedules the next step right away.
		case "init_block":
			NextReadTutorialData();
			break;
		// Waits for a drag that OnTouchBlockAtTuroialHandler accepts for Left, then advances.
		case "leftDragPanel":
			b_clickStartMsg = true;
			BlockTouchControl.Instance.PanelDragEnabled(true);
			cursorGuideDir = TutorialDragType.Left;
			break;
		// The node itself is the message; with no callback passed, the default click handler
		// advances.
		case "msg":
			DispMsg(tutorialInfo);
			break;
		// "indicateRect" lists comma-separated "x_y" cells, each mapped to BlockArray index y *
		// Columns + x. For example, with 5 columns "2_1" becomes 7. The cells are outlined, and
		// the Msg callback OnCompleBlockMoveCallback moves on.
		case "matchCube":
			msgCallback = OnCompleBlockMoveCallback;
			
			string[] indicateRect = att["indicateRect"].Value.Split(',');
			BlockInfo[] blockInfoAry = BlockManager.Instance.BlockArray;
			List<Vector3[]> a_dotlinePosInfo = new List<Vector3[]>();
			List<BlockInfo> a_blockInfo = new List<BlockInfo>();
			int i_split_length = BlockManager.Instance.Columns;
			for(int i=0; i<indicateRect.Length; ++i) {
				int[] pos = indicateRect[i].Split('_').Select(s => Convert.ToInt32(s)).ToArray();
				BlockInfo blockInfo = blockInfoAry[pos[1] * i_split_length + pos[0]];
				a_blockInfo.Add(blockInfo);
				a_dotlinePosInfo.Add(GetBlockDotlinePosInfo(blockInfo));
			}
			DrawDotLine(a_dotlinePosInfo, a_blockInfo);
			break;
		// Outlines every non-empty preview block. Passing true makes the outline use the UI
		// camera, because these blocks sit in the UI.
		case "newBlockIndicate":
			BlockInfo[] makeNewBlockAry = BlockManager.Instance.OtherUI.PreviewBlocks;
			List<Vector3[]> dotlinePosInfo = new List<Vector3[]>();
			
			for(int i=0, i_lenth=makeNewBlockAry.Length; i<i_lenth; ++i) {
				if(makeNewBlockAry[i].b_empty == false) {
					BlockInfo blockInfo = makeNewBlockAry[i];
					dotlinePosInfo.Add(GetBlockDotlinePosInfo(blockInfo, true));
					a_blockInfos.Add(blockInfo);
				}
			}
			
			DrawDotLine(dotlinePosInfo, a_blockInfos);
			
			msgCallback = OnCompleteNewBlockIndicate;
			
			break;
		// "combineClickBlock" holds two "x_y" cells, both outlined. Spawning is blocked, and the
		// step advances from OnCombineBlockAtTuroialHandler.
		case "letsCombine":
			List<Vector3[]> a_comBineDotlinePosInfo = new List<Vector3[]>();
			int[] i_blockPos1 = tutorialInfo.Attributes["combineClickBlock"].Value.Split(',')[0].Split('_').Select(s => Convert.ToInt32(s)).ToArray();
			BlockInfo combineClickBlockInfo1 = BlockManager.Instance.GetBlockInfoAtPosIndex(i_blockPos1[0], i_blockPos1[1]);
			a_comBineDotlinePosInfo.Add(GetBlockDotlinePosInfo(combineClickBlockInfo1, false));
			a_blockInfos.Add(combineClickBlockInfo1);
			
			int[] i_blockPos2 = tutorialInfo.Attributes["combineClickBlock"].Value.Split(',')[1].Split('_').Select(s => Convert.ToInt32(s)).ToArray();
			BlockInfo combineClickBlockInfo2 = BlockManager.Instance.GetBlockInfoAtPosIndex(i_blockPos2[0], i_blockPos2[1]);
			a_comBineDotlinePosInfo.Add(GetBlockDotlinePosInfo(combineClickBlockInfo2, false));
			a_blockInfos.Add(combineClickBlockInfo2);
			
			DrawDotLine(a_comBineDotlinePosInfo, a_blockInfos);
			
			BlockTouchControl.Instance.PanelDragEnabled(true);
			b_possibleMakeBlock = false;
			break;
		case "downDrag":
			BlockTouchControl.Instance.PanelDragEnabled(true);
			cursorGuideDir = TutorialDragType.Down;
			break;
		case "successCombine":
			break;
		// Outlines the time gauge: the rectangle corners are its screen position plus or minus
		// half its widget bounds, divided by LayoutManager.pixelSizeAdjustment. The gauge alpha is
		// then set, and 1.5 seconds later MakeNewBlockDelay allows and triggers a spawn.
		case "descTimegage":
			Transform trapped = BlockManager.Instance.TimeGage.transform;
			Bounds bounds = WidgetBounds.CalculateRelativeWidgetBounds(trapped);
			Vector3 size = bounds.size; 
			
			a_comBineDotlinePosInfo = new List<Vector3[]>();
			Vector3[] posInfo = new Vector3[2];
			Vector3 screenPos = UICamera.mainCamera.WorldToScreenPoint(trapped.position);
			posInfo[0] = screenPos + new Vector3(-size.x * 0.5f, size.y * 0.5f, 0) * 1f / LayoutManager.pixelSizeAdjustment;
			posInfo[1] = screenPos + new Vector3(size.x * 0.5f, -size.y * 0.5f, 0) * 1f / LayoutManager.pixelSizeAdjustment;
			a_comBineDotlinePosInfo.Add(posInfo);
			DrawDotLine(a_comBineDotlinePosInfo);
			
			BlockManager.Instance.TimeGage.SetGageAlpha(0, 1);
			
			Invoke("MakeNewBlockDelay", 1.5f);
			break;
		// From here IsPossibleCountDown can return true, once the fever gauge reaches 1.
		case "feverCountGuide":
			b_possibleCountDown = true;
			a_comBineDotlinePosInfo = new List<Vector3[]>();
			a_comBineDotlinePosInfo.AddRange(FeverControl.Instance.GetFeverGageDotlinePosInfo());
			DrawDotLine(a_comBineDotlinePosInfo);

			msgCallback = OnCompleteEmphasisFeverGage;
			break;
		case "feverMoveUp":
			BlockTouchControl.Instance.PanelDragEnabled(true);
			cursorGuideDir = TutorialDragType.Up;
			break;
		// Same two-cell outline as letsCombine, but spawning is left as it is.
		case "feverMakeCombine":
			a_comBineDotlinePosInfo = new List<Vector3[]>();
			
			int[] i_blockPos3 = tutorialInfo.Attributes["combineClickBlock"].Value.Split(',')[0].Split('_').Select(s => Convert.ToInt32(s)).ToArray();
			BlockInfo combineClickBlockInfo3 = BlockManager.Instance.GetBlockInfoAtPosIndex(i_blockPos3[0], i_blockPos3[1]);
			a_comBineDotlinePosInfo.Add(GetBlockDotlinePosInfo(combineClickBlockInfo3, false));
			a_blockInfos.Add(combineClickBlockInfo3);
			
			int[] i_blockPos4 = tutorialInfo.Attributes["combineClickBlock"].Value.Split(',')[1].Split('_').Select(s => Convert.ToInt32(s)).ToArray();
			BlockInfo combineClickBlockInfo4 = BlockManager.Instance.GetBlockInfoAtPosIndex(i_blockPos4[0], i_blockPos4[1]);
			a_comBineDotlinePosInfo.Add(GetBlockDotlinePosInfo(combineClickBlockInfo4, false));
			a_blockInfos.Add(combineClickBlockInfo4);
			
			DrawDotLine(a_comBineDotlinePosInfo, a_blockInfos);
			
			BlockTouchControl.Instance.PanelDragEnabled(true);
			break;
		case "feverRightDragPanel":
			BlockTouchControl.Instance.PanelDragEnabled(true);
			cursorGuideDir = TutorialDragType.Right;
			break;
		case "feverLeftDragPanel":
			BlockTouchControl.Instance.PanelDragEnabled(true);
			cursorGuideDir = TutorialDragType.Left;
			break;
		case "feverDescription":
			msgCallback = OnCompleteFeverMode;
			a_comBineDotlinePosInfo = new List<Vector3[]>();
			a_comBineDotlinePosInfo.AddRange(FeverControl.Instance.GetFeverGageDotlinePosInfo());
			DrawDotLine(a_comBineDotlinePosInfo);
			break;
		// The click callback starts the fever countdown and opens every drag direction.
		case "feverPlayStart":
			msgCallback = OnClickStartFeverMode;
			break;
		}
		
		// The "msg" step was already shown through DispMsg above; this shows a Msg child for the
		// other types.
		XmlNode msgNode = node.SelectSingleNode("Msg");
		if(msgNode != null) {
			DispMsg(msgNode, msgCallback);
		}
		// Stopping before starting leaves a single hand-animation coroutine per step.
		StopCoroutine("ChkDispAnimation");
		StartCoroutine("ChkDispAnimation");
	}
	
	/// <summary>
	/// Reads an optional "delayTime" in seconds from the current step and schedules the advance.
	/// For example, "0.5" waits half a second and a missing attribute gives 0.
	/// </summary>
	private void NextReadTutorialData() {
		XmlAttributeCollection att = tutorialInfo.Attributes;
		float delayTime = att["delayTime"] != null ? Convert.ToSingle(att["delayTime"].Value) : 0;
		Invoke("ExecNextReadTutorialData", delayTime);
	}
	
	/// <summary>
	/// Advances the step index and returns quietly past the last step, leaving the index equal to
	/// Count.
	/// </summary>
	private void ExecNextReadTutorialData() {
		++i_listInfoIndex;
		if(i_listInfoIndex.Equals(tutorialTextList.Count)) { return; }
		ApplyTutorialListData(tutorialTextList[i_listInfoIndex]);
	}
	
	/// <summary>
	/// With b_full false (the scripted ending), it plays the complete effect and saves a fresh
	/// all-false flag set over any existing file. With true (CompleteTutorialData), existing flags
	/// are kept and a set is created only if none is loaded. Both paths then enter individual mode.
	/// </summary>
	private void CompleteTutorial(bool b_full = false) {
		Debug.Log("TutorialManager>CompleteTutorial ! ");
		isTutorialActive = false;
		b_possibleCountDown = false;
		RemoveEvent();
		
		// Also stops the outline animation and hand coroutines, so the lines stay static until
		// removed.
		StopAllCoroutines();
		
		GlobalConfig.GetInstance().DoneTutorial();
		
		if(b_full == false) {
			Instantiate(completeEffectPrefab);
			
			individualTutorialInfo = new IndividualTutorialInfo();
			SaveIndividualTutorialInfo();
		} else {
			if(individualTutorialInfo == null) {
				SetCacheIndividualTutorialInfo();
			}
		}
		
		SetInitIndividual();
		
		MainPanelScript.Instance.CompleteTutorial();
	}
	#region IndividualTutorial
	/// <summary>
	/// Loads the flags; when nothing can be loaded, creates and saves an all-false set so later
	/// handlers always find an object.
	/// </summary>
	private void SetCacheIndividualTutorialInfo() {
		if(OpenIndividualTutorialInfo() == null) {
			individualTutorialInfo = new IndividualTutorialInfo();
			SaveIndividualTutorialInfo();
		}
	}
	
	/// <summary>
	/// Entries are deduplicated by type only. A second Joker event is ignored even for another
	/// block, and the first entry's target is kept.
	/// </summary>
	private void AddQueueIndividual(TutorialQueueEntry t) {
		TutorialQueueEntry find = a_individualQueueInfo.Find(entry => entry.tutorialType == t.tutorialType);
		if(find == null) {
			a_individualQueueInfo.Add(t);	
		}
	}
	
	/// <summary>
	/// Acts only while the board is WaitingInput or NewBlockMaking, and never in online mode. It
	/// drops head entries whose target block has become empty; entries with a null target are never
	/// dropped. For the first remaining entry it moves the board to MakeNewBlockCheck and shows the
	/// message.
	/// </summary>
	private void ChkDispIndividualTutorial() {//개별 튜토리얼 체크 
		BlockManager.ProcessState processState = BlockManager.Instance.ProcessStateProp;
		if(processState.Equals(BlockManager.ProcessState.WaitingInput) == false && processState.Equals(BlockManager.ProcessState.NewBlockMaking) == false) {
			return;
		}
		
		if(MainPanelScript.Instance.CurrentMode == MainPanelScript.GameMode.Online) return;
		
		for(int i=0; i<a_individualQueueInfo.Count; ++i) {
			BlockInfo blockInfo = a_individualQueueInfo[i].targetBlock;
			if(blockInfo != null && blockInfo.b_empty == true) {
				a_individualQueueInfo.RemoveAt(i);
				--i;
				continue;
			}
			
			BlockManager.Instance.ChangeProcessState(BlockManager.ProcessState.MakeNewBlockCheck);
			DispIndividualMsg();
			break;
		}
	}
	
	/// <summary>
	/// Shows the head entry's first message not marked IsComplete="true", raised 110 units, and
	/// outlines its target block. It also disables dragging and hides the bottom banner. Nothing
	/// happens if a box is already up, the queue is empty or all of its messages are marked.
	/// </summary>
	private void DispIndividualMsg() {
		if(dispIndividualMsgBox == null) {
			if(a_individualQueueInfo.Count == 0) return;
			
			TutorialQueueEntry info = a_individualQueueInfo.First();
			XmlNodeList msgParentNode = info.messageNodes;
			for(int i=0; i<msgParentNode.Count; ++i) {
				XmlNode msgNode = msgParentNode[i];
				XmlAttribute att = msgNode.Attributes["IsComplete"];
				if(att == null || att.Value.Equals("false")) {
					dispIndividualMsgBox = DispMsg(msgNode, OnClickTutorialIndividualMsgBoxHandler, Vector3.up * 110);
					
					if(info.targetBlock != null) {
						List<Vector3[]> a_dotlinePosInfo = new List<Vector3[]>();
						List<BlockInfo> blockInfo = new List<BlockInfo>();
						a_dotlinePosInfo.Add(GetBlockDotlinePosInfo(info.targetBlock));
						blockInfo.Add(info.targetBlock);
						DrawDotLine(a_dotlinePosInfo, blockInfo);
					}
					
					BlockTouchControl.Instance.PanelDragEnabled(false);
					
					isTutorialActive = true;
					ADManager.GetInstance().SetVisibleBottomBanner(false);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Sets and saves the flag for the finished type. If the queue is now empty, play resumes:
	/// dragging, the time gauge turn, a process state of NewBlockMaking unless already waiting or
	/// making, the banner, and the new-block completion handler when no play is possible. Otherwise
	/// the next entry is shown.
	/// </summary>
	private void CompleteIndividualTutorial(IndividualTutorialType t) {
		switch(t) {
		case IndividualTutorialType.Joker: individualTutorialInfo.b_special_joker = true; break;
		case IndividualTutorialType.Plus: individualTutorialInfo.b_special_plus= true; break;
		case IndividualTutorialType.Bomb: individualTutorialInfo.b_special_bomb= true; break;
		case IndividualTutorialType.RemoveDisturb: individualTutorialInfo.b_special_removeDisturb= true; break;
		case IndividualTutorialType.RemoveSameColor: individualTutorialInfo.b_special_removeSameColor= true; break;
		case IndividualTutorialType.DisturbLock: individualTutorialInfo.b_disturb_lock= true; break;
		case IndividualTutorialType.DisturbOnce: individualTutorialInfo.b_disturb_once= true; break;
		case IndividualTutorialType.DisturbTwice: individualTutorialInfo.b_disturb_twice= true; break;
		case IndividualTutorialType.DisturbBuckler: individualTutorialInfo.b_disturb_buckler= true; break;
		case IndividualTutorialType.UseCombine: individualTutorialInfo.b_useCombine= true; break;
		case IndividualTutorialType.ScoreCombine: individualTutorialInfo.b_scoreCombine= true; break;
		// An unlisted type returns before anything is saved or resumed.
		default : return;
		}
		
		RemoveDotLine();
		SaveIndividualTutorialInfo();
		
		if(a_individualQueueInfo.Count == 0) {
			isTutorialActive = false;
			
			BlockTouchControl.Instance.PanelDragEnabled(true);
			BlockManager.Instance.TimeGage.StartTurn();
			
			BlockManager.ProcessState processState = BlockManager.Instance.ProcessStateProp;
			if(processState.Equals(BlockManager.ProcessState.WaitingInput) == false 
				&& processState.Equals(BlockManager.ProcessState.NewBlockMaking) == false) {
				BlockManager.Instance.ChangeProcessState(BlockManager.ProcessState.NewBlockMaking);
			}
			ADManager.GetInstance().SetVisibleBottomBanner(true);
			if(BlockManager.Instance.IsPossibleGamePlay() == false) {
				BlockManager.Instance.OnCompleteMakeNewBlockHandler();	
			}
		} else {
			DispIndividualMsg();
		}
	}
	#endregion 
	
	/// <summary>
	/// Advances the spawn index and converts each entry to {cell index, third value}. For example,
	/// with 5 columns {3,2,1} becomes {13,1}. Calling it past the last entry throws an index
	/// exception.
	/// </summary>
	public List<int[]> GetShowForceAry() {
		List<int[]> ary = a_tutorialNewBlockInfo[++i_makeNewBlockIndex];
		List<int[]> ary_convert = new List<int[]>();
		
		int i_split_length = BlockManager.Instance.Columns;
		for(int i=0; i<ary.Count; ++i) {
			ary_convert.Add(new int[]{ary[i][1] * i_split_length + ary[i][0], ary[i][2]});
		}
		
		return ary_convert;
	}
	
	/// <summary>
	/// Runs only for steps with an "ani" attribute. It hides the hand, re-centres this object and
	/// waits 0.5 seconds, then sets the animator state for the named animation. An unknown name
	/// ends without showing the hand; otherwise the hand is shown after 0.05 seconds and faded from
	/// alpha 0 to 1 over one second.
	/// </summary>
	IEnumerator ChkDispAnimation () {
		if(tutorialInfo != null) {
			XmlAttribute ani = tutorialInfo.Attributes["ani"];
			if(ani != null) {
				handCursorObject.SetActive(false);
				
				transform.localPosition = Vector3.zero;//핸드 큐에 핸드 위치 정상화  

				yield return new WaitForSeconds(0.5f);
				
				switch(ani.Value) {
				case "dragHand":
					tutorialAnimator.SetInteger("TutorialAniState", 0);
					dragHandObject.SetActive(true);
					break;
				case "leftHand":
					tutorialAnimator.SetInteger("TutorialAniState", 1);
					break;
				case "letsCombine":
					int[] i_blockPos = tutorialInfo.Attributes["combineClickBlock"].Value.Split(',')[0].Split('_').Select(s => Convert.ToInt32(s)).ToArray();
					BlockInfo combineClickBlockInfo = BlockManager.Instance.GetBlockInfoAtPosIndex(i_blockPos[0], i_blockPos[1]);
					
					// Projects the block's world position through the main camera's viewport into
					// UI camera space, then moves down by half the hand sprite's height.
					Vector3 temp_pos = UICamera.mainCamera.ViewportToWorldPoint(Camera.main.WorldToViewportPoint(combineClickBlockInfo.block.transform.position));
					transform.position = temp_pos + UICamera.mainCamera.transform.TransformVector(Vector3.down * handCursorObject.GetComponent<UISprite>().height * 0.5f);
					tutorialAnimator.SetInteger("TutorialAniState", 2);
					break;
				case "downDrag":
					tutorialAnimator.SetInteger("TutorialAniState", 3);
					break;
				case "feverMoveUp":
					tutorialAnimator.SetInteger("TutorialAniState", 4);	
					break;
				case "feverRightHand":
					tutorialAnimator.SetInteger("TutorialAniState", 5);	
					break;
				default:
					yield break;
				}
				yield return new WaitForSeconds(0.05f);
				handCursorObject.SetActive(true);
				
				TweenAlpha.Begin(handCursorObject, 0, 0);
				TweenAlpha.Begin(handCursorObject, 1, 1);
			}
		}
	}
	
	/// <summary>
	/// Stops the step animation coroutine, puts the animator at state -1 and hides both hand
	/// objects.
	/// </summary>
	private void HideAni() {
		StopCoroutine("ChkDispAnimation");

		tutorialAnimator.SetInteger("TutorialAniState", -1);
		
		handCursorObject.SetActive(false);
		dragHandObject.SetActive(false);
	}
	
	/// <summary>
	/// Decides whether a drag matches the current guide. None always refuses, AnyDirection always
	/// accepts, and a zero start or an unmoved drag refuses.
	/// </summary>
	public bool IsPossibleDragDir(Vector3 startDragPos, Vector3 endDragPos) {
		if(cursorGuideDir.Equals(TutorialDragType.None)) return false;
		
		if(cursorGuideDir.Equals(TutorialDragType.AnyDirection)) return true;
		
		if(startDragPos.Equals(Vector3.zero) || startDragPos.Equals(endDragPos)) return false;
		
		BlockTouchControl.TouchDirection dir;
		// The axis is chosen from the larger component of the start position itself, not from the
		// drag delta. Start and end are then compared on that axis.
		// The axes are BlockTouchControl's: the y tilt is left/right, the x tilt down/up.
		if(Mathf.Abs(startDragPos.x) > Mathf.Abs(startDragPos.y)) {
			dir = (startDragPos.x < endDragPos.x) ? BlockTouchControl.TouchDirection.Down : BlockTouchControl.TouchDirection.Up;
		} else {
			dir = (startDragPos.y > endDragPos.y) ? BlockTouchControl.TouchDirection.Right : BlockTouchControl.TouchDirection.Left;
		}
		
		// The mapping is crossed, as in OnTouchBlockAtTuroialHandler. For example, start (0.2,
		// 0.8) to end (0.2, 0.5): |y| is larger and y falls, giving Right, which passes only when
		// the guide is Left.
		switch(dir) {
		case BlockTouchControl.TouchDirection.Left: return cursorGuideDir.Equals(TutorialDragType.Right);
		case BlockTouchControl.TouchDirection.Right: return cursorGuideDir.Equals(TutorialDragType.Left);
		case BlockTouchControl.TouchDirection.Down: return cursorGuideDir.Equals(TutorialDragType.Down);
		case BlockTouchControl.TouchDirection.Up: return cursorGuideDir.Equals(TutorialDragType.Up);
		}
		
		return false;
	}
	
	/// <summary>
	/// Closes the last button-less box, then opens a new one. The "pos" attribute maps top, middle
	/// and bottom to 1, 0 and -1, defaulting to bottom, with unknown values giving 0. A "click"
	/// msgType gets one button using the given callback or the default advance. Any other msgType
	/// gets no buttons and is remembered in dispMsgBox. "msgType" must be present.
	/// </summary>
	private TutorialMessageBox DispMsg(XmlNode node, Action<object> callBackHandler = null, Vector3 pos = new Vector3()) {
		if(dispMsgBox != null) {
			dispMsgBox.CloseMessageBox(false);
		}
		
		TutorialMessageBox msgBox = null;
		int n_pos = 0;
		
		string s_pos = (node.Attributes["pos"] != null) ? node.Attributes["pos"].Value : "bottom";
		switch(s_pos) {
		case "top":	n_pos = 1; break;
		case "middle": n_pos = 0; break;
		case "bottom": n_pos = -1; break;
		}
		
		if(node.Attributes["msgType"].Value == "click") {
			msgBox = TutorialMessageBox.GetInstance().ShowMessage(
				StringUtil.ConvertNewlineContent(node.InnerText), 
				new string[]{ "확인" }, 
				new Action<object>[]{ (callBackHandler != null) ? callBackHandler : new Action<object>(OnClickTutorialMsgBoxHandler) },
				null,
				n_pos,
				true,
				pos
			);
			
			// characVisible="false" hides the character on click boxes only.
			if(node.Attributes["characVisible"] != null && node.Attributes["characVisible"].Value == "false") {
				msgBox.InvisibleCharac();
			}
		} else {
			msgBox = TutorialMessageBox.GetInstance().ShowMessage(StringUtil.ConvertNewlineContent(node.InnerText), null, null, null, n_pos, false);
			dispMsgBox = msgBox;
		}
		
		SoundCenter.GetInstance().PlaySound("Sounds/Common/TutorialMsgSnd");
		
		return msgBox;
	}
	
	/// <summary>
	/// Invoked 1.5 seconds after the time-gauge step; re-allows spawning and asks the block manager
	/// for a new block.
	/// </summary>
	private void MakeNewBlockDelay() {
		b_possibleMakeBlock = true;
		BlockManager.Instance.MakeNewBlock();
	}
	
	/// <summary>
	/// Queues UseCombine once RollbackCount reaches 5 and ScoreCombine once PlayCount reaches 4,
	/// each only until its flag is saved. It is called from the combine hint coroutine.
	/// </summary>
	private void ChkCombineIndividualMsg() {
		if(individualTutorialInfo.b_useCombine == false && BlockTouchControl.Instance.RollbackCount >= 5) {
			AddQueueIndividual(new TutorialQueueEntry(IndividualTutorialType.UseCombine, null));
			ChkDispIndividualTutorial();
		}
		if(individualTutorialInfo.b_scoreCombine == false && MainPanelScript.Instance.PlayCount >= 4) {
			AddQueueIndividual(new TutorialQueueEntry(IndividualTutorialType.ScoreCombine, null));
			ChkDispIndividualTutorial();
		}
	}
	
	public bool IsPossibleNewMakeBlock() { return b_possibleMakeBlock; }
	
	/// <summary>
	/// True while another spawn entry remains. For example, with 4 entries, index 2 gives 2 &lt; 3,
	/// which is true; index 3 gives false.
	/// </summary>
	public bool IsPossibleGetMakeNewBlockType() {
		return i_makeNewBlockIndex < a_tutorialNewBlockInfo.Count - 1;
	}
	
	/// <summary>
	/// Advances to the next entry and returns the third value of each token. At the last entry it
	/// reports through MessageBox and returns an empty array instead.
	/// </summary>
	public int[] GetMakeNewBlockType() {
		if(i_makeNewBlockIndex.Equals(a_tutorialNewBlockInfo.Count - 1)) {
			MessageBox.GetInstance().ShowMessage("TutorialManager>GetMakeNewBlockType  Exception i_tutorialNewBlockInfoIndex large than a_newBlockInfo count");
			return new int[0];
		}
		List<int[]> ary = a_tutorialNewBlockInfo[++i_makeNewBlockIndex];
		int[] ary_convert = new int[ary.Count];
		for(int i=0; i<ary_convert.Length; ++i) {
			ary_convert[i] = ary[i][2];
		}
		return ary_convert;
	}
	
	/// <summary>
	/// Maps the current entry, without advancing, to board cells. A Get call must have moved the
	/// index to 0 or more first.
	/// </summary>
	public BlockInfo[] GetPutPossibleNewblockAry() {
		if(a_tutorialNewBlockInfo == null) {
			MessageBox.GetInstance().ShowMessage("Exception TutorialManager a_newBlockInfo is null !!!");
			return new BlockInfo[0];
		}
		
		List<int[]> indicateArray = a_tutorialNewBlockInfo[i_makeNewBlockIndex];
		BlockInfo[] blockInfoAry = BlockManager.Instance.BlockArray;
		BlockInfo[] resultAry = new BlockInfo[indicateArray.Count];
		int i_split_length = BlockManager.Instance.Columns;
		for(int i=0; i<indicateArray.Count; ++i) {
			int[] pos = indicateArray[i];
			resultAry[i] = blockInfoAry[pos[1] * i_split_length + pos[0]];
		}
		
		return resultAry;
	}
	
	/// <summary>
	/// True only when the current step has an "isCombine" attribute whose value is not "false".
	/// tutorialInfo must already be set by a step.
	/// </summary>
	public bool IsPossibleCombine() {
		if(tutorialInfo.Attributes["isCombine"] == null || tutorialInfo.Attributes["isCombine"].Value.Equals("false")) {
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// For example, with the feverCountGuide flag set, a gauge of 1.0 gives true and 0.99 gives
	/// false.
	/// </summary>
	public bool IsPossibleCountDown(float f_feverGage) { return (b_possibleCountDown && f_feverGage >= 1); }
	
	/// <summary>
	/// Only the first button carries an action. Confirming resets b_inited, deletes the flags file
	/// and clears the global tutorial state; the in-memory flags are kept.
	/// </summary>
	public void ClearTutorialCacheData() {
		MessageBox.GetInstance().ShowMessage("튜토리얼 완료 데이터를 삭제 하시겠습니까?", new string[]{"예", "아니오"}, new Action<object>[]{
			new Action<object>(o => {
				b_inited = false;
				File.Delete(localFilePath);
				
				GlobalConfig.GetInstance().ClearTutorialCache();
				
				MessageBox.GetInstance().ShowMessage("Clear Tutorial Cache !");
			})
		});
	}
	
	public void CompleteTutorialData() {
		CompleteTutorial(true);
	}
	
	/// <summary>
	/// Token counts of every spawn entry except entry 0. For example, entries of 3, 2 and 4 tokens
	/// give [2, 4].
	/// </summary>
	public int[] GetTutorialCubePattern() {
		if(isTutorialActive == false || a_tutorialNewBlockInfo == null || a_tutorialNewBlockInfo.Count == 0) return new int[0];
		int[] ary = new int[a_tutorialNewBlockInfo.Count - 1];
		for(int i=1; i<a_tutorialNewBlockInfo.Count; ++i) {
			ary[i-1] = a_tutorialNewBlockInfo[i].Count;
		}
		return ary;
	}

	/// <summary>
	/// HideHandCursor stops every coroutine and removes the outlines before the new cursor
	/// coroutine starts.
	/// </summary>
	public void DispHandCursor(BlockTouchControl.TouchDirection e) {
		HideHandCursor();
		StartCoroutine("ExecDispHandCursor", e);
	}
	
	public void DispCombineHintCursor(PlayGuideModule.HintResult e) {
		HideHandCursor();
		StartCoroutine("ExecDispCombineHandCursor", e);
	}
	
	/// <summary>
	/// Directions map to animator states Left 5, Right 1, Up 6 and Down 3. If the animator already
	/// has that state, nothing changes. Otherwise the hand is hidden at state -1 for one frame
	/// before the new state is set.
	/// </summary>
	IEnumerator ExecDispHandCursor(BlockTouchControl.TouchDirection e) {
		int i_animatorState = -1;
		switch(e) {
		case BlockTouchControl.TouchDirection.Left:i_animatorState = 5;break;
		case BlockTouchControl.TouchDirection.Right:i_animatorState = 1;break;
		case BlockTouchControl.TouchDirection.Up:i_animatorState = 6;break;
		case BlockTouchControl.TouchDirection.Down:i_animatorState = 3;break;
		}

		if(!tutorialAnimator.GetInteger ("TutorialAniState").Equals(i_animatorState)) {
			transform.localPosition = Vector3.zero;
			
			tutorialAnimator.SetInteger("TutorialAniState", -1);
			handCursorObject.SetActive(false);
			
			yield return new WaitForEndOfFrame();

			tutorialAnimator.SetInteger ("TutorialAniState", i_animatorState);
			handCursorObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Loops until stopped, normally by HideHandCursor. It outlines the two hinted blocks, then
	/// alternates a tap animation (state 2) at the first block for 0.9 seconds with the direction
	/// swipe at the centre for 1.25 seconds. e.blocks needs at least two entries.
	/// </summary>
	IEnumerator ExecDispCombineHandCursor(PlayGuideModule.HintResult e) {
		ChkCombineIndividualMsg();
		
		int i_animatorState = -1;
		switch(e.direction) {
		case BlockTouchControl.TouchDirection.Left:i_animatorState = 5;break;
		case BlockTouchControl.TouchDirection.Right:i_animatorState = 1;break;
		case BlockTouchControl.TouchDirection.Up:i_animatorState = 6;break;
		case BlockTouchControl.TouchDirection.Down:i_animatorState = 3;break;
		}

		BlockInfo[] cubeAry = e.blocks;
		Vector3 targetCubePos = UICamera.mainCamera.ViewportToWorldPoint(Camera.main.WorldToViewportPoint(cubeAry[0].block.transform.position)) + UICamera.mainCamera.transform.TransformVector(Vector3.down * handCursorObject.GetComponent<UISprite>().height * 0.5f);
		handCursorObject.SetActive(true);
		
		List<Vector3[]> comBineDotlinePosInfo = null;
		List<BlockInfo> a_emphasisBlocks = new List<BlockInfo>();
		comBineDotlinePosInfo = new List<Vector3[]>();
		comBineDotlinePosInfo.Add(GetBlockDotlinePosInfo(cubeAry[0]));
		a_emphasisBlocks.Add(cubeAry[0]);

		comBineDotlinePosInfo.Add(GetBlockDotlinePosInfo(cubeAry[1]));
		a_emphasisBlocks.Add(cubeAry[1]);
		
		DrawDotLine(comBineDotlinePosInfo, a_emphasisBlocks);
		
		while(true) {
			transform.position = targetCubePos;
			tutorialAnimator.SetInteger("TutorialAniState", -1);
			handCursorObject.SetActive(false);
			yield return new WaitForEndOfFrame();
			
			tutorialAnimator.SetInteger("TutorialAniState", 2);
			handCursorObject.SetActive(true);
			yield return new WaitForSeconds(0.9f);
			
			tutorialAnimator.SetInteger("TutorialAniState", -1);
			handCursorObject.SetActive(false);
			yield return new WaitForEndOfFrame();
			
			transform.localPosition = Vector3.zero;
			tutorialAnimator.SetInteger("TutorialAniState", i_animatorState);
			handCursorObject.SetActive(true);
			
			yield return new WaitForSeconds(1.25f);
		}
	}
	
	/// <summary>
	/// Stops every coroutine on this object, including outline animation, step animation and hint
	/// loops.
	/// </summary>
	public void HideHandCursor() {
		StopAllCoroutines();
		tutorialAnimator.SetInteger("TutorialAniState", -1);
		handCursorObject.SetActive(false);
		RemoveDotLine();
	}
	
	/// <summary>
	/// Only toggles the hand object; animator state and coroutines are left running.
	/// </summary>
	public void DispHandlCursorAsPause(bool b) {
		handCursorObject.SetActive(b);
	}
	
	public bool IsDisplayIndividualMsgBox() { return dispIndividualMsgBox != null; }//개별 튜토리얼이 진행되는지 체크 
	
	/// <summary>
	/// Only the touch listener is checked, so all four listeners are registered together or not at
	/// all.
	/// </summary>
	private void AddEvent() {
		if(BlockTouchControl.Instance.HasEventListener(BlockTouchEvent.TouchEventName, gameObject, "OnTouchBlockAtTuroialHandler") == false) {
			BlockTouchControl.Instance.AddEventListener(BlockTouchEvent.TouchEventName, gameObject, "OnTouchBlockAtTuroialHandler");
			BlockTouchControl.Instance.AddEventListener(BlockTouchControl.CombineBlockEventName, gameObject, "OnCombineBlockAtTuroialHandler");
			
			BlockManager.Instance.AddEventListener(BlockManager.CompleteGameStartMotionEvent, gameObject, "OnCompleteGameStartMotionHandler");
		
			FeverControl.Instance.AddEventListener(FeverControl.FeverModeChangedEvent, gameObject, "OnChangeFevermodeHandler");
		}
	}
	
	/// <summary>
	/// Each listener group is removed only if present, so calling this twice is harmless.
	/// </summary>
	private void RemoveEvent() {
		BlockTouchControl blockTouchControl = BlockTouchControl.Instance;
		if(blockTouchControl.HasEventListener(BlockTouchEvent.TouchEventName, gameObject, "OnTouchBlockAtTuroialHandler")) {
			blockTouchControl.RemoveEventListener(BlockTouchEvent.TouchEventName, gameObject, "OnTouchBlockAtTuroialHandler");
			blockTouchControl.RemoveEventListener(BlockTouchControl.CombineBlockEventName, gameObject, "OnCombineBlockAtTuroialHandler");
		}
		if(BlockManager.Instance.HasEventListener(BlockManager.CompleteGameStartMotionEvent, gameObject, "OnCompleteGameStartMotionHandler")) {
			BlockManager.Instance.RemoveEventListener(BlockManager.CompleteGameStartMotionEvent, gameObject, "OnCompleteGameStartMotionHandler");
		}
		if(FeverControl.Instance.HasEventListener(FeverControl.FeverModeChangedEvent, gameObject, "OnChangeFevermodeHandler")) {
			FeverControl.Instance.RemoveEventListener(FeverControl.FeverModeChangedEvent, gameObject, "OnChangeFevermodeHandler");	
		}
	}
	
	/// <summary>
	/// Listens for special and disturb blocks and process-state changes; the check on the special
	/// listener keeps repeated SetInitIndividual calls from adding duplicates.
	/// </summary>
	private void AddEvent_individualTutorial() {
		BlockItemManager blockItemManager = BlockManager.Instance.ItemManager;
		if(blockItemManager.HasEventListener(BlockItemManager.SpecialBlockEventName, gameObject, "OnApplySpecialBlockHandler") == false) {
			blockItemManager.AddEventListener(BlockItemManager.SpecialBlockEventName, gameObject, "OnApplySpecialBlockHandler");
			blockItemManager.AddEventListener(BlockItemManager.DisturbBlockEventName, gameObject, "OnApplyDisturbBlockHandler");
			
			BlockManager.Instance.AddEventListener(BlockManager.ChangeProcessStateEvent, gameObject, "OnChangeBlockStateHandlerAtTutorialManager");
		}
	}
	
	private void RemoveEvent_individualTutorial() {
		BlockItemManager blockItemManager = BlockManager.Instance.ItemManager;
		if(blockItemManager.HasEventListener(BlockItemManager.SpecialBlockEventName, gameObject, "OnApplySpecialBlockHandler")) {
			blockItemManager.RemoveEventListener(BlockItemManager.SpecialBlockEventName, gameObject, "OnApplySpecialBlockHandler");
			blockItemManager.RemoveEventListener(BlockItemManager.DisturbBlockEventName, gameObject, "OnApplyDisturbBlockHandler");
			
			BlockManager.Instance.RemoveEventListener(BlockManager.ChangeProcessStateEvent, gameObject, "OnChangeBlockStateHandlerAtTutorialManager");
		}
	}	
	
	/// <summary>
	/// Each Info node holds comma-separated "a_b_c" tokens. For example, "1_2_3,4_0_1" becomes
	/// [[1,2,3],[4,0,1]]; a non-integer part throws FormatException.
	/// </summary>
	private List<List<int[]>> MakeNewBlockInfo(XmlDocument xmlDoc) {
		List<List<int[]>> ary = new List<List<int[]>>();
		XmlNodeList tutorialNewBlockInfo = xmlDoc.SelectNodes("/Data/NewBlockInfo/Info");
		
		for(int i = 0; i < tutorialNewBlockInfo.Count; ++i) {
			string[] info = tutorialNewBlockInfo[i].InnerText.Split(',');
			
			List<int[]> convert = new List<int[]>();
			for(int ii=0; ii<info.Length; ++ii) {
				convert.Add(info[ii].Split('_').Select(s => Convert.ToInt32(s)).ToArray());
			}
			ary.Add(convert);
		}
		return ary;
	}
	
	//강조할 라인 출력 
	private void DrawDotLine(List<Vector3[]> a_dotlinePosInfo, List<BlockInfo> blockInfo = null) {
		// Replaces any outlines with one rectangle per pair of screen points (first corner,
		// opposite corner), then restarts the animation. With blocks given, the animation redraws
		// rectangle i from block i every frame.
		if(a_emphasisLines == null) a_emphasisLines = new List<VectorLine>();
		
		RemoveDotLine(false);
		for(int i=0; i<a_dotlinePosInfo.Count; ++i) {
			// Five points are enough for MakeRect to draw a closed rectangle as one continuous
			// line.
			VectorLine line = new VectorLine(string.Format("TutorialEmphasisLine{0}", i), new List<Vector2>(5), dotLineTexture, dotLineWidth, LineType.Continuous, Joins.Fill);
			line.textureScale = dotLineTextureScale;
			line.SetColor(dotLineColor);
			
			line.MakeRect(a_dotlinePosInfo[i][0], a_dotlinePosInfo[i][1]);
			
			line.layer = i_depth;
			line.Draw();
			
			a_emphasisLines.Add(line);
		}
		StopCoroutine("AnimateDottedlineOffset");
		StartCoroutine("AnimateDottedlineOffset", (blockInfo != null) ? blockInfo : new List<BlockInfo>());//출력 경로 부드럽게 처리 
	}
	
	/// <summary>
	/// Destroys the stored lines and empties the list; callers use it when a step or message no
	/// longer needs its outline.
	/// </summary>
	private void RemoveDotLine(bool b_delDotLineAry = true) {
		if(a_emphasisLines != null && a_emphasisLines.Count > 0) {
			for(int i=0; i<a_emphasisLines.Count; ++i) {
				VectorLine.Destroy(a_emphasisLines);
			}
			a_emphasisLines.Clear();
		}
	}
	
	/// <summary>
	/// An empty block list only scrolls the texture. Otherwise each rectangle is rebuilt every
	/// frame so it follows moving blocks, using the UI camera for preview blocks. The offset for
	/// Time.time = 1.3 is -2.6 % 1 = -0.6, since C# keeps the dividend's sign.
	/// </summary>
	IEnumerator AnimateDottedlineOffset(List<BlockInfo> blockInfo) {
		if(blockInfo.Count == 0) {
			while(true) {
				for (int i = 0; i < a_emphasisLines.Count; ++i ) {
					VectorLine line = a_emphasisLines[i];
					line.textureOffset = -Time.time*2 % 1.0f;
				}
				yield return null;
			}
		}
		
		while(true) {
			for(int i=0; i<a_emphasisLines.Count; ++i) {
				VectorLine line = a_emphasisLines[i];
				Vector3[] posAry = GetBlockDotlinePosInfo(blockInfo[i], BlockManager.Instance.OtherUI.PreviewBlocks.Contains(blockInfo[i]));
				line.MakeRect(posAry[0], posAry[1]);
				line.Draw();
				line.textureOffset = -Time.time*2 % 1.0f;
			}
			yield return null;
		}
	}
	
	/// <summary>
	/// Uses half the block's x scale as half-size and shifts the centre by that amount against
	/// BlockTouchControl's forward. For example, scale 1 gives corners at centre ± (0.5, -0.5, 0)
	/// before projection. The main camera projects board blocks and the UI camera projects preview
	/// blocks.
	/// </summary>
	private Vector3[] GetBlockDotlinePosInfo(BlockInfo blockInfo, bool b_newBlock = false) {
		Vector3[] resultPosAry = new Vector3[2];
		
		float ys = blockInfo.block.transform.localScale.x * 0.5f;
		Vector3 localTopLeftLocalScalePos = new Vector3(-ys, ys, 0);
		Vector3 localRightPosZero = BlockTouchControl.Instance.transform.forward * ys * -1;
		
		Camera getCamera = (!b_newBlock) ? Camera.main : UICamera.mainCamera;
		
		resultPosAry[0] = getCamera.WorldToScreenPoint(blockInfo.block.transform.position + localRightPosZero + localTopLeftLocalScalePos);
		resultPosAry[1] = getCamera.WorldToScreenPoint(blockInfo.block.transform.position + localRightPosZero - localTopLeftLocalScalePos);
		
		return resultPosAry;
	}
	
	//개별 튜토리얼
	
	private IndividualTutorialInfo OpenIndividualTutorialInfo() {
		// Returns the loaded flags and also stores them in the field. No file gives null. Any read
		// failure, including a type the binder rejects, is reported through MessageBox and gives
		// null.
		try {
			if(File.Exists(localFilePath)) {
				using(FileStream stream = new FileStream(localFilePath, FileMode.Open)) {
					BinaryFormatter binaryFormatter = new BinaryFormatter();
					binaryFormatter.Binder = new IndividualTutorialInfoBinder();
					individualTutorialInfo = (IndividualTutorialInfo)binaryFormatter.Deserialize(stream);
					return individualTutorialInfo;
				}
			}
			return null;
		} catch(Exception e) {
			MessageBox.GetInstance().ShowMessage("TutorialManager>OpenIndividualTutorialInfo exception :" + e.Message + " ::"  + e.StackTrace);
		}
		return null;
	}
	
	/// <summary>
	/// FileMode.Create replaces the whole file with the current flags; exceptions are reported, not
	/// rethrown.
	/// </summary>
	private void SaveIndividualTutorialInfo() {	
		try {
			using(FileStream stream = new FileStream(localFilePath, FileMode.Create)) {
				BinaryFormatter binaryFormatter = new BinaryFormatter();
				binaryFormatter.Serialize(stream, individualTutorialInfo);
			}
		} catch(Exception e) {
			MessageBox.GetInstance().ShowMessage("TutorialManager>SaveIndividualTutorialInfo exception :" + e.Message + " ::"  + e.StackTrace);
		}
	}
	
	////////////////////////// Event Handler ////////////////////////// 
	private void OnCompleteGameStartMotionHandler(GameEvent e) {
		// The first step is applied one second after the board's start motion finishes.
		Invoke("StartTutorialList", 1f); 
	}
	
	/// <summary>
	/// Ignored under AnyDirection. A drag matching the guide (with left and right crossed) clears
	/// the guide, disables dragging, closes the button-less box, hides the hand and advances. A
	/// None guide never matches.
	/// </summary>
	public void OnTouchBlockAtTuroialHandler(BlockTouchEvent e) {
		if(cursorGuideDir.Equals(TutorialDragType.AnyDirection)) return;
		
		bool b_clear = false;
		switch(e.direction) {
		case BlockTouchControl.TouchDirection.Right: 
			if(cursorGuideDir.Equals(TutorialDragType.Left)) b_clear = true;
			break;
		case BlockTouchControl.TouchDirection.Left: 
			if(cursorGuideDir.Equals(TutorialDragType.Right)) b_clear = true;
			break;
		case BlockTouchControl.TouchDirection.Down: 
			if(cursorGuideDir.Equals(TutorialDragType.Down)) b_clear = true;
			break;
		case BlockTouchControl.TouchDirection.Up:
			if(cursorGuideDir.Equals(TutorialDragType.Up)) b_clear = true;
			break;
		}
		
		if(b_clear) {
			cursorGuideDir = TutorialDragType.None;
			BlockTouchControl.Instance.PanelDragEnabled(false);
			
			if(dispMsgBox != null) {
				dispMsgBox.CloseMessageBox(false);
			}
			HideAni();
			
			NextReadTutorialData();
		}
	}
	
	/// <summary>
	/// Any combine event ends the current combine step: dragging stops, the box, outlines and hand
	/// go away, and the next step is scheduled.
	/// </summary>
	private void OnCombineBlockAtTuroialHandler(BlockCombineEventArgs e) {
		BlockTouchControl.Instance.PanelDragEnabled(false);
		
		if(dispMsgBox != null) {
			dispMsgBox.CloseMessageBox(false);
		}
		RemoveDotLine();
		HideAni ();
		NextReadTutorialData();
	}
	
	/// <summary>
	/// Tells the caller whether the leftDragPanel step is active, i.e. between that step and the
	/// matchCube click.
	/// </summary>
	public bool OnCompleteBlockMoveHandler() {
		if(b_clickStartMsg == true) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Only while the tutorial is not done. It builds a detached "click" List element holding
	/// completeMsg; without a "pos" attribute, DispMsg puts it at the bottom.
	/// </summary>
	private void OnChangeFevermodeHandler(FeverEventArgs c) {
		if(c.b_doneTutorial == false) {
			XmlDocument temp = new XmlDocument();
			XmlElement node = temp.CreateElement("List");
			node.SetAttribute("msgType", "click");
			node.InnerText = completeMsg;
			BlockTouchControl.Instance.PanelDragEnabled(false);
			DispMsg(node, OnClickFinishBasicTutorial);
		}
	}

	/// <summary>
	/// Default callback for click messages: hides the hand and schedules the next step.
	/// </summary>
	private void OnClickTutorialMsgBoxHandler(object o) {
		HideAni();
		NextReadTutorialData();
	}
	
	/// <summary>
	/// After the matchCube message, spawning is blocked and the block manager is told the move
	/// completed before the next step is scheduled.
	/// </summary>
	private void OnCompleBlockMoveCallback(object o) {
		b_possibleMakeBlock = false;
		b_clickStartMsg = false;
		
		BlockManager.Instance.OnCompleteBlockMoveHandler(false);
		Invoke("CallNewBlockHandler", 1f);
		
		RemoveDotLine();
		
		NextReadTutorialData();
	}
	
	private void CallNewBlockHandler() {
	}
	
	/// <summary>
	/// Confirms the preview: spawning is re-allowed, the outlines go and a new block is made before
	/// advancing.
	/// </summary>
	private void OnCompleteNewBlockIndicate(object o) {
		b_possibleMakeBlock = true;
		
		RemoveDotLine();
		
		BlockManager.Instance.MakeNewBlock();
		
		NextReadTutorialData();
	}
	
	private void OnSuccessCombine(object o) {

	}

	private void OnCompleteEmphasisFeverGage(object o) {
		RemoveDotLine();
		
		NextReadTutorialData();
	}
	
	/// <summary>
	/// Fever countdown starts and every drag direction is accepted from now on.
	/// </summary>
	private void OnClickStartFeverMode(object o) {
		FeverControl.Instance.StartDecreaseFeverCountFromTutorial();
		
		BlockTouchControl.Instance.PanelDragEnabled(true);
		
		cursorGuideDir = TutorialDragType.AnyDirection;
	}
	
	private void OnCompleteFeverMode(object o) {
		RemoveDotLine();
		
		NextReadTutorialData();
	}
	
	/// <summary>
	/// Plays the ending effect on every non-empty block, staggered by 0.052 seconds: the first at
	/// 0, the second at 0.052, the tenth at 0.468. It then completes the tutorial, returns to the
	/// intro panel after one second and plays the ending sound.
	/// </summary>
	private void OnClickFinishBasicTutorial(object o) {
		BlockInfo[] blockAry = BlockManager.Instance.BlockArray;
		BlockInfo blockInfo = null;
		Vector3 targetPos = Quaternion.FromToRotation(Vector3.forward, Vector3.left).eulerAngles;
		float fSequenceTime = 0;
		for(int c=0; c<blockAry.Length; c++) {
			blockInfo = blockAry[c];
			if(blockInfo.b_empty == true) continue;
			
			blockInfo.block.DispEndingEffect(0.3f, fSequenceTime, targetPos);
			fSequenceTime += 0.052f;
		}
		
		CompleteTutorial();
		
		MainPanelScript.Instance.Invoke("GotoIntroPanel", 1f);//메인 화면으로 이동 
		
		SoundCenter.GetInstance().PlaySound("Sounds/Common/BlocksEndingSnd");
	}
	//개별 튜토리얼 
	private void OnApplySpecialBlockHandler(SpecialBlockEventArgs e) {
		// Ignored while a tutorial is active. It loads or creates the flags if needed, then queues
		// each special type only while its flag is false.
		if(isTutorialActive) return;
		
		if(individualTutorialInfo == null) {
			SetCacheIndividualTutorialInfo();
		}
		
		IndividualTutorialType t = IndividualTutorialType.Joker;
		switch(e.blockType) {
		case SpecialItemType.Joker: if(individualTutorialInfo.b_special_joker) return; else t = IndividualTutorialType.Joker; break;
		case SpecialItemType.Plus: if(individualTutorialInfo.b_special_plus) return; else t = IndividualTutorialType.Plus; break;
		case SpecialItemType.Bomb: if(individualTutorialInfo.b_special_bomb) return; else t = IndividualTutorialType.Bomb; break;
		case SpecialItemType.RemoveDisturb: if(individualTutorialInfo.b_special_removeDisturb) return; else t = IndividualTutorialType.RemoveDisturb; break;
		case SpecialItemType.RemoveSameColor: if(individualTutorialInfo.b_special_removeSameColor) return; else t = IndividualTutorialType.RemoveSameColor; break;
		default: return;
		}
		AddQueueIndividual(new TutorialQueueEntry(t, e.blockInfo));
		ChkDispIndividualTutorial();
	}
	
	/// <summary>
	/// Same as the special handler for disturb blocks, except the flags are not loaded here, so
	/// individualTutorialInfo must already be set.
	/// </summary>
	private void OnApplyDisturbBlockHandler(DisturbBlockEventArgs e) {
		if(isTutorialActive) return;
		
		IndividualTutorialType t = IndividualTutorialType.Joker;
		switch(e.blockType) {
		case DisturbBlockType.Lock: if(individualTutorialInfo.b_disturb_lock) return; else t = IndividualTutorialType.DisturbLock; break;
		case DisturbBlockType.Once: if(individualTutorialInfo.b_disturb_once) return; else t = IndividualTutorialType.DisturbOnce; break;
		case DisturbBlockType.Twice: if(individualTutorialInfo.b_disturb_twice) return; else t = IndividualTutorialType.DisturbTwice; break;
		case DisturbBlockType.Buckler: if(individualTutorialInfo.b_disturb_buckler) return; else t = IndividualTutorialType.DisturbBuckler; break;
		default: return;
		}
		AddQueueIndividual(new TutorialQueueEntry(t, e.blockInfo));
		ChkDispIndividualTutorial();
	}
	
	private void OnChangeBlockStateHandlerAtTutorialManager(BlockStateEvent e) {
	}
	
	/// <summary>
	/// Marks the head entry's first unmarked message IsComplete="true". If that was its last
	/// message, the entry is dequeued and completed; otherwise the next message is shown after 0.5
	/// seconds. With three messages, clicks 1 and 2 re-show, and click 3 completes. Marks live on
	/// the loaded XML until SetInitIndividual reloads it. An empty queue returns the board to
	/// WaitingInput.
	/// </summary>
	private void OnClickTutorialIndividualMsgBoxHandler(object o) {
		dispIndividualMsgBox = null;
		
		if(a_individualQueueInfo.Count > 0) {
			TutorialQueueEntry info = a_individualQueueInfo.First();
			XmlNodeList msgParentNode = info.messageNodes;
			
			for(int i = 0; i < msgParentNode.Count; ++i) {
				XmlNode msgNode = msgParentNode[i];
				XmlAttribute att = msgNode.Attributes["IsComplete"];
				if(att == null || att.Value.Equals("false")) {
					((XmlElement)msgNode).SetAttribute("IsComplete", "true");
					if(i.Equals(msgParentNode.Count - 1)) {
						a_individualQueueInfo.RemoveAt(0);
						CompleteIndividualTutorial(info.tutorialType);
						return;
					}
					break;
				}
			}

			Invoke("DispIndividualMsg", 0.5f);
		} else {
			BlockManager.Instance.ChangeProcessState(BlockManager.ProcessState.WaitingInput);
		}
	}
	
	/// <summary>
	/// Maps its type to a relative XPath, takes that List's children as the message sequence, and
	/// overwrites each one's text with the localized child at the same path and position. The path
	/// must exist under individualTutorialNode; a localization failure is reported and the file
	/// texts are kept.
	/// </summary>
	private class TutorialQueueEntry {
		public IndividualTutorialType tutorialType;//튜토리얼 type가 위치해 있을 node Tag 
		public XmlNodeList messageNodes;
		/// <summary>
		/// Block the explanation points at; null for the combine types, which
		/// ChkDispIndividualTutorial never drops.
		/// </summary>
		public BlockInfo targetBlock;
		public TutorialQueueEntry(IndividualTutorialType tutorialType, BlockInfo targetBlock) {
			this.tutorialType = tutorialType;
			this.targetBlock = targetBlock;
			
			string tutorialTypeXMLPath = string.Empty;
			switch(tutorialType) {
			case IndividualTutorialType.Joker: tutorialTypeXMLPath = "SpecialBlock/List[@name='joker']"; break;
			case IndividualTutorialType.Plus: tutorialTypeXMLPath = "SpecialBlock/List[@name='plus']"; break;
			case IndividualTutorialType.Bomb: tutorialTypeXMLPath = "SpecialBlock/List[@name='bomb']"; break;
			case IndividualTutorialType.RemoveDisturb: tutorialTypeXMLPath = "SpecialBlock/List[@name='removeDisturb']"; break;
			case IndividualTutorialType.RemoveSameColor: tutorialTypeXMLPath = "SpecialBlock/List[@name='removeSameColor']"; break;
			case IndividualTutorialType.DisturbLock: tutorialTypeXMLPath = "DisturbBlock/List[@name='lock']"; break;
			case IndividualTutorialType.DisturbOnce: tutorialTypeXMLPath = "DisturbBlock/List[@name='once']"; break;
			case IndividualTutorialType.DisturbTwice: tutorialTypeXMLPath = "DisturbBlock/List[@name='twice']"; break;
			case IndividualTutorialType.DisturbBuckler: tutorialTypeXMLPath = "DisturbBlock/List[@name='buckler']"; break;
			case IndividualTutorialType.UseCombine: tutorialTypeXMLPath = "CombineDesc/List[@name='useCombine']"; break;
			case IndividualTutorialType.ScoreCombine: tutorialTypeXMLPath = "CombineDesc/List[@name='scoreCombine']"; break;
			default: return;
			} 
			
			messageNodes = TutorialManager.Instance.individualTutorialNode.SelectSingleNode(tutorialTypeXMLPath).ChildNodes;
			
			try {
				if(TutorialManager.Instance.tutorialIndividualText == null) {
					TutorialManager.Instance.tutorialIndividualText = LocalizeModule.Instance.LocalizeDocument.SelectSingleNode("/Data/Tutorial/Individual");
				}
				XmlNodeList fixMsg = TutorialManager.Instance.tutorialIndividualText.SelectSingleNode(tutorialTypeXMLPath).ChildNodes;
				for(int i=0, i_loof=messageNodes.Count; i<i_loof; ++i) {
					messageNodes[i].InnerText = fixMsg[i].InnerText;
				}
			} catch(Exception e) {
				string message = "TutorialManager>IndividualQueueInfo Exception :" + e.Message;
				MessageBox.GetInstance().ShowMessage(message);
			}
		}
	}
	
	/// <summary>
	/// BinaryFormatter needs Serializable, and these field names make up the saved data, so
	/// changing the fields can stop older files from loading.
	/// </summary>
	[Serializable]
	private class IndividualTutorialInfo {//개별 튜토리얼 Info 
		public bool b_special_joker;
		public bool b_special_plus;
		public bool b_special_bomb;
		public bool b_special_removeDisturb;
		public bool b_special_removeSameColor;	
		
		public bool b_disturb_lock;
		public bool b_disturb_once;
		public bool b_disturb_twice;
		public bool b_disturb_buckler;
	
		public bool b_useCombine;
		public bool b_scoreCombine;	
  	}
  	
  	/// <summary>
  	/// Resolves only the exact full name of IndividualTutorialInfo, whatever the assembly name. Any
  	/// other type throws, and OpenIndividualTutorialInfo reports that and returns null.
  	/// </summary>
  	private sealed class IndividualTutorialInfoBinder : SerializationBinder {
  		public override Type BindToType(string assemblyName, string typeName) {
  			if(typeName == typeof(IndividualTutorialInfo).FullName) {
  				return typeof(IndividualTutorialInfo);
  			}
  			throw new SerializationException("Unexpected type in tutorial info :" + typeName);
  		}
  	}
  	
  	/// <summary>
  	/// Each value has one flag field, one case in CompleteIndividualTutorial and one XPath in
  	/// TutorialQueueEntry, so a new value needs all three.
  	/// </summary>
  	private enum IndividualTutorialType {//개별 튜토리얼 type 
		//특수 블럭 종류 
		Joker,//조커 
		Plus,//Plus 
		Bomb,//폭탄 
		RemoveDisturb,
		RemoveSameColor,
		
		//방해 블럭 종류 
		DisturbLock,//Lock 
		DisturbOnce,//1단계 방해 
		DisturbTwice,//2단계 방해 
		DisturbBuckler,//쉴드 
		
		//조합 종류 
		UseCombine,
		ScoreCombine,
  	}
  	
  	/// <summary>
  	/// The guide direction a drag must match. None refuses every drag and AnyDirection accepts
  	/// every one.
  	/// </summary>
  	private enum TutorialDragType {
  		None = 0,
  		Right = 1,
  		Left = 2,				
  		Up = 3,
  		Down = 4,
  		AnyDirection = 5
  	}
}
