/*
 * Tracks a batch of pending block explosions keyed by grid position and reports when the batch is
 * done. StartReadyExplode clears any previous batch and arms the finish flag. Each AddReadyExplode
 * records a key and starts a coroutine that waits, then calls ExplodeBlock to drop that key. When
 * the armed list empties, state is reset and VSBlockManager.AfterExplorerBlock is called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VSBlockMakeModule : MonoBehaviour
{
	#region Articles

	public static VSBlockMakeModule Instance;

	private bool IsFinishMake = false;
	private float OneBlockExplodeTerm;
	private List<string> ExecuteList;

	#endregion

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		SetInit();
		AddEvent();
	}

	private void SetInit()
	{
		ExecuteList = new List<string>();
		// Extra wait added to every scheduled explosion; with an interval of 1.0, each delay grows
		// by 0.7 seconds.
		OneBlockExplodeTerm = BlockManager.Instance.ExplodeInterval * 0.7f;
	}

	private void Reset()
	{
		IsFinishMake = false;
		// Stopping coroutines keeps timers from an abandoned batch from removing keys re-added in
		// the next one.
		StopAllCoroutines();
		ExecuteList.Clear();
	}

	public void StartReadyExplode()
	{
		Reset();
		IsFinishMake = true;
	}

	public void AddReadyExplode(BlockInfo _blockInfo, float _tempTime)
	{
		ExecuteList.Add(string.Format("{0}_{1}", _blockInfo.GridX, _blockInfo.GridY));

		// Item blocks wait at least their effect time plus 0.1; for example, a default item given
		// 0.1 gets max(0.3, 0.2) = 0.3.
		if (_blockInfo.e_itemIndex != SpecialItemType.EMPTY)
		{
			float dieTerm = 0.1f;
			switch (_blockInfo.e_itemIndex)
			{
				//아이템 블럭
				case SpecialItemType.NUMBER:
					_tempTime = Mathf.Max(BlockManager.Instance.ElectricWait + dieTerm, _tempTime);
					break;
				//아이템 블럭
				case SpecialItemType.BAR:
					_tempTime = Mathf.Max(BlockManager.Instance.EaseDuration + dieTerm, _tempTime);
					break;
				default:
				{
					_tempTime = Mathf.Max(0.3f, dieTerm + _tempTime);
					break;
				}
			}
		}

		StartCoroutine(ExecExplodeBlock(_blockInfo, _tempTime));
	}

	public void AddEmptyExplode(BlockInfo _blockInfo, float _tempTime)
	{
		AddReadyExplode(_blockInfo, _tempTime);
	}

	public void ExplodeBlock(BlockInfo _blockInfo)
	{
		string cIndex = string.Format("{0}_{1}", _blockInfo.GridX, _blockInfo.GridY);

		// Keys not pending are ignored, and a key added twice must be removed twice before the
		// count can reach zero.
		if (ExecuteList.Find(compareList => { return compareList.Equals(cIndex); }) != null)
		{
			ExecuteList.Remove(cIndex);
		}
		else
		{
			return;
		}

		if (IsFinishMake && ExecuteList.Count == 0)
		{
			Reset();
			VSBlockManager.Instance.AfterExplorerBlock();
		}
	}

	private IEnumerator ExecExplodeBlock(BlockInfo _blockInfo, float _tempTime)
	{
		yield return new WaitForSeconds(_tempTime + OneBlockExplodeTerm);
		ExplodeBlock(_blockInfo);
	}

	public int GetRemainExplodeCubeCnt()
	{
		return ExecuteList.Count;
	}

	private void AddEvent()
	{
		// The string names the handler method defined below.
		MainPanelScript.Instance
			.AddEventListener(GameStateEvent.CHANGE
				, gameObject
				, "ChangeGameStateHandlerAtVSMakeModule"
				, 0
				, false
				, string.Empty);
	}

	private void ChangeGameStateHandlerAtVSMakeModule(GameStateEvent sender)
	{
		GameStateEvent.GameState iEvent = sender.State;

		switch (iEvent)
		{
			case GameStateEvent.GameState.Start:
				Reset();
				break;
			default:
				break;
		}
	}
}
