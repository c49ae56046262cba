/*
 * Runs a computer opponent for a versus block-matching mode. A singleton is created on first
 * request and kept across scene loads. It listens for game-state changes and block crashes, and on
 * start it resets per-stage state and runs two coroutines: a turn timer and a drag AI. Both
 * coroutines finish with StopAllCoroutines, so whichever completes first cancels the other.
 * OnStartLastNewMakeBlockFromVSBlockManager restarts both for the next turn, while crash events
 * add score and are forwarded to the item manager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class JellyGoMode : MonoBehaviour
{
	/// <summary>
	/// Shared across instances. SetStage and StartMatchJellygo set it true and InitUseJellygo
	/// clears it; OnChangeGameModeAtJellygo uses it to decide whether the listeners stay
	/// registered.
	/// </summary>
	static bool isStageActive;
	static JellyGoMode instance;
	int score;
	/// <summary>
	/// Limits the remove-two-line item to one use per stage, since only SetStage resets it.
	/// </summary>
	bool itemUsed;
	bool twoLineRemoved;
	/// <summary>
	/// The delays are drawn from the pools without replacement, and an empty pool is refilled from
	/// its table, so every value in a table is used once before any value repeats.
	/// </summary>
	List<float> normalDelayTimes = new List<float>{ 1.0f, 1.2f, 1.5f, 1.8f, 2f, 2.2f, 2.4f, 2.7f, 3f, 3.2f, 3.5f };
	List<float> normalDelayPool = new List<float>();
	List<float> fewBlockDelayTimes = new List<float>{ 0.5f, 0.8f, 0.9f, 1f, 1.3f, 1.5f, 1.8f, 2f };
	List<float> fewBlockDelayPool = new List<float>();
	public static bool IsStageActive {get {return isStageActive;}}
	public int Score {get {return score;}}
	public bool TwoLineRemoved {get {return twoLineRemoved;}}
	/// <summary>
	/// Start runs after AddComponent attaches the component, and that is where the event listeners
	/// get registered.
	/// </summary>
	public static JellyGoMode GetInstance()
		{
			if(instance == null)
			{
				GameObject newObject = new GameObject();
				newObject.name = "VSJellygoObj";
				instance = newObject.AddComponent<JellyGoMode>();
				DontDestroyOnLoad(newObject);
			}
			return instance;
		}
	void Start()
		{
			AddEvent();
		}
	void SetStage()
		{
			isStageActive = true;
			itemUsed = false;
			twoLineRemoved = false;
			score = 0;
		}
	/// <summary>
	/// StopAllCoroutines runs before the new coroutines start so that no timer or AI from a
	/// previous round survives. The opening AI turn uses a fixed 2-second delay.
	/// </summary>
	void GameStart()
		{
			SetStage();
			SendMultiplayPacket(4, BlockManager.Instance.GetShowForceAry());
			StopAllCoroutines();
			StartTurntimeCount();
			StartCoroutine(StartDragAI(2f));
		}
	void GameOut()
		{
			StopAllCoroutines();
		}
	IEnumerator StartDragAI(float delaySeconds)
		{
			twoLineRemoved = false;
			// With 19 or more visible blocks and the item still unused, the AI tries the item
			// after half a second. If the item succeeds, the turn ends with no drag.
			if(BlockManager.Instance.GetCntVisibleBlock(VSBlockManager.Instance.Blocks) >= 19 && !itemUsed)
			{
				yield return new WaitForSeconds(0.5f);
				if(UseItem(BlockItemKind.RemoveTwoLine))
				{
					AfterDragAI();
					yield break;
				}
			}

			// -1 acts as a sentinel: the delay is drawn from the pools and waited only before the
			// drag. Any other value is waited both here and before the drag, so StartDragAI(2f)
			// waits about 4 seconds plus the pause.
			if(delaySeconds == -1f)
			{
				delaySeconds = GetDragAIDelayTime();
			}
			else
			{
				yield return new WaitForSeconds(delaySeconds);
			}

			PlayGuideModule guideModule = MainPanelScript.Instance.PlayGuide;
			BlockInfo[] visibleBlocks = VSBlockManager.Instance.Blocks;
			PlayGuideModule.HintResult bestDragInfo = guideModule.GetBestDragInfo(visibleBlocks);
			float pauseSeconds = UnityEngine.Random.Range(0.6f, 0.8f);
			BlockTouchControl.TouchDirection touchMode;

			// A zero score means no scoring drag was found, so a random direction 0 to 3 is cast.
			// If any combinable group exists, its first block is iced after the pause.
			if(bestDragInfo.score == 0)
			{
				touchMode = (BlockTouchControl.TouchDirection)UnityEngine.Random.Range(0, 4);
				List<BlockInfo[]> combineGroups = guideModule.GetPossibleCombineblock(visibleBlocks);
				if(combineGroups.Count > 0)
				{
					yield return new WaitForSeconds(pauseSeconds);
					BlockManager.Instance.SameBlockToIceDisp(combineGroups[0][0], false, visibleBlocks);
				}
			}
			else
			{
				if(bestDragInfo.hasResult && bestDragInfo.blocks.Length > 0)
				{
					yield return new WaitForSeconds(pauseSeconds);
					BlockManager.Instance.SameBlockToIceDisp(bestDragInfo.blocks[0], false, visibleBlocks);
				}
				else if(UnityEngine.Random.Range(0, 3) != 0)
				{
					// This branch is reached when the best drag has no blocks, and it runs with a
					// 2-in-3 chance because Range(0, 3) returns 0, 1 or 2.
					List<BlockInfo[]> combineCandidates = guideModule.GetPossibleCombineblock(visibleBlocks);
					if(combineCandidates.Count > 0)
					{
						// True for a block outside the first combine group. The group is iced only
						// if the best drag holds at least one such block; an empty blocks array
						// makes Find return null, so nothing is iced.
						Predicate<BlockInfo> isNotInCombineGroup = candidateBlock => System.Array.Find(combineCandidates[0], block => block.IsSame(candidateBlock)) == null;
						if(System.Array.Find(bestDragInfo.blocks, isNotInCombineGroup) != null)
						{
							yield return new WaitForSeconds(pauseSeconds);
							BlockManager.Instance.SameBlockToIceDisp(combineCandidates[0][0], false, visibleBlocks);
						}
					}
				}
				// Every nonzero-score case drags in the guide's direction, whether or not a block
				// was iced.
				touchMode = bestDragInfo.direction;
			}

			yield return new WaitForSeconds(delaySeconds);
			VSBlockManager.Instance.DragTouchPanel(touchMode, BlockManager.Instance.GetSendVSModeBlockVisibleInfo(visibleBlocks));
			AfterDragAI();
		}
	void AfterDragAI()
		{
			StopAllCoroutines();
		}
	void StartTurntimeCount()
		{
			StartCoroutine(ExecStartTurntimeCount());
		}
	IEnumerator ExecStartTurntimeCount()
		{
			// The turn length depends on the current drag count; when the wait ends, the turn is
			// closed.
			int turnTimeSeconds = BlockManager.Instance.TimeGage.GetTurnTimePerDragCount(VSManager.Instance.touchControl.DragCount);
			yield return new WaitForSeconds(turnTimeSeconds);
			AfterTurntimeCount();
		}
	/// <summary>
	/// Stops the AI, turns fever off, spawns a new block and then raises the drag count, so the
	/// next turn's time comes from the updated count.
	/// </summary>
	void AfterTurntimeCount()
		{
			StopAllCoroutines();
			VSFeverControl.Instance.ApplyFeverMode(false, false);
			VSBlockManager.Instance.MakeNewBlockFromJellygo();
			VSManager.Instance.touchControl.IncreaseDragCount();
		}
	public void AfterExplodeBlock()
		{
			VSBlockManager.Instance.MakeNewBlockFromJellygo();
		}
	/// <summary>
	/// Keeps a running total, shows it on the top panel and passes the increment on to the item
	/// manager.
	/// </summary>
	public void AddScore(int addScore)
		{
			score += addScore;
			VSManager.Instance.topPanel.AddScore(false, score, 0, addScore);
			VSBlockManager.Instance.ItemManager.OnAddScoreFromVSjellygo(addScore);
		}
	public void StartMatchJellygo()
		{
			isStageActive = true;
			VSManager.Instance.StartMatchJellygo();
		}
	/// <summary>
	/// Builds the packet and feeds it straight into the local receive handler under the "jellygo"
	/// tag, as if it had arrived.
	/// </summary>
	public void SendMultiplayPacket(int packetType, object data)
		{
			byte [] packet = MultiplayModule.GetInstance().MakeSendPacket(packetType, MultiplayModule.GetInstance().ConvertToByte(data));
			MultiplayModule.GetInstance().OnRealTimeMessageReceived(true, "jellygo", packet);
		}
	public void LaunchVSReadyUIPanel()
		{
			InitUseJellygo();
		}
	void InitUseJellygo()
		{
			isStageActive = false;
		}
	/// <summary>
	/// Only RemoveTwoLine is handled. The method returns false when the item was already used, when
	/// the manager declines, or for any other kind.
	/// </summary>
	bool UseItem(BlockItemKind itemKind)
		{
			switch(itemKind)
			{
				case BlockItemKind.RemoveTwoLine:
				{
					if(itemUsed)
					{
						break;
					}

					List<BlockInfo> removeBlocks;
					if(VSBlockManager.Instance.UseItem_RemoveTwoLine(out removeBlocks))
					{
						itemUsed = true;
						twoLineRemoved = true;
						VSBlockManager.Instance.ExecUseItem_RemoveTwoLine(removeBlocks);
						return true;
					}
				}
				break;
			}
			return false;
		}
	void AddEvent()
		{
			MainPanelScript.Instance.AddEventListener(MainPanelScript.ChangeGameModeEvent, gameObject, "OnChangeGameModeAtJellygo");
			AddMainPanelEvent();
		}
	void AddMainPanelEvent()
		{
			// The HasEventListener check prevents double registration. The crash listener is added
			// and removed together with the state listener.
			if (!MainPanelScript.Instance.HasEventListener(GameStateEvent.ChangeState, gameObject, "OnChangeGameStateAtJellygo"))
			{
				MainPanelScript.Instance.AddEventListener(GameStateEvent.ChangeState, gameObject, "OnChangeGameStateAtJellygo");
				VSBlockManager.Instance.AddEventListener (BlockCrashEvent.CrashBlock, gameObject, "OnCrashBlockHandlerAtVSJellygo");
			}
		}
	void RemoveMainPanelEvent()
		{
			if (MainPanelScript.Instance.HasEventListener(GameStateEvent.ChangeState, gameObject, "OnChangeGameStateAtJellygo"))
			{
				MainPanelScript.Instance.RemoveEventListener(GameStateEvent.ChangeState, gameObject, "OnChangeGameStateAtJellygo");
				VSBlockManager.Instance.RemoveEventListener(BlockCrashEvent.CrashBlock, gameObject, "OnCrashBlockHandlerAtVSJellygo");
			}
		}
	float GetDragAIDelayTime()
		{
			float delayTime = 0;
			// With 7 or fewer visible blocks the few-block table (0.5 to 2 s) is used, otherwise
			// the normal table (1 to 3.5 s). GetRange copies the whole table into the pool.
			if(BlockManager.Instance.GetCntVisibleBlock(VSBlockManager.Instance.Blocks) <= 7)
			{
				if(fewBlockDelayPool.Count == 0)
				{
					fewBlockDelayPool = fewBlockDelayTimes.GetRange(0, fewBlockDelayTimes.Count);
				}
				int index = UnityEngine.Random.Range(0, fewBlockDelayPool.Count);
				delayTime = fewBlockDelayPool[index];
				fewBlockDelayPool.RemoveAt(index);
			}
			else
			{
				if(normalDelayPool.Count == 0)
				{
					normalDelayPool = normalDelayTimes.GetRange(0, normalDelayTimes.Count);
				}
				int index = UnityEngine.Random.Range(0, normalDelayPool.Count);
				delayTime = normalDelayPool[index];
				normalDelayPool.RemoveAt(index);
				if(VSFeverControl.Instance.IsFeverMode)
				{
					// In fever mode the normal delay shrinks by 30%; for example, 2.0 s becomes
					// 1.4 s.
					delayTime *= 0.7f;
				}
			}
			return delayTime;
		}
	void OnChangeGameModeAtJellygo(GameEvent gameEvent)
		{
			if(isStageActive)
			{
				AddMainPanelEvent();
			}
			else
			{
				RemoveMainPanelEvent();
			}
		}
	void OnChangeGameStateAtJellygo(GameStateEvent gameStateEvent)
		{
			switch(gameStateEvent.State)
			{
				case GameStateEvent.GameState.Start:
				{
					// Start is deferred by 0.1 s through Invoke. Stop2 additionally clears the
					// stage-active flag before stopping.
					Invoke("GameStart", 0.1f);
				}
				break;

				case GameStateEvent.GameState.GameOver:
				{
					GameOut();
				}
				break;

				case GameStateEvent.GameState.Stop2:
				{
					InitUseJellygo();
					GameOut();
				}
				break;
			}
		}
	void OnCrashBlockHandlerAtVSJellygo(BlockCrashEvent crashEvent)
		{
			// The score comes from config using the combo count, block groups and kind.
			int crashScore = GlobalConfig.GetInstance().ConfigData.GetScore(crashEvent.ComboCount, crashEvent.BlockGroups, crashEvent.Kind);
			AddScore(crashScore);
			VSBlockManager.Instance.ItemManager.OnCrashBlockHandlerFromVSJellygo(crashEvent);
		}
	public void OnStartLastNewMakeBlockFromVSBlockManager()
		{
			// The -1 delay makes the AI draw its delay from the pools.
			StartCoroutine(StartDragAI(-1));
			StartTurntimeCount();
		}
	public void OnFullBlockNotmatchCube()
		{
			// A full board with no match ends the turn at once, exactly as an expired timer would.
			AfterTurntimeCount();
		}
}
