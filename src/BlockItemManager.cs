/*
 * Manages the four buyable board items and the special and disturb blocks that appear during a
 * match. Events from BlockManager, MainPanelScript and UITopPanel drive counters whose thresholds
 * come from the config XML. When a counter reaches its threshold, MakeSpecialBlock or
 * MakeDisturbBlock queues a pending entry. Each WaitingInput process state then places the queued
 * blocks on the board and, for the online owner, sends them to the other player. Item buttons
 * check coins, run the item through BlockManager and charge through BlockItemBuyInfo. A two-entry
 * history snapshots item counts and used flags each turn, so the undo item can restore them and
 * refund coins spent since.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public partial class BlockItemManager : EventDispatcher, IFeverHost
{
    /// <summary>
    /// Names passed to DispatchEvent when a special block is placed, a disturb block is placed or
    /// an item is used. They are static fields rather than constants, so any code can reassign
    /// them.
    /// </summary>
    public static string SpecialBlockEventName = "applySpecialBlockEvent";
    public static string DisturbBlockEventName = "applyDisturbBlockEvent";
    public static string UseItemEventName = "useItemEvent";

    #region p_Variable

    /// <summary>
    /// Buy state per item button. The click handler and CacheRollbackInfo index it as 0 undo, 1
    /// remove disturb, 2 remove two lines, 3 shuffle. UpdateEnableItemBtn pairs each entry with the
    /// itemPrices entry at the same index.
    /// </summary>
    public BlockItemBuyInfo[] ItemBuyInfos;

    /// <summary>
    /// Queues filled by MakeSpecialBlock and MakeDisturbBlock and drained by ApplySpecialBlock and
    /// ApplyDisturbBlock on WaitingInput. GameStart recreates both lists, so they are null until
    /// the first Ready state.
    /// </summary>
    public List<PendingSpecialBlock> PendingSpecialBlocks;
    public List<PendingDisturbBlock> PendingDisturbBlocks;

    public UIButton RollbackItemButton;
    public UIButton RemoveDisturbButton;
    public UIButton ShuffleItemButton;
    public UIButton RemoveTwoLineButton;

    public UILabel RollbackCountLabel;
    public UILabel RemoveDisturbCountLabel;
    public UILabel RemoveTwoLineCountLabel;
    public UILabel ShuffleCountLabel;

    public UISprite TopBorderSprite;
    public UISprite BottomBorderSprite;
    public ParticleObj_Garronix ItemParticleEffect;

    /// <summary>
    /// Prefabs cloned by the angel and same-color effect pools when no inactive pooled instance is
    /// free.
    /// </summary>
    public GameObject ElectricAngelPrefab;
    public GameObject SamecubePrefab;

    public bool IsSpecialItemApplied;

    /// <summary>
    /// Per-cell delay factor for the bomb's row and column blast. A block three cells from the
    /// centre is delayed 3 × 0.14 = 0.42.
    /// </summary>
    float crossDistanceRate = 0.14f;

    bool isInitialized;

    /// <summary>
    /// Set by item use and cleared on WaitingInput. While it is true, crash events and the Lock and
    /// Angel generators skip their counters, so crashes caused by an item never feed special or
    /// disturb creation.
    /// </summary>
    bool isItemInUse;                                //아이템 사용 상태 [true], 맞추기 상태 [false]
    bool isRemoveDisturbActive;                      //아이템2: 방해블럭제거
    bool isShuffleActive;                            //아이템4: 블럭섞기

    /// <summary>
    /// Reported by IsUsingRemoveDisturbBlock. The remove-disturb special block sets it;
    /// WaitingInput and GameStart clear it.
    /// </summary>
    public bool IsRemoveDisturbItemUsed;             //아이템UI2:방해블럭제거 [true]

    /// <summary>
    /// Per-match item counts. GameStart zeroes them, and the start-motion handler sets each to 1
    /// once the tutorial is done. Each use decrements its count, and CacheRollbackInfo snapshots
    /// all four.
    /// </summary>
    int rollbackItemCount;                           // 아이템1 undo
    int removeDisturbItemCount;                      // 아이템2 방해블록 제거
    int shuffleItemCount;                            // 블록 섞기
    int removeTwoLineItemCount;                      // 줄 지우기

    int nothingCrashCount;
    int nothingCrashLimit;
    int nothingCrashBonus;

    /// <summary>
    /// Reset in GameStart. bonusAngelCount is the counter the CheckingBlocks step uses to cap
    /// angels in bonus-count mode.
    /// </summary>
    int bonusSpecialCount;
    int bonusAngelCount;

    /// <summary>
    /// Gold-reward table for the gift block, each entry pairing a gold amount with a relative
    /// weight. It is parsed on first use and again only when the special mode has changed.
    /// </summary>
    private RewardGoldAsGiftCubeRatio[] rewardGoldRatios;

    /// <summary>
    /// Item the player tried to use without enough coins. It is kept while the gold shop is open so
    /// OnBoughtGoldHandler can retry it, and set back to None afterwards.
    /// </summary>
    private BlockItemKind pendingBuyItem;
    // special, 방해
    #region p_SpecialNDisturb
    #region 맥시멈 값
    int sameColorCount;         //SpecialCube-SameColorCube
    /// <summary>
    /// Running counters compared with the create thresholds below. ResetSpecialNDisturbProp zeroes
    /// each one. After a successful creation a counter is reduced modulo its threshold, so any
    /// overshoot carries into the next cycle.
    /// </summary>
    int giftBlockCount;         //SpecialCube-GiftCube
    int removeDisturbGroupCount;//SpecialCube-RemoveDisturb

    /// <summary>
    /// lockTurnCount counts NewBlockReady steps toward lockCreate; lockDecreaseCount counts them
    /// toward lockDecreaseCheck, at which point lockCreate is adjusted.
    /// </summary>
    int lockTurnCount;          //DisturbCube-Lock
    int lockDecreaseCount;

    /// <summary>
    /// shieldScore accumulates added score toward onceCreate, and shieldDecreaseScore accumulates
    /// it toward onceDecreaseCheck.
    /// </summary>
    int shieldScore;            //DisturbCube-Once
    int shieldDecreaseScore;

    /// <summary>
    /// Counts shields made; every twiceDecreaseCheck shields, twiceCreate is adjusted.
    /// </summary>
    int shieldMakeCount;        //DisturbCube-Twice
    int twiceDecreaseCount;

    /// <summary>
    /// Counts crash events toward bucklerCreate, and toward bucklerDecreaseCheck for adjusting it.
    /// </summary>
    int bucklerCount;           //DisturbCube-Buckler
    int bucklerDecreaseCount;
    #endregion
    #region XML정보
    /// <summary>
    /// Values read from the Data or Data/VS branch of the config XML. angelCreate is compared with
    /// the matched-block total of one check step. twiceCreate is used as a percent chance out of
    /// 100 that a shield becomes a double shield. The other create values are counts or scores to
    /// reach.
    /// </summary>
    int angelCreate;            //SpecialCube-AngelCube

    int giftCreate;             //SpecialCube-GiftCube
    int bombCreate;             //SpecialCube-BombCube
    int sameColorCreate;        //SpecialCube-SameColorCube
    int removeDisturbCreate;    //SpecialCube-RemoveDisturb

    /// <summary>
    /// For each disturb block, create is the threshold and decreaseChk the number of steps between
    /// adjustments. decrease is added to create at each adjustment, and minDecrease is the clamp
    /// value.
    /// </summary>
    int lockCreate;             //DisturbCube-Lock
    int lockDecreaseCheck;
    int lockDecrease;
    int lockMinDecrease;

    int onceCreate;             //DisturbCube-Once
    int onceDecreaseCheck;
    int onceDecrease;
    int onceMinDecrease;

    int twiceCreate;            //DisturbCube-Twice
    int twiceDecreaseCheck;
    int twiceDecrease;
    int twiceMinDecrease;

    int bucklerCreate;          //DisturbCube-Buckler
    int bucklerDecreaseCheck;
    int bucklerDecrease;
    int bucklerMinDecrease;

    /// <summary>
    /// Restored into the four create fields at each GameStart that does not re-read config, which
    /// undoes the in-match adjustments.
    /// </summary>
    int[] configCreateValues;   // lock, once, twice, buckler create values as read from config
    #endregion
    /// <summary>
    /// Minimum score before each special type may be queued, and minimum RollbackCount for each
    /// disturb type. Both stay null until UpdateSpecialNDisturbCondition reads config; while null,
    /// the two Make methods refuse.
    /// </summary>
    Dictionary<SpecialItemType, int> specialBlockSinceScore;
    Dictionary<DisturbBlockType, int> disturbBlockAccTurn;
    #endregion

    /// <summary>
    /// itemPrices is the active price array, indexed by item ordinal. versionItemPrices is the
    /// array loaded by OnCompleteVersionDataHandler; UpdateItemPriceFromGameMode makes it active
    /// outside tutorial and JellyGo stages.
    /// </summary>
    int[] itemPrices;
    int[] versionItemPrices;

    /// <summary>
    /// Map from ordinal to price, built from versionItemPrices and read by OnBoughtGoldHandler.
    /// </summary>
    private Dictionary<BlockItemKind, int> itemPriceTable;

    /// <summary>
    /// Holds at most two turn snapshots of item counts and used flags for the undo item.
    /// </summary>
    private RollbackHistoryStore rollbackHistory;

    /// <summary>
    /// Read-only views. The item buttons set these flags and WaitingInput clears them.
    /// </summary>
    public bool IsRemoveDisturbActive { get { return isRemoveDisturbActive; } }
    public bool IsShuffleActive { get { return isShuffleActive; } }
    public float CrossDistanceRate { get { return crossDistanceRate; } }

    /// <summary>
    /// Effect pools; inactive instances are reused before new ones are instantiated.
    /// </summary>
    List<ElectricAngelObj> angelSprites;
    List<SamecubeEffectObj> samecubeEffects;
    public bool IsItemInUse { get { return isItemInUse; } }
    #endregion

    #region p_MonoBehaviour Method

    /// <summary>
    /// SetInit returns at once if it has already run, so calling it from Start is harmless after an
    /// earlier call.
    /// </summary>
    void Start()
    {
        SetInit();
    }
    #endregion

    #region p_DefineMethod
    /// <summary>
    /// Guarded by isInitialized. It hides the four count labels, creates the pools and rollback
    /// store, and subscribes to button and manager events. itemPriceTable is created here so that
    /// OnCompleteVersionDataHandler can fill it.
    /// </summary>
    void SetInit()
    {
        if (isInitialized == true)
            return;
        isInitialized = true;
        itemPriceTable = new Dictionary<BlockItemKind, int>();

        RollbackCountLabel.gameObject.SetActive(false);
        RemoveDisturbCountLabel.gameObject.SetActive(false);
        RemoveTwoLineCountLabel.gameObject.SetActive(false);
        ShuffleCountLabel.gameObject.SetActive(false);

        samecubeEffects = new List<SamecubeEffectObj>();
        rollbackHistory = new RollbackHistoryStore();
        angelSprites = new List<ElectricAngelObj>();
        AddEvent();
    }

    void GameStart()
    {
        // Runs on the Ready game state. Gold ratios are parsed when missing or when the special
        // mode changed, and config thresholds are reloaded or restored before the counters are
        // zeroed.
        if (rewardGoldRatios == null || MainPanelScript.Instance.IsSpecialModeChanged == true)
        {
            ParseRewardGoldCubeInfo();
        }

        UpdateSpecialNDisturbCondition();
        ResetSpecialNDisturbProp();

        // Emptying the history disables undo until two new snapshots exist.
        ResetCacheData();

        isItemInUse = false;
        IsRemoveDisturbItemUsed = false;
        IsSpecialItemApplied = false;

        // Counts start at zero; OnCompleteBlockManagerStartMotionHandler later grants one of each.
        removeTwoLineItemCount = shuffleItemCount = removeDisturbItemCount = rollbackItemCount = 0;

        nothingCrashCount = 0;
        nothingCrashLimit = 2000;
        nothingCrashBonus = 0;

        bonusSpecialCount = 0;
        bonusAngelCount = 0;

        // Reset mode calls SetBuyInfo with itemPrices, so UpdateItemPriceFromGameMode must have
        // run before Ready.
        UpdateEnableItemBtn(true);

        PendingSpecialBlocks = new List<PendingSpecialBlock>();
        PendingDisturbBlocks = new List<PendingDisturbBlock>();

        pendingBuyItem = BlockItemKind.None;

    }

    /// <summary>
    /// Disables all four buttons and drops queued special blocks. Queued disturb blocks stay until
    /// GameStart replaces the list.
    /// </summary>
    void GameOver()
    {
        RollbackItemButton.isEnabled = RemoveDisturbButton.isEnabled = ShuffleItemButton.isEnabled = RemoveTwoLineButton.isEnabled = false;
        // Clear empties the list object, so any holder of that same list sees it empty too.
        PendingSpecialBlocks.Clear();
    }


    public void CacheRollbackInfo()
    {
        // New arrays filled with the current values at snapshot time, so later changes to the
        // fields never alter stored snapshots.
        int[] itemCounts = new int[]
        { rollbackItemCount, removeDisturbItemCount, shuffleItemCount, removeTwoLineItemCount };
        bool[] usedFlags = new bool[]
        { ItemBuyInfos[0]._b_used, ItemBuyInfos[1]._b_used, ItemBuyInfos[2]._b_used, ItemBuyInfos[3]._b_used };
        rollbackHistory.CacheData(itemCounts, usedFlags);
    }

    /// <summary>
    /// Restores counts and used flags from the older snapshot, and the history is cleared
    /// afterwards. A button whose flag goes from used back to unused gets its stored price
    /// refunded. For example, if shuffle was bought for 300 coins after the snapshot, refundCoin is
    /// 300 and is paid back through RewardCoin.
    /// </summary>
    public void Rollback()
    {
        bool[] usedFlags;
        int[] itemCounts = rollbackHistory.Rollback(out usedFlags);
        // Index 0, the undo count, is not read back, so the decrement made by RollbackItem stands.
        removeDisturbItemCount = itemCounts[1];
        shuffleItemCount = itemCounts[2];
        removeTwoLineItemCount = itemCounts[3];

        int refundCoin = 0;// 반납할 코인
        for (int i = 0, count = usedFlags.Length; i < count; i++)
        {
            if (ItemBuyInfos[i]._b_used == true && usedFlags[i] == false)
            {
                refundCoin += ItemBuyInfos[i]._i_needBuyCoin;
            }
            ItemBuyInfos[i]._b_used = usedFlags[i];
        }

        if (refundCoin > 0)
        {
            GlobalConfig.GetInstance().RewardCoin(refundCoin);//코인상승
        }

        // A refresh without reset re-enables refunded buttons and dims them if they are
        // unaffordable.
        UpdateEnableItemBtn(false);
    }

    public void ResetCacheData()
    {
        rollbackHistory.ResetCacheData();
    }

    /// <summary>
    /// True only when two snapshots exist, that is, once a full turn has passed since the last
    /// GameStartMotion, rollback or reset.
    /// </summary>
    public bool IsPossibleRollbackInfo()
    {
        return rollbackHistory.CachedItemCounts.Count > 1;
    }

    /// <summary>
    /// Queues a special block without touching the board; ApplySpecialBlock places it later. It is
    /// refused during fever, before config is loaded and before the tutorial is done. A null
    /// targetBlock lets ApplySpecialBlock pick a block; ignoreScore skips the score gate.
    /// </summary>
    public bool MakeSpecialBlock(SpecialItemType specialType = SpecialItemType.None, BlockInfo targetBlock = null, bool ignoreScore = false)
    {
        if (FeverControl.Instance.IsFeverActive == true || specialBlockSinceScore == null)
            return false;       // fever
        if (GlobalConfig.GetInstance().TutorialDone == false)
            return false;       //특수_방해블록 특수블록 가능 체크

        // With None, Random.Range(0, 2) returns 0 or 1, so the type becomes enum value 1 or 2.
        SpecialItemType makeType = (specialType != SpecialItemType.None) ? specialType : (SpecialItemType)(UnityEngine.Random.Range(0, 2) + 1);//random
        int score = UITopPanel.Instance.Score;
        int needScore = 0;
        // The switch tests the requested type, not makeType, so when None was passed no case
        // matches and needScore stays 0. Example: asking for Bomb with sinceScore 5000 at score
        // 4200 returns false unless ignoreScore is set.
        switch (specialType)
        {
            case SpecialItemType.Angel: needScore = specialBlockSinceScore[SpecialItemType.Angel]; break;
            case SpecialItemType.Gift: needScore = specialBlockSinceScore[SpecialItemType.Gift]; break;
            case SpecialItemType.Bomb: needScore = specialBlockSinceScore[SpecialItemType.Bomb]; break;
            case SpecialItemType.SameColor: needScore = specialBlockSinceScore[SpecialItemType.SameColor]; break;
            case SpecialItemType.RemoveDisturb: needScore = specialBlockSinceScore[SpecialItemType.RemoveDisturb]; break;
        }
        if (score < needScore && ignoreScore == false)//특수블록_점수 기준 못미침 false
            return false;

        PendingSpecialBlocks.Add(new PendingSpecialBlock(targetBlock, makeType));

        return true;
    }

    /// <summary>
    /// Asks BlockManager, with the final argument false, whether a block of this type can be made,
    /// and queues it only on success. ApplyDisturbBlock repeats the call with true. A type outside
    /// the switch, including None, leaves isMade true and is queued.
    /// </summary>
    public bool MakeDisturbBlock(DisturbBlockType disturbType = DisturbBlockType.None)
    {
        if (FeverControl.Instance.IsFeverActive == true || disturbBlockAccTurn == null)
            return false;       // fever
        if (GlobalConfig.GetInstance().TutorialDone == false)
            return false;      //특수_방해블록 방해블록 가능 체크

        bool isMade = true;
        BlockInfo targetBlock = null;
        switch (disturbType)
        {
            case DisturbBlockType.Lock:
                {
                    isMade = BlockManager.Instance.MakeLockBlock(ref targetBlock, false);
                }
                break;

            case DisturbBlockType.Shield:
            case DisturbBlockType.DoubleShield:
                {
                    isMade = BlockManager.Instance.MakeShieldBlock(disturbType, ref targetBlock, false);
                }
                break;

            case DisturbBlockType.Buckler:
                {
                    isMade = BlockManager.Instance.MakeBucklerBlock(ref targetBlock, false);
                }
                break;
        }

        if (isMade == true)
        {
            PendingDisturbBlocks.Add(new PendingDisturbBlock(disturbType));
        }

        return isMade;
    }

    /// <summary>
    /// Checks the four orthogonal neighbours, in left, up, right, down order, on a size×size grid.
    /// It returns the first neighbour that is not empty, not mid same-color, not new and whose
    /// e_itemIndex is not 0, or null if none qualifies.
    /// </summary>
    BlockInfo GetAroundOneBlockNotJokerBlock(BlockInfo centerBlock, int size, BlockInfo[] blocks)
    {
        int[] xOffsets = new int[] { -1, 0, 1, 0 };
        int[] yOffsets = new int[] { 0, -1, 0, 1 };

        int centerX = centerBlock.GridX;
        int centerY = centerBlock.GridY;

        for (int i = 0, count = xOffsets.Length; i < count; i++)
        {
            int nextX = centerX + xOffsets[i];
            int nextY = centerY + yOffsets[i];

            if (nextX < 0 || nextX > size - 1
            || nextY < 0 || nextY > size - 1)
                continue;

            // Row-major index: with size 7, the neighbour at (2,3) is entry 3 × 7 + 2 = 23.
            BlockInfo aroundBlock = blocks[nextY * size + nextX];
            if (aroundBlock.b_empty == true || aroundBlock.b_samecolorItemExec == true || aroundBlock.e_itemIndex == 0 || aroundBlock.b_isNew == true)
                continue;

            return aroundBlock;
        }

        return null;
    }

    /// <summary>
    /// Triggers a special block's effect. Versus boards are forwarded to the VS block manager's own
    /// item manager, and Angel does nothing here.
    /// </summary>
    public void UseSpecialItemBlock(BlockInfo blockInfo, SpecialItemType specialType)
    {
        if (blockInfo.block.Mode == Block.GameMode.Versus)
        {
            VSBlockManager.Instance.ItemManager.UseSpecialItemBlock(blockInfo, specialType);
            return;
        }

        BlockManager blockManager = BlockManager.Instance;
        switch (specialType)
        {
            case SpecialItemType.Gift:       // GiftCube
                {
                    int minRatio = 0;
                    List<RewardGoldAsGiftCubeRatio> ratioList = rewardGoldRatios.ToList();
                    // Weighted draw. For weights 60, 30 and 10 the total is 100 and randomValue
                    // falls in 0 to 99. A value of 75 passes the first bucket (cumulative 60) and
                    // lands in the second (cumulative 90).
                    int randomValue = UnityEngine.Random.Range(minRatio, ratioList.Sum((RewardGoldAsGiftCubeRatio item) => { return item.i_ratio; }));

                    int ratioSum = 0;
                    // The first entry is the default. With positive weights the loop always finds
                    // a bucket, because randomValue is below the total. If the total is 0,
                    // Random.Range(0, 0) gives 0, no bucket matches, and the first entry is used.
                    int rewardGold = rewardGoldRatios[0].i_rewardGold;

                    for (int i = 0; i < rewardGoldRatios.Length; i++)
                    {
                        ratioSum += rewardGoldRatios[i].i_ratio;
                        if (randomValue < ratioSum)
                        {
                            rewardGold = rewardGoldRatios[i].i_rewardGold;
                            break;
                        }
                    }

                    UITopPanel.Instance.RewardGoldAsGiftCube(rewardGold, blockInfo);
                    SoundCenter.GetInstance().PlaySound("Sounds/Common/MakeSpecialBlock_goldSnd");
                }
                break;

            case SpecialItemType.Angel:        // AngelCube
                return;

            case SpecialItemType.Bomb: // BombCube
                {
                    float explodeInterval = blockManager.ExplodeInterval;
                    float maxDelay = 0; // 최고 값

                    // Row pass: each block on the centre's row, except the centre and blocks
                    // already flagged b_crossItemCombine, explodes with a delay that grows with
                    // its distance.
                    List<BlockInfo> crossBlocks = GetCrossItemBlocks("x", blockInfo);
                    int centerX = blockInfo.GridX;
                    int explodeCount = 0; // 폭발 count

                    float delay = 0F;


                    if (crossBlocks.Count > 0)
                    {
                        foreach (BlockInfo crossBlock in crossBlocks)
                        {
                            if (crossBlock == blockInfo || crossBlock.b_crossItemCombine == true)
                            {
                                continue;
                            }
                            else
                            {
                                // The flag makes any later cross pass skip this block, so it
                                // explodes once.
                                crossBlock.b_crossItemCombine = true;
                                delay = Mathf.Abs(crossBlock.GridX - centerX) * crossDistanceRate;

                                if (crossBlock.ExplorerBlock(explodeInterval, delay, 0, false, -1, -1, SpecialItemType.Bomb, null) == true)
                                {
                                    maxDelay = Mathf.Max(maxDelay, explodeInterval + delay);
                                }

                                explodeCount += 1;
                            }
                        }
                    }

                    // The full row list is passed, including the centre and the skipped blocks;
                    // the column pass below passes 1 instead of 0.
                    BlockManager.Instance.DispatchCrashEventFromCrossItem(crossBlocks, 0);

                    crossBlocks = GetCrossItemBlocks("y", blockInfo);
                    int centerY = blockInfo.GridY;

                    if (crossBlocks.Count > 0)
                    {
                        foreach (BlockInfo crossBlock in crossBlocks)
                        {
                            if (crossBlock == blockInfo || crossBlock.b_crossItemCombine == true)
                            {
                                continue;
                            }
                            else
                            {
                                crossBlock.b_crossItemCombine = true;
                                // The column delay uses vertical distance, the same way the row
                                // pass uses horizontal distance.
                                delay = Mathf.Abs(crossBlock.GridY - centerY) * crossDistanceRate;

                                if (crossBlock.ExplorerBlock(explodeInterval, delay, 0, false, -1, -1, SpecialItemType.Bomb, null) == true)
                                {
                                    maxDelay = Mathf.Max(maxDelay, explodeInterval + delay);
                                }

                                explodeCount += 1;
                            }
                        }
                    }

                    BlockManager.Instance.DispatchCrashEventFromCrossItem(crossBlocks, 1);

                    SoundCenter.GetInstance().PlaySound("Sounds/Common/MakeSpecialBlock_bombSnd");
                }
                break;

            case SpecialItemType.SameColor:        // SameColorCube
                {
                    // Collects every block of the source's colour. The sound plays only when no
                    // same-color explosion is already running.
                    BlockInfo[] sameColorBlocks = GetBlockFromSamecolorItem(blockInfo);

                    if (!BlockManager.Instance.IsSamecolorRunning)
                    {
                        SoundCenter.GetInstance().PlaySound("Sounds/Common/MakeSpecialBlock_sameColorSnd");
                    }
                    BlockManager.Instance.ApplySamecolorExplode(sameColorBlocks.ToList(), blockInfo);
                }
                break;

            case SpecialItemType.RemoveDisturb:        // RemoveDisturbCube
                // Sets the flag that IsUsingRemoveDisturbBlock reports, then removes disturb
                // blocks with false as the first argument, where the button passes true.
                IsRemoveDisturbItemUsed = true;
                blockManager.UseItem_RemoveDistrub(false, blockInfo);
                break;
        }
    }

    /// <summary>
    /// Undo item. It needs BlockManager rollback info, a process state of NewBlockMaking or
    /// WaitingInput, and permission from touch control. On success, each subsystem restores its own
    /// snapshot in turn. A failure plays the warning sound here, and OnClickItemBtnHandler plays it
    /// again.
    /// </summary>
    bool RollbackItem()
    {
        BlockManager.ProcessState processState = BlockManager.Instance.ProcessStateProp;
        if (BlockManager.Instance.IsPossibleRollbackInfo() == true)
        {
            if (processState.Equals(BlockManager.ProcessState.NewBlockMaking) || processState.Equals(BlockManager.ProcessState.WaitingInput))
            {
                if (BlockTouchControl.Instance.IsPossibleRollback() == false)
                {
                    SoundCenter.GetInstance().PlaySound("Sounds/Common/WarningSnd");
                    return false;
                }
                rollbackItemCount--;
                BlockManager.Instance.Rollback();
                Rollback();
                BlockManager.Instance.TimeGage.Rollback();
                UITopPanel.Instance.Rollback();
                FeverControl.Instance.Rollback();

                return true;
            }
        }

        SoundCenter.GetInstance().PlaySound("Sounds/Common/WarningSnd");
        return false;
    }


    /// <summary>
    /// Returns whether coins cover the item's active price. In the default game mode no price check
    /// runs and the result is true; in other modes any unlisted kind returns false. When coins are
    /// short during play, the timer pauses and a yes/no box opens.
    /// </summary>
    bool IsEnoughCoinAsUseItem(BlockItemKind itemType)
    {
        int coinCount = GlobalConfig.GetInstance().CoinCount;
        bool isEnough = true;

        if (MainPanelScript.Instance.CurrentMode != default(MainPanelScript.GameMode))
        {
            switch (itemType)
            {
                case BlockItemKind.SlotUndoItem:
                case BlockItemKind.RemoveDistrubItem:
                case BlockItemKind.RemoveTwolineItem:
                case BlockItemKind.ShuffleItem:
                    // itemPrices is set in UpdateItemPriceFromGameMode; before that this lookup
                    // throws.
                    isEnough = (coinCount >= GetItemPrice(itemType));
                    break;

                default:
                    return false;
            }
        }

        if (isEnough == false && MainPanelScript.Instance.IsPlayGame())
        {
            BlockManager.Instance.TimeGage.PauseTime(true);

            MessageBox.GetInstance().ShowMessage(LocalizeModule.GetValue("NotEnoughCoin", "보유 코인이 부족 합니다 ! 코인을 구매 하시겠습니까?"),
                new string[] { LocalizeModule.GetValue("YES", "예"), LocalizeModule.GetValue("NO", "아니오") },
                new Action<object>[] { (object param) =>
                {
                    // Yes remembers the item, opens the gold shop and registers the two shop
                    // listeners; No and the close callback both resume the timer.
                    BuyGoldPanel buyGoldPanel = MainPanelScript.Instance.GoldShop;
                    this.pendingBuyItem = itemType;
                    buyGoldPanel.LaunchPanel(true);


                    buyGoldPanel.AddEventListener(BuyGoldPanel.LaunchPanelEvent, this.gameObject, "OnLaunchBuyGoldPanelHandler", 0, true);//부모 - > 오픈시(시간 일시정지)
                    buyGoldPanel.AddEventListener(BuyGoldPanel.BoughtGoldEvent, this.gameObject, "OnBoughtGoldHandler", 0, true);//부모 - > 결제완료시(이어하기)
                },
                (object param) => { BlockManager.Instance.TimeGage.PauseTime(false); } },
                null, 0f, false, null, true,
                (bool param) =>
                {
                    BlockManager.Instance.TimeGage.PauseTime(false);
                    return true;
                }, false);
        }

        return isEnough;
    }


    /// <summary>
    /// Returns the whole row (axis "x") or column ("y") through the block, in ascending order and
    /// including the block itself; any other axis gives an empty list. With 7 columns and the block
    /// at (2,3), the row covers entries 21 to 27 and the column covers 2, 9, 16 and so on.
    /// </summary>
    public List<BlockInfo> GetCrossItemBlocks(string axis, BlockInfo blockInfo, BlockInfo[] blocks = null)
    {
        blocks = (blocks == null) ? BlockManager.Instance.BlockArray : blocks;

        BlockInfo[] sourceBlocks = blocks;
        int centerX = blockInfo.GridX;
        int centerY = blockInfo.GridY;
        BlockInfo crossBlock;

        int columns = BlockManager.Instance.Columns;
        int rows = BlockManager.Instance.Rows;

        List<BlockInfo> crossBlocks = new List<BlockInfo>();

        if (axis == "x")
        {  //같은 행의 모든 열
            for (int i = 0; i < columns; i++)
            {
                crossBlock = sourceBlocks[centerY * columns + i];
                crossBlocks.Add(crossBlock);
            }
        }
        else if (axis == "y")
        {//같은 열의 모든 행
            for (int j = 0; j < rows; j++)
            {
                crossBlock = sourceBlocks[j * columns + centerX];
                crossBlocks.Add(crossBlock);
            }
        }

        return crossBlocks;
    }


    /// <summary>
    /// Places queued special blocks on WaitingInput, never during fever. A candidate is unlocked,
    /// non-empty, non-new and has no item. It must also be a single block or the lead block of a
    /// combined area, not already reserved as a target, and in no current crash group.
    /// </summary>
    public void ApplySpecialBlock()
    {
        if (PendingSpecialBlocks != null && PendingSpecialBlocks.Count > 0 && FeverControl.Instance.IsFeverActive == false)//특수블록이 있으면
        {
            BlockInfo[] blocks = BlockManager.Instance.BlockArray;
            List<BlockInfo> candidateBlocks = new List<BlockInfo>(Array.FindAll<BlockInfo>(blocks, (BlockInfo candidate) =>
             {
                 return !candidate.b_lock && !candidate.b_empty && !candidate.b_isNew && candidate.e_itemIndex == SpecialItemType.None
                 && (candidate.b_sameCombine == false || (candidate.b_sameCombine == true && candidate.b_combineLeadBlock == true))//나머지 참 && (단순 or영역블럭)
                 && PendingSpecialBlocks.FindIndex((PendingSpecialBlock pending) => { return pending.TargetBlock != null && pending.TargetBlock.Equals(candidate); }) == -1;//발동블럭으로 예약된 블럭x
             }
             ));

            // Blocks about to crash this step are removed, so a new special block is not placed on
            // a block that is disappearing.
            List<BlockInfo[]> crashBlockGroups = BlockManager.Instance.CrashBlockGroups;
            candidateBlocks = candidateBlocks.FindAll((BlockInfo candidate) =>
            {
                return crashBlockGroups.Find((BlockInfo[] group) =>
                {
                    return Array.Find<BlockInfo>(group, (BlockInfo groupBlock) => { return groupBlock.Equals(candidate); }) != null;
                }) == null;
            });

            Hashtable packet;
            BlockInfo.VSTypeBlockInfo vsBlockInfo;
            // With no candidates, the whole queue is kept for the next WaitingInput.
            if (candidateBlocks.Count == 0)
            {
                return;
            }

            // Walks backwards so that RemoveAt does not shift entries still to be visited.
            for (int i = PendingSpecialBlocks.Count - 1; i >= 0; i--)
            {
                SpecialItemType specialType = PendingSpecialBlocks[i].SpecialItemType;

                BlockInfo targetBlock = null;
                if (PendingSpecialBlocks[i].TargetBlock == null)//예약X
                {
                    // Angels only go on uncombined blocks. If none exists, the angel stays queued
                    // without a target.
                    if (specialType.Equals(SpecialItemType.Angel))
                    {
                        List<BlockInfo> singleBlocks = candidateBlocks.FindAll((BlockInfo candidate) =>
                         {
                             return candidate.b_sameCombine == false;
                         });
                        if (singleBlocks.Count > 0)
                        {
                            targetBlock = singleBlocks[UnityEngine.Random.Range(0, singleBlocks.Count)];
                        }
                    }
                    else
                    {
                        targetBlock = candidateBlocks[UnityEngine.Random.Range(0, candidateBlocks.Count)];
                    }

                    if (targetBlock != null)
                    {
                        // PendingSpecialBlock is a struct, so the modified copy must be written
                        // back for the target to persist.
                        PendingSpecialBlock pending = PendingSpecialBlocks[i];
                        pending.TargetBlock = targetBlock;
                        PendingSpecialBlocks[i] = pending;
                    }
                }

                // A reserved target from MakeSpecialBlock is used as given, without the candidate
                // checks.
                targetBlock = PendingSpecialBlocks[i].TargetBlock; //자기 블럭 넣기
                if (targetBlock == null)
                    continue;

                // After the item is set, the entry is announced by event, by packet 15 for the
                // online owner, and by sound.
                targetBlock.ChangeItemBlock(specialType);

                //=== Dispatch special block event!
                DispatchEvent(new SpecialBlockEventArgs(BlockItemManager.SpecialBlockEventName, specialType, targetBlock));

                //=== Broadcast event
                if (BlockManager.Instance.IsOnlineOwnerMode == true)
                {
                    MultiplayModule multiplayModule = MultiplayModule.GetInstance();
                    packet = new Hashtable();
                    packet.Add("itemType", specialType);
                    vsBlockInfo = BlockInfo.VSTypeBlockInfo.MakeVSTypeBlockInfo(targetBlock);
                    packet.Add("blockInfo", vsBlockInfo);
                    multiplayModule.SendPacketToOther(15, multiplayModule.ConvertToByte(packet));
                }

                SoundCenter.GetInstance().PlaySound("Sounds/Common/MakeSpecialBlock_angelSnd");

                // Dequeued, and removed from the candidates so that two queued blocks never land
                // on the same block.
                PendingSpecialBlocks.RemoveAt(i);
                candidateBlocks.Remove(targetBlock);

                // Entries left over once the candidates run out stay queued.
                if (candidateBlocks.Count == 0)
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Gate for disturb creation: returns true once BlockTouchControl.RollbackCount reaches the
    /// type's accTurn from config. For Shield or DoubleShield it first rolls the twiceCreate
    /// percent. With twiceCreate 20, a roll below 20 picks DoubleShield, sets isDouble and checks
    /// DoubleShield's threshold.
    /// </summary>
    private bool IsPossibleDisturbBlockInScore(DisturbBlockType disturbType, out bool isDouble)
    {
        isDouble = false;
        if (disturbBlockAccTurn == null)
            return false;

        int rollbackCount = BlockTouchControl.Instance.RollbackCount;
        int accTurn = 0;

        switch (disturbType)
        {
            case DisturbBlockType.Shield:   // ShieldCube
                disturbType = ((UnityEngine.Random.Range(0, 100) < twiceCreate) ? DisturbBlockType.DoubleShield : DisturbBlockType.Shield);
                if (disturbType == DisturbBlockType.DoubleShield)
                {
                    isDouble = true;
                }
                break;
            case DisturbBlockType.DoubleShield:    // ShieldCube double icon
                disturbType = ((UnityEngine.Random.Range(0, 100) < twiceCreate) ? DisturbBlockType.DoubleShield : DisturbBlockType.Shield);
                if (disturbType == DisturbBlockType.DoubleShield)
                {
                    isDouble = true;
                }
                break;
        }

        // The dictionary holds only Lock, Shield, DoubleShield and Buckler.
        accTurn = disturbBlockAccTurn[disturbType];
        if (rollbackCount < accTurn)
            return false;
        return true;
    }

    /// <summary>
    /// Places queued disturb blocks on WaitingInput by calling the matching BlockManager maker with
    /// true. Successes are dequeued, dispatched and, for the online owner, sent as packet 16.
    /// Failures stay queued for the next attempt.
    /// </summary>
    public void ApplyDisturbBlock()
    {
        if (PendingDisturbBlocks != null && PendingDisturbBlocks.Count > 0)
        {
            bool isApplied = false;

            DisturbBlockType disturbType;
            BlockInfo targetBlock;
            bool isMade;
            for (int i = PendingDisturbBlocks.Count - 1; i >= 0; i--)
            {
                disturbType = PendingDisturbBlocks[i].DisturbType;
                isMade = true;
                targetBlock = null;

                switch (disturbType)
                {
                    case DisturbBlockType.Lock:
                        {
                            isMade = BlockManager.Instance.MakeLockBlock(ref targetBlock, true);
                        }
                        break;

                    case DisturbBlockType.Shield:
                    case DisturbBlockType.DoubleShield:
                        {
                            isMade = BlockManager.Instance.MakeShieldBlock(disturbType, ref targetBlock, true);
                        }
                        break;

                    case DisturbBlockType.Buckler:
                        {
                            isMade = BlockManager.Instance.MakeBucklerBlock(ref targetBlock, true);
                        }
                        break;
                }

                if (isMade == true)
                {
                    isApplied = true;
                    PendingDisturbBlocks.RemoveAt(i);

                    //=== Dispatch Disturb block event!
                    DispatchEvent(new DisturbBlockEventArgs(BlockItemManager.DisturbBlockEventName, disturbType, targetBlock));

                    //=== Broadcast event
                    if (BlockManager.Instance.IsOnlineOwnerMode == true)
                    {
                        MultiplayModule multiplayModule = MultiplayModule.GetInstance();
                        Hashtable packet = new Hashtable();
                        packet.Add("itemType", disturbType);
                        BlockInfo.VSTypeBlockInfo vsBlockInfo = BlockInfo.VSTypeBlockInfo.MakeVSTypeBlockInfo(targetBlock);
                        packet.Add("blockInfo", vsBlockInfo);
                        multiplayModule.SendPacketToOther(16, multiplayModule.ConvertToByte(packet));
                    }
                }
            }


            // The remove-disturb sprite is refreshed only when at least one block was placed.
            if (isApplied == true)
            {
                UpdateRemoveDisturbItemSprite();
            }
        }
    }//end ApplyDisturbBlock



    /// <summary>
    /// Charges the active price for the item's ordinal and returns true; it does not check the
    /// balance itself.
    /// </summary>
    public bool BuyItem(BlockItemKind itemType)
    {//구매에 관하여
        int price = itemPrices[(int)itemType];

        GlobalConfig.GetInstance().PayCoin(price);

        return true;
    }


    //캠페인모드, VS모드 가격 비교
    public void UpdateItemPriceFromGameMode()
    {
        // Tutorial and JellyGo stages get a new zero array, which makes all four items free.
        // Otherwise itemPrices refers to the versioned array itself, so that array must have been
        // loaded first.
        if (MainPanelScript.Instance.IsTutorial == true || JellyGoMode.IsStageActive == true)
        {
            itemPrices = new int[4];
        }
        else
        {
            itemPrices = versionItemPrices;
        }
    }

    /// <summary>
    /// Pooled angel sprite. Hiding needs the object returned earlier, because angelObj is used
    /// directly. Showing takes the first inactive pooled object, overriding any angelObj passed in,
    /// or instantiates a new one under this transform when none is free.
    /// </summary>
    public ElectricAngelObj SetVisibleAngelSprite(bool visible, ElectricAngelObj angelObj = null, Vector3 position = default(Vector3))
    {
        if (visible == false)
        {
            angelObj.gameObject.SetActive(false);
        }
        else
        {
            for (int i = 0, count = angelSprites.Count; i < count; i++)
            {
                if (angelSprites[i].gameObject.activeSelf == false)
                {
                    angelObj = angelSprites[i];
                    break;
                }
            }

            if (angelObj == null)
            {
                var L_tmp = Instantiate(ElectricAngelPrefab) as GameObject;
                L_tmp.transform.parent = this.transform;
                L_tmp.GetComponent<UISprite>().MakePixelPerfect();

                angelObj = L_tmp.GetComponent<ElectricAngelObj>();
                angelSprites.Add(angelObj);
            }

            angelObj.SetVisibleAngelSprite(visible, position);
        }

        return angelObj;
    }

    /// <summary>
    /// Same pooling as the angel sprites: a reused effect is reactivated, a new one comes from
    /// SamecubePrefab. Either one is placed at the world position converted into this transform's
    /// local space.
    /// </summary>
    public SamecubeEffectObj GetSamecubeItemSpriteObj(Vector3 worldPosition)
    {
        SamecubeEffectObj effectObj = null;

        for (int i = 0, count = samecubeEffects.Count; i < count; i++)
        {
            if (samecubeEffects[i].gameObject.activeSelf == false)
            {
                effectObj = samecubeEffects[i];
                effectObj.gameObject.SetActive(true);
                break;
            }
        }

        if (effectObj == null)
        {
            GameObject effectGameObject = Instantiate(SamecubePrefab) as GameObject;
            effectObj = effectGameObject.GetComponent<SamecubeEffectObj>();
            effectObj.transform.parent = this.transform;
            effectObj.GetComponent<UISprite>().MakePixelPerfect();
            samecubeEffects.Add(effectObj);
        }

        effectObj.transform.localPosition = this.transform.InverseTransformPoint(worldPosition);

        return effectObj;
    }

    /// <summary>
    /// All blocks of the same i_type except the source, empty blocks, new blocks and angel blocks.
    /// blocks defaults to BlockManager's array.
    /// </summary>
    public BlockInfo[] GetBlockFromSamecolorItem(BlockInfo blockInfo, BlockInfo[] blocks = null)
    {
        blocks = (blocks == null) ? BlockManager.Instance.BlockArray : blocks;
        return Array.FindAll<BlockInfo>(blocks, (BlockInfo candidate) =>
        {
            return candidate.i_type.Equals(blockInfo.i_type)
            && candidate != blockInfo && !candidate.b_empty && !candidate.b_isNew && !candidate.e_itemIndex.Equals(SpecialItemType.Angel);
        }
        ).ToArray<BlockInfo>();
    }

    /// <summary>
    /// Versus boards answer from the VS manager's instance; otherwise this returns the flag set by
    /// the remove-disturb special block.
    /// </summary>
    public bool IsUsingRemoveDisturbBlock(BlockInfo blockInfo)
    {
        if (blockInfo.block.Mode == Block.GameMode.Versus)
        {
            return VSBlockManager.Instance.ItemManager.IsUsingRemoveDisturbBlock(blockInfo);
        }

        return IsRemoveDisturbItemUsed;
    }

    void AfterUserItemInVSMode()
    {

    }
    #endregion

    #region p_Event
    /// <summary>
    /// Handlers are named by string here, so each string must match its handler method's name. All
    /// four buttons share OnClickItemBtnHandler, which tells them apart by reference.
    /// </summary>
    void AddEvent()
    {
        GameObjectHelper.MakeEventDelegate(this, RollbackItemButton, "OnClickItemBtnHandler", RollbackItemButton.onClick);//undo
        GameObjectHelper.MakeEventDelegate(this, RemoveDisturbButton, "OnClickItemBtnHandler", RemoveDisturbButton.onClick);//방해블럭
        GameObjectHelper.MakeEventDelegate(this, ShuffleItemButton, "OnClickItemBtnHandler", ShuffleItemButton.onClick);//블럭섞기
        GameObjectHelper.MakeEventDelegate(this, RemoveTwoLineButton, "OnClickItemBtnHandler", RemoveTwoLineButton.onClick);//줄지우기

        MainPanelScript.Instance.AddEventListener(GameStateEvent.ChangeGameStateEventName, this.gameObject, "ChangeGameStateHandlerAtItemManager", 0, false, this.GetType().Name);
        UITopPanel.Instance.AddEventListener(UITopPanel.AddScoreEventName, gameObject, "OnAddScoreEventHandlerAtBlockItem");//점수증가
        BlockManager.Instance.AddEventListener(BlockCrashEvent.CrashBlockEventName, gameObject, "OnCrashBlockAtBlockItemHandler", -1);//블럭폭발
        BlockManager.Instance.AddEventListener(BlockManager.NotingCrashBlockEvent, gameObject, "OnNothingCrashBlockHandler");
        BlockManager.Instance.AddEventListener(BlockManager.ChangeProcessStateEvent, gameObject, "OnChangeBlockProcessStateAtItemManagerHandler", 100);
        BlockManager.Instance.AddEventListener(BlockManager.CompleteGameStartMotionEvent, gameObject, "OnCompleteBlockManagerStartMotionHandler");// 블럭매니저 처음에 생성블럭후 실행하는 이벤트 
    }

    /// <summary>
    /// Indexes itemPrices by the enum's ordinal; in tutorial mode the array has four entries, all
    /// zero.
    /// </summary>
    public int GetItemPrice(BlockItemKind itemType)
    {
        return itemPrices[(int)itemType];
    }

    /// <summary>
    /// Adds exactly one to the item's count whatever count is passed, then refreshes the buttons.
    /// </summary>
    public void UpdateItemCount(BlockItemKind itemType, int count = 1)
    {
        switch (itemType)
        {
            case BlockItemKind.SlotUndoItem:             // undo
                rollbackItemCount++;
                break;
            case BlockItemKind.RemoveDistrubItem:        //방해블록 제거
                removeDisturbItemCount++;
                break;
            case BlockItemKind.ShuffleItem:              // 블럭  섞기
                shuffleItemCount++;
                break;
            case BlockItemKind.RemoveTwolineItem:        //줄 제거
                removeTwoLineItemCount++;
                break;
        }

        UpdateEnableItemBtn();
    }

    /// <summary>
    /// Reset mode reinitialises each BlockItemBuyInfo with its price, clearing the used flags.
    /// Otherwise it refreshes enable state and alpha against the current coin balance, tweening the
    /// alpha when useTween is set.
    /// </summary>
    void UpdateEnableItemBtn(bool isReset = false, bool useTween = false)
    {
        int coinCount = GlobalConfig.GetInstance().CoinCount;
        for (int i = 0, count = ItemBuyInfos.Length; i < count; i++)
        {
            if (isReset == true)
            {
                ItemBuyInfos[i].SetBuyInfo(itemPrices[i]);
            }
            else
            {
                ItemBuyInfos[i].UpdateBuyInfo(itemPrices[i], coinCount, useTween);
            }
        }
    }

    /// <summary> 특수, 방해블록 초기화 </summary>
    void ResetSpecialNDisturbProp()
    {
        // Zeroes the running counters only. Thresholds come from UpdateSpecialNDisturbCondition,
        // which GameStart runs first.
        sameColorCount = 0;
        giftBlockCount = 0;
        removeDisturbGroupCount = 0;
        lockTurnCount = 0;
        lockDecreaseCount = 0;
        shieldScore = 0;
        shieldDecreaseScore = 0;
        shieldMakeCount = 0;
        twiceDecreaseCount = 0;
        bucklerCount = 0;
        bucklerDecreaseCount = 0;
    }

    /// <summary> 특수, 방해블록 조건 세팅 </summary>
    void UpdateSpecialNDisturbCondition()
    {
        // Config is read once and cached; a special-mode change forces a re-read.
        if (MainPanelScript.Instance.IsSpecialModeChanged == true)
        {
            specialBlockSinceScore = null;
        }

        // When the config is cached, only the four disturb create thresholds are restored, because
        // the in-match adjustment rules change them. The other values are never adjusted.
        if (specialBlockSinceScore != null)
        {
            lockCreate = configCreateValues[0];
            onceCreate = configCreateValues[1];
            twiceCreate = configCreateValues[2];
            bucklerCreate = configCreateValues[3];
            return;
        }

        // Online mode reads the /Data/VS/ branch. A missing node makes SelectSingleNode return
        // null and the Attributes access throw. A non-numeric attribute makes Convert.ToInt32
        // throw.
        System.Xml.XmlDocument configDoc = PlayerSettings.GetInstance().ConfData.confXmlDoc;

        string basePath = (MainPanelScript.Instance.CurrentMode != MainPanelScript.GameMode.Online) ? "/Data/" : "/Data/VS/";

        var angelAttr = configDoc.SelectSingleNode(basePath + "SpecialCube/Joker").Attributes;
        angelCreate = Convert.ToInt32(angelAttr["create"].Value);

        var giftAttr = configDoc.SelectSingleNode(basePath + "SpecialCube/Gift").Attributes;
        giftCreate = Convert.ToInt32(giftAttr["create"].Value);

        var bombAttr = configDoc.SelectSingleNode(basePath + "SpecialCube/Bomb").Attributes;
        bombCreate = Convert.ToInt32(bombAttr["create"].Value);

        var sameColorAttr = configDoc.SelectSingleNode(basePath + "SpecialCube/SameColor").Attributes;
        sameColorCreate = Convert.ToInt32(sameColorAttr["create"].Value);

        var removeDisturbAttr = configDoc.SelectSingleNode(basePath + "SpecialCube/RemoveDisturb").Attributes;
        removeDisturbCreate = Convert.ToInt32(removeDisturbAttr["create"].Value);

        var lockAttr = configDoc.SelectSingleNode(basePath + "DisturbCube/Lock").Attributes;
        lockCreate = Convert.ToInt32(lockAttr["create"].Value);
        lockDecreaseCheck = Convert.ToInt32(lockAttr["decreaseChk"].Value);
        lockDecrease = Convert.ToInt32(lockAttr["decrease"].Value);
        lockMinDecrease = Convert.ToInt32(lockAttr["minDecrease"].Value);

        var onceAttr = configDoc.SelectSingleNode(basePath + "DisturbCube/Once").Attributes;
        onceCreate = Convert.ToInt32(onceAttr["create"].Value);
        onceDecreaseCheck = Convert.ToInt32(onceAttr["decreaseChk"].Value);
        onceDecrease = Convert.ToInt32(onceAttr["decrease"].Value);
        onceMinDecrease = Convert.ToInt32(onceAttr["minDecrease"].Value);

        var twiceAttr = configDoc.SelectSingleNode(basePath + "DisturbCube/Twice").Attributes;
        twiceCreate = Convert.ToInt32(twiceAttr["create"].Value);
        twiceDecreaseCheck = Convert.ToInt32(twiceAttr["decreaseChk"].Value);
        twiceDecrease = Convert.ToInt32(twiceAttr["decrease"].Value);
        twiceMinDecrease = Convert.ToInt32(twiceAttr["minDecrease"].Value);

        var bucklerAttr = configDoc.SelectSingleNode(basePath + "DisturbCube/Buckler").Attributes;
        bucklerCreate = Convert.ToInt32(bucklerAttr["create"].Value);
        bucklerDecreaseCheck = Convert.ToInt32(bucklerAttr["decreaseChk"].Value);
        bucklerDecrease = Convert.ToInt32(bucklerAttr["decrease"].Value);
        bucklerMinDecrease = Convert.ToInt32(bucklerAttr["minDecrease"].Value);
        // Snapshot of the freshly read create values, used by later restores.
        configCreateValues = new int[] { lockCreate, onceCreate, twiceCreate, bucklerCreate };


        // Each special type's sinceScore and each disturb type's accTurn. Shield reads from Once
        // and DoubleShield from Twice.
        specialBlockSinceScore = new Dictionary<SpecialItemType, int>();
        specialBlockSinceScore.Add(SpecialItemType.Angel, Convert.ToInt32(angelAttr["sinceScore"].Value));
        specialBlockSinceScore.Add(SpecialItemType.Gift, Convert.ToInt32(giftAttr["sinceScore"].Value));
        specialBlockSinceScore.Add(SpecialItemType.Bomb, Convert.ToInt32(bombAttr["sinceScore"].Value));
        specialBlockSinceScore.Add(SpecialItemType.SameColor, Convert.ToInt32(sameColorAttr["sinceScore"].Value));
        specialBlockSinceScore.Add(SpecialItemType.RemoveDisturb, Convert.ToInt32(removeDisturbAttr["sinceScore"].Value));

        disturbBlockAccTurn = new Dictionary<DisturbBlockType, int>();
        disturbBlockAccTurn.Add(DisturbBlockType.Lock, Convert.ToInt32(lockAttr["accTurn"].Value));
        disturbBlockAccTurn.Add(DisturbBlockType.Shield, Convert.ToInt32(onceAttr["accTurn"].Value));
        disturbBlockAccTurn.Add(DisturbBlockType.DoubleShield, Convert.ToInt32(twiceAttr["accTurn"].Value));
        disturbBlockAccTurn.Add(DisturbBlockType.Buckler, Convert.ToInt32(bucklerAttr["accTurn"].Value));
    }

    /// <summary> 특수블록 리워드 비율 세팅 </summary>
    private void ParseRewardGoldCubeInfo()
    {
        // ratioInfo is a comma list of gold_weight pairs; for example, "100_70,500_30" gives two
        // entries with a total weight of 100. A parse error is shown in a message box.
        // rewardGoldRatios then keeps its old value or holds default entries past the failure.
        try
        {
            System.Xml.XmlDocument configDoc = PlayerSettings.GetInstance().ConfData.confXmlDoc;

            string nodePath = (MainPanelScript.Instance.CurrentMode != MainPanelScript.GameMode.Online) ? "/Data/RewardRatio/GoldCube" : "/Data/VS/RewardRatio/GoldCube";
            var attributes = configDoc.SelectSingleNode(nodePath).Attributes;
            string ratioInfo = attributes["ratioInfo"].Value;

            string[] ratioItems = ratioInfo.Split(',');
            rewardGoldRatios = new RewardGoldAsGiftCubeRatio[ratioItems.Length];

            for (int i = 0, count = rewardGoldRatios.Length; i < count; i++)
            {
                string[] values = ratioItems[i].Split('_');
                // Each pair needs exactly an underscore split into two integers; a missing half
                // throws IndexOutOfRangeException and is caught below.
                rewardGoldRatios[i] = new RewardGoldAsGiftCubeRatio(Convert.ToInt32(values[0]), Convert.ToInt32(values[1]));
            }
        }
        catch (Exception e)
        {
            MessageBox.GetInstance().ShowMessage("BlockItemManager>ParseRewardGoldCubeInfo Exception :" + e.Message);
        }
    }


    /// <summary>
    /// Shows the disabled-look sprite when no block on the board is a disturb block. A button that
    /// is already disabled is left alone.
    /// </summary>
    private void UpdateRemoveDisturbItemSprite()
    {
        if (RemoveDisturbButton.isEnabled == true)
        {
            RemoveDisturbButton.normalSprite = (Array.FindIndex(BlockManager.Instance.BlockArray, (BlockInfo block) => { return block.IsDistrub(); }) == -1)
                ? "removeDisturbItemDisable" : "removeDisturbItem";
        }
    }
    /// <summary>
    /// Same check for remove-two-lines, against any block that is neither empty nor new.
    /// </summary>
    private void UpdateRemoveTwolineItemSprite()
    {
        if (RemoveTwoLineButton.isEnabled == true)
        {
            RemoveTwoLineButton.normalSprite = (Array.FindIndex(BlockManager.Instance.BlockArray, (BlockInfo block) => { return !block.b_empty && !block.b_isNew; }) == -1)
                ? "removeTwolineDisable" : "removeTwoline";
        }
    }


    /// <summary> 가격정보 로딩후 </summary>
    public void OnCompleteVersionDataHandler(bool isSuccess)
    {
        // Clearing first lets this run more than once without Add throwing on a duplicate key.
        itemPriceTable.Clear();
        versionItemPrices = PlayerSettings.GetInstance().ConfData.GetItemPriceInfo();

        for (int i = 0, count = versionItemPrices.Length; i < count; i++)
        {
            // Entry i maps the BlockItemKind with ordinal i to versionItemPrices[i].
            itemPriceTable.Add((BlockItemKind)Enum.ToObject(typeof(BlockItemKind), i), versionItemPrices[i]);
        }
    }


    ///<summary>MainPanelScript>UpdateChangeGameState 
    ///GameState.Ready,GameState.Start,GameState.PlayStartControl,GameState.PlayEnd</summary>
    private void ChangeGameStateHandlerAtItemManager(GameStateEvent e)
    {
        // Ready starts a match, and PlayStartControl refreshes the buttons against the coin
        // balance. PlayEnd disables the items and drops the undo history. Start needs nothing
        // here.
        switch (e.State)
        {
            case GameStateEvent.GameState.Ready:             //게임준비 MainPanelScript>StartSetting
                GameStart();
                break;

            case GameStateEvent.GameState.Start:             //게임시작
                break;

            case GameStateEvent.GameState.PlayStartControl:  //BlockManager.GameReady:  systemProp 세팅 -> 처음 보드 상태
                UpdateEnableItemBtn();
                break;

            case GameStateEvent.GameState.PlayEnd:           //게임오버
                GameOver();
                ResetCacheData();
                break;
        }
    }

    /// <summary>BlockManager>UpdateBlockProcessState</summary>
    private void OnChangeBlockProcessStateAtItemManagerHandler(BlockStateEvent e)
    {
        // Switches on BlockManager's current process state rather than on the event payload.
        switch (BlockManager.Instance.ProcessStateProp)
        {
            case BlockManager.ProcessState.GameStartMotion:
                CacheRollbackInfo();
                break;
            // Start of each player turn. It takes the undo snapshot before placing queued blocks;
            // special blocks are skipped in bonus-count mode. It then clears the item flags and
            // refreshes the item sprites.
            case BlockManager.ProcessState.WaitingInput:
                CacheRollbackInfo();
                IsSpecialItemApplied = false;

                if (MainPanelScript.Instance.IsBonusCountMode() == false)
                {
                    ApplySpecialBlock();
                }
                ApplyDisturbBlock();
                isItemInUse = false;
                isRemoveDisturbActive = false;
                isShuffleActive = false;
                IsRemoveDisturbItemUsed = false;
                UpdateRemoveDisturbItemSprite();
                UpdateRemoveTwolineItemSprite();
                break;
            // Lock generator. With lockCreate 5, a lock is attempted on the fifth counted step. If
            // creation fails, lockTurnCount keeps rising, and each later step retries.
            case BlockManager.ProcessState.NewBlockReady: // 방해블럭 생성
                {        //GenLock
                    bool isDouble;

                    //Lock System
                    if (IsPossibleDisturbBlockInScore(DisturbBlockType.Lock, out isDouble)
                         && FeverControl.Instance.IsFeverActive == false && isItemInUse == false)
                    {
                        lockTurnCount++;
                        if (lockTurnCount >= lockCreate && MakeDisturbBlock(DisturbBlockType.Lock))//LockBlock
                        {
                            lockTurnCount = 0;
                        }

                        lockDecreaseCount++;

                        if (lockDecreaseCount >= lockDecreaseCheck)
                        {
                            // Modulo keeps the count's remainder; with lockDecreaseCheck 10 the
                            // counter goes back to 0 at 10.
                            lockDecreaseCount %= lockDecreaseCheck;
                            // lockDecrease is added and the result is clamped to at least
                            // lockMinDecrease. With lockCreate 5, lockDecrease -1 and a minimum of
                            // 3, the threshold goes to 4, then 3, then stays at 3.
                            lockCreate = Mathf.Max(lockMinDecrease, lockCreate + lockDecrease);
                        }
                    }//time count for making DisturbBlock(LockBlock)
                }//Lock
                break;

            case BlockManager.ProcessState.NewBlockMaking:
                UpdateRemoveTwolineItemSprite();
                break;

            // Angel generator. Only groups of at least MatchCount count. With MatchCount 3, groups
            // of 3, 2 and 5 give 3 + 0 + 5 = 8, and an angel is queued if angelCreate is 8 or
            // less.
            case BlockManager.ProcessState.CheckingBlocks://GenAngel 
                if (!isItemInUse)
                {
                    if (BlockManager.Instance.CrashBlockGroups.Sum((BlockInfo[] group) =>
                     {
                         return (group.Length < PlayerSettings.GetInstance().MatchCount) ? 0 : group.Length;
                     }) >= angelCreate)
                    {
                        bool isBonusMode = MainPanelScript.Instance.IsBonusCountMode();

                        // In bonus-count mode, counts 0 to 5 still pass and increment afterwards,
                        // so at most six angels are queued per match.
                        if (!isBonusMode || bonusAngelCount <= 5)
                        {
                            if (MakeSpecialBlock(SpecialItemType.Angel) == true)
                            {
                                if (isBonusMode == true)
                                {
                                    bonusAngelCount++;
                                }
                            }
                        }
                    }
                }
                break;
        }//switch:step
    }//ChangeBlockProcessStateAtItemManagerHandler


    /// <summary>
    /// Shared click handler, also called directly by OnBoughtGoldHandler to retry a purchase. It
    /// refuses while dragging is not possible or while an unfinished tutorial is active. Each
    /// branch checks coins first, so the item runs only when affordable. ApplyUsed then charges the
    /// stored price and disables the button.
    /// </summary>
    private void OnClickItemBtnHandler(UIButton button)
    {
        if (BlockManager.Instance.IsDragPossible(false) == false || (GlobalConfig.GetInstance().TutorialDone == false && TutorialManager.isTutorialActive == true))//step&& 튜토리얼
        {
            Debug.Log("BlockItemManager>OnClickItemHandler BlockManager>processState is not READY  state:" + BlockManager.Instance.ProcessStateProp);
            SoundCenter.GetInstance().PlaySound("Sounds/Common/WarningSnd");
            return;
        }

        if (button == RollbackItemButton)             //아이템1 undo
        {
            // Short-circuit: RollbackItem runs only after the coin check passes.
            if (IsEnoughCoinAsUseItem(BlockItemKind.SlotUndoItem) && RollbackItem())
            {
                ItemBuyInfos[0].ApplyUsed();

                //--- dispatch useitem event
                DispatchEvent(new BlockItemEvent(BlockItemManager.UseItemEventName, BlockItemKind.SlotUndoItem));

                SoundCenter.GetInstance().PlaySound("Sounds/Common/UseItem_undoSnd");
            }
            else
            {
                SoundCenter.GetInstance().PlaySound("Sounds/Common/WarningSnd");
            }
        }

        else if (button == RemoveDisturbButton)        //아이템2 방해불럭 제거
        {
            // UseItem_RemoveDistrub(true) runs only after the coin check; if either returns false,
            // the item stays unused.
            if (IsEnoughCoinAsUseItem(BlockItemKind.RemoveDistrubItem) && BlockManager.Instance.UseItem_RemoveDistrub(true))
            {
                isItemInUse = true;
                isRemoveDisturbActive = true;//방해블럭 제거완료 판단
                removeDisturbItemCount--;
                ItemBuyInfos[1].ApplyUsed();

                //--- dispatch useitem event
                DispatchEvent(new BlockItemEvent(BlockItemManager.UseItemEventName, BlockItemKind.RemoveDistrubItem));
                SoundCenter.GetInstance().PlaySound("Sounds/Common/UseItemSnd");

            }
            else
            {
                isItemInUse = false;
                SoundCenter.GetInstance().PlaySound("Sounds/Common/WarningSnd");
            }
        }

        else if (button == RemoveTwoLineButton)        //아이템3 두줄동시 제거
        {
            List<BlockInfo> removeBlocks;
            // UseItem_RemoveTwoLine selects the blocks and reports success. They are removed only
            // after the coin check has passed and the count has dropped.
            if (IsEnoughCoinAsUseItem(BlockItemKind.RemoveTwolineItem) && BlockManager.Instance.UseItem_RemoveTwoLine(out removeBlocks))
            {
                isItemInUse = true;
                removeTwoLineItemCount--;
                BlockManager.Instance.ExecUseItem_RemoveTwoLine(removeBlocks);
                ItemBuyInfos[2].ApplyUsed();

                //--- dispatch useitem event
                DispatchEvent(new BlockItemEvent(BlockItemManager.UseItemEventName, BlockItemKind.RemoveTwolineItem));
                SoundCenter.GetInstance().PlaySound("Sounds/Common/UseItemSnd");
            }
            else
            {
                isItemInUse = false;
                SoundCenter.GetInstance().PlaySound("Sounds/Common/WarningSnd");
            }
        }

        else if (button == ShuffleItemButton)        //아이템4 블록 섞기
        {
            // Shuffle has no board precondition. StopAllCoroutines halts every coroutine on this
            // component before ShuffleItem starts.
            if (IsEnoughCoinAsUseItem(BlockItemKind.ShuffleItem))
            {
                shuffleItemCount--;
                isItemInUse = true;
                isShuffleActive = true;     //for blockManager to observe count
                StopAllCoroutines();
                StartCoroutine(ShuffleItem());
                ItemBuyInfos[3].ApplyUsed();

                //--- dispatch useitem event
                DispatchEvent(new BlockItemEvent(BlockItemManager.UseItemEventName, BlockItemKind.ShuffleItem));
                SoundCenter.GetInstance().PlaySound("Sounds/Common/UseItem_shuffleSnd");

            }
            else
            {
                isItemInUse = false;
                SoundCenter.GetInstance().PlaySound("Sounds/Common/WarningSnd");
            }
        }
        else
        {
            MessageBox.GetInstance().ShowMessage("BlockItemManager>OnClickItemHandler Exception clickBtn not match btn ! ");
            return;
        }

        // The tweened refresh fades the used button's alpha.
        UpdateEnableItemBtn(false, true);
    }
    #endregion

    #region p_CrashBlock
    /// <summary>
    /// Crash counters, skipped during fever or item use. Each special type has its own measure:
    /// same-color uses the event count, gift counts crashed blocks, bomb looks at the largest group
    /// and remove-disturb counts groups. On failure a counter keeps growing and retries on the next
    /// crash.
    /// </summary>
    private void OnCrashBlockAtBlockItemHandler(BlockCrashEvent e)
    {
        if (FeverControl.Instance.IsFeverActive == true || isItemInUse == true)
            return;

        if (e.SameColorCount >= 1)
        {
            sameColorCount += e.SameColorCount;
            // With sameColorCreate 3, a count of 4 queues the block and 4 % 3 = 1 carries over.
            if (sameColorCount >= sameColorCreate)//same
            {
                if (!MainPanelScript.Instance.IsBonusCountMode() && MakeSpecialBlock(SpecialItemType.SameColor) == true)
                {
                    sameColorCount %= sameColorCreate;
                }
            }
        }


        if (e.BlockGroups != null)
        {
            // Groups of 3 and 4 add 7 to giftBlockCount.
            int crashBlockCount = e.BlockGroups.Sum((BlockInfo[] group) => { return group.Length; });

            giftBlockCount += crashBlockCount;
            if (giftBlockCount >= giftCreate)//gift
            {
                if (!MainPanelScript.Instance.IsBonusCountMode() && MakeSpecialBlock(SpecialItemType.Gift) == true)
                {
                    giftBlockCount %= giftCreate;
                }
            }

            // With bombCreate 5 and groups of 4 and 6, the largest, 6, qualifies if the crash kind
            // is Normal. A bomb has no counter to reset.
            List<BlockInfo[]> sortedGroups = e.BlockGroups.OrderByDescending((BlockInfo[] group) => { return group.Length; }).ToList();
            if (sortedGroups.Count > 0)//bomb
            {
                bool isMakeBomb = sortedGroups[0].Length >= bombCreate
                    && e.CrashKind.Equals(BlockCrashEvent.BlockCrashKind.Normal);

                if (!MainPanelScript.Instance.IsBonusCountMode())
                {
                    isMakeBomb &= !e.CrashKind.Equals(BlockCrashEvent.BlockCrashKind.CrossItem) && !e.CrashKind.Equals(BlockCrashEvent.BlockCrashKind.SameColorItem);
                }

                if (isMakeBomb)
                {
                    MakeSpecialBlock(SpecialItemType.Bomb);//폭탄 생성
                }
            }


            // Each group in the event counts once toward removeDisturbCreate, whatever its size.
            removeDisturbGroupCount += e.BlockGroups.Count;
            if (removeDisturbGroupCount >= removeDisturbCreate)  //removeDistrub
            {
                if (!MainPanelScript.Instance.IsBonusCountMode()
                    && MakeSpecialBlock(SpecialItemType.RemoveDisturb) == true)
                {
                    removeDisturbGroupCount %= removeDisturbCreate;
                }
            }

            bool isDouble;
            // Bucklers advance only after the accTurn gate passes and while the time gauge has
            // time left. bucklerCreate is adjusted the same way as lockCreate.
            if (IsPossibleDisturbBlockInScore(DisturbBlockType.Buckler, out isDouble) && BlockManager.Instance.TimeGage.GetRemainTime() > 0)
            {
                bucklerCount++;
                if (bucklerCount >= bucklerCreate)  //BucklerBlock
                {
                    if (MakeDisturbBlock(DisturbBlockType.Buckler))
                    {
                        bucklerCount %= bucklerCreate;
                    }
                }//B

                bucklerDecreaseCount++;
                if (bucklerDecreaseCount >= bucklerDecreaseCheck)
                {
                    bucklerDecreaseCount %= bucklerDecreaseCheck;
                    bucklerCreate = Mathf.Max(bucklerMinDecrease, bucklerCreate + bucklerDecrease);
                }
            }//B
        }
        // Refreshed after each counted crash event.
        UpdateRemoveDisturbItemSprite();
        UpdateRemoveTwolineItemSprite();
    }
    #endregion

    #region p_ScoreEvent
    /// <summary>
    /// Score-driven shield generator. If the gate fails, neither score counter grows. The gate's
    /// random roll also sets isDouble, which picks the shield kind.
    /// </summary>
    private void OnAddScoreEventHandlerAtBlockItem(ScoreEventArgs e)
    {
        bool isDouble;
        if (!IsPossibleDisturbBlockInScore(DisturbBlockType.Shield, out isDouble))
        {
            return;
        }

        //ShieldCube
        shieldScore += e.AddScore;

        // With onceCreate 1000, an addition of 1200 makes a shield, and 1200 % 1000 = 200 carries
        // over.
        if (shieldScore >= onceCreate)
        {
            DisturbBlockType disturbType = (!isDouble) ? DisturbBlockType.Shield : DisturbBlockType.DoubleShield;//삼항연산 false면 실드

            if (MakeDisturbBlock(disturbType))
            {
                shieldScore %= onceCreate;//마지막 남은 score
                // Every twiceDecreaseCheck shields, twiceCreate, the double-shield percent, is
                // changed by twiceDecrease.
                shieldMakeCount++;	//times
                if (shieldMakeCount >= twiceDecreaseCheck)
                {
                    shieldMakeCount %= twiceDecreaseCheck;
                    twiceCreate = Mathf.Min(twiceMinDecrease, twiceCreate + twiceDecrease);
                }
            }
        }


        shieldDecreaseScore += e.AddScore;
        // The != 0 test keeps the modulo from dividing by zero. Example: with onceDecreaseCheck
        // 5000, onceCreate 1000, onceDecrease -100 and a minimum of 600, the threshold drops by
        // 100 every 5000 points until it stays at 600.
        if (shieldDecreaseScore >= onceDecreaseCheck && onceDecreaseCheck != 0)
        {
            shieldDecreaseScore %= onceDecreaseCheck;
            onceCreate = Mathf.Max(onceMinDecrease, onceCreate + onceDecrease);//점수 레벨 감소
        }
    }

    private void OnNothingCrashBlockHandler(GameEvent e)
    {
    }
    #endregion

    #region p_For Event
    /// <summary>
    /// After the opening board motion, a player past the tutorial gets one of each item, and the
    /// tweened refresh shows them.
    /// </summary>
    void OnCompleteBlockManagerStartMotionHandler(GameEvent e)
    {
        if (GlobalConfig.GetInstance().TutorialDone == true)
        {
            removeTwoLineItemCount = shuffleItemCount = removeDisturbItemCount = rollbackItemCount = 1;
            UpdateEnableItemBtn(false, true);
        }
    }

    void OnLaunchBuyGoldPanelHandler(GameEvent e)
    {
        Debug.Log("BlockItemManager>OnLaunchBuyGoldPanelHandler ___ ! ");
        // Resumes the timer as the shop opens during a started game, if it is paused.
        if (MainPanelScript.Instance.State == GameStateEvent.GameState.Start
            && BlockManager.Instance.TimeGage.IsPaused == true)
        {

            BlockManager.Instance.TimeGage.PauseTime(false);
        }
    }

    void OnBoughtGoldHandler(GameEvent e)
    {//구매후 다시 체크해서 자동결제 되는걸 막음
        // Retries the pending item only when the new balance covers its price in itemPriceTable.
        // The None test comes first, so the table is never asked for None. The retry goes through
        // OnClickItemBtnHandler, which checks coins again against itemPrices.
        if (this.pendingBuyItem != BlockItemKind.None && GlobalConfig.GetInstance().CoinCount >= itemPriceTable[pendingBuyItem])
        {
            switch (this.pendingBuyItem)
            {
                case BlockItemKind.SlotUndoItem:             // undo
                    OnClickItemBtnHandler(RollbackItemButton);
                    break;

                case BlockItemKind.RemoveDistrubItem:        //방해블록 제거
                    OnClickItemBtnHandler(RemoveDisturbButton);
                    break;

                case BlockItemKind.RemoveTwolineItem:        //줄 제거
                    OnClickItemBtnHandler(RemoveTwoLineButton);
                    break;

                case BlockItemKind.ShuffleItem:              // 블럭  섞기
                    OnClickItemBtnHandler(ShuffleItemButton);
                    break;
            }
            Debug.Log("Apply item  1!!!  :" + pendingBuyItem);
        }

        // Cleared in every case, so a later purchase does not trigger an old item.
        this.pendingBuyItem = BlockItemKind.None;
    }
    #endregion //p_For Event

    #region Nested
    /// <summary>
    /// Queued special block. A null TargetBlock means ApplySpecialBlock picks a random candidate.
    /// As a struct, it is copied when read from a list.
    /// </summary>
    public struct PendingSpecialBlock
    {
        public BlockInfo TargetBlock;

        public SpecialItemType SpecialItemType;

        public PendingSpecialBlock(BlockInfo targetBlock, SpecialItemType specialItemType)
        {
            this.TargetBlock = targetBlock;

            this.SpecialItemType = specialItemType;
        }
    }

    /// <summary>
    /// Queued disturb block; BlockManager chooses its board position when it makes the block.
    /// </summary>
    public struct PendingDisturbBlock
    {
        public DisturbBlockType DisturbType;

        public PendingDisturbBlock(DisturbBlockType disturbType)
        {
            this.DisturbType = disturbType;
        }
    }

    /// <summary>
    /// Per-button purchase state and display. ApplyUsed charges the price stored by SetBuyInfo, and
    /// Rollback refunds that same price, even if itemPrices changes later.
    /// </summary>
    [System.Serializable]
    public class BlockItemBuyInfo
    {
        #region p_Variable
        public GameObject coinInfoObj;
        public UIButton uiBtn;
        public UILabel label_coin;

        private bool b_used;
        private int i_needBuyCoin;
        #endregion

        #region p_Get,Set
        public bool _b_used
        {
            get
            {
                return b_used;
            }
            set
            {
                b_used = value;
            }
        }
        public int _i_needBuyCoin
        {
            get
            {
                return i_needBuyCoin;
            }
        }
        #endregion

        #region p_Method
        /// <summary>
        /// Start-of-match reset. It clears used and stores the price, showing free for 0, with the
        /// default font on Chinese systems. It hides the coin info and dims the button to alpha
        /// 0.43.
        /// </summary>
        public void SetBuyInfo(int price)
        {
            b_used = false;
            i_needBuyCoin = price;

            if (price == 0)
            {
                label_coin.text = LocalizeModule.GetValue("Free", "free");
                if (LocalizeModule.GetInstance().IsChineseSystem == true)
                    label_coin.trueTypeFont = LocalizeModule.GetInstance().DefaultFont;
            }
            else
            {
                label_coin.text = price.ToString();
            }

            Color buttonColor = new Color(1, 1, 1, 0.43f);
            uiBtn.pressed = uiBtn.hover = buttonColor;
            coinInfoObj.SetActive(false);
            uiBtn.transform.Find("Background").GetComponent<UISprite>().color = buttonColor;
        }
        public void UpdateBuyInfo(int price, int coinCount, bool useTween = false)
        {
            // Coin info shows while the item is unused. The button is at full alpha only when
            // unused and affordable: price 300 with 250 coins stays at 0.43 but remains enabled,
            // because isEnabled depends only on b_used.
            coinInfoObj.SetActive((b_used == false));

            Color buttonColor = new Color(1, 1, 1, (b_used == true || coinCount < price) ? 0.43f : 1f);
            uiBtn.pressed = uiBtn.hover = buttonColor;
            uiBtn.isEnabled = !b_used;

            if (useTween == true)
            {
                TweenAlpha.Begin(uiBtn.transform.Find("Background").gameObject, 0.7f, buttonColor.a);
            }
        }
        /// <summary>
        /// Marks the item used, disables its button and pays the price stored at SetBuyInfo.
        /// </summary>
        public void ApplyUsed()
        {
            b_used = true;
            coinInfoObj.SetActive(false);
            uiBtn.isEnabled = false;

            GlobalConfig.GetInstance().PayCoin(i_needBuyCoin);
        }
        #endregion
    }

    /// <summary>
    /// Two-slot undo history. Each CacheData appends a snapshot and drops the oldest beyond two.
    /// Rollback returns the older entry and empties both lists, so another undo needs two new
    /// snapshots. On empty lists, First() throws InvalidOperationException.
    /// </summary>
    private class RollbackHistoryStore
    {
        #region p_Variable
        public List<int[]> CachedItemCounts;
        public List<bool[]> CachedBuyUsedFlags;										// Record of item is used, not money..
        #endregion // p_Variable

        #region p_Method
        public RollbackHistoryStore()
        {
            CachedItemCounts = new List<int[]>();
            CachedBuyUsedFlags = new List<bool[]>();
        }

        public void CacheData(int[] itemCounts, bool[] usedFlags)
        {
            CachedItemCounts.Add(itemCounts);
            CachedBuyUsedFlags.Add(usedFlags);

            // Caching snapshots A, B and C in turn leaves [B, C]; a rollback then returns B.
            if (CachedItemCounts.Count > 2)
            {
                CachedItemCounts.RemoveAt(0);
                CachedBuyUsedFlags.RemoveAt(0);
            }
        }

        public int[] Rollback(out bool[] usedFlags)
        {
            int[] itemCounts = CachedItemCounts.First();
            usedFlags = CachedBuyUsedFlags.First();
            CachedItemCounts.Clear();
            CachedBuyUsedFlags.Clear();

            return itemCounts;
        }

        public void ResetCacheData()
        {
            CachedItemCounts.Clear();
            CachedBuyUsedFlags.Clear();
        }
        #endregion // p_Method
    }

    /// <summary>
    /// One gift-reward bucket: a gold amount and its relative weight in the draw in
    /// UseSpecialItemBlock.
    /// </summary>
    [System.Serializable]
    public struct RewardGoldAsGiftCubeRatio
    {
        public int i_rewardGold;

        public int i_ratio;

        public RewardGoldAsGiftCubeRatio(int rewardGold, int ratio)
        {
            i_rewardGold = rewardGold;
            i_ratio = ratio;
        }
    }
    #endregion // Nested Class
}
