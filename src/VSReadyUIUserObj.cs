/*
 * Adds a rank label and a lose counter to the shared match user panel, and animates dots in the
 * score and lose labels while the cloud win/lose data loads.
 */
using UnityEngine;
using System.Collections;

public class VSReadyUIUserObj : VSMatchUIUserObj
{
	public UILabel RankLabel;
	public UILabel VsLoseLabel;
	public UILabel LoseLabel;
	public override int LoseCount
	{
		get { return loseCount; }
		// The "#,0" format groups thousands: 12345 shows as "LOSE :12,345".
		set { loseCount = value; this.LoseLabel.text = string.Format("LOSE :{0:#,0}", loseCount);}
	}
	
	public override void ResetUI(bool IsEmojiUsingAtDefault)
	{
		base.ResetUI(IsEmojiUsingAtDefault);
		// The bracketed hex codes are NGUI colour tags: the title and the value get different
		// colours.
		this.RankLabel.text = string.Format("[94570f]{0}[-] [ff7e00]{1}[-]",LocalizeModule.GetValue("VSRanking", "VS RANKING !"), 0);
		this.VsLoseLabel.text= LocalizeModule.GetValue( "VSLose", "VSLose !");
		this.ScoreLabel.text = "0";
		this.LoseLabel.text = "0";
		if( LocalizeModule.GetInstance().IsChineseSystem)
		{
			Font font= LocalizeModule.GetInstance().DefaultFont;
			this.RankLabel.trueTypeFont = font;
			this.VsLoseLabel.trueTypeFont = font;
		}
	}
	public override void UpdateWinLoseData(int winCount, int loseCount)
	{
		base.UpdateWinLoseData(winCount, loseCount);
		// Started and stopped by name, as Unity needs to stop a coroutine started from a string.
		StopCoroutine("DispLoadCloudData");
	}
	public void StartLoadVSrankInfo()
	{
		this.RankLabel.text = string.Format("[94570f]{0}[-] [ff7e00]{1}[-]",LocalizeModule.GetValue("VSRanking", "VS RANKING !"), "?");
	}
	public void CompleteLoadVsrankInfo( int playerRank)
	{
		this.RankLabel.text = string.Format("[94570f]{0}[-] [ff7e00]{1:#,0}[-]",LocalizeModule.GetValue("VSRanking", "VS RANKING !"), playerRank);
	}
	public void StartLoadCloudWinloseInfo()
	{
		StartCoroutine("DispLoadCloudData");
	}
	/// <summary>
	/// dotCnt cycles 1, 2, 3, 0, so the labels show ".", "..", "...", "" every half second until
	/// the coroutine is stopped.
	/// </summary>
	IEnumerator DispLoadCloudData()
	{
		int dotCnt=0;
		string s= "...";
		string disp = string.Empty;
		while( true)
		{
			dotCnt++;
			if( dotCnt>3)
				dotCnt=0;
			
			disp= s.Substring(0, dotCnt);
			this.ScoreLabel.text =  string.Format("{0}", disp);
			this.LoseLabel.text = string.Format("{0}", disp);
			yield return new WaitForSeconds(0.5f);
		}
	}
}
