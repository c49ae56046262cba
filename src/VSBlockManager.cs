using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UniLinq;

/// <summary>
/// The opponent's board in versus mode. It mirrors what the other player's packets say (start
/// layout, swipes, new blocks, crashes, items and board snapshots) and, in a practice match, plays
/// JellyGoMode's turns itself. The grid logic is BlockManager's, run on this board's cells.
/// </summary>
public class VSBlockManager : EventDispatcher
{
    public static VSBlockManager Instance;
    /// <summary>
    /// Dispatched when a check found nothing to crash; VSFeverControl clears its crash flag on it.
    /// </summary>
    public static string CrashBlockEvent = "vsNothingCrashBlock";
    public static string MakeNewBlockEvent = "vsMakeNewBlock";

    public GameObject BlockRoot;
    public GameObject BlockPrefab;
    public VSBlockItemManager ItemManager;

    int columnCount;
    int patternIndex;
    float boardWidth;
    float blockSize;
    bool isGameOver;
    Vector3 leftEndingAngle;
    Vector3 rightEndingAngle;
    BlockManager.ProcessState processState;
    /// <summary>
    /// Row-major like BlockManager's grid: cell (x, y) is blocks[y * columnCount + x].
    /// </summary>
    BlockInfo[] blocks;
    List<BlockInfo[]> explodeGroups = new List<BlockInfo[]>();
    int[] newBlockTypes = new int[0];

    public BlockInfo[] Blocks { get { return blocks; } }
    public List<BlockInfo[]> ExplodeGroups { get { return explodeGroups; } }
    public int[] NewBlockTypes { get { return newBlockTypes; } }
    public float BlockSize { get { return blockSize; } }
    public float BoardWidth { get { return boardWidth; } }
    public bool IsGameOver { get { return isGameOver; } }

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Lays out the board like BlockManager.SetInit: same tile count and the same width as the
    /// own board, so packets can address cells by index.
    /// </summary>
    void SetInit()
    {
        int tileSize = PlayerSettings.GetInstance().TileSize;
        if (blocks != null && tileSize == columnCount)
            return;

        if (blocks != null)
            foreach (BlockInfo cell in blocks)
                Destroy(cell.block.gameObject);

        columnCount = tileSize;
        boardWidth = BlockTouchControl.Instance.transform.localScale.x * 0.98f;
        blockSize = boardWidth / columnCount;
        leftEndingAngle = Quaternion.FromToRotation(Vector3.forward, Vector3.left).eulerAngles;
        rightEndingAngle = Quaternion.FromToRotation(Vector3.forward, Vector3.right).eulerAngles;

        blocks = new BlockInfo[columnCount * columnCount];
        Transform root = BlockRoot.transform;
        float start = -boardWidth * 0.5f + blockSize * 0.5f;
        for (int y = 0, index = 0; y < columnCount; y++) {
            for (int x = 0; x < columnCount; x++, index++) {
                GameObject blockObj = Instantiate(BlockPrefab) as GameObject;
                blockObj.transform.parent = root;
                blockObj.transform.localRotation = Quaternion.identity;
                blockObj.transform.localScale = Vector3.one;
                blockObj.name = x + "_" + y;
                blockObj.layer = BlockRoot.layer;
                VSBlock blockComp = blockObj.AddComponent<VSBlock>();
                Vector3 pos = new Vector3(start + x * blockSize, -start - y * blockSize, -blockSize * 0.5f);
                blocks[index] = new BlockInfo(index, x, y, BlockMakeType.Normal, pos, blockComp, root, false);
                blockComp.SetBlock(blocks[index]);
            }
        }
    }

    void GameStart()
    {
        SetInit();
        StopAllCoroutines();
        isGameOver = false;
        patternIndex = -1;
        explodeGroups = new List<BlockInfo[]>();
        foreach (BlockInfo cell in blocks) {
            cell.Reset();
            cell.block.ResetProp();
        }

        ChangeProcessState(BlockManager.ProcessState.Idle);
        ItemManager.GameStart();
    }

    void ChangeProcessState(BlockManager.ProcessState state)
    {
        processState = state;
        // Each spawn round lifts the buckler state, as on the own board.
        if (state == BlockManager.ProcessState.NewBlockReady) {
            foreach (BlockInfo cell in blocks)
                if (!cell.b_empty && cell.b_buckler)
                    cell.ChangeBucklerState(false);
        }

        ItemManager.ChangeProcessStateFromVSBlockManager(state);
        if (state == BlockManager.ProcessState.WaitingInput) {
            ItemManager.ApplySpecialBlock();
            ItemManager.ApplyDisturbBlock();
        }
    }

    int MatchCount {
        get { return PlayerSettings.GetInstance().MatchCount; }
    }

    /// <summary>
    /// The opponent's start layout (packet 4): pairs of cell index and block type.
    /// </summary>
    public void PlayStartMotion(List<int[]> startMotionList)
    {
        if (blocks == null)
            return;

        ChangeProcessState(BlockManager.ProcessState.GameStartMotion);
        for (int n = 0; n < startMotionList.Count; n++)
            blocks[startMotionList[n][0]].PlayStartMotion(startMotionList[n][1], n < 5, n, n == startMotionList.Count - 1, 0f);
    }

    /// <summary>
    /// The opponent's swipe (packet 5). blocksInfo is the opponent's board just before the move;
    /// cells that drifted are set from it first, then the blocks slide as on the own board.
    /// </summary>
    public void DragTouchPanel(BlockTouchControl.TouchDirection dir, List<BlockInfo.VSTypeBlockInfo> blocksInfo)
    {
        if (blocks == null || isGameOver || processState == BlockManager.ProcessState.CheckingBlocks)
            return;

        if (blocksInfo != null)
            UpdateBlockInfoSinceVSOther(blocksInfo);

        VSManager.Instance.touchControl.CameraResetRotation(dir);
        List<BlockInfo> moveBlocks = BlockManager.Instance.GetMoveBlocksToDir(dir, false, false, blocks);
        if (moveBlocks.Count == 0) {
            // The practice opponent's turn ends with its drag, so a drag that moves nothing still
            // finishes the turn.
            if (JellyGoMode.IsStageActive)
                OnCompleteBlockMoveHandler();
            return;
        }

        ChangeProcessState(BlockManager.ProcessState.BlockMoving);
        BlockInfo farthest = moveBlocks.OrderByDescending(b => b.i_moveBlockCnt).First();
        Vector3 rotateAngle = BlockManager.Instance.GetRotateAngAsTouchdir(dir);
        foreach (BlockInfo moveBlock in moveBlocks)
            moveBlock.block.MoveBlock(rotateAngle, moveBlock == farthest, dir);
    }

    /// <summary>
    /// Sets every cell that differs from the opponent's snapshot (packet 20); cells missing from it
    /// are empty.
    /// </summary>
    public void UpdateBlockInfoSinceVSOther(List<BlockInfo.VSTypeBlockInfo> blocksInfo)
    {
        if (blocks == null)
            return;

        BlockInfo.VSTypeBlockInfo[] sent = new BlockInfo.VSTypeBlockInfo[blocks.Length];
        foreach (BlockInfo.VSTypeBlockInfo info in blocksInfo)
            sent[info.i_index] = info;

        for (int i = 0; i < blocks.Length; i++) {
            BlockInfo cell = blocks[i];
            BlockInfo.VSTypeBlockInfo info = sent[i];
            if (info == null) {
                if (!cell.b_empty) {
                    cell.Reset();
                    cell.block.UpdateVisible();
                }
            } else if (cell.b_empty || cell.i_type != info.i_type || cell.b_lock != info.b_lock || cell.b_buckler != info.b_buckler
                || cell.b_sameCombine != info.b_sameCombine || cell.e_itemIndex != info.e_itemIndex || cell.blockShieldState != info.blockShieldState) {
                cell.block.ResetProp();
                cell.UpdateVSTypeBlockInfo(info);
                cell.block.UpdateVisible(true);
                if (cell.b_buckler)
                    cell.block.MakeBucklerBlock();
            }
        }
    }

    /// <summary>
    /// End of a move, from the block that moved farthest. The practice opponent checks its own
    /// matches; a real opponent's crashes arrive as packet 22.
    /// </summary>
    public void OnCompleteBlockMoveHandler()
    {
        foreach (BlockInfo cell in blocks)
            if (!cell.b_empty && cell.b_isNew)
                cell.block.RestoreNewProp();

        ChangeProcessState(BlockManager.ProcessState.CompleteMove);
        if (!JellyGoMode.IsStageActive)
            return;

        explodeGroups = BlockManager.Instance.CheckSameBlock(MatchCount, true, blocks);
        ChangeProcessState(BlockManager.ProcessState.CheckingBlocks);
        StopCoroutine("ExplorerBlock");
        StartCoroutine("ExplorerBlock");
    }

    /// <summary>
    /// The opponent's turn ran out (packet 7); it counts as a finished move.
    /// </summary>
    public void OnTimeOutGageHandler()
    {
        OnCompleteBlockMoveHandler();
    }

    /// <summary>
    /// The groups the opponent crashed (packet 22), as cell snapshots.
    /// </summary>
    public void CrashBlockInfoFromVS(List<BlockInfo.VSTypeBlockInfo[]> blocksInfo)
    {
        if (blocks == null || isGameOver)
            return;

        explodeGroups = blocksInfo.Select(g => g.Select(info => blocks[info.i_index]).ToArray()).ToList();
        ChangeProcessState(BlockManager.ProcessState.CheckingBlocks);
        StopCoroutine("ExplorerBlock");
        StartCoroutine("ExplorerBlock");
    }

    /// <summary>
    /// BlockManager's explode sequence on explodeGroups. VSBlockMakeModule calls
    /// AfterExplorerBlock once the last block has burst.
    /// </summary>
    IEnumerator ExplorerBlock()
    {
        if (explodeGroups.Count == 0) {
            yield return new WaitForSeconds(0.2f);
            DispatchEvent(new GameEvent(CrashBlockEvent));
            AfterExplorerBlock();
            yield break;
        }

        float preExplodeTime = 0.26f;
        float preExplodeDelay = 0.13f;
        float groupStep = 0.05f;
        for (int g = 0; g < explodeGroups.Count; g++)
            foreach (BlockInfo cell in explodeGroups[g])
                cell.block.PreExplodeEffect(preExplodeTime, preExplodeDelay + g * groupStep);

        yield return new WaitForSeconds(preExplodeTime + preExplodeDelay + explodeGroups.Count * groupStep);

        VSBlockMakeModule.Instance.StartReadyExplode();
        float interval = BlockManager.Instance.ExplodeInterval;
        for (int g = 0; g < explodeGroups.Count; g++) {
            BlockInfo[] group = explodeGroups[g];
            BlockInfo itemBlock = System.Array.Find(group, b => b.e_itemIndex != SpecialItemType.None && b.IsPossibleDestroy());
            int itemType = itemBlock != null ? itemBlock.i_type : -1;
            for (int i = 0; i < group.Length; i++) {
                if (group[i].b_empty)
                    continue;

                float delay = i * BlockManager.Instance.explodeStagger + g * interval * 0.4f;
                group[i].ExplorerBlock(interval, delay, group.Length, false, itemType, i, SpecialItemType.None, null);
            }
        }

        DispatchEvent(new BlockCrashEvent(BlockCrashEvent.JJAFGEJEOLH, explodeGroups.Sum(g => g.Length), explodeGroups.Count - 1,
            explodeGroups, BlockCrashEvent.BlockCrashKind.NDDCDGECNDE));

        // Nothing was queued (every cell already empty), so no block will report the end.
        if (VSBlockMakeModule.Instance.GetRemainExplodeCubeCnt() == 0)
            AfterExplorerBlock();
    }

    /// <summary>
    /// After the crashes; the practice opponent makes its next blocks, a real one sends them.
    /// </summary>
    public void AfterExplorerBlock()
    {
        if (isGameOver)
            return;

        if (JellyGoMode.IsStageActive)
            JellyGoMode.GetInstance().AfterExplodeBlock();
    }

    /// <summary>
    /// The opponent's new blocks (packet 6): cell indices and their types.
    /// </summary>
    public void MakeNewBlock(int[] putPossibleAry, int[] newMakeBlockType)
    {
        if (blocks == null || isGameOver)
            return;

        newBlockTypes = newMakeBlockType;
        for (int i = 0; i < putPossibleAry.Length; i++) {
            BlockInfo cell = blocks[putPossibleAry[i]];
            cell.MakeNewBlock(newMakeBlockType[i], i, i == putPossibleAry.Length - 1, cell.block);
        }

        DispatchEvent(new GameEvent(MakeNewBlockEvent));
        ChangeProcessState(BlockManager.ProcessState.NewBlockReady);
        if (putPossibleAry.Length == 0)
            OnStartLastNewMakeBlockHandler(true);
    }

    /// <summary>
    /// The practice opponent's spawn, worked out as BlockManager.MakeNewBlockType and MakeNewBlock
    /// do for the own board. When the blocks no longer fit, the opponent is game over (packet 30).
    /// </summary>
    public void MakeNewBlockFromJellygo()
    {
        if (blocks == null || isGameOver || MainPanelScript.Instance.State != GameStateEvent.GameState.Start)
            return;

        QuaviZoConfData confData = PlayerSettings.GetInstance().ConfData;
        int turn = VSManager.Instance.touchControl.DragCount;
        int[] pattern = confData.GetCreateCubePattern(turn, VSFeverControl.Instance.IsFeverMode);
        patternIndex = (patternIndex + 1) % pattern.Length;
        int count = pattern[patternIndex];
        int[] ratios = confData.GetCreateCubePatternDiferentRatio(turn);
        int ratio = Mathf.Max(1, ratios[patternIndex % ratios.Length]);
        int tileLen = MainPanelScript.Instance.PlayGuide.GetBlockTileLen();

        // Types are drawn without putting back from ratio copies of each type.
        List<int> typePool = new List<int>();
        newBlockTypes = new int[count];
        for (int i = 0; i < count; i++) {
            if (typePool.Count == 0)
                for (int r = 0; r < ratio; r++)
                    typePool.AddRange(Enumerable.Range(0, tileLen));

            newBlockTypes[i] = typePool[Random.Range(0, typePool.Count)];
            typePool.Remove(newBlockTypes[i]);
        }

        BlockInfo[] cells = BlockManager.Instance.GetPutPossibleNewblockAry(count, count, false, blocks);
        if (cells.Length < count) {
            ChangeProcessState(BlockManager.ProcessState.FailDisplay);
            JellyGoMode.GetInstance().SendMultiplayPacket(30, null);
            return;
        }

        MakeNewBlock(cells.Select(b => b.i_index).ToArray(), newBlockTypes);
    }

    /// <summary>
    /// The first update of the last new block: the opponent's turn starts.
    /// </summary>
    public void OnStartLastNewMakeBlockHandler(bool startTurn)
    {
        if (isGameOver || MainPanelScript.Instance.State != GameStateEvent.GameState.Start)
            return;

        ChangeProcessState(BlockManager.ProcessState.WaitingInput);
        if (startTurn && JellyGoMode.IsStageActive)
            JellyGoMode.GetInstance().OnStartLastNewMakeBlockFromVSBlockManager();
    }

    /// <summary>
    /// The new blocks have landed. A full board either crashes a match or ends the practice
    /// opponent's game.
    /// </summary>
    public void OnCompleteMakeNewBlockHandler()
    {
        if (isGameOver || processState == BlockManager.ProcessState.FailDisplay || processState == BlockManager.ProcessState.GameOverCheck)
            return;

        if (processState != BlockManager.ProcessState.CheckingBlocks)
            ChangeProcessState(BlockManager.ProcessState.NewBlockMaking);

        if (BlockManager.Instance.IsPossibleGamePlay(blocks))
            return;

        foreach (BlockInfo cell in blocks)
            cell.block.RestoreNewProp();

        if (BlockManager.Instance.CheckSameBlock(MatchCount, true, blocks).Count == 0) {
            ChangeProcessState(BlockManager.ProcessState.GameOverCheck);
            if (JellyGoMode.IsStageActive)
                JellyGoMode.GetInstance().OnFullBlockNotmatchCube();
        } else {
            OnCompleteBlockMoveHandler();
        }
    }

    /// <summary>
    /// Combines the cell with a same-type neighbour, or splits its pair (packet 8).
    /// </summary>
    public bool SameBlockToIceDisp(BlockInfo target, bool updateOnly)
    {
        if (target.e_itemIndex == SpecialItemType.Joker)
            return false;

        if (target.b_sameCombine) {
            BlockInfo other = target.combineOtherBlock.Info;
            target.SameBlockToIceDisp(false, true, other.block, -1f, updateOnly);
            other.SameBlockToIceDisp(false, false, target.block, -1f, updateOnly);
            return true;
        }

        foreach (BlockInfo cell in blocks)
            cell.b_mark = false;

        List<BlockInfo> adjoin = new List<BlockInfo>();
        BlockManager.Instance.ChkAdjoinBlock(target.GridX, target.GridY, target.i_type, ref adjoin, blocks, true);
        BlockInfo partner = adjoin.Find(b => !b.b_sameCombine && b.e_itemIndex != SpecialItemType.Joker
            && Mathf.Abs(b.GridX - target.GridX) + Mathf.Abs(b.GridY - target.GridY) == 1);
        if (partner == null)
            return false;

        target.SameBlockToIceDisp(true, true, partner.block, -1f, updateOnly);
        partner.SameBlockToIceDisp(true, false, target.block, -1f, updateOnly);
        return true;
    }

    /// <summary>
    /// A special item the opponent placed (packet 15).
    /// </summary>
    public void ApplySpecialBlock(SpecialItemType itemType, BlockInfo.VSTypeBlockInfo blockInfo)
    {
        blocks[blockInfo.i_index].ChangeItemBlock(itemType);
    }

    /// <summary>
    /// A disturb block the opponent got (packet 16).
    /// </summary>
    public void ApplyDisturbBlock(DisturbBlockType itemType, BlockInfo.VSTypeBlockInfo blockInfo)
    {
        BlockInfo target = blocks[blockInfo.i_index];
        switch (itemType) {
        case DisturbBlockType.Lock:
            target.MakeLockBlock(true);
            break;
        case DisturbBlockType.Buckler:
            target.MakeBucklerBlock();
            break;
        default:
            target.SetShieldBlock(blockInfo.blockShieldState, true, true);
            break;
        }
    }

    /// <summary>
    /// Same-colour item on this board: the matching blocks burst together.
    /// </summary>
    public void ApplySamecolorExplode(List<BlockInfo> sameBlocks, BlockInfo itemBlock)
    {
        if (sameBlocks.Count == 0)
            return;

        foreach (BlockInfo sameBlock in sameBlocks) {
            sameBlock.ExplorerBlock(BlockManager.Instance.ExplodeInterval, 0.3f, 0, false, -1, -1, SpecialItemType.None, null);
            Vector3 offset = sameBlock.block.transform.position - itemBlock.block.transform.position;
            sameBlock.block.StartCubeTensionFromAfterSamecubeEffect(Mathf.Atan2(offset.y, offset.x) * Mathf.Rad2Deg);
        }

        List<BlockInfo[]> crashGroups = new List<BlockInfo[]> { sameBlocks.ToArray() };
        DispatchEvent(new BlockCrashEvent(BlockCrashEvent.JJAFGEJEOLH, sameBlocks.Count, 0, crashGroups, BlockCrashEvent.BlockCrashKind.NDDCDGECNDE));
    }

    /// <summary>
    /// Remove-disturb item used on this board (handed over by BlockManager.UseItem_RemoveDistrub).
    /// </summary>
    public bool UseItem_RemoveDistrub(bool immediate, BlockInfo angelBlock)
    {
        BlockInfo[] disturbBlocks = System.Array.FindAll(blocks, b => b.IsDistrub());
        foreach (BlockInfo cell in disturbBlocks) {
            if (immediate) {
                cell.RemoveDistrub();
                cell.block.UpdateVisible(true);
            } else {
                cell.RemoveOnlyDistrub();
            }
        }

        return disturbBlocks.Length > 0;
    }

    /// <summary>
    /// Picks the two adjacent rows or columns holding the most settled blocks, as
    /// BlockManager.UseItem_RemoveTwoLine does; removeBlocks gets every cell of the two lines.
    /// </summary>
    public bool UseItem_RemoveTwoLine(out List<BlockInfo> removeBlocks)
    {
        removeBlocks = new List<BlockInfo>();
        List<BlockInfo> best = new List<BlockInfo>();
        for (int axis = 0; axis < 2; axis++) {
            for (int line = 0; line < columnCount - 1; line++) {
                List<BlockInfo> cells = new List<BlockInfo>();
                for (int k = 0; k < columnCount; k++)
                    for (int d = 0; d < 2; d++)
                        cells.Add(axis == 0 ? blocks[(line + d) * columnCount + k] : blocks[k * columnCount + line + d]);

                List<BlockInfo> settled = cells.FindAll(b => !b.b_isNew && !b.b_empty);
                if (settled.Count > best.Count) {
                    best = settled;
                    removeBlocks = cells;
                }
            }
        }

        if (best.Count == 0)
            return false;

        explodeGroups = new List<BlockInfo[]> { best.ToArray() };
        return true;
    }

    public void ExecUseItem_RemoveTwoLine(List<BlockInfo> removeBlocks)
    {
        ChangeProcessState(BlockManager.ProcessState.RemoveTwoLine);
        for (int i = 0; i < removeBlocks.Count; i++) {
            BlockInfo cell = removeBlocks[i];
            BlockManager.Instance.DispBlockEffect(SpecialItemType.EFJJCKLLELH,
                cell.block.transform.parent.TransformPoint(cell.v3_initPos + Vector3.back * blockSize), (i / 3) * 0.207f);
        }

        StopCoroutine("ExplorerBlock");
        StartCoroutine("ExplorerBlock");
    }

    /// <summary>
    /// The opponent is out (packet 30 or give-up): the board greys and takes nothing more.
    /// </summary>
    public void OtherUserGameOver()
    {
        isGameOver = true;
        StopCoroutine("ExplorerBlock");
        if (blocks != null)
            foreach (BlockInfo cell in blocks)
                if (!cell.b_empty)
                    cell.block.UpdateGameOverState(true);
    }

    /// <summary>
    /// Called at the end of BlockManager.ApplyEndingBlock in versus mode: the same sweep on this
    /// board, then the versus result page.
    /// </summary>
    public void ApplyEndingBlock()
    {
        StartCoroutine(ExecApplyEndingBlock());
    }

    IEnumerator ExecApplyEndingBlock()
    {
        int half = columnCount / 2;
        if (blocks != null) {
            foreach (BlockInfo cell in blocks) {
                if (cell.b_empty)
                    continue;

                int distX = cell.GridX > half ? columnCount - cell.GridX : cell.GridX;
                int distY = cell.GridY > half ? columnCount - cell.GridY : cell.GridY;
                cell.block.DispEndingEffect(0.3f, distY * 0.2f + distX * 0.05f, cell.GridX <= half ? leftEndingAngle : rightEndingAngle);
            }
        }

        yield return new WaitForSeconds(0.3f + 0.4f);
        MainPanelScript.Instance.VsResultPanel.LaunchPage(true);
    }

    public void ReadyRematch()
    {
        BlockRoot.SetActive(false);
    }

    public void OnChangeGameStateAtVSManager(GameStateEvent stateEvent)
    {
        switch (stateEvent.State) {
        case GameStateEvent.GameState.Start:
            BlockRoot.SetActive(true);
            GameStart();
            break;

        case GameStateEvent.GameState.Ready:
        case GameStateEvent.GameState.Stop2:
            BlockRoot.SetActive(false);
            break;

        case GameStateEvent.GameState.GameOver:
            isGameOver = true;
            StopCoroutine("ExplorerBlock");
            break;
        }
    }
}
