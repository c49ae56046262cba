/*
 * Tracks pending block explosions by grid key and tells BlockManager when the last one has
 * finished. Each request stores a "GridX_GridY" key and starts a coroutine that waits, then
 * removes that key in ExplodeBlock. Once StartReadyExplode has armed the module and the list
 * becomes empty, the module resets and calls BlockManager.AfterExplorerBlock. Requests for
 * Versus-mode blocks go to VSBlockMakeModule instead. A Start game-state event or a new
 * StartReadyExplode clears everything.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;



public class BlockMakeModule : MonoBehaviour
{

    public static BlockMakeModule Instance;

    private bool isStartExplode;
    private float aniTime_makeExplore;
    /// <summary>
    /// Keys are "GridX_GridY" strings, and duplicates are kept, so two requests for the same cell
    /// need two ExplodeBlock calls to clear.
    /// </summary>
    private List<string> requestIndexList;


    private void Awake() {
        BlockMakeModule.Instance = this;
    }


    void Start() {
        SetInit();
        AddEvent();
    }

    private void SetInit() {
        requestIndexList = new List<string>();
        // Runs in Start, so BlockManager.Instance must already exist; each explosion waits an
        // extra 70% of ExplodeInterval, so an interval of 1.0 adds 0.7s.
        this.aniTime_makeExplore = BlockManager.Instance.ExplodeInterval * 0.7f;
    }

    private void Reset() {
        this.isStartExplode = false;
        // Stopping the coroutines cancels pending ExecExplodeBlock waits, so their keys never
        // reach ExplodeBlock.
        base.StopAllCoroutines();
        requestIndexList.Clear();
    }

    /// <summary>
    /// Starts the explode.
    /// </summary>
    public void StartReadyExplode() {
        Reset();
        this.isStartExplode = true;
    }


    /// <summary>
    /// Adds the ready explode.
    /// 블럭이 폭발준비 상태 일때(큐브위에 쌓여있는 상태이다.빈공간에 들어오는건은 AddEmptyExplode메소드에서 처리
    /// </summary>
    public void AddReadyExplode(BlockInfo request_blockInfo, float timer) {
        if (request_blockInfo.block.Mode == Block.GameMode.Versus) {
            //VS모드때 처리
            VSBlockMakeModule.Instance.AddReadyExplode(request_blockInfo, timer);
            return;
        }

        // The key is added before the delay is worked out, so GetRemainExplodeCubeCnt counts it at
        // once.
        this.requestIndexList.Add(request_blockInfo.GridX + "_" + request_blockInfo.GridY);


        if (!request_blockInfo.e_itemIndex.Equals(SpecialItemType.normal)) {
            float delay = 0.1f;
            switch (request_blockInfo.e_itemIndex) { 
                case SpecialItemType.ITEM_BOM:
                    timer = Mathf.Max(BlockManager.Instance.ElectricWait + delay, timer);
                    break;
                case SpecialItemType.ITEM_BOM_LINE:
                    timer = Mathf.Max(BlockManager.Instance.EaseDuration + delay, timer);
                    break;
                default:
                    // Other special items get at least 0.3s; a timer of 0.1 becomes max(0.3, 0.2)
                    // = 0.3.
                    timer = Mathf.Max(0.3f, delay + timer);
                    break;
            }
        }

        StartCoroutine(ExecExplodeBlock(request_blockInfo, timer));

    }


    /// <summary>
    /// Adds the empty explode.
    /// </summary>
    public void AddEmptyExplode(BlockInfo request_blockInfo, float timer) {

        if (request_blockInfo.block.Mode == Block.GameMode.Versus) {
            //VS모드때 처리
            VSBlockMakeModule.Instance.AddEmptyExplode(request_blockInfo, timer);
            return;
        }
        AddReadyExplode(request_blockInfo, timer);

    }


    /// <summary>
    /// Explodes the block.
    /// </summary>

    public void ExplodeBlock(BlockInfo request_blockInfo) {

        string request_index = request_blockInfo.GridX + "_" + request_blockInfo.GridY;
        // Keys that are not in the list, such as those cleared by Reset, are ignored.
        if (this.requestIndexList.Find((mString) => { return mString.Equals(request_index); }) != null) {
            this.requestIndexList.Remove(request_index);
        }
        else {
            return;
        }

        // Until StartReadyExplode has armed the module, an emptied list does not call
        // AfterExplorerBlock.
        if (this.isStartExplode && requestIndexList.Count == 0) {
            Reset();
            BlockManager.Instance.AfterExplorerBlock();
        }



    }



    private IEnumerator ExecExplodeBlock(BlockInfo request_blockInfo, float timer) {

        yield return new WaitForSeconds(timer + this.aniTime_makeExplore);
        ExplodeBlock(request_blockInfo);
    }


    public int GetRemainExplodeCubeCnt() {
        return requestIndexList.Count;
    }

    private void AddEvent() {
        MainPanelScript.Instance.AddEventListener(GameStateEvent.CHANGE_GAME_STATE, base.gameObject, "ChangeGameStateHandlerAtMakeModule", 0, false, ""); 

    }

    private void ChangeGameStateHandlerAtMakeModule(GameStateEvent eventBoardCast) {
        switch (eventBoardCast.State) { 
            case GameStateEvent.GameState.Start:
                Reset();
                break;
        }

    }
}
