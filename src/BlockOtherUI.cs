/*
 * Shows a row of preview blocks under PreviewRoot and can restore an earlier row. Game-state
 * events reach the handler registered in Start, which builds the four preview slots on Start,
 * hides or shows the root on other states, and clears the rollback cache on Ended.
 * DispPreviewBlock stores the index from which slots count as new, then restarts a coroutine that
 * waits half a second before filling each slot. CacheRollbackInfo snapshots the current slot types
 * so that Rollback can show them again with their stored index.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Collections;

public class BlockOtherUI : MonoBehaviour ,IFeverHost{

	/// <summary>
	/// Static and zero until SetInit sets it to a fifth of BlockManager.BlockSize;
	/// MakePreviewDispBlock spaces slots by it, so SetInit must run first or every slot gets the
	/// same position.
	/// </summary>
	public static float PreviewBlockSpacing  = 0;
	public GameObject PreviewRoot;
	public Transform t_hitAlert;
	/// <summary>
	/// Slot index from which preview slots are shown as new; slots below it are shown as not new.
	/// </summary>
	private int rollbacklastidx = 0;
	private Vector3 eulerAnglestemp;
	private BlockInfo[] previewBlockObjs;
		#region Button Right
		/// <summary>
		/// Holds at most two snapshots, each paired by list position with the start index that was
		/// current when it was taken.
		/// </summary>
		private class RollbackCache
		{
			public  List<int> 		NewBlockStartIndices;//lastidx
			public  List<int[]> 	BlockTypeSnapshots;//lastblocks

			public RollbackCache()
			{
				BlockTypeSnapshots 		= new List<int[]>();
				NewBlockStartIndices = new List<int>();
			 }

			public void CacheData (BlockInfo[] previewBlockObjs,int rollbacklastidx)
			{
				NewBlockStartIndices.Add (rollbacklastidx);

				int[] blcoks = new int[previewBlockObjs.Length];

				for (int i = 0; i < blcoks.Length; i++)
				{
					// Empty slots are stored as -1, the same value MakeNewBlockTypeExec passes for
					// slots beyond the given array.
					blcoks[i] = previewBlockObjs[i].b_empty ? -1 : previewBlockObjs[i].i_type;
				}

				BlockTypeSnapshots.Add(blcoks);

				// Caps the history at two; after a third call the first snapshot and its index are
				// both dropped, keeping the two lists aligned.
				if (BlockTypeSnapshots.Count > 2) 
				{
					
					BlockTypeSnapshots.RemoveAt(0);
					NewBlockStartIndices.RemoveAt(0);
				}
			}
			/// <summary>
			/// Returns the newest snapshot and its index, then clears both lists, so a second
			/// Rollback needs a new CacheData call first; the lists must not be empty when this
			/// runs.
			/// </summary>
			public int[] Rollback(ref int rollbacklastidx)
			{
				int[] res =BlockTypeSnapshots.Last();
				rollbacklastidx = NewBlockStartIndices.Last();
				
				BlockTypeSnapshots.Clear();
				NewBlockStartIndices.Clear();
				
				return res;
			}

			public void ResetCacheData ()
			{
				
				NewBlockStartIndices.Clear();
				BlockTypeSnapshots.Clear();
			}
		}
		private RollbackCache _cwork;
		#endregion

		public BlockInfo[] PreviewBlocks
		{
			get
			{
				return this.previewBlockObjs;
			}
		}

		void Start () 
		{
			
				
				if (PreviewRoot == null) 
				{
					 
					MessageBox.GetInstance ().ShowMessage ("BlockOtherUI>Start Exception previewBlockObjs is null ! ");
				}
			
				eulerAnglestemp = Quaternion.FromToRotation(Vector3.forward, Vector3.right).eulerAngles;
				
				_cwork = new RollbackCache();
				AddEvent();
		}

			void	GameStart ()
			{
				// Builds slots on first start or when the block type array is longer than the
				// current row; the cache is reset on each start so a rollback never reaches into
				// an earlier game.
				if (previewBlockObjs  == null || BlockManager.Instance.NewBlockTypeArray.Length >previewBlockObjs.Length) 
				{
					MakePreviewDispBlock();
				}
				  
				PreviewRoot.SetActive (false);
				ResetCacheData();
			}

		void GameOver()
		{

			PreviewRoot.SetActive(false);
		}

		public void SetInit()
		{

			BlockOtherUI.PreviewBlockSpacing = BlockManager.BlockSize * 0.2f;

			Transform boxTran = BlockTouchControl.Instance.transform;
			Vector3 boxScale = boxTran.localScale;

			// Top-left corner of the touch box, found by moving from its centre half its scale
			// left and half its scale up.
			Vector3 previewBlockBorderpos  = boxTran.position + ( Vector3.left*boxScale.x*0.5f + Vector3.up*boxScale.y*0.5f);
			Vector3 orignpoint 			   = UICamera.mainCamera.ViewportToWorldPoint (Vector3.zero);
			// Maps the corner from the main camera's world space through viewport space into the
			// UI camera's world space.
			previewBlockBorderpos = UICamera.mainCamera.ViewportToWorldPoint (Camera.main.WorldToViewportPoint (previewBlockBorderpos));
			// Offsets the root by half a spacing right and 1.2 spacings up, then takes the depth
			// of the UI camera's viewport origin.
			previewBlockBorderpos += Vector3.right * PreviewBlockSpacing * 0.5f + Vector3.up * PreviewBlockSpacing * 1.2f;
			previewBlockBorderpos.z = orignpoint.z;
			PreviewRoot.transform.position = previewBlockBorderpos;
		}

		private void MakePreviewDispBlock()
		{
			int len = 4;
			// Slot count is fixed at four, so an existing four-slot row is kept as is.
			if (previewBlockObjs != null && len.Equals (previewBlockObjs.Length))
				return;
			
			if (previewBlockObjs != null) 
			{
				for (int i = 0; i < previewBlockObjs.Length; i++) 
				{
					GameObject.Destroy (previewBlockObjs [i].block.gameObject);
				}
				previewBlockObjs = null;
			}
			previewBlockObjs = new BlockInfo[len];
			Vector3 newpos;

			int layer = LayerMask.NameToLayer("PreviewBlockLayer");
			float wseper = PreviewBlockSpacing * 0.1f;

			GameObject tempObj;
			Block component;
		 
			for(int i=0; i<len; i++)
			{
				
				// Slot i sits at i times 1.1 spacings; for example, spacing 0.2 gives x values 0,
				// 0.22, 0.44 and 0.66.
				newpos = Vector3.zero + Vector3.right*i * (PreviewBlockSpacing + wseper);
				tempObj = Instantiate(BlockManager.Instance.EffectPrefab) as GameObject;
				tempObj.name = "MakePreviewDispBlock" + i;
				tempObj.transform.parent = PreviewRoot.transform;
				tempObj.transform.localScale = Vector3.one;
				tempObj.transform.localPosition = Vector3.zero;
				
				
				tempObj.layer = layer;
				component = tempObj.AddComponent<Block>();
				
				
				previewBlockObjs[i] = new BlockInfo(i, 0, 0, BlockMakeType.PreviewBlock, newpos, component, PreviewRoot.transform);
				component.SetBlock( previewBlockObjs[i] );
			}
			
		}

		public void CacheRollbackInfo ()
		{
			_cwork.CacheData(previewBlockObjs, rollbacklastidx);
		}

		public void Rollback ()
		{
			int rollbacklidx = 0;

			int [] res = _cwork.Rollback(ref rollbacklidx);
			
			DispPreviewBlock (res  ,rollbacklidx);
		}

		/// <summary>
		/// Resets the cache data.
		/// </summary>
		public void ResetCacheData()
		{
			_cwork.ResetCacheData();
		}

		/// <summary>
		/// Disps the tutorial new block.
		/// </summary>
		/// <param name="isDisp">If set to <c>true</c> is disp.</param>
		public void DispTutorialNewBlock(bool isDisp)
		{
			for (int i = 0; i<previewBlockObjs.Length; i++) 
			{
				previewBlockObjs[i].block.DispTutorialMatchBlock(isDisp);
			}

		}
		#region event system
		/// <summary>
		/// Adds the event.
		/// </summary>
		void AddEvent()
		{
				// The handler is found by its method name, so renaming
				// ChangeGameStateAtBlockOtherUIHandler stops event delivery; the check avoids
				// registering twice.
				if (!MainPanelScript.Instance.HasEventListener(GameStateEvent.ChangeGameState, gameObject, "ChangeGameStateAtBlockOtherUIHandler"))
		{
			MainPanelScript.Instance.AddEventListener(GameStateEvent.ChangeGameState, gameObject, "ChangeGameStateAtBlockOtherUIHandler", -1, false, this.GetType().Name);
			}
		}
		#endregion
		public void DispPreviewBlock(int[] newrandomblock ,int rlasttypeidx)
		{
			this.rollbacklastidx = rlasttypeidx;
			// The coroutine is stopped and started by name, since a string StopCoroutine only
			// reaches string-started coroutines; a display still waiting out its delay is
			// replaced.
			StopCoroutine("MakeNewBlockTypeExec");
			StartCoroutine("MakeNewBlockTypeExec", newrandomblock);
		}
		
		IEnumerator MakeNewBlockTypeExec( int[] blockTypes)
		{
			for (int cancelIndex = 0; cancelIndex < previewBlockObjs.Length; cancelIndex++)
			{
				LeanTween.cancel (previewBlockObjs[cancelIndex].block.gameObject);
			}
			yield return new WaitForSeconds(0.5f);
			
			PreviewRoot.gameObject.SetActive(true);
			
			Vector3 identityEulerAngles = Quaternion.identity.eulerAngles;
			
			int count = previewBlockObjs.Length;
			for (int i = 0; i < count; i++) 
			{
				
				// Slots beyond the array get -1; with rollbacklastidx 2 and types {3,5,1}, slots 0
				// and 1 show 3 and 5 as not new, slot 2 shows 1 as new, and slot 3 gets -1 as new.
				int inTypeIdx = i < blockTypes.Length?blockTypes[i]:-1;
				
				previewBlockObjs [i].DispPreviewBlock (i,identityEulerAngles, inTypeIdx, i >= 	rollbacklastidx);
			}
			
			
		}

		public void SetInvisiblePreviewblocks()
		{
			PreviewRoot.gameObject.SetActive(false);
		}
		#region event 
		/// <summary>
		/// Changes the state of the game at block other UI handler.
		/// </summary>
		private void ChangeGameStateAtBlockOtherUIHandler(GameStateEvent aMEvent)
		{
			switch(aMEvent.State)
			{
			case GameStateEvent.GameState.Stop2:
				PreviewRoot.gameObject.SetActive(false);
				// Stopping coroutines also drops a pending MakeNewBlockTypeExec, which would
				// otherwise reactivate the root after its delay.
				StopAllCoroutines ();
				// Before the first game start (GameStart) there are no preview blocks.
				for (int i = 0; previewBlockObjs != null && i < previewBlockObjs.Length; i++)
				{
					LeanTween.cancel(previewBlockObjs[i].block.gameObject);
				}
				break;
			case GameStateEvent.GameState.Hide:
				PreviewRoot.gameObject.SetActive(false);
				break;
			case GameStateEvent.GameState.Start:
				GameStart();
				break;
			case GameStateEvent.GameState.Pause:
				PreviewRoot.gameObject.SetActive(false);
				break;
			case GameStateEvent.GameState.Show:
				PreviewRoot.gameObject.SetActive(true);
				break;
			case GameStateEvent.GameState.Ended:
				ResetCacheData();
				GameOver();
				break;
			}
			
		}
		#endregion 
}
