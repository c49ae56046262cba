/*
 * Shows a combo bonus: the base display runs, then the label is replaced by addScorePlus.
 */
using UnityEngine;

public class GetComboDispScript : ScoreDispScript {

	public override void DispScore(BlockInfo[] combine_blocks, int square, int addScorePlus = 0, BlockCrashEvent.BlockCrashKind comboMode = BlockCrashEvent.BlockCrashKind.TYPE)
	{
		base.DispScore(combine_blocks, square, addScorePlus, BlockCrashEvent.BlockCrashKind.TYPE);
		scoreLabel.text = System.Convert.ToString(addScorePlus);
	}
}
