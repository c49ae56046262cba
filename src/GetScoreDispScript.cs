/*
 * Shows a score gain whose text is computed from the crashed blocks rather than taken directly
 * from the caller.
 */
using UnityEngine;

public class GetScoreDispScript : ScoreDispScript {

	protected override void Awake()
	{
		base.Awake();
	}
	
	public override void DispScore(BlockInfo[] combine_blocks, int square, int addScorePlus = 0, BlockCrashEvent.BlockCrashKind comboMode = BlockCrashEvent.BlockCrashKind.TYPE)
	{
		// Passes 0 for the bonus, because the label is overwritten below.
		base.DispScore(combine_blocks, square, 0, BlockCrashEvent.BlockCrashKind.TYPE);
		
		float fComboRate = 0f;
		// The config works out the score from the bonus, the blocks and the combo kind; a positive
		// rate is appended, e.g. "250(x1.5)".
		string strScore = System.Convert.ToString(GlobalConfig.GetInstance().ConfigData.GetScore(addScorePlus, combine_blocks, comboMode, out fComboRate));
		if (fComboRate > 0f) {
			strScore += string.Format("(x{0})", fComboRate);
		}
		scoreLabel.text = strScore;
	}

	public void SetLabelColor(Color colorScoreColor) {
		scoreLabel.color = colorScoreColor;
	}
}
