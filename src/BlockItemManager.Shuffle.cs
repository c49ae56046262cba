using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The Shuffle item and the item-state flags that the board, the score and the top panel read.
/// </summary>
public partial class BlockItemManager
{
    // Setting: shielded blocks count as destroyable too.
    public bool _b_possibleFireBlockWithErase;

    float shuffleDuration = 0.8f;

    // True while an item's clears run: blocks then explode at once without their usual sound, each
    // scores a flat amount and no jellybean is made.
    public bool IsItemActive { get { return isItemInUse; } }
    public bool PKOPHIMMPKJ { get { return isItemInUse; } }

    /// <summary>
    /// Rearranges the board: every cell takes the contents (type, item, lock, shield...) and the
    /// Block object of another cell, chosen at random in one cycle so each block leaves its place,
    /// and the blocks fly there while the board swings. Cells of an ice pair stay, since a pair
    /// moves only along the line it lies on. The board's data changes before the first frame, so
    /// the UseItemEvent dispatched right after the start sends it as it now is; after the motion
    /// the board is checked for groups as after a move, and the turn goes back to input (no new
    /// blocks while an item is in use).
    /// </summary>
    IEnumerator ShuffleItem()
    {
        BlockManager blockManager = BlockManager.Instance;
        BlockInfo[] blocks = blockManager.BlockArray;
        blockManager.ChangeProcessState(BlockManager.ProcessState.BlockMoving);

        List<BlockInfo> targets = new List<BlockInfo>();
        List<BlockInfo> sources = new List<BlockInfo>();
        foreach (BlockInfo block in blocks)
        {
            block.PreShuffleItem();
            if (block.b_sameCombine == false)
            {
                targets.Add(block);
                // A copy keeps the cell's contents while the cells are rewritten one by one.
                BlockInfo source = block.Clone();
                source.PreShuffleItem();
                sources.Add(source);
            }
        }

        // Sattolo's shuffle: one cycle through all cells, so no cell keeps its own contents.
        for (int i = sources.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i);
            BlockInfo temp = sources[i];
            sources[i] = sources[j];
            sources[j] = temp;
        }

        for (int i = 0; i < targets.Count; i++)
        {
            targets[i].ShuffleItem(sources[i], shuffleDuration);
        }

        blockManager.TouchControl.ShuffleItem(shuffleDuration, Random.Range(0, 4));

        yield return new WaitForSeconds(shuffleDuration);

        blockManager.OnCompleteBlockMoveHandler();
    }
}
