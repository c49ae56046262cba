/*
 * Queues special item blocks and disturb blocks for the VS board, then places them on it. Item
 * thresholds and disturb intervals are read once from the XML config. Crash events, score events,
 * process-state changes and each ApplySpecialBlock call advance counters; when a counter passes
 * its threshold, a request goes into PendingSpecialBlocks or PendingDisturbBlocks.
 * ApplySpecialBlock and ApplyDisturbBlock drain those queues onto eligible blocks, and entries
 * that cannot be placed stay queued for a later call. GameStart must run first, because it creates
 * the lists and loads the config.
 */
using UniLinq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VSBlockItemManager : MonoBehaviour {

	/// <summary>
	/// Each entry holds an item type and an optional target block; entries whose target is still
	/// null get a random eligible block in ApplySpecialBlock.
	/// </summary>
	public List<BlockItemManager.PendingSpecialBlock> PendingSpecialBlocks;
	public List<BlockItemManager.PendingDisturbBlock> PendingDisturbBlocks;
	/// <summary>
	/// Set when a RemoveDisturb item is used, and cleared when the block manager reaches
	/// WaitingInput.
	/// </summary>
	[HideInInspector]
	public bool IsRemoveDisturbActive;

	public GameObject SamecubeEffectPrefab;

	bool isInit = false;
	/// <summary>
	/// Maps each special item type to the minimum JellyGoMode score needed before MakeSpecialBlock
	/// will queue it.
	/// </summary>
	Dictionary<SpecialItemType,int> specialBlocksInfo;
	/// <summary>
	/// Maps each disturb type to the minimum touch-control DragCount needed before
	/// IsPossibleDisturbBlockInScore allows it.
	/// </summary>
	Dictionary<DisturbBlockType,int> disturbBlocksInfo;
	/// <summary>
	/// Pool of same-color effect objects; inactive ones are reused by GetSamecubeItemSpriteObj.
	/// </summary>
	List<SamecubeEffectObj> samecubeItemObjs;

	#region value to set Prop
	int jokerTurn;
	/// <summary>
	/// Counts same-colour blocks toward the SamecolorBomb threshold samecollorTurn, not toward a
	/// Joker.
	/// </summary>
	int jokerAcc;

	int giftTurn;
	int giftAcc;

	/// <summary>
	/// Minimum length of the largest combined group needed for a Bomb; no counter goes with it.
	/// </summary>
	int bombTurn;

	int samecollorTurn;

	int removeDisTurn;
	int removeDisAcc;

	/// <summary>
	/// The lock interval and the buckler and once-shield terms below are lowered during play toward
	/// their minimums; ResetSpecialNDisturbProp does not restore them.
	/// </summary>
	int lockTerm;
	int lockDecreaseTermChk;
	int lockDecrease;
	int lockMinDecrease;
	int lastStepInTurnInLock;
	int lockTurnInGame;

	int onceShieldTerm;
	int onceDecreaseScoreChk;
	int onceDecrease;
	int onceMinDecrease;
	int onceShieldAccEvtEnable;
	int onceShieldAccScore;

	/// <summary>
	/// Used as a percentage: a shield roll below this value gives a TwinceShield.
	/// </summary>
	int twinceShieldTurn;
	int twinceDecreaseScoreChk;
	int twinceDecrease;
	int twinceMinDecrease;
	int twinceLastStepInTurn;
	int twinceShieldAccScore;

	int bucklerTerm;
	int bucklerDecreaseScoreChk;
	int bucklerDecrease;
	int bucklerMinDecrease;
	int lastStepInTurnInBucklerTerm;
	int bucklerAccScore;
	#endregion

	#region public set
	/// <summary>
	/// Runs once per component. It creates the queues and the effect pool and loads the config, so
	/// later games keep the same pool.
	/// </summary>
	void SetInit()
	{
		if(isInit)
			return;

		isInit = true;

		PendingSpecialBlocks = new List<BlockItemManager.PendingSpecialBlock>();
		PendingDisturbBlocks = new List<BlockItemManager.PendingDisturbBlock>();

		samecubeItemObjs = new List<SamecubeEffectObj>();

		UpdateSpecialNDisturbCondition();
	}

	public void GameStart()
	{
		if(!isInit)
			SetInit();

		// Clears only the accumulators; the adjusted lockTerm, bucklerTerm, onceShieldTerm and
		// twinceShieldTurn keep their values.
		ResetSpecialNDisturbProp();

		IsRemoveDisturbActive = false;

		PendingSpecialBlocks = new List<BlockItemManager.PendingSpecialBlock>();
		PendingDisturbBlocks = new List<BlockItemManager.PendingDisturbBlock>();
	}

	/// <summary>
	/// Makes the all special blocks.
	/// </summary>
	void MakeAllSpecialBlocks()
	{
		// The lock path does not use this value; it only satisfies the out parameter.
		bool isFasterThanOnce;

		if(IsPossibleDisturbBlockInScore(DisturbBlockType.Lock, out isFasterThanOnce) && !VSFeverControl.Instance.IsFeverMode)
		{
			// Counts calls to ApplySpecialBlock. The counter resets only when a lock is actually
			// queued, so a failed attempt is retried on every later call.
			lastStepInTurnInLock ++;
			if(lastStepInTurnInLock >= lockTerm)
			{
				if(MakeDisturbBlock(DisturbBlockType.Lock))
				{
					lastStepInTurnInLock = 0;
				}
			}

			lockTurnInGame ++;
			// Every lockDecreaseTermChk calls, lockTerm moves by lockDecrease and never drops
			// below lockMinDecrease; e.g. create 5, decrease -1, minDecrease 2 gives 5, 4, 3, 2,
			// 2.
			if(lockTurnInGame >= lockDecreaseTermChk)
			{
				lockTurnInGame %= lockDecreaseTermChk;
				lockTerm = Mathf.Max(lockMinDecrease, lockTerm + lockDecrease);
			}
		}
	}

	/// <summary>
	/// Makes the special block.
	/// </summary>
	public bool MakeSpecialBlock(SpecialItemType blockType = SpecialItemType.None, BlockInfo fixedBlock = null, bool forDebug = false)
	{
		if(VSFeverControl.Instance.IsFeverMode || specialBlocksInfo == null)
			return false;

		if(!JellyGoMode.IsStageActive)
			return false;

		// With no type given, the type is the enum value 1 or 2, picked at random.
		SpecialItemType reqBlockType = blockType == SpecialItemType.None ? (SpecialItemType)(Random.Range(0,2)+1) : blockType;

		int jelly = JellyGoMode.GetInstance().Score;
		int reqScore = 0;
		// The switch uses the type as passed, so a None request keeps reqScore at 0 and always
		// passes the score check.
		switch(blockType)
		{
		case SpecialItemType.Joker:
			reqScore = specialBlocksInfo[SpecialItemType.Joker];
			break;
		case SpecialItemType.Gift:
			reqScore = specialBlocksInfo[SpecialItemType.Gift];
			break;
		case SpecialItemType.Bomb:
			reqScore = specialBlocksInfo[SpecialItemType.Bomb];
			break;
		case SpecialItemType.SamecolorBomb:
			reqScore = specialBlocksInfo[SpecialItemType.SamecolorBomb];
			break;
		case SpecialItemType.RemoveDisturb:
			reqScore = specialBlocksInfo[SpecialItemType.RemoveDisturb];
			break;
		}

		// forDebug skips only the score gate; fever mode and an inactive stage still refuse the
		// request.
		if(jelly < reqScore && !forDebug)
			return false;

		this.PendingSpecialBlocks.Add(new BlockItemManager.PendingSpecialBlock(fixedBlock, reqBlockType));
		return true;
	}

	/// <summary>
	/// Makes the disturb block.
	/// </summary>
	public bool MakeDisturbBlock(DisturbBlockType eDistType = DisturbBlockType.None)
	{
		if(VSFeverControl.Instance.IsFeverMode || disturbBlocksInfo == null)
			return false;

		if(!JellyGoMode.IsStageActive)
			return false;

		// Starts true, so a None type queues an entry without calling any maker.
		bool isMade = true;
		BlockInfo fixedBlock = null;

		switch(eDistType)
		{
		case DisturbBlockType.Lock:
			// The maker is called with false here and with true in ApplyDisturbBlock; only its
			// result decides whether an entry is queued.
			isMade = BlockManager.Instance.MakeLockBlock(ref fixedBlock, false, VSBlockManager.Instance.Blocks);
			break;
		case DisturbBlockType.OnceShield:
		case DisturbBlockType.TwinceShield:
			isMade = BlockManager.Instance.MakeShieldBlock(eDistType, ref fixedBlock, false, VSBlockManager.Instance.Blocks);
			break;
		case DisturbBlockType.Buckler:
			isMade = BlockManager.Instance.MakeBucklerBlock(ref fixedBlock, false, VSBlockManager.Instance.Blocks);
			break;
		}

		if(isMade)
			this.PendingDisturbBlocks.Add(new BlockItemManager.PendingDisturbBlock(eDistType));

		return isMade;
	}

	/// <summary>
	/// Uses the special item block.
	/// </summary>
	public void UseSpecialItemBlock(BlockInfo useBlockObj, SpecialItemType changeType)
	{
		BlockItemManager blockManager = BlockManager.Instance.ItemManager;
		BlockInfo[] blockInfoArr = VSBlockManager.Instance.Blocks;

		switch(changeType)
		{
		// Joker needs no action on use; Gift returns at once.
		case SpecialItemType.Joker:
			break;
		case SpecialItemType.Gift:
			return;
		case SpecialItemType.Bomb:
			float terms = BlockManager.Instance.ExplodeInterval;
			float maxDelay = 0f;
			// Bomb explodes every block in the used block's row, then every block in its column.
			// Each block's delay grows with its distance; e.g. used at GridX 3, block at GridX 5,
			// CrossDistanceRate 0.1 gives a delay of 0.2.
			List<BlockInfo> crossItemBlocks = blockManager.GetCrossItemBlocks("x", useBlockObj, blockInfoArr);
			int useIdxInXLine = useBlockObj.GridX;
			int bombCount = 0;
			float delay = 0f;
			float termPerImove = blockManager.CrossDistanceRate;
			if(crossItemBlocks.Count > 0)
			{
				foreach(BlockInfo block in crossItemBlocks)
				{
					// b_crossItemCombine marks blocks already handled, so the block where the row
					// and column meet, or one set earlier, is not exploded twice.
					if(block==useBlockObj || block.b_crossItemCombine)
						continue;
					
					block.b_crossItemCombine = true;
					delay = Mathf.Abs( block.GridX - useIdxInXLine) * termPerImove;
					
					if( block.ExplorerBlock(terms, delay, 0, false, e_itemIndex: SpecialItemType.Bomb) )
					{
						maxDelay = Mathf.Max(maxDelay, (terms + delay));
					}
					bombCount ++;
				}
			}
			crossItemBlocks = blockManager.GetCrossItemBlocks("y", useBlockObj, blockInfoArr);
			int useIdxInYLine = useBlockObj.GridY;
			if(crossItemBlocks.Count > 0)
			{
				foreach(BlockInfo block in crossItemBlocks)
				{
					if(block==useBlockObj || block.b_crossItemCombine)
						continue;
					
					block.b_crossItemCombine = true;
					delay = Mathf.Abs( block.GridY - useIdxInYLine) * termPerImove;
					
					if( block.ExplorerBlock(terms, delay, 0, false, e_itemIndex: SpecialItemType.Bomb) )
					{
						maxDelay = Mathf.Max(maxDelay, (terms + delay));
					}
					bombCount ++;
				}
			}
			break;
		case SpecialItemType.SamecolorBomb:
			BlockInfo[] sameColorBlocks = blockManager.GetBlockFromSamecolorItem(useBlockObj, blockInfoArr);
			VSBlockManager.Instance.ApplySamecolorExplode(sameColorBlocks.ToList(), useBlockObj);
			break;
		case SpecialItemType.RemoveDisturb:
			// Remains true until the next WaitingInput state, and IsUsingRemoveDisturbBlock
			// reports it during that window.
			IsRemoveDisturbActive = true;
			BlockManager.Instance.UseItem_RemoveDistrub(false, useBlockObj);
			break;
		}
	}

	/// <summary>
	/// Applies the block special ability.
	/// </summary>
	public void ApplySpecialBlock()
	{
		// Advances the lock interval first, so every apply call is also one lock tick.
		MakeAllSpecialBlocks();

		if(PendingSpecialBlocks != null && PendingSpecialBlocks.Count > 0 && !VSFeverControl.Instance.IsFeverMode)
		{
			BlockInfo[] blockDatas = VSBlockManager.Instance.Blocks;
			// Eligible blocks are not locked, not empty, not new, and carry no item. A block in a
			// same-colour combine is allowed only if it leads that combine, and none may already
			// be a pending entry's target.
			List<BlockInfo> lBlocks = System.Array.FindAll(blockDatas,
				B=>	!B.b_lock && !B.b_empty && !B.b_isNew &&
					B.e_itemIndex == SpecialItemType.None &&
					(!B.b_sameCombine || B.b_combineLeadBlock) &&
					PendingSpecialBlocks.FindIndex(I=>I.TargetBlock != null && I.TargetBlock.Equals(B)) == -1
				).ToList();
			
			List<BlockInfo[]> samecolorBlocksInField = VSBlockManager.Instance.ExplodeGroups;
			// Drops any block in a current explode group, so an item is never put on a block about
			// to burst.
			lBlocks = lBlocks.FindAll(B=> samecolorBlocksInField.Find(
				arr=>{
					return System.Array.Find(arr, A=>A.Equals(B))!=null;
				})==null);

			if(lBlocks.Count==0)
				return;
			
			// Walks the queue backwards, so RemoveAt(i) does not shift the entries still to be
			// visited.
			for(int i=PendingSpecialBlocks.Count-1 ; i>=0 ; --i)
			{
				SpecialItemType changeType = PendingSpecialBlocks[i].SpecialItemType;
				BlockInfo selectedBlock = null;

				if(PendingSpecialBlocks[i].TargetBlock == null)
				{
					if(changeType.Equals(SpecialItemType.Joker))
					{
						// A Joker is only placed on blocks outside any same-colour combine; if
						// none exist, the entry stays queued.
						List<BlockInfo> sameColorBlocks = lBlocks.FindAll(S=>!S.b_sameCombine);
						if(sameColorBlocks.Count > 0)
						{
							selectedBlock = sameColorBlocks[Random.Range(0,sameColorBlocks.Count)];
						}
					}
					else
					{
						selectedBlock = lBlocks[Random.Range(0, lBlocks.Count)];
					}
					if(selectedBlock != null)
					{
						// Copies the entry, sets its target and writes it back to the list, which
						// makes the change stick if the entry is a value type.
						BlockItemManager.PendingSpecialBlock tItemCube = PendingSpecialBlocks[i];
						tItemCube.TargetBlock = selectedBlock;
						PendingSpecialBlocks[i] = tItemCube;
					}
				}

				selectedBlock = PendingSpecialBlocks[i].TargetBlock;
				if(selectedBlock == null)
					continue;

				selectedBlock.ChangeItemBlock(changeType);
				PendingSpecialBlocks.RemoveAt(i);
				// Removing the used block stops a second entry from landing on it in this pass.
				lBlocks.Remove(selectedBlock);

				if(lBlocks.Count==0)
					break;
			}
		}
	}

	/// <summary>
	/// Applies the disturb block.
	/// </summary>
	public void ApplyDisturbBlock()
	{
		if(PendingDisturbBlocks != null && PendingDisturbBlocks.Count > 0)
		{
			bool make = true;
			BlockInfo fixedBlock = null;

			// Backwards for the same reason as in ApplySpecialBlock. An entry is removed only when
			// its maker succeeds, so failed placements are retried on the next call.
			for(int i=PendingDisturbBlocks.Count-1 ; i>=0 ; --i)
			{
				DisturbBlockType disType = PendingDisturbBlocks[i].DisturbType;
				make = true;
				fixedBlock = null;

				switch(disType)
				{
				case DisturbBlockType.Lock:
					make = BlockManager.Instance.MakeLockBlock(ref fixedBlock, true, VSBlockManager.Instance.Blocks);
					break;
				case DisturbBlockType.OnceShield:
				case DisturbBlockType.TwinceShield:
					make = BlockManager.Instance.MakeShieldBlock(disType, ref fixedBlock, true, VSBlockManager.Instance.Blocks);
					break;
				case DisturbBlockType.Buckler:
					make = BlockManager.Instance.MakeBucklerBlock(ref fixedBlock, true, VSBlockManager.Instance.Blocks);
					break;
				}

				if(make)
				{
					PendingDisturbBlocks.RemoveAt(i);
				}
			}
		}
	}

	/// <summary>
	/// Use when samecolor block make the effect.
	/// </summary>
	/// <returns>The samecube item sprite.</returns>
	public SamecubeEffectObj GetSamecubeItemSpriteObj(Vector3 worldPos)
	{
		SamecubeEffectObj item = null;

		int i;
		int len;
		// Reuses the first inactive pooled object. Callers return an object to the pool by
		// deactivating it.
		for(i=0, len=samecubeItemObjs.Count ; i<len ; ++i)
		{
			if(!samecubeItemObjs[i].gameObject.activeSelf)
			{
				item = samecubeItemObjs[i];
				item.gameObject.SetActive(true);
				break;
			}
		}

		Transform t = VSManager.Instance.topPanel.transform;
		if(item == null)
		{
			// A new object goes under topPanel at unit scale and joins the pool; the pool grows
			// only when every existing object is active.
			GameObject obj = Instantiate(SamecubeEffectPrefab) as GameObject;
			item = obj.GetComponent<SamecubeEffectObj>();
			item.transform.parent = t;
			item.transform.localScale = Vector3.one;
			samecubeItemObjs.Add(item);
		}

		// Converts the world position into topPanel's local space so the effect lines up with the
		// block.
		item.transform.localPosition = t.InverseTransformPoint(worldPos);
		return item;
	}
	#endregion

	#region private
	void UpdateSpecialNDisturbCondition()
	{
		// Every value comes from attributes under /Data/VS/. A missing node makes SelectSingleNode
		// return null, so the Attributes access throws, and a non-numeric attribute makes
		// Convert.ToInt32 throw.
		System.Xml.XmlDocument xml = PlayerSettings.GetInstance().ConfData.confXmlDoc;
		string path = "/Data/VS/";
		System.Xml.XmlAttributeCollection jokerProp = xml.SelectSingleNode(path + "SpecialCube/Joker").Attributes;
		jokerTurn = System.Convert.ToInt32(jokerProp["create"].Value);
		System.Xml.XmlAttributeCollection giftProp = xml.SelectSingleNode(path + "SpecialCube/Gift").Attributes;
		giftTurn = System.Convert.ToInt32(giftProp["create"].Value);
		System.Xml.XmlAttributeCollection bombProp = xml.SelectSingleNode(path + "SpecialCube/Bomb").Attributes;
		bombTurn = System.Convert.ToInt32(bombProp["create"].Value);
		System.Xml.XmlAttributeCollection samecolorProp = xml.SelectSingleNode(path + "SpecialCube/SameColor").Attributes;
		samecollorTurn = System.Convert.ToInt32(samecolorProp["create"].Value);
		System.Xml.XmlAttributeCollection removeDisturbProp = xml.SelectSingleNode(path + "SpecialCube/RemoveDisturb").Attributes;
		removeDisTurn = System.Convert.ToInt32(removeDisturbProp["create"].Value);

		System.Xml.XmlAttributeCollection lockProp = xml.SelectSingleNode(path + "DisturbCube/Lock").Attributes;
		lockTerm = System.Convert.ToInt32(lockProp["create"].Value);
		lockDecreaseTermChk = System.Convert.ToInt32(lockProp["decreaseChk"].Value);
		lockDecrease = System.Convert.ToInt32(lockProp["decrease"].Value);
		lockMinDecrease = System.Convert.ToInt32(lockProp["minDecrease"].Value);
		System.Xml.XmlAttributeCollection onceProp = xml.SelectSingleNode(path + "DisturbCube/Once").Attributes;
		onceShieldTerm = System.Convert.ToInt32(onceProp["create"].Value);
		onceDecreaseScoreChk = System.Convert.ToInt32(onceProp["decreaseChk"].Value);
		onceDecrease = System.Convert.ToInt32(onceProp["decrease"].Value);
		onceMinDecrease = System.Convert.ToInt32(onceProp["minDecrease"].Value);
		System.Xml.XmlAttributeCollection twinceProp = xml.SelectSingleNode(path + "DisturbCube/Twice").Attributes;
		twinceShieldTurn = System.Convert.ToInt32(twinceProp["create"].Value);
		twinceDecreaseScoreChk = System.Convert.ToInt32(twinceProp["decreaseChk"].Value);
		twinceDecrease = System.Convert.ToInt32(twinceProp["decrease"].Value);
		twinceMinDecrease = System.Convert.ToInt32(twinceProp["minDecrease"].Value);
		System.Xml.XmlAttributeCollection bucklerProp = xml.SelectSingleNode(path + "DisturbCube/Buckler").Attributes;
		bucklerTerm = System.Convert.ToInt32(bucklerProp["create"].Value);
		bucklerDecreaseScoreChk = System.Convert.ToInt32(bucklerProp["decreaseChk"].Value);
		bucklerDecrease = System.Convert.ToInt32(bucklerProp["decrease"].Value);
		bucklerMinDecrease = System.Convert.ToInt32(bucklerProp["minDecrease"].Value);

		// The sinceScore gates are compared against the game score; the accTurn gates below are
		// compared against DragCount.
		specialBlocksInfo = new Dictionary<SpecialItemType, int>();
		specialBlocksInfo.Add(SpecialItemType.Joker, System.Convert.ToInt32(jokerProp["sinceScore"].Value));
		specialBlocksInfo.Add(SpecialItemType.Gift, System.Convert.ToInt32(giftProp["sinceScore"].Value));
		specialBlocksInfo.Add(SpecialItemType.Bomb, System.Convert.ToInt32(bombProp["sinceScore"].Value));
		specialBlocksInfo.Add(SpecialItemType.SamecolorBomb, System.Convert.ToInt32(samecolorProp["sinceScore"].Value));
		specialBlocksInfo.Add(SpecialItemType.RemoveDisturb, System.Convert.ToInt32(removeDisturbProp["sinceScore"].Value));

		disturbBlocksInfo = new Dictionary<DisturbBlockType,int>();
		disturbBlocksInfo.Add(DisturbBlockType.Lock, System.Convert.ToInt32(lockProp["accTurn"].Value));
		disturbBlocksInfo.Add(DisturbBlockType.OnceShield, System.Convert.ToInt32(onceProp["accTurn"].Value));
		disturbBlocksInfo.Add(DisturbBlockType.TwinceShield, System.Convert.ToInt32(twinceProp["accTurn"].Value));
		disturbBlocksInfo.Add(DisturbBlockType.Buckler, System.Convert.ToInt32(bucklerProp["accTurn"].Value));
	}

	/// <summary>
	/// Resets the special and disturb property.
	/// </summary>
	void ResetSpecialNDisturbProp()
	{
		jokerAcc = 0;
		giftAcc = 0;
		removeDisAcc = 0;

		lastStepInTurnInLock = 0;
		lockTurnInGame = 0;

		onceShieldAccEvtEnable = 0;
		onceShieldAccScore = 0;

		twinceLastStepInTurn = 0;
		twinceShieldAccScore = 0;

		lastStepInTurnInBucklerTerm = 0;
		bucklerAccScore = 0;
	}

	/// <summary>
	/// Determines whether is possible disturb block in score a certain mode.
	/// </summary>
	/// <returns><c>true</c> if is possible disturb block in score a certain mode; otherwise, <c>false</c>.</returns>
	bool IsPossibleDisturbBlockInScore(DisturbBlockType eDistType, out bool isFasterThanOnce)
	{
		isFasterThanOnce = false;
		if(disturbBlocksInfo == null)
		{
			return false;
		}

		int curScore = VSManager.Instance.touchControl.DragCount;
		int reqScore;

		switch(eDistType)
		{
		case DisturbBlockType.OnceShield:
		case DisturbBlockType.TwinceShield:
			// Random.Range(0,100) yields 0 to 99. With twinceShieldTurn 30, rolls 0 to 29 give
			// TwinceShield, a 30 percent chance, and the shield gate uses that type's accTurn.
			eDistType = UnityEngine.Random.Range(0,100) >= twinceShieldTurn ? DisturbBlockType.OnceShield : DisturbBlockType.TwinceShield;
			if(eDistType == DisturbBlockType.TwinceShield)
				isFasterThanOnce = true;
			break;
		}

		reqScore = disturbBlocksInfo[eDistType];
		if(curScore < reqScore)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Determines whether this instance is using remove disturb block an the specified block.
	/// </summary>
	/// <returns><c>true</c> if this instance is using remove disturb block the specified block; otherwise, <c>false</c>.</returns>
	public bool IsUsingRemoveDisturbBlock(BlockInfo block)
	{
		// The block argument is ignored; the answer depends only on the flag.
		return IsRemoveDisturbActive;
	}
	#endregion
	#region event receiver
	public void OnCrashBlockHandlerFromVSJellygo(BlockCrashEvent mInfo)
	{
		if(VSFeverControl.Instance.IsFeverMode)
			return;

		// Same-colour counts build toward a SamecolorBomb. The modulo keeps the overflow, e.g.
		// threshold 10 and total 13 leave 3, and the total is kept unchanged if the request is
		// refused.
		if(mInfo.bSameColorCount >= 1)
		{
			jokerAcc += mInfo.bSameColorCount;
			if(jokerAcc >= samecollorTurn)
			{
				if(MakeSpecialBlock(SpecialItemType.SamecolorBomb))
				{
					jokerAcc %= samecollorTurn;
				}
			}
		}

		if(mInfo.combinedBlockDatas != null)
		{
			// The gift counter adds every block in every combined group, e.g. groups of 3 and 4
			// add 7.
			int giftCnt = mInfo.combinedBlockDatas.Sum(B=>B.Length);
			giftAcc += giftCnt;
			if(giftAcc >= giftTurn)
			{
				if(MakeSpecialBlock(SpecialItemType.Gift))
				{
					giftAcc %= giftTurn;
				}
			}

			IOrderedEnumerable<BlockInfo[]> orderedBK = ((IEnumerable<BlockInfo[]>)mInfo.combinedBlockDatas).OrderByDescending(B=>B.Length);
			List<BlockInfo[]> orderedBlocks = orderedBK.ToList();
			if(orderedBlocks.Count > 0)
			{
				// A Bomb needs a Samecolor match whose largest group reaches bombTurn; the same
				// event can also queue a Gift or RemoveDisturb.
				bool make = orderedBlocks[0].Length >= bombTurn 
								&& mInfo.eMatchType.Equals(BlockCrashEvent.BlockCrashKind.Samecolor);
				make &= !mInfo.eMatchType.Equals(BlockCrashEvent.BlockCrashKind.MultiWay)
						&& !mInfo.eMatchType.Equals(BlockCrashEvent.BlockCrashKind.MultiWayXShape);

				if(make)
				{
					MakeSpecialBlock(SpecialItemType.Bomb);
				}
			}

			// RemoveDisturb counts combined groups, not blocks.
			removeDisAcc += mInfo.combinedBlockDatas.Count;
			if(removeDisAcc >= removeDisTurn)
			{
				if(MakeSpecialBlock(SpecialItemType.RemoveDisturb))
				{
					removeDisAcc %= removeDisTurn;
				}
			}

			bool isFaster;
			if(IsPossibleDisturbBlockInScore(DisturbBlockType.Buckler, out isFaster))
			{
				// Each crash event with combined groups is one buckler tick. The interval shrinks
				// every bucklerDecreaseScoreChk ticks, down to bucklerMinDecrease.
				lastStepInTurnInBucklerTerm ++;
				if(lastStepInTurnInBucklerTerm >= bucklerTerm)
				{
					if(MakeDisturbBlock(DisturbBlockType.Buckler))
					{
						lastStepInTurnInBucklerTerm %= bucklerTerm;
					}
				}

				bucklerAccScore ++;
				if(bucklerAccScore >= bucklerDecreaseScoreChk)
				{
					bucklerAccScore %= bucklerDecreaseScoreChk;
					bucklerTerm = Mathf.Max(bucklerMinDecrease, bucklerTerm + bucklerDecrease);
				}
			}

		}
	}

	public void OnAddScoreFromVSjellygo(int mScore)
	{
		bool isFaster;
		// One roll decides both the DragCount gate and whether a passing shield is a TwinceShield.
		if(!IsPossibleDisturbBlockInScore(DisturbBlockType.OnceShield, out isFaster))
		{
			return;
		}
		// Score accumulates toward onceShieldTerm, and the remainder carries over after a shield
		// is made.
		onceShieldAccEvtEnable += mScore;
		if(onceShieldAccEvtEnable >= onceShieldTerm)
		{
			DisturbBlockType shieldType = isFaster ? DisturbBlockType.TwinceShield : DisturbBlockType.OnceShield;

			if(MakeDisturbBlock(shieldType))
			{
				onceShieldAccEvtEnable %= onceShieldTerm;

				twinceLastStepInTurn ++;
				if(twinceLastStepInTurn >= twinceDecreaseScoreChk)
				{
					twinceLastStepInTurn %= twinceDecreaseScoreChk;
					// Uses Min, so twinceShieldTurn, the TwinceShield chance, rises toward
					// twinceMinDecrease as a ceiling after every twinceDecreaseScoreChk shields.
					twinceShieldTurn = Mathf.Min(twinceMinDecrease, twinceShieldTurn + twinceDecrease);
				}
			}
		}

		onceShieldAccScore += mScore;
		// The zero check stops the modulo below from dividing by zero.
		if(onceShieldAccScore >= onceDecreaseScoreChk && onceDecreaseScoreChk != 0)
		{
			onceShieldAccScore %= onceDecreaseScoreChk;
			onceShieldTerm = Mathf.Max(onceMinDecrease, onceShieldTerm + onceDecrease);
		}
	}

	public void ChangeProcessStateFromVSBlockManager(BlockManager.ProcessState state)
	{
		switch(state)
		{
		case BlockManager.ProcessState.CheckingBlocks:
			// Counts only explode groups of at least MatchCount blocks; e.g. groups of 3, 2 and 4
			// with MatchCount 3 give 7, which is compared with jokerTurn.
			int samecolorCount = VSBlockManager.Instance.ExplodeGroups.Sum(B=> B.Length < PlayerSettings.GetInstance().MatchCount ? 0 : B.Length);
			if(samecolorCount >= jokerTurn)
			{
				MakeSpecialBlock(SpecialItemType.Joker);
			}
			break;
		case BlockManager.ProcessState.WaitingInput:
			IsRemoveDisturbActive = false;
			break;
		}
	}
	#endregion
}
