/*
 * Runs the end-of-game bonus. Fever level-ups during play light up sprites, up to i_maxFeverCount
 * of them. When ChkGameOverCount starts the bonus, a notice slides across, each lit sprite flies
 * onto a random plain block and turns it into a special item, and then every special item on the
 * board is detonated by type in a fixed order. After that, empty cells are refilled and control
 * passes to BlockManager's ending coroutine. i_feverCount, b_cubeEnd and _blockInfoList carry
 * state across these steps, and a game Start event resets them.
 */
using System.Collections;
using System.Collections.Generic;
using System;

using UnityEngine;
using UniLinq;

public class GameOverBonusCount : MonoBehaviour {
    /// <summary>
    /// Guards SetInit so the sprite home positions are captured only once, before any tween moves
    /// the sprites.
    /// </summary>
    private bool b_set = false;
    /// <summary>
    /// Set once the fever conversion has finished. A later ChkGameOverCount then goes straight to
    /// the ending instead of running the bonus again.
    /// </summary>
    private bool b_cubeEnd = false;
    public static GameOverBonusCount Instance;
    /// <summary>
    /// Cap on lit sprites. IncreaseFever indexes FeverSprites with the count minus one, so
    /// FeverSprites needs at least this many entries.
    /// </summary>
    private int i_maxFeverCount = 10;
    /// <summary>
    /// Score added through UITopPanel for every special block that ExplodeCube detonates.
    /// </summary>
    private int i_bonusScore = 1000;
    /// <summary>
    /// Number of lit fever sprites. Each one becomes one special block in ApplyFeverCount.
    /// </summary>
    private int i_feverCount;

    public UISprite[] FeverSprites;
    /// <summary>
    /// Start positions of the fever sprites, restored by Reset because ApplyFeverCount tweens the
    /// sprites onto the board.
    /// </summary>
    private Vector3[] v_circles;
    public GameObject ResultPanel;
    public GameObject EffectRoot;
    public AnimationCurve MoveEaseCurve;
    public ParticleObj_Garronix MakeItemEffectPrefab;
    /// <summary>
    /// Pool of make-item effects. Inactive entries are reused before a new one is instantiated.
    /// </summary>
    private List<ParticleObj_Garronix> lst_makeItemEffects;
    /// <summary>
    /// Blocks converted by the fever bonus. ApplyRemainSpecialBlock uses this list so the make
    /// effect is not replayed on them.
    /// </summary>
    private List<BlockInfo> _blockInfoList;
    /// <summary>
    /// Filled lazily the first time DispBonusCountNoti runs, then reused.
    /// </summary>
    private ParticleSystem[] particles;

    public Transform BonusCountNotiRoot;

    private void Awake() {
        Instance = this;
    }

    private void Start() {
        ResultPanel.SetActive(false);
        AddEvent();
    }

    /// <summary>
    /// Records each sprite's world position. On Chinese systems it also swaps the notice title
    /// sprite for the original or alternate Chinese variant.
    /// </summary>
    private void SetInit() {
        if (b_set)
            return;
        b_set = true;
        v_circles = new Vector3[FeverSprites.Length];
        for (int i = 0, i_max = v_circles.Length; i < i_max; i++) {
            v_circles[i] = FeverSprites[i].transform.position;
        }
        #region Chinese Players
        if (LocalizeModule.GetInstance().IsChineseSystem) {
            UISprite spt_title = BonusCountNotiRoot.GetComponent<UISprite>();
            spt_title.spriteName = LocalizeModule.GetInstance().IsChineseOriginal() ? "gameOverNoti_cn" : "gameOverNoti_cnTD";
        }
        #endregion

    }

    /// <summary>
    /// Called on every game Start. It clears the fever count and the finished flag, hides the
    /// sprites back at their home positions and starts a new converted-block list.
    /// </summary>
    private void Reset() {
        if (b_set == false)
            SetInit();

        b_cubeEnd = false;
        i_feverCount = 0;
        for (int i = 0, i_max = FeverSprites.Length; i < i_max; i++) {
            FeverSprites[i].alpha = 0f;
            FeverSprites[i].transform.position = v_circles[i];
        }

        ResultPanel.SetActive(false);
        _blockInfoList = new List<BlockInfo>();
    }
    /// <summary>
    /// Runs through Invoke 1.5s after ChkGameOverCount. Candidates are plain blocks, minus
    /// same-combine members that are not the lead block, shuffled. Sprite i flies to candidate i
    /// with a 0.045s stagger. Example: 4 fevers and 2 candidates means sprites 0 and 1 fly, sprites
    /// 2 and 3 are hidden, and the slot-1 callback continues the sequence.
    /// </summary>
    private void ApplyFeverCount() {
        if (i_feverCount > 0) {
            BlockInfo[] ipt_blockInfo = Array.FindAll(BlockManager.Instance.BlockArray, bl => bl.e_itemIndex.Equals(SpecialItemType.enumNone) && !(bl.b_sameCombine && !bl.b_combineLeadBlock));
            if (ipt_blockInfo.Length > 0)
                ArrayHelper.ShuffleAry(ipt_blockInfo);
            for (int i = 0, i_max = i_feverCount; i < i_max; i++) {
                if (i < ipt_blockInfo.Length) {
                    Transform t_target = ipt_blockInfo[i].block.transform;
                    // Maps the block's world position to the UI camera through viewport space, so
                    // the sprite lands visually on the block.
                    Vector3 v_pos = UICamera.mainCamera.ViewportToWorldPoint(Camera.main.WorldToViewportPoint(t_target.position));
                    // The loop index is passed as the completion parameter so the callback knows
                    // which sprite and which block belong to it.
                    LeanTween.move(FeverSprites[i].gameObject, v_pos, 1.1f).setEase(MoveEaseCurve).setDelay(i * 0.045f).setOnComplete(pt_index => onComplete_ApplyFeverCount(ipt_blockInfo, pt_index)).setOnCompleteParam(i);
                } else {
                    FeverSprites[i].alpha = 0f;
                    // With no candidates at all, nothing tweens, so the last loop pass continues
                    // the sequence directly.
                    if (ipt_blockInfo.Length == 0 && i == i_feverCount - 1)
                        OnCompleteApplyFeverCount();
                }
            }
        } else {
            OnCompleteApplyFeverCount();
        }

    }
    /// <summary>
    /// Per-sprite completion. It rolls a random item type, turns the target into that special block
    /// and applies it. It then hides the sprite, plays the make effect and records the block as
    /// converted.
    /// </summary>
    void onComplete_ApplyFeverCount(BlockInfo[] pt_blockInfos, object pt_index) {
        SpecialItemType itemType;
        int i_slotIndex;
        itemType = GetMakeSpecialItemType();
        BlockItemManager itemManager = BlockManager.Instance.ItemManager;
        i_slotIndex = (int)pt_index;
        BlockInfo pt_blockInfo;
        pt_blockInfo = pt_blockInfos[i_slotIndex];
        itemManager.MakeSpecialBlock(itemType, pt_blockInfo, true);
        itemManager.ApplySpecialBlock();
        FeverSprites[i_slotIndex].alpha = 0f;
        pt_blockInfo.block.StartCubeTensionRobust();
        ApplyMakeItemEffect(pt_blockInfo.block.transform.position);
        this._blockInfoList.Add(pt_blockInfo);
        // All tweens last 1.1s with rising delays, so the highest used slot finishes last. Min
        // covers there being fewer candidates than fevers.
        if (i_slotIndex.Equals(Mathf.Min(pt_blockInfos.Length, this.i_feverCount) - 1)) {
            OnCompleteApplyFeverCount();
        }
    }
    /// <summary>
    /// Collects every special block on the board, including any made before the bonus. With none,
    /// it skips straight to the ending.
    /// </summary>
    void OnCompleteApplyFeverCount() {
        b_cubeEnd = true;
        BlockInfo[] allBlocks;
        allBlocks = BlockManager.Instance.BlockArray;
        BlockInfo[] bi;
        bi = Array.FindAll(allBlocks, me => me.e_itemIndex.Equals(SpecialItemType.enumNone) == false);
        if (bi.Length > 0) {
            StartCoroutine(ApplyRemainSpecialBlock(bi));
        } else {
            gotoResultPanel();
        }
    }

    /// <summary>
    /// Switches game and block state to processing/ending and restores all blocks over 1s. It then
    /// detonates items in this order: rainbow, arrow, square, then row/column crash. Once
    /// BlockMakeModule reports no pending explosions, it hands off to
    /// BlockManager.AfterExplorerBlock.
    /// </summary>
    IEnumerator ApplyRemainSpecialBlock(BlockInfo[] pt_infos) {
        MainPanelScript.Instance.ChangeGameState(GameStateEvent.GameState.Processing, false);
        BlockManager.Instance.ChangeProcessState(BlockManager.ProcessState.Ending, null);
        BlockInfo[] ipt_blockInfoList = BlockManager.Instance.BlockArray;
        Array.ForEach(ipt_blockInfoList, ptr_blockInfo => ptr_blockInfo.block.RestoreNormalState(1f));
        yield return new WaitForSeconds(1f);

        BlockInfo[] ipt_arrRainbow;
        BlockInfo[] ipt_arrArrow;
        BlockInfo[] ipt_items;
        BlockInfo[] ipt_colBlocks;
        // Special blocks not made by the fever bonus get the make effect here, so every item
        // visibly flashes before exploding.
        BlockInfo[] ipt_items1 = Array.FindAll(pt_infos, bl => _blockInfoList.FindIndex(other => other.IsSame(bl)) == -1);
        if (ipt_items1.Length > 0) {
            Array.ForEach(ipt_items1, bl => ApplyMakeItemEffect(bl.block.transform.position));
            yield return new WaitForSeconds(0.3f);
        }

        ipt_arrRainbow = Array.FindAll(pt_infos, bl => bl.e_itemIndex.Equals(SpecialItemType.enumRainbow));
        if (ipt_arrRainbow.Length > 0) {
            yield return StartCoroutine(ExplodeCube(ipt_arrRainbow));
            // Waits for the disturb-removal effect to end, but never longer than 5 seconds.
            float timer = UnityEngine.Time.time;
            while (BlockManager.Instance.IsDisturbEffectRunning && (UnityEngine.Time.time - timer) <= 5f)
                yield return null;
        }
        ipt_arrArrow = Array.FindAll(pt_infos, bl => bl.e_itemIndex.Equals(SpecialItemType.enumArrowImage));
        if (ipt_arrArrow.Length > 0) {
            yield return StartCoroutine(ExplodeCube(ipt_arrArrow));

            float waitTimeout = 5f;
            float timer2 = UnityEngine.Time.time;
            // Same 5-second cap while the same-colour effect is still running.
            while (BlockManager.Instance.IsSamecolorRunning && (UnityEngine.Time.time - timer2) <= waitTimeout)
                yield return null;
        }
        ipt_items = Array.FindAll(pt_infos, bl => bl.e_itemIndex.Equals(SpecialItemType.enumSquareImage));
        if (ipt_items.Length > 0) {
            yield return StartCoroutine(ExplodeCube(ipt_items));
        }
        ipt_colBlocks = Array.FindAll(pt_infos, bl => bl.e_itemIndex.Equals(SpecialItemType.enumCrashRowSquare)
                                     || bl.e_itemIndex.Equals(SpecialItemType.enumCrashColSquare));
        // Runs even when no crash items exist, because ExplodeCube returns at once for an empty
        // batch.
        yield return StartCoroutine(ExplodeCube(ipt_colBlocks));

        while (BlockMakeModule.Instance.GetRemainExplodeCubeCnt() > 0) {
            yield return new WaitForSeconds(0.05f);
        }

        BlockManager.Instance.AfterExplorerBlock();
    }

    /// <summary>
    /// Entry point at game over. A home trigger, an already finished bonus or online mode go
    /// straight to the ending. Otherwise the notice shows only if there are fevers or special
    /// blocks. ApplyFeverCount is invoked by its method name, so renaming it breaks the call.
    /// </summary>
    public void ChkGameOverCount(bool pm_isTriggerHome) {
        if (pm_isTriggerHome || b_cubeEnd || (MainPanelScript.Instance.CurrentMode.Equals(MainPanelScript.GameMode.Online))) {
            gotoResultPanel();
        } else {
            BlockInfo[] allBlocks = BlockManager.Instance.BlockArray;
            if (i_feverCount > 0 || Array.FindIndex(allBlocks, bl => bl.e_itemIndex.Equals(SpecialItemType.enumNone) == false) != -1) {
                DispBonusCountNoti();
            }
            BlockManager.Instance.ReadyGameoverBonusCount();
            Invoke("ApplyFeverCount", 1.5f);
        }

    }

    /// <summary>
    /// Detonates one batch of special blocks and yields until it is done. The type of the first
    /// entry picks the branch. Each detonated block adds i_bonusScore. A batch that is empty, or
    /// whose cells are all empty, ends immediately.
    /// </summary>
    IEnumerator ExplodeCube(BlockInfo[] pt_infos)
    {
        // Drops every LeanTween tween bound to this gameObject before the batch adds its own.
        LeanTween.cancel(gameObject);
        if (pt_infos.Length == 0 || Array.Find(pt_infos, bk => bk.b_empty == false) == null) {
            yield break;
        }
        float delay = 0.26f;
        int index = 0;
        float explodeInterval = BlockManager.Instance.ExplodeInterval;
        float effectTime = 0.4f;
        float effectTime1 = 0.3f;
        bool isLastObj = false;
        float addTime = 0f;
        SpecialItemType enumType = pt_infos[0].e_itemIndex;
        switch (enumType) {
            // effectTime is 0, so all rainbow tweens start together. Disturb blocks are split into
            // groups of ceil(disturbCount/rainbowCount). Example: 7 disturb blocks and 3 rainbows
            // give a group size of 3, so the rainbows take blocks 0–2, 3–5 and 6.
            case SpecialItemType.enumRainbow:
                Array.ForEach(pt_infos, bk => bk.ResetSpecialProp());
                BlockInfo[] bi = Array.FindAll(BlockManager.Instance.BlockArray, b => b.IsDistrub());
                int startPos, cnt;
                startPos = cnt = 0;
                int groupCnt = Mathf.CeilToInt((float)bi.Length / (float)pt_infos.Length);
                effectTime = 0;
                Array.ForEach(pt_infos, bk => {
                    LeanTween.value(gameObject, 0f, 1f, effectTime1).setDelay(index * effectTime).setOnStart(() => bk.block.PreExplodeEffect(delay, 0f)).setOnComplete((object pt_index) => {
                        int i_index = (int)pt_index;
                        BlockInfo bk1 = pt_infos[i_index];
                        bk1.ExplorerBlock(explodeInterval, 0f, 1, false, -1, i_index, enumType, null);
                        UITopPanel.Instance.AddScore(i_bonusScore, true, null, null);
                        // startPos and cnt are shared by all callbacks but recomputed in each one
                        // before use. Min keeps the last group inside the array.
                        startPos = Mathf.Min(bi.Length - 1, i_index * groupCnt);
                        cnt = Mathf.Min(groupCnt, bi.Length - startPos);
                        List<BlockInfo> bk2 = bi.Skip(startPos).Take(cnt).ToList();
                        BlockManager.Instance.RemoveDisturbEffect(bk2, pt_infos[i_index], i_index == pt_infos.Length - 1);
                        if (i_index.Equals(pt_infos.Length - 1))
                        {
                            isLastObj = true;
                            // Leaves 1.5s after the last rainbow for the disturb removal, but only
                            // if there were disturb blocks.
                            addTime = (bi.Length <= 0) ? 0f : 1.5f;
                        }
                    }).setOnCompleteParam(index++);
                });
                break;
            // Arrows all fire together after a fixed 0.26s delay. The last one sets addTime to the
            // 0.3s tween length.
            case SpecialItemType.enumArrowImage:
                effectTime = 0;
                Array.ForEach(pt_infos, bk => {
                    LeanTween.value(gameObject, 0f, 1f, effectTime1).setDelay(index * effectTime + delay).setOnStart(() => bk.block.PreExplodeEffect(delay, 0f)).setOnComplete((object pt_index) => {
                        int i_index = (int)pt_index;
                        BlockInfo bk1 = pt_infos[i_index];
                        bk1.ExplorerBlock(explodeInterval, effectTime, 1, false, -1, i_index, enumType, null);
                        UITopPanel.Instance.AddScore(i_bonusScore, true, null, null);
                        if (i_index.Equals(pt_infos.Length - 1))
                        {
                            isLastObj = true;
                            addTime = effectTime1;
                        }
                    }).setOnCompleteParam(index++);
                });
                break;
            // Squares wait 0.8s and then detonate one at a time, 0.8s apart, skipping empty cells.
            case SpecialItemType.enumSquareImage:
                effectTime = 0.8f;
                index = 0;
                yield return new WaitForSeconds(effectTime);
                while (true) {
                    BlockInfo destBlockInfo = pt_infos[index];
                    if (destBlockInfo.b_empty) {
                        index++;
                        // If the trailing entries are empty, the loop ends here with no extra
                        // wait.
                        if (index >= pt_infos.Length) {
                            isLastObj = true;
                            addTime = 0;
                            break;
                        }
                        continue;
                    }

                    destBlockInfo.block.PreExplodeEffect(delay, 0f);
                    destBlockInfo.ExplorerBlock(explodeInterval, effectTime1, 1, false, -1, index, enumType, null);
                    UITopPanel.Instance.AddScore(i_bonusScore, true, null, null);
                    if (index.Equals(pt_infos.Length - 1)) {
                        isLastObj = true;
                        // The last square also waits for its cross sweep: 0.3s plus (Columns − 1)
                        // × CrossDistanceRate.
                        addTime = effectTime1 + (BlockManager.Instance.Columns - 1) * BlockManager.Instance.ItemManager.CrossDistanceRate;
                        break;
                    }
                    index++;
                    yield return new WaitForSeconds(effectTime);
                }
                break;
            // Row and column crash items land here. Unlike squares, the 0.8s wait comes before
            // every detonation, the first one included.
            default:
                effectTime = 0.8f;
                index = 0;
                while (true) {
                    yield return new WaitForSeconds(effectTime);
                    BlockInfo destBlockInfo = pt_infos[index];
                    if (destBlockInfo.b_empty) {
                        index++;
                        if (index >= pt_infos.Length) {
                            isLastObj = true;
                            addTime = 0;
                            break;
                        }
                        continue;
                    } else
                        destBlockInfo.block.PreExplodeEffect(delay, 0f);

                    destBlockInfo.ExplorerBlock(explodeInterval, effectTime1, 1, false, -1, index, enumType, null);
                    UITopPanel.Instance.AddScore(i_bonusScore, true, null, null);
                    if (index.Equals(pt_infos.Length - 1)) {
                        isLastObj = true;
                        addTime = effectTime1;
                        break;
                    }
                    index++;
                }
                break;
        }
        // In the rainbow and arrow branches, tween callbacks set isLastObj, so it is polled once
        // per second.
        while (!isLastObj)
            yield return new WaitForSeconds(1f);
        yield return new WaitForSeconds(addTime);
    }

    /// <summary>
    /// Hides the hit alert and refills every empty cell from the first preview block. Only the
    /// final cell gets true as the third argument. It then applies special blocks, or goes to the
    /// ending if no cell was empty.
    /// </summary>
    public void AfterExplorerBlock() {
        BlockManager iptBlockManager = BlockManager.Instance;
        GameObject go_hitAlert;
        go_hitAlert = iptBlockManager.OtherUI.t_hitAlert.gameObject;
        go_hitAlert.SetActive(false);

        BlockInfo[] ipt_emptyBlockArr = Array.FindAll(iptBlockManager.BlockArray, bl => bl.b_empty == true);

        if (ipt_emptyBlockArr.Length > 0) {
            int i_loopCnt = 5;
            int[] i_ratio5 = PlayerSettings.GetInstance().ConfData.GetCreateCubePatternDiferentRatio(BlockTouchControl.Instance.RollbackCount);
            int i_heightRandCube = i_ratio5[0];
            Block newBlock = iptBlockManager.OtherUI.PreviewBlocks[0].block;
            for (int i = 0; i < ipt_emptyBlockArr.Length; i++) {
                ipt_emptyBlockArr[i].MakeNewBlock(
                        UnityEngine.Random.Range(0, i_loopCnt),
                        i % i_loopCnt,
                        i == ipt_emptyBlockArr.Length - 1,
                        newBlock,
                        false,
                        false);
            }
            BlockManager.Instance.ItemManager.ApplySpecialBlock();
        } else {
            gotoResultPanel();
        }
    }

    /// <summary>
    /// The ending coroutine is started on BlockManager rather than on this component.
    /// </summary>
    void gotoResultPanel() {
        BlockManager.Instance.StartCoroutine(BlockManager.Instance.ApplyEndingBlock());
    }
    /// <summary>
    /// Raises the count up to the cap and pops in the newest sprite with a fade and a bounce scale.
    /// At the cap, the last sprite is animated again.
    /// </summary>
    private void IncreaseFever() {
        i_feverCount = Mathf.Min(i_maxFeverCount, i_feverCount + 1);
        GameObject go_target = FeverSprites[i_feverCount - 1].gameObject;
        LeanTween.value(go_target, 0f, 1f, 0.5f).setOnUpdate((float f_value, object pt_sprite) => {
            UISprite spt_fever = (UISprite)pt_sprite;
            spt_fever.alpha = f_value;
            spt_fever.transform.localScale = Vector3.one * GARRONIX.Easing.easeOutBounce(0f, 1f, f_value);
        }, null).setOnUpdateParam(FeverSprites[i_feverCount - 1]);
    }

    /// <summary>
    /// Slides the notice in from 1000 units right to the centre and plays a scale pulse. After 1s
    /// it slides out 1000 units left over 0.4s, then hides it and stops the particles. The
    /// particles start immediately.
    /// </summary>
    void DispBonusCountNoti() {
        BonusCountNotiRoot.gameObject.SetActive(true);

        BonusCountNotiRoot.localPosition = Vector3.right * 1000f;
        BonusCountNotiRoot.GetComponent<GarronixElasticMove>().PlayAni(Vector3.right*1000f, Vector3.zero, null, () => {
            BonusCountNotiRoot.GetComponent<GarronixElasticScale>().PlayButtonAni(-1,-1,-1,-1, true);
            LeanTween.moveLocal(BonusCountNotiRoot.gameObject, Vector3.left * 1000f, 0.4f).setDelay(1f).setEase(LeanTweenType.easeInOutBack).setOnStart(()=>{
                SoundCenter.GetInstance().PlaySound("Sounds/Common/WindSnd");
            }).setOnComplete(()=>{
                BonusCountNotiRoot.gameObject.SetActive(false);
                foreach(ParticleSystem ipt in particles){
                    ipt.Stop();
                }
            });
            SoundCenter.GetInstance().PlaySound("Sounds/Common/BlockComboSnd");
        });

        // Cached here, before the slide-out callback that stops them can run.
        if(particles == null)
        particles = EffectRoot.GetComponentsInChildren<ParticleSystem>();
        EffectRoot.SetActive(true);
        foreach(ParticleSystem ipt in particles){
            ipt.enableEmission = true;
            ipt.Play();
        }
    }

    /// <summary>
    /// Plays the make-item effect at a position, reusing the first inactive pooled instance or
    /// instantiating a new child when none is free.
    /// </summary>
    public void ApplyMakeItemEffect(Vector3 pt_centerPos) {
        if (lst_makeItemEffects == null)
            lst_makeItemEffects = new List<ParticleObj_Garronix>();
        ParticleObj_Garronix ipt = null;

        for (int i = 0, i_max = lst_makeItemEffects.Count; i < i_max; i++) {
            if (!lst_makeItemEffects[i].gameObject.activeSelf) {
                ipt = lst_makeItemEffects[i];
                break;
            }
        }
        if (ipt == null) {
            ipt = Instantiate(MakeItemEffectPrefab);
            ipt.transform.parent = transform;
            lst_makeItemEffects.Add(ipt);
        }
        // Shifted half a block along negative z from the block centre.
        ipt.transform.position = pt_centerPos + Vector3.back * BlockManager.BlockSize * 0.5f;
        ipt.ShowParticle();
    }

    /// <summary>
    /// Reached by name through the fever event listener. Only an upward fever change counts.
    /// </summary>
    private void OnChangeFeverHandler(FeverEventArgs e_feverEvent) {
        if (e_feverEvent.isUp)
            IncreaseFever();
    }

    /// <summary>
    /// On each game Start, resets the bonus state and activates ResultPanel 2 seconds later. This
    /// tween is bound to this gameObject, so a LeanTween.cancel on it in ExplodeCube would also
    /// drop it.
    /// </summary>
    private void OnChangeGameStateHandler(GameStateEvent e_gameState) {
        if (e_gameState.State.Equals(GameStateEvent.GameState.Start)) {
            Reset();
            LeanTween.value(gameObject, 0f, 1f, 2f).setOnComplete((object obj) => {
                ResultPanel.SetActive(true);
            });
        }
    }

    /// <summary>
    /// Handlers are registered by method name string, so the names must match the handler methods
    /// exactly.
    /// </summary>
    private void AddEvent()
    {
        FeverControl.Instance.AddEventListener(FeverControl.FeverModeChangedEvent, this.gameObject, "OnChangeFeverHandler");
        MainPanelScript.Instance.AddEventListener(GameStateEvent.StateChangedEvent, this.gameObject, "OnChangeGameStateHandler");
    }

    /// <summary>
    /// With more than 3 fevers, a roll of 0–99 gives 50% square, 30% arrow, 10% column crash and
    /// 10% rainbow. Otherwise it is square or arrow at 50% each. The total fever count decides
    /// this, not the slot.
    /// </summary>
    SpecialItemType GetMakeSpecialItemType() {
        int i = UnityEngine.Random.Range(0, 100);

        if (i_feverCount > 3) {
            if (i < 50)
                return SpecialItemType.enumSquareImage;
            else
            if (i < 80)
                return SpecialItemType.enumArrowImage;
            else if(i < 90)
                return SpecialItemType.enumCrashColSquare;
            return SpecialItemType.enumRainbow;
        } else {
            if (i < 50)
                return SpecialItemType.enumSquareImage;
            else
                return SpecialItemType.enumArrowImage;
        }
    }
}
