using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in's physics in a challenge round. A tap raycasts to the block under
// the pointer; flying jellybeans count when their collider meets the top panel's icon.
public class PhysicsTests
{
    static BlockManager StartRound()
    {
        Fresh.Boot();
        EngineHost.Run(15f);
        Fresh.ChallengeOpen();
        Program.Command("click IntroScript/PlayButton");
        EngineHost.Run(6f);
        return BlockManager.Instance;
    }

    // The top three rows in colours no neighbour has (as in ResultTests), then 2_1 the colour of
    // 1_1; the rest of the board as the round made it, with room to play.
    [Fact]
    public void ATapCombinesABlockWithASameColourNeighbourOnly()
    {
        var cells = StartRound().BlockArray;
        foreach (var b in cells.Where(b => b.GridY < 3)) b.MakeNewBlockInplace((b.GridX + 2 * b.GridY) % 4);
        BlockInfo left = cells.Single(b => b.GridX == 1 && b.GridY == 1), right = cells.Single(b => b.GridX == 2 && b.GridY == 1);
        right.MakeNewBlockInplace(left.i_type);
        Program.Command("tap BlockManager/BlockRoot/0_0");
        Assert.DoesNotContain(cells, b => b.b_sameCombine);
        Program.Command("tap BlockManager/BlockRoot/1_1");
        Assert.True(left.b_sameCombine && right.b_sameCombine);
        Assert.Equal(2, cells.Count(b => b.b_sameCombine));
    }

    // Signed in to Play Games first (the game signs in at its first score report and then reads
    // the signed-in player's own count), so the round's jellybeans are kept on the one account.
    [Fact]
    public void CrashesCountJellybeansThatTheResultShowsAndKeeps()
    {
        var manager = StartRound();
        VSManager.Instance.Authenticdate(null);
        string[] drags = { "-150 0", "0 -150", "150 0", "0 150" };
        for (int i = 0; i < 16 && UITopPanel.TotalJewels == 0; i++)
        {
            Program.Command("drag BlockManager/TouchControl " + drags[i % 4]);
            EngineHost.Run(3f);
        }
        int jellybeans = UITopPanel.TotalJewels;
        Assert.True(jellybeans > 0);
        Assert.Equal(jellybeans.ToString(), UITopPanel.Instance.JewelLabel.text);

        foreach (var b in manager.BlockArray) b.MakeNewBlockInplace((b.GridX + 2 * b.GridY) % 4);
        manager.MakeNewBlock();
        EngineHost.Run(5f);
        Program.Command("click MainPanelScript/ContinuePanel/CloseButton");
        EngineHost.Run(4f);
        Assert.Equal(jellybeans.ToString(), MainPanelScript.Instance.ResultPanel.BonusLabel.text);
        Assert.Equal(jellybeans, PlayerSettings.GetInstance().JewelWeight);
    }
}
