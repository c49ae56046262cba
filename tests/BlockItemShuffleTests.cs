/*
 * Builds a 4×4 board by hand and runs the item manager's ShuffleItem coroutine once. It then
 * checks three things: each cell now holds a different block, that block brought its old contents
 * with it, and the board still holds every block exactly once. Finally it checks that the moving
 * state ends within 0.9 seconds of engine time.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BlockItemShuffleTests
{
    [Fact]
    public void ShuffleMovesEveryBlockWithItsContentsToAnotherCell()
    {
        EngineHost.Reset();
        var manager = EngineHost.MakePlaceholder("BlockManager").AddComponent<BlockManager>();
        BlockManager.Instance = manager;
        var root = new GameObject("Blocks").transform;
        const int n = 4;
        var cells = new BlockInfo[n * n];
        for (int i = 0; i < cells.Length; i++)
        {
            var block = EngineHost.MakePlaceholder("block" + i).AddComponent<Block>();
            // Cell i sits at column i % n and row i / n, drawn downward: cell 6 is column 2, row
            // 1, at (2, -1, 0).
            cells[i] = new BlockInfo(i, i % n, i / n, default(BlockMakeType), new Vector3(i % n, -(i / n), 0), block, root);
            block.SetBlock(cells[i]);
            if (i % 3 != 0) { cells[i].b_empty = false; cells[i].i_type = i % 3; }
        }
        cells[5].b_lock = true;
        manager.BlockArray = cells;
        var blocks = cells.Select(c => c.block).ToArray();
        // An empty cell shows as "-". Any other cell shows its type, with "L" added if it is
        // locked: locked cell 5 gives "2L".
        string Content(BlockInfo c) => c.b_empty ? "-" : c.i_type + (c.b_lock ? "L" : "");
        var contents = cells.Select(Content).ToArray();

        manager.ItemManager.StartCoroutine("ShuffleItem");

        Assert.Equal(BlockManager.ProcessState.BlockMoving, manager.ProcessStateProp);
        for (int i = 0; i < cells.Length; i++)
        {
            int from = System.Array.IndexOf(blocks, cells[i].block);
            Assert.True(from >= 0 && from != i, "cell " + i + " holds block " + from);
            Assert.Equal(contents[from], Content(cells[i]));
            Assert.Same(cells[i], cells[i].block.Info);
        }
        Assert.Equal(cells.Length, cells.Select(c => c.block).Distinct().Count());

        EngineHost.Run(0.9f);
        Assert.NotEqual(BlockManager.ProcessState.BlockMoving, manager.ProcessStateProp);
    }
}
