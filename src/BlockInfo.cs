/*
 * Holds the logical state of one grid cell (coordinates, color type, emptiness, lock, shield,
 * buckler counter, special item and paired-block link) and keeps it in step with the Block object
 * that displays it. Most mutators set fields here first and then forward to the Block method of
 * the same name, so logic and display change together. An explosion runs in two stages:
 * ExplorerBlock queues the cell with BlockMakeModule and starts the block animation, and
 * ExecExplodeBlock later applies the result. Before that, ExecExplodeBlock records the disturbance
 * state in an ExplorerSnapshot so IsDisturbBlockBeforeExplorer can still read it afterwards. The
 * parity of i_bucklerCnt decides whether a buckler cell is currently protected. VSTypeBlockInfo
 * flattens the state into plain values, with the Block references turned into indices, and
 * UpdateVSTypeBlockInfo restores it.
 */
using UnityEngine;
using System;

[Serializable] // 呼び込み側の負担軽減のため追記
public class BlockInfo {

    /// <summary>
    /// Position in the board list: UpdateVSTypeBlockInfo uses it to index
    /// VSBlockManager.Instance.Blocks, and ToDefailInfo decodes it into x and y.
    /// </summary>
    public int i_index;
    /// <summary>
    /// Grid coordinates belong to the cell, not to the block in it. UpdateBlockProp never copies
    /// them, so a swap or shuffle moves state and block while GridX and GridY stay put.
    /// </summary>
    public int GridX;
    public int GridY;

    /// <summary>
    /// Makes IsPossibleExplose return false. UpdateBlockProp copies this flag only when its third
    /// argument is false, so by default a cell keeps its own mark.
    /// </summary>
    public bool b_mark = false;
    /// <summary>
    /// A locked cell refuses every rotation in IsPossibleRotation and counts as a disturbance in
    /// IsDistrub and IsRemoveDistrub.
    /// </summary>
    public bool b_lock = false;

    /// <summary>
    /// True means the cell holds no block logically. Reset sets it, and ExplorerBlock,
    /// ExecExplodeBlock, ChangeItemBlock and IsDistrub all stop early on it.
    /// </summary>
    public bool b_empty = false;

    /// <summary>
    /// Marks one of two paired cells. combineOtherBlock points at the partner's Block, and
    /// b_combineLeadBlock says which of the two drives the pair display and checks.
    /// </summary>
    public bool b_sameCombine = false;
    /// <summary>
    /// Set by MakeNewBlock and ShowFailDisp. While true, IsPossibleExplose returns false.
    /// </summary>
    public bool b_isNew = false;
    public bool b_crossItemCombine = false;
    public bool b_samecolorItemExec = false;
    /// <summary>
    /// Buckler protection follows the parity of i_bucklerCnt: an even count means protected, so the
    /// cell cannot be destroyed, and an odd count means vulnerable.
    /// </summary>
    public bool b_buckler = false;
    public bool b_combineLeadBlock = false;

    public int i_type = 0;
    public int i_moveBlockCnt = 0;
    /// <summary>
    /// Starts at -1 in MakeBucklerBlock and is only raised by ChangeBucklerState. Only its parity
    /// is read.
    /// </summary>
    public int i_bucklerCnt = 0;
    
    public BlockMakeType blockMakeType;

    public SpecialItemType e_itemIndex = SpecialItemType.NONE;
    /// <summary>
    /// Item saved by PreShuffleItem before a shuffle. Reset clears it together with e_itemIndex.
    /// </summary>
    public SpecialItemType e_preShuffleItemIndex = SpecialItemType.NONE;
    public ShieldState blockShieldState = ShieldState.NONE;

    public Vector3 v3_curPos = Vector3.zero;
    /// <summary>
    /// Resting position of the cell. Reset does not touch it, UpdateVSTypeBlockInfo moves the block
    /// back to it, and ShowFailDisp overwrites it.
    /// </summary>
    public Vector3 v3_initPos;

    public Transform blockParentTran;

    /// <summary>
    /// View object for this cell. Its Info field points back here, except for clones built with
    /// b_clone true.
    /// </summary>
    public Block block;
    /// <summary>
    /// Block held before a shuffle, set by PreShuffleItem and read from the source cell by
    /// ShuffleItem.
    /// </summary>
    public Block refBlock;
    /// <summary>
    /// Partner block of a paired cell. It is read through its Info, so it must be non-null whenever
    /// b_sameCombine is true.
    /// </summary>
    public Block combineOtherBlock;

    /// <summary>
    /// Exprolerに使用する爆発前の状態情報
    /// </summary>
    private ExplorerSnapshot cachePreExplorerBlockInfo;

    /// <summary>
    /// 爆発前に参照するための情報
    /// </summary>
    public struct ExplorerSnapshot {
        public bool Locked;
        public bool Buckler;
        public int BucklerCount;
        public ShieldState ShieldState;
        /// <summary>
        /// The parameter order (lock, buckler, shield, count) differs from the field order, so
        /// callers must pass the shield before the count.
        /// </summary>
        public ExplorerSnapshot(bool b_lock, bool b_buckler, 
            ShieldState blockShieldState, int i_bucklerCnt) {
            this.Locked = b_lock;
            this.Buckler = b_buckler;
            this.ShieldState = blockShieldState;
            this.BucklerCount = i_bucklerCnt;
        }
    }

    /// <summary>
    /// Read-only view of the snapshot. It holds the struct's default values until ExecExplodeBlock
    /// writes it for the first time.
    /// </summary>
    public ExplorerSnapshot _cachePreExplorerBlockInfo {
        get {
            return cachePreExplorerBlockInfo;
        }
    }

    /// <summary>
    /// 初期化処理
    /// </summary>
    /// <param name="i_index">Index番号</param>
    /// <param name="i_x">x座標</param>
    /// <param name="i_y">y座標</param>
    /// <param name="v3_initPos">初期座標位置</param>
    /// <param name="block">使用するブロックオブジェクト</param>
    public BlockInfo(int i_index, int i_x, int i_y, BlockMakeType blockMakeType,
        Vector3 v3_initPos, Block block, Transform blockParentTran,
        bool b_clone = false) {
        this.i_index = i_index;
        this.GridX = i_x;
        this.GridY = i_y;

        this.blockMakeType = blockMakeType;
        this.v3_initPos = v3_initPos;
        this.block = block;
        // A clone leaves block.Info pointing at the original cell, so copying state never takes
        // over the block's back-reference.
        if(b_clone == false) this.block.Info = this;
        this.blockParentTran = blockParentTran;
        // Runs for clones too. Clone passes the same parent, so the block's parent stays the same.
        this.block.transform.parent = blockParentTran;

        // A new cell starts empty with i_type -1. PlayStartMotion, MakeNewBlock or a similar call
        // must fill it before it counts as occupied.
        this.Reset();
	}

    /// <summary>
    /// ブロック情報のイチゲン更新
    /// （フィールドをブロック情報クラスを介さずに取得しているので使用する時は注意）
    /// </summary>
    /// <param name="i_type"></param>
    /// <param name="b_empty"></param>
    /// <param name="e_itemIndex"></param>
    /// <param name="b_lock"></param>
    /// <param name="blockState"></param>
    /// <param name="b_buckler"></param>
    /// <param name="b_sameCombine"></param>
    /// <param name="i_bucklerCnt"></param>
    /// <param name="block"></param>
    public BlockInfo(int i_type, bool b_empty, SpecialItemType e_itemIndex, bool b_lock, ShieldState blockState,
        bool b_buckler, bool b_sameCombine, int i_bucklerCnt, Block block) {
        // Lightweight constructor used by CloneSimple. It sets only the fields the disturbance
        // checks read. It does not call Reset, set grid coordinates or parent, or touch
        // block.Info, so GridX and GridY stay 0.
        this.i_type = i_type;
        this.b_empty = b_empty;
        this.e_itemIndex = e_itemIndex;
        this.b_lock = b_lock;
        this.blockShieldState = blockState;
        this.b_buckler = b_buckler;
        this.b_sameCombine = b_sameCombine;
        this.i_bucklerCnt = i_bucklerCnt;
        this.block = block;

    }

    /// <summary>
    /// ブロック情報のリセット
    /// </summary>
    public void Reset(int i_type = -1) {
        // Reset leaves b_samecolorItemExec, b_combineLeadBlock, combineOtherBlock, refBlock,
        // v3_initPos and the block itself unchanged.
        this.b_empty = true;
        this.b_mark = false;
        this.b_lock = false;
        this.b_sameCombine = false;
        this.b_isNew = false;
        this.b_crossItemCombine = false;
        this.b_buckler = false;
        this.i_type = i_type;
        this.i_moveBlockCnt = 0;
        this.i_bucklerCnt = 0;
        this.e_itemIndex = this.e_preShuffleItemIndex = SpecialItemType.NONE;
        this.blockShieldState = ShieldState.NONE;
        this.v3_curPos = Vector3.zero;
    }

    /// <summary>
    /// 開始時演出
    /// </summary>
    /// <param name="i_type"></param>
    /// <param name="b_init"></param>
    /// <param name="i_itemType"></param>
    public void PlayStartMotion(int i_type, bool b_init, int i_itemType, bool b_effectOutIgnore, float f_startPosZ) {
        // Marks the cell occupied and not new. The item type goes only to the block here, so
        // e_itemIndex is not changed.
        this.i_type = i_type;
        this.b_empty = false;
        this.b_isNew = false;
        this.b_sameCombine = false;

        this.block.PlayStartMotion(i_type, b_init, i_itemType, b_effectOutIgnore, f_startPosZ);
    }

    public void MakeNewBlock(int i_type, int i_itemType, bool b_emphes, Block refBlock,
        bool b_updateOnly = false, bool b_gotoPos = false) {
        // b_isNew true keeps the cell out of IsPossibleExplose until something clears it. With
        // b_updateOnly true, only these logical fields change and the block is not touched.
        this.i_type = i_type;
        this.b_isNew = true;
        this.b_empty = false;
        this.b_sameCombine = false;
        this.b_buckler = false;

        if (b_updateOnly == false) this.block.MakeNewBlock(i_itemType, b_emphes, refBlock, b_gotoPos);
    }

    /// <summary>
    /// Same field updates as MakeNewBlock, except b_isNew stays false, so the cell can explode at
    /// once.
    /// </summary>
    public void MakeNewBlockInplace(int i_type) {
        this.i_type = i_type;

        this.b_isNew = false;
        this.b_empty = false;
        this.b_sameCombine = false;
        this.b_buckler = false;

        this.block.MakeNewBlockInplace();
    }


    public void DispPreviewBlock(int i_index, Vector3 v3_basePos, int i_type, bool b_emphes) {
        this.i_type = i_type;
        // The emphasis flag is also stored as b_empty, so an emphasized preview cell counts as
        // empty.
        this.b_empty = b_emphes;

        this.block.DispPreviewBlock(i_index, v3_basePos, b_emphes);
    }

    /// <summary>
    /// ブロック情報イチゲン更新
    /// </summary>
    /// <param name="blockInfo"></param>
    public void UpdateBlockProp(BlockInfo blockInfo, Block block, bool b_exception201611 = true, bool b_clone = false) {
        // Copies state but not the cell's own identity or position fields: i_index, GridX/GridY,
        // v3_initPos, v3_curPos, blockMakeType, e_preShuffleItemIndex, b_samecolorItemExec and
        // refBlock stay as they are.
        this.b_empty = blockInfo.b_empty;
        // Only callers that pass false here (SwapBlock and Clone) carry b_mark across. Everyone
        // else keeps this cell's own mark.
        if (b_exception201611 == false) this.b_mark = blockInfo.b_mark;
        this.b_lock = blockInfo.b_lock;
        this.b_sameCombine = blockInfo.b_sameCombine;
        this.b_isNew = blockInfo.b_isNew;
        this.b_crossItemCombine = blockInfo.b_crossItemCombine;
        this.b_combineLeadBlock = blockInfo.b_combineLeadBlock;
        this.b_buckler = blockInfo.b_buckler;
        this.i_type = blockInfo.i_type;
        this.i_moveBlockCnt = blockInfo.i_moveBlockCnt;
        this.i_bucklerCnt = blockInfo.i_bucklerCnt;
        this.e_itemIndex = blockInfo.e_itemIndex;
        this.blockShieldState = blockInfo.blockShieldState;
        this.combineOtherBlock = blockInfo.combineOtherBlock;

        // With b_clone true, this.block and its Info stay unchanged, so Clone copies state without
        // taking the block from the original.
        if (b_clone == false) {
            this.block = block;
            this.block.Info = this;
            // The block is renamed after its new cell as X_Y, for example "3_5" for GridX 3 and
            // GridY 5, and reparented under this cell's parent.
            this.block.name = GridX + "_" + GridY;
            this.block.transform.parent = blockParentTran;
        }
    }

    /// <summary>
    /// 特殊アイテム毎の爆発準備
    /// </summary>
    /// <param name="scalePram"></param>
    /// <param name="nFrameMax"></param>
    /// <param name="i_start"></param>
    /// <param name="b_roundOut"></param>
    /// <returns></returns>
    public bool ExplorerBlock(float f_scalePram, float f_nFrameMax, int i_start = 0,
        bool b_roundOut = false, int i_index = -1, int i_x = -1, SpecialItemType e_itemIndex = SpecialItemType.NONE,
        System.Action<BlockInfo> act = null) {
        
        // 根性カウント中でシールドも特殊アイテムも無いブロックは空ブロックとして扱う
        if( b_buckler == true && i_bucklerCnt % 2 == 0 &&
            blockShieldState.Equals(ShieldState.NONE) == true &&
            this.e_itemIndex.Equals( SpecialItemType.NONE) == true) {
            // 空ブロック爆発
            BlockMakeModule.Instance.AddEmptyExplode( this, f_nFrameMax);
            // A protected buckler cell (even count) with no shield and no item is queued as an
            // empty explosion and returns false, the same result as a truly empty cell.
            return false;
        }

        if (this.b_empty == true) {

            // 制限時間解除演出
            if(this.b_crossItemCombine == true) {
                // Cleared before the effect is shown, so the limit-release effect plays once for
                // this flag.
                this.b_crossItemCombine = false;
                // The effect is placed at the cell's initial local position moved one BlockSize
                // along negative Z, then converted to world space through the block's parent.
                BlockManager.Instance.DispBlockEffect(
                    SpecialItemType.ITEM_LIMIT_RELEASE,
                    this.block.transform.parent.TransformPoint(this.v3_initPos + Vector3.back * BlockManager.BlockSize),
                    f_nFrameMax);
            }

            // 空ブロック爆発
            BlockMakeModule.Instance.AddEmptyExplode(this, f_nFrameMax);

            return false;
        }

        // 待機ブロック爆発
        BlockMakeModule.Instance.AddReadyExplode(this, f_nFrameMax);

        // The block receives the e_itemIndex parameter, not this cell's own item. The item on this
        // cell is handled later in ExecExplodeBlock.
        block.ExplorerBlock(
            f_scalePram,
            f_nFrameMax,
            i_start,
            b_roundOut,
            i_index,
            i_x,
            e_itemIndex,
            act);

        // True only for an occupied cell that was not caught by the protected-buckler case above.
        return true;
    }

    /// <summary>
    /// 爆発処理実行（BlockManagerのExecExplode関数から呼ばれる）
    /// </summary>
    public void ExecExplodeBlock(SpecialItemType e_itemIndex, int i_index, System.Action<BlockInfo> act) {
        // 空白ブロックだった場合ここで処理中断
        if (b_empty == true) {
            Debug.Log("BlockInfo>ExecExplodeBlock Exception b_empty is true !!!!!!!!!!!!!!!!!!!!!!");
            // An empty cell leaves every field and the snapshot untouched.
            return;
        }

        // void Exec前のシールド解除等で状態が書き変わるので、その前に変化しているかもしれないステータス記録を行う
        cachePreExplorerBlockInfo = new ExplorerSnapshot(b_lock, b_buckler, blockShieldState, i_bucklerCnt);

        // 外部関数[IsRemoveDistrub]を実行する為にシャローコピ−
        BlockInfo bi_clone = this.CloneSimple();

        // 削除可能かを判別
        if (this.IsPossibleDestroy(e_itemIndex) == true) {
            // Only the occupancy, lock and buckler flags are cleared here. e_itemIndex is still
            // set, so the item branch below can still fire.
            this.b_empty = true;
            this.b_lock = false;
            this.b_buckler = false;
            // 多色ボム選択中に同色多色爆発なら多色マークを非表示に
            if (this.e_itemIndex == SpecialItemType.JOKER_EFFECT && i_index != -1) {
                // Hides the joker mark only when a caller index other than -1 was passed.
                this.block.SetJokerEffect(false, 1);
            }
        }

        // シールドブロックはシールド状態を切り替える（オフラインの特殊アイテム爆発は除く）
        if (this.blockShieldState.Equals(ShieldState.NONE) == false &&
            (MainPanelScript.Instance.State.Equals(GameStateEvent.GameState.Offline) == false ||
             e_itemIndex == SpecialItemType.NONE)) {
            // Shield handling runs online for every explosion, and offline only for explosions
            // without an item. On an offline item explosion a shielded cell goes to the else
            // branch instead. SHIELD, or any state while the item manager reports disturbance
            // removal in use, drops to NONE. Any other state, such as ICE, drops to SHIELD, so ICE
            // takes two hits to clear.
            if (this.blockShieldState.Equals(ShieldState.SHIELD) == true ||
                BlockManager.Instance.ItemManager.IsUsingRemoveDisturbBlock(this) == true) {
                this.SetShieldBlock(ShieldState.NONE, true, true);
            }
            else {
                this.SetShieldBlock(ShieldState.SHIELD, true, true);
            }
            // The sound plays only when the block's Mode converts to 0.
            if ((int)this.block.Mode == 0) SoundCenter.GetInstance().PlaySound( "Sounds/Common/ShieldBlockAfterBreakSnd",false);
        }
        else {
            // アイテムブロックはアイテムを有効に使って爆発
            if (this.e_itemIndex != SpecialItemType.NONE) {
                // The item is used and then cleared, so a later explosion of this cell does not
                // trigger it again.
                BlockManager.Instance.ItemManager.UseSpecialItemBlock(this, this.e_itemIndex);
                this.e_itemIndex = SpecialItemType.NONE;
            }

            // Iceブロックデータ解除（処理内で相殺ブロックもデータ解除）
            if (this.b_sameCombine == true) this.ReleaseCombineCube();

            if ((int)this.block.Mode == 0) SoundCenter.GetInstance().PlaySound("Sounds/Common/BlockOneExplorerSnd",false);
        }

        // 制限時間解除演出解除
        this.b_crossItemCombine = false;


        // シールド及びロック解除ブロックを爆発させた場合の演出
        if (this.IsRemoveDistrub(bi_clone) == true) {
            // 開放演出
            this.block.ExplodeDisturbEffect(bi_clone);
        }

        // 次に爆発するブロック列を表示
        if (act != null) act(this);
    }

    /// <summary>
    /// ロックブロック作成
    /// </summary>
    /// <param name="b_lock"></param>
    public void MakeLockBlock(bool b_lock = true) {
        // Passing false clears the flag, but block.MakeLockBlock is still called.
        this.b_lock = b_lock;
        this.block.MakeLockBlock();
    }

    public void ResetNormalBlockSpecialProp() {
        // Clears the shield state with b_shield false, then drops the logical item without
        // updating the block's item display.
        this.SetShieldBlock(ShieldState.NONE, false);
        this.e_itemIndex = SpecialItemType.NONE;
    }


    /// <summary>
    /// シールドブロック作成
    /// </summary>
    /// <param name="b_lock"></param>
    public void SetShieldBlock(ShieldState blockShieldState, bool b_shield = true, bool b_dirRelease = false) {
        // The state is stored first, then the block is told whether to show the shield and whether
        // to release it with direction.
        this.blockShieldState = blockShieldState;
        this.block.SetShieldBlock(b_shield, b_dirRelease);
    }

    /// <summary>
    /// 根性ブロック作成
    /// </summary>
    public void MakeBucklerBlock() {
        // Starting at -1 lets the increment in ChangeBucklerState bring the count to 0. That is
        // even, so the cell begins protected and the change is shown with an effect.
        this.b_buckler = true;
        this.i_bucklerCnt = -1;
        // 表示
        block.MakeBucklerBlock();

        this.ChangeBucklerState(true);
    }

    /// <summary>
    /// ブロック情報を入れ替える
    /// </summary>
    /// <param name="blockInfo"></param>
    public void SwapBlock(BlockInfo blockInfo, bool b_dummyblock = false) {
        // Exchanges the contents of two cells while both keep their grid coordinates. Blocks,
        // state and b_mark move between them.
        Block preBlock = block;
        Block hereBlock = blockInfo.block;

        // Each block's SelfBlock is linked to the block it is being swapped with.
        preBlock.SelfBlock = hereBlock;
        hereBlock.SelfBlock = preBlock;

        // Each cell records the current local position of the block it is about to receive.
        blockInfo.v3_curPos = preBlock.transform.localPosition;
        v3_curPos = hereBlock.transform.localPosition;
        // A clone of this cell is needed because the next line overwrites this cell's state before
        // the other cell can copy it.
        BlockInfo bi_tmp = Clone();
        // False as the third argument makes b_mark travel with the swap as well.
        UpdateBlockProp(blockInfo, hereBlock, false);
        blockInfo.UpdateBlockProp(bi_tmp, preBlock, false);

        // ダミーブロックでなければ回転処理を行う
        if(b_dummyblock == false) {
            // By now the block fields have been exchanged, so SwapBlock runs on each cell's newly
            // received block.
            block.SwapBlock();
            blockInfo.block.SwapBlock();
        }
    }

    /// <summary>
    /// 新規作成ブロック情報を元に爆発演出を出す(移動できないのでリセットに使用)
    /// </summary>
    /// <param name="blockInfo"></param>
    /// <param name="preBlockInfo"></param>
    /// <param name="i_basePosY"></param>
    /// <param name="i_addPosY"></param>
    public void ShowFailDisp(BlockInfo blockInfo, int baseIndex, BlockInfo refBlockInfo, bool b_ui) {
        // The position comes from blockInfo, but the type comes from refBlockInfo. The cell is
        // flagged new, so IsPossibleExplose rejects it.
        v3_initPos = blockInfo.v3_initPos;

        this.b_isNew = true;
        this.i_type = refBlockInfo.i_type;

        // 爆発表示
        block.ShowFailDisp(baseIndex, refBlockInfo, b_ui);
    }


    /// <summary>
    /// 根性カウントなどの切り替わり
    /// </summary>
    /// <param name="b_effect"></param>
    public void ChangeBucklerState(bool b_effect) {
        // Increments first, then passes whether the count is even. For example, 0 becomes 1, which
        // is odd, so false is passed and the block shows the vulnerable state; 1 becomes 2, so
        // true is passed and it shows protected again.
        i_bucklerCnt++;
        block.ChangeBucklerState(i_bucklerCnt % 2 == 0, b_effect);
    }

    /// <summary>
    /// コンティニュー時NewBlockX_YをActiveにして初回ブロック補充する時に呼ぶ
    /// </summary>
    /// <param name="i_type"></param>
    /// <param name="fillReserveBlock"></param>
    public void ContinueGameFillBlock(int i_type, Block fillReserveBlock) {
        // Fills the cell as an ordinary occupied block: new, paired, limit-release and buckler
        // flags are cleared, while lock, shield and item are left as they are.
        this.i_type = i_type;

        this.b_empty = false;
        this.b_isNew = false;
        this.b_sameCombine = false;
        this.b_crossItemCombine = false;
        this.b_buckler = false;

        this.block.ContinueGameFillBlock(fillReserveBlock);
    }

    /// <summary>
    /// ブロック座標比較
    /// </summary>
    /// <param name="blockInfo"></param>
    /// <returns></returns>
    public bool IsSame(BlockInfo blockInfo) {
        // Compares coordinates only, so a clone or a swapped cell at the same spot counts as the
        // same.
        return blockInfo.GridX.Equals(GridX) && blockInfo.GridY.Equals(GridY);
    }

    /// <summary>
    /// 他のブロック情報クラスから指定したオフセットだけの座標と比較
    /// </summary>
    /// <param name="blockInfo"></param>
    /// <param name="i_offsetX"></param>
    /// <param name="i_offsetY"></param>
    /// <returns></returns>
    public bool IsSamePlus(BlockInfo blockInfo, int i_offsetX, int i_offsetY) {
        // True when this cell sits at the other cell's position plus the offset. For example,
        // another cell at (2,3) with offset (1,0) matches a cell at (3,3).
        return GridX.Equals(blockInfo.GridX + i_offsetX) && GridY.Equals(blockInfo.GridY + i_offsetY);
    }

    /// <summary>
    /// 対角線while処理ループ条件用・これ以外に使うのは禁止
    /// </summary>
    /// <returns></returns>
    public bool IsPossibleExplodeAngleCube() {
        // シールドがついているなら爆発に加算しない
        if (this.b_buckler == true && this.i_bucklerCnt % 2 == 0) return false;

        // 空ブロックなら爆発に加算しない
        if (this.b_empty == true) return false;

        // シールド中なら爆発判断から除外
        if (this.blockShieldState.Equals(ShieldState.NONE) == false) return false;

        // 対角線から処理に来た時のみいちおう特殊アイテム付随
        return this.e_itemIndex.Equals(SpecialItemType.ITEM_CHAIN_EXPLORER);
    }

    /// <summary>
    /// （最悪メモリから落とすこと・注意）なるべく使わない方向で
    /// </summary>
    /// <param name="blockInfo"></param>
    /// <param name="b_effectUse"></param>
    public void UpdateVSTypeBlockInfo(VSTypeBlockInfo blockInfo, bool b_effectUse = true) {
        // Restores state from a snapshot. GridX/GridY, v3_initPos, blockParentTran and v3_curPos
        // are not in the snapshot, so the current values are kept.
        this.b_empty = blockInfo.b_empty;
        this.b_lock = blockInfo.b_lock;
        this.b_sameCombine = blockInfo.b_sameCombine;
        this.b_isNew = blockInfo.b_isNew;
        this.b_crossItemCombine = blockInfo.b_crossItemCombine;
        this.b_samecolorItemExec = blockInfo.b_samecolorItemExec;
        this.b_buckler = blockInfo.b_buckler;
        this.b_combineLeadBlock = blockInfo.b_combineLeadBlock;
        // i_index is overwritten first because the block lookup below depends on it.
        this.i_index = blockInfo.i_index;
        this.i_type = blockInfo.i_type;
        this.i_bucklerCnt = blockInfo.i_bucklerCnt;

        var bis = VSBlockManager.Instance.Blocks;
        // -1 is the value MakeVSTypeBlockInfo stores when the cell had no partner.
        if (blockInfo.i_combineOtherBlockIndex == -1) this.combineOtherBlock = null;
        else this.combineOtherBlock = bis[blockInfo.i_combineOtherBlockIndex].block;

        // The block is taken from VSBlockManager's list by index, then linked back to this cell
        // and moved to its resting position.
        this.block = bis[blockInfo.i_index].block;
        this.block.Info = this;
        this.block.transform.localPosition = this.v3_initPos;
        float[] fr_angle = blockInfo.a_blockAng;
        // a_blockAng must hold at least three values in x, y, z order, as MakeVSTypeBlockInfo
        // writes them.
        this.block.transform.eulerAngles = new Vector3(fr_angle[0], fr_angle[1], fr_angle[2]);

        this.blockMakeType = blockInfo.blockMakeType;
        this.e_itemIndex = blockInfo.e_itemIndex;
        this.e_preShuffleItemIndex = blockInfo.e_preShuffleItemIndex;
        // The last step replays the paired display with the restored flags unless b_effectUse is
        // false.
        this.blockShieldState = blockInfo.blockShieldState;

        // 相殺ブロック情報も更新
        if(b_effectUse == true) SameBlockToIceDisp( b_sameCombine, b_combineLeadBlock, combineOtherBlock);
    }

    /// <summary>
    /// アイテム解放処理
    /// </summary>
    public void ResetSpecialProp() {
        // Clears only the logical item. Unlike ChangeItemBlock, the block display is not updated.
        this.e_itemIndex = SpecialItemType.NONE;
    }


    /// <summary>
    /// 相殺ブロック解放
    /// </summary>
    public void ReleaseCombineCube() {

        // 片方解放すれば十分
        if (combineOtherBlock != null && combineOtherBlock.Info.b_sameCombine == true) {
            // The partner is released first, and only if it is still paired. Releasing also clears
            // each side's combineOtherBlock, so calling either side is enough to break the pair.
            combineOtherBlock.Info.ReleaseSameBlockToIceDisp(false);
        }
        this.ReleaseSameBlockToIceDisp(false);
    }

    /// <summary>
    /// 相殺ブロック演出用
    /// </summary>
    /// <param name="b_initiate"></param>
    public void SameBlockToIceDisp(bool b_initiate, bool b_lead, Block otherBlock, float f_startPosZ = -1f,
        bool b_updateOnly = false) {
        // Sets the pair flags and partner link. With b_updateOnly true, the block display is left
        // alone.
        this.b_sameCombine = b_initiate;
        this.b_combineLeadBlock = b_lead;
        this.combineOtherBlock = otherBlock;
        if (b_updateOnly == false)
            this.block.SameBlockIceDisp(b_lead, otherBlock, f_startPosZ);
    }

    /// <summary>
    /// 相殺ブロック演出解放
    /// </summary>
    public void ReleaseSameBlockToIceDisp(bool b_releaseSelfOnly) {
        // Clears the pair flags and partner link, then asks the block to release its paired
        // display.
        this.b_sameCombine = false;
        this.b_combineLeadBlock = false;
        this.combineOtherBlock = null;
        this.block.ReleaseSameBlockToIceDisp(false);
    }


    /// <summary>
    /// ブロックの上にアイテムを表示する時に使用する
    /// </summary>
    /// <param name="e_itemIndex"></param>
    public void ChangeItemBlock(SpecialItemType itemIdx) {

        // 空白ブロックなら設置処理をスキップ
        if (b_empty == true) return;

        // Setting NONE also goes through to the block, which clears the shown item. Only a real
        // item adds the tension effect.
        this.e_itemIndex = itemIdx;
        this.block.ChangeItemBlock(itemIdx);

        // 副作用としてキューブ緊張演出を追加
        if(itemIdx != SpecialItemType.NONE) this.block.StartCubeTensionRobust();
    }

    public void RollbackBlock(BlockInfo preBlockInfo, bool b_vs, int i_block_depth) {
        // Uses the default third argument of UpdateBlockProp, so b_mark is not rolled back, and
        // the block is taken from preBlockInfo.
        this.UpdateBlockProp(preBlockInfo, preBlockInfo.block);
        this.block.RollbackBlock(b_vs, i_block_depth);
    }

    /// <summary>
    /// シャッフル前のブロックとアイテム情報を保存しておく
    /// </summary>
    public void PreShuffleItem() {
        // Must run on the source cell before ShuffleItem reads that cell's refBlock.
        this.refBlock = this.block;
        this.e_preShuffleItemIndex = this.e_itemIndex;
    }

    public void ShuffleItem(BlockInfo refBlockInfo, float f_startPosZ) {
        // Takes state and the pre-shuffle block from the source cell. It then records the source
        // cell's initial position as this cell's current position before the block's shuffle step
        // runs.
        this.UpdateBlockProp(refBlockInfo, refBlockInfo.refBlock);
        this.v3_curPos = refBlockInfo.v3_initPos;
        this.b_isNew = false;
        this.block.ShuffleItem(f_startPosZ);
    }

    public void ChangeSameColorAdjoin(int i_type) {
        // Marks the cell as changed by a same-color item and recolors it both logically and on the
        // block.
        this.b_samecolorItemExec = true;
        this.i_type = i_type;
        this.block.ChangeSameColorAdjoin(i_type);
    }

    /// <summary>
    /// 全ての妨害状態からブロックを回復させる
    /// </summary>
    public void RemoveDistrub() {
        // Clears lock, shield and buckler only in the data. The block display is not updated here.
        b_buckler = false;
        b_lock = false;
        this.blockShieldState = ShieldState.NONE;
    }
    /// <summary>
    /// 全ての妨害状態からブロックを回復させる（根性は除く）
    /// </summary>
    private void RemoveDistrubExcludeBuckler() {
        // Like RemoveDistrub but keeps b_buckler and i_bucklerCnt.
        b_lock = false;
        this.blockShieldState = ShieldState.NONE;
    }

    /// <summary>
    /// ブロック強化を全解除（ベース）
    /// </summary>
    public void RemoveOnlyDistrub() {
        // IsRemoveDisturb関数を呼出前にクローンを作る
        BlockInfo curBlockInfo = CloneSimple();

        // 状態を変更する
        if (b_buckler == true) {

            // 開放対象のブロックのみ解除する（根性）
            int i_base = MainPanelScript.Instance.State.Equals( GameStateEvent.GameState.Offline) == true ?
                0 : 1;

            // Online, i_base is 1, so a vulnerable buckler cell (odd count, for example 3) keeps
            // its buckler and loses only lock and shield. Offline, i_base is 0, so the same
            // applies to a protected cell (even count).
            if ( i_bucklerCnt % 2 == i_base) {
                this.RemoveDistrubExcludeBuckler();
                // ブロック解放演出
                block.RemoveDisturb(curBlockInfo);
                // 連動処理呼び出し
                if (b_combineLeadBlock == true) block.SameBlockIceDisp(true, combineOtherBlock, -1);
                // The early return avoids running the full clear below on a cell whose buckler
                // must stay.
                return;
            }
        }
        // Any cell not caught above loses lock, shield and buckler, and the block gets the
        // pre-change clone for its release effect.
        this.RemoveDistrub();
        // ブロック解放演出
        block.RemoveDisturb(curBlockInfo);
        // 連動処理呼び出し
        if (b_combineLeadBlock == true) block.SameBlockIceDisp(true, combineOtherBlock, -1);
    }

    #region Is関数

    /// <summary>
    /// 爆発可能なブロックか判定
    /// </summary>
    /// <returns></returns>
    public bool IsPossibleExplose() {
        // Empty, marked or newly made cells cannot explode.
        if (b_empty == true || b_mark == true || b_isNew == true) return false;

        return true;
    }

    /// <summary>
    /// ロックブロックの回転や相殺ブロックの動かせる方向を判定する
    /// </summary>
    /// <param name="touchDirection"></param>
    /// <returns></returns>
    public bool IsPossibleRotation(BlockTouchControl.TouchDirection touchDirection) {
        // ロック状態を先に判定
        if (b_lock == true) return false;

        // 相殺ブロックは相方と揃った方向にしか動かせない
        if (b_sameCombine == true) {
            // Left and Right are allowed only when both paired cells share GridX, and Up and Down
            // only when they share GridY. Any other direction passes.
            switch (touchDirection) {
                // 左右は同じ列の時のみ
                case BlockTouchControl.TouchDirection.Left:
                case BlockTouchControl.TouchDirection.Right:
                    if (this.GridX.Equals(combineOtherBlock.Info.GridX) == false) return false;
                    break;
                // 上下は同じ行の時のみ
                case BlockTouchControl.TouchDirection.Up:
                case BlockTouchControl.TouchDirection.Down:
                    if (this.GridY.Equals(combineOtherBlock.Info.GridY) == false) return false;
                    break;
            }
        }


        return true;
    }

    /// <summary>
    /// キューブの緊張（タイトル画面用の演出）出してよいか判定
    /// </summary>
    /// <returns></returns>
    public bool IsPossibleTension() {
        // A cell is free when it has no shield, lock or buckler. For the lead cell of a pair, the
        // result depends only on the partner's state.
        bool b = blockShieldState.Equals(ShieldState.NONE) == true && b_lock == false && b_buckler == false;

        // 相殺ブロック対応
        if(b == true && b_sameCombine == true && b_combineLeadBlock == true) {
            var biOther = combineOtherBlock.Info;
            b = biOther.blockShieldState.Equals(ShieldState.NONE) == true && biOther.b_lock == false && biOther.b_buckler == false;
        }

        return b;
    }

    /// <summary>
    /// 現在のオブジェクトクローンメソッド
    /// </summary>
    /// <returns></returns>
    public BlockInfo Clone() {
        // A full copy built with b_clone true, so the block reference is shared but block.Info
        // still points at the original.
        BlockInfo blockInfo = new BlockInfo(i_index, GridX, GridY, blockMakeType, v3_initPos, block, blockParentTran, true);
        // False as the third argument makes the copy include b_mark.
        blockInfo.UpdateBlockProp(this, block, false, true);

        return blockInfo;
    }

    /// <summary>
    /// シャローコピー処理（判定に必要な状態のみ）
    /// </summary>
    /// <returns></returns>
    private BlockInfo CloneSimple() {
        // Copies only the fields that IsRemoveDistrub and related checks read, so the state before
        // changes can be compared after ExecExplodeBlock or RemoveOnlyDistrub modify the cell.
        BlockInfo blockInfo = new BlockInfo(
                    this.i_type,
                    this.b_empty,
                    this.e_itemIndex,
                    this.b_lock,
                    this.blockShieldState,
                    this.b_buckler,
                    this.b_sameCombine,
                    this.i_bucklerCnt,
                    this.block);

        return blockInfo;
    }

    /// <summary>
    /// 妨害の有無チェック
    /// </summary>
    /// <returns></returns>
    public bool IsDistrub() {
        // An empty cell never counts as disturbed, whatever flags it still carries.
        if(b_empty == true) return false;

        // シールド
        if (this.blockShieldState.Equals(ShieldState.NONE) == false) return true;
        if (this.b_lock == true) return true;
        if (this.b_buckler == true) return true;

        return false;
    }

    /// <summary>
    /// ブロックが破壊できる状態にあるか
    /// </summary>
    /// <returns></returns>
    public bool IsPossibleDestroy(SpecialItemType e_itemIndex = SpecialItemType.NONE) {
        // A protected buckler cell (even count) can never be destroyed.
        if (this.b_buckler == true && this.i_bucklerCnt % 2 == 0) return false;

        if (this.blockShieldState.Equals(ShieldState.NONE) == false) {
            // 設定が有効の時は燃え盛りでも判定してよい
            if (BlockManager.Instance.ItemManager._b_possibleFireBlockWithErase == true) return true;

            // オフラインの時は特殊アイテム爆発ならシールドブロックも判定してよい
            if (MainPanelScript.Instance.State.Equals(GameStateEvent.GameState.Offline) == true &&
                e_itemIndex != SpecialItemType.NONE) return true;

            return false;
        }

        return true;
    }

    /// <summary>
    /// キューブの妨害解放状態のチェック
    /// </summary>
    /// <param name="blockInfo"></param>
    /// <returns></returns>
    public bool IsRemoveDistrub(BlockInfo blockInfo) {

        // 根性解除チェック
        if (blockInfo.b_buckler == true && blockInfo.i_bucklerCnt % 2 == 1) return true;

        // ロック解除チェック
        if (blockInfo.b_lock == true) return true;

        // シールド解除チェック
        switch (blockInfo.blockShieldState) {
            // Only SHIELD and ICE count as releasable here. Any other non-NONE shield state falls
            // through to false.
            case ShieldState.SHIELD:
            case ShieldState.ICE:

                return true;
        }

        return false;
    }

    /// <summary>
    /// アイテム爆発の準備中にキューブの状態チェック
    /// </summary>
    /// <returns></returns>
    public bool IsDisturbBlockBeforeExplorer() {
        // Reads the snapshot from the last ExecExplodeBlock, not the current fields. Since &&
        // binds tighter than ||, the buckler case needs both the flag and an odd count.
        return cachePreExplorerBlockInfo.Locked == true ||
            !cachePreExplorerBlockInfo.ShieldState.Equals(ShieldState.NONE) ||
            cachePreExplorerBlockInfo.Buckler == true && cachePreExplorerBlockInfo.BucklerCount % 2 == 1;
    }

    /// <summary>
    /// 爆発時拡大縮小ゼロ処理においてシールド等が消えないように
    /// </summary>
    /// <returns></returns>
    public bool IsPossibleExplodeScalezero( ) {

        // 爆発に関係する場合は抜ける
        if (blockShieldState.Equals(ShieldState.NONE) == false) return false;

        // 爆発に関係する場合は抜ける
        if (this.b_buckler == true && this.i_bucklerCnt % 2 == 0) return false;

        // True when neither a shield nor a protected buckler would need to stay visible through
        // the scale-to-zero step.
        return true;
    }


    #endregion

    public override string ToString() {
        // Output looks like "3,5 b_sameCombine:False".
        return string.Format("{0},{1} b_sameCombine:{2}", GridX, GridY, b_sameCombine);
    }
    public string ToStringCompact() {
        // Output looks like "2_4:3", then a newline, then "0 False". An empty cell shows "-" in
        // place of its type.
        return string.Format("{0}_{1}:{2}\n{3} {4}", GridX, GridY, b_empty == false ? i_type.ToString() : "-", i_moveBlockCnt, b_crossItemCombine);
    }

    /// <summary>
    /// ブロック情報をVSTypeBlockInfoクラスで保存する場合
    /// （参照型のフィールドがそのままCopyされるのでシリアライズ化しか選択肢がない）
    ///  やはりほとんど使わずに済む方向で
    /// </summary>
    [System.Serializable]
    public class VSTypeBlockInfo {
        // blockInfoからコピーしてくるフィールド
        public bool b_lock;
        /// <summary>
        /// Plain copies of BlockInfo flags. Holding only value types lets the snapshot be
        /// serialized.
        /// </summary>
        public bool b_empty;
        public bool b_sameCombine;
        public bool b_isNew;
        public bool b_crossItemCombine;
        public bool b_samecolorItemExec;
        public bool b_buckler;
        public bool b_combineLeadBlock;

        public int i_index;
        public int i_type;
        public int i_moveBlockCnt;
        public int i_bucklerCnt;

        /// <summary>
        /// -1 when the cell had no partner. Otherwise it holds the partner cell's i_index.
        /// </summary>
        public int i_combineOtherBlockIndex;
        /// <summary>
        /// Euler angles of the block in x, y, z order.
        /// </summary>
        public float[] a_blockAng;

        public BlockMakeType blockMakeType;
        public SpecialItemType e_itemIndex;
        public SpecialItemType e_preShuffleItemIndex;
        public ShieldState blockShieldState;

        public VSTypeBlockInfo() {
            
        }
        /// <summary>
        /// ブロック情報からVSTypeBlockInfoを作成する
        /// </summary>
        /// <param name="blockInfo"></param>
        /// <returns></returns>
        public static VSTypeBlockInfo MakeVSTypeBlockInfo(BlockInfo blockInfo) {
            // i_moveBlockCnt is not filled here, so it keeps its default of 0.
            VSTypeBlockInfo tmp = new VSTypeBlockInfo();

            tmp.b_lock = blockInfo.b_lock;
            tmp.b_empty = blockInfo.b_empty;
            tmp.b_sameCombine = blockInfo.b_sameCombine;
            tmp.b_isNew = blockInfo.b_isNew;
            tmp.b_crossItemCombine = blockInfo.b_crossItemCombine;
            tmp.b_samecolorItemExec = blockInfo.b_samecolorItemExec;
            tmp.b_buckler = blockInfo.b_buckler;
            tmp.b_combineLeadBlock = blockInfo.b_combineLeadBlock;
            tmp.i_index = blockInfo.i_index;
            tmp.i_type = blockInfo.i_type;
            tmp.i_bucklerCnt = blockInfo.i_bucklerCnt;

            // The partner is read only when b_sameCombine is true, so a paired cell must have a
            // non-null combineOtherBlock.
            tmp.i_combineOtherBlockIndex = blockInfo.b_sameCombine == false ? -1 : blockInfo.combineOtherBlock.Info.i_index; ;

            Vector3 v3_angle = blockInfo.block.transform.eulerAngles;
            // Stored as a float array rather than a Vector3.
            tmp.a_blockAng = new float[] { v3_angle.x, v3_angle.y, v3_angle.z };

            tmp.blockMakeType = blockInfo.blockMakeType;
            tmp.e_itemIndex = blockInfo.e_itemIndex;
            tmp.e_preShuffleItemIndex = blockInfo.e_preShuffleItemIndex;
            tmp.blockShieldState = blockInfo.blockShieldState;

            return tmp;
        }

        public string ToDefailInfo() {
            int bapW = BlockManager.Instance.Columns;
            // Decodes the row-major index. For example, with 7 columns, index 15 gives x 15 % 7 =
            // 1 and y 15 / 7 = 2.
            return string.Format("x:" + (i_index % bapW) + " y:" + (i_index / bapW) +
                                 " empty:" + b_empty + " lock:" + b_lock + " sameCombine :" + b_sameCombine +
                                 " new:" + b_isNew +  " index:" + i_index + " type:" + i_type + " e_itemIndex :" + e_itemIndex);
        }
    }
}
