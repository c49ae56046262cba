/*
 * Computes points for block crashes from rules read once from the configuration XML in the
 * constructor. Each rule has a single-player copy and a "VS" copy, chosen by whether
 * MainPanelScript's mode is Online. If loading fails, isInitialized stays false and both GetScore
 * overloads return 0. One overload scores a single block group and reports the match multiplier it
 * applied. The other scores a list of groups, adding each group's table value, then one combo
 * bonus and one time multiplier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;

public class ScoreManager
{
	private bool isInitialized;
	private const int SpecialStateBlockScore = 300;
	private const int MaxBonusCountBlocks = 5;
	private int individualScore;
	private int vsIndividualScore;
	private float limitTimeMultiplyRatio;
	private float vsLimitTimeMultiplyRatio;
	private float matchRatio;
	private float vsMatchRatio;
	private float greatTime;
	private float vsGreatTime;
	private Dictionary<int, int> crashCubeScores;
	private Dictionary<int, int> vsCrashCubeScores;
	private Dictionary<int, int> comboScores;
	private Dictionary<int, int> vsComboScores;
	private Dictionary<int, int> feverCrashCubeScores;
	private Dictionary<int, int> vsFeverCrashCubeScores;
	public ScoreManager()
	{
		SetInit();
	}
	/// <summary>
	/// A missing node or attribute throws, and so does a duplicate cubeCnt or comboCnt key in
	/// Dictionary.Add. Either case lands in the catch, which leaves isInitialized false and shows
	/// the exception text; tables filled before the failure remain.
	/// </summary>
	private void SetInit()
	{
		try
		{
			XmlDocument confXmlDoc = PlayerSettings.GetInstance().ConfData.confXmlDoc;
			crashCubeScores = new Dictionary<int, int>();
			XmlNodeList xmlNodeList = confXmlDoc.SelectNodes("/Data/ScoreRule/Normal/CrashCubeScore/List");
			foreach(XmlNode item in xmlNodeList)
			{
				XmlAttributeCollection attributes = item.Attributes;
				crashCubeScores.Add(Convert.ToInt32(attributes["cubeCnt"].Value), Convert.ToInt32(attributes["value"].Value));
			}
			vsCrashCubeScores = new Dictionary<int, int>();
			xmlNodeList = confXmlDoc.SelectNodes("/Data/VS/ScoreRule/Normal/CrashCubeScore/List");
			foreach(XmlNode item2 in xmlNodeList)
			{
				XmlAttributeCollection attributes2 = item2.Attributes;
				vsCrashCubeScores.Add(Convert.ToInt32(attributes2["cubeCnt"].Value), Convert.ToInt32(attributes2["value"].Value));
			}
			comboScores = new Dictionary<int, int>();
			xmlNodeList = confXmlDoc.SelectNodes("/Data/ScoreRule/Normal/ComboScore/List");
			foreach(XmlNode item3 in xmlNodeList)
			{
				XmlAttributeCollection attributes3 = item3.Attributes;
				comboScores.Add(Convert.ToInt32(attributes3["comboCnt"].Value), Convert.ToInt32(attributes3["value"].Value));
			}
			vsComboScores = new Dictionary<int, int>();
			xmlNodeList = confXmlDoc.SelectNodes("/Data/VS/ScoreRule/Normal/ComboScore/List");
			foreach(XmlNode item4 in xmlNodeList)
			{
				XmlAttributeCollection attributes4 = item4.Attributes;
				vsComboScores.Add(Convert.ToInt32(attributes4["comboCnt"].Value), Convert.ToInt32(attributes4["value"].Value));
			}
			XmlAttributeCollection attributes5 = confXmlDoc.SelectSingleNode("/Data/ScoreRule/Normal/OtherScore").Attributes;
			individualScore = Convert.ToInt32(attributes5["individualScore"].Value);
			limitTimeMultiplyRatio = Convert.ToSingle(attributes5["limitTimeMultiplyRatio"].Value);
			XmlAttributeCollection attributes6 = confXmlDoc.SelectSingleNode("/Data/VS/ScoreRule/Normal/OtherScore").Attributes;
			vsIndividualScore = Convert.ToInt32(attributes6["individualScore"].Value);
			vsLimitTimeMultiplyRatio = Convert.ToSingle(attributes6["limitTimeMultiplyRatio"].Value);
			feverCrashCubeScores = new Dictionary<int, int>();
			xmlNodeList = confXmlDoc.SelectNodes("/Data/ScoreRule/Fever/CrashCubeScore/List");
			foreach(XmlNode item5 in xmlNodeList)
			{
				XmlAttributeCollection attributes7 = item5.Attributes;
				feverCrashCubeScores.Add(Convert.ToInt32(attributes7["cubeCnt"].Value), Convert.ToInt32(attributes7["value"].Value));
			}
			vsFeverCrashCubeScores = new Dictionary<int, int>();
			xmlNodeList = confXmlDoc.SelectNodes("/Data/VS/ScoreRule/Fever/CrashCubeScore/List");
			foreach(XmlNode item6 in xmlNodeList)
			{
				XmlAttributeCollection attributes8 = item6.Attributes;
				vsFeverCrashCubeScores.Add(Convert.ToInt32(attributes8["cubeCnt"].Value), Convert.ToInt32(attributes8["value"].Value));
			}
			greatTime = Convert.ToSingle(PlayerSettings.GetInstance().ConfData.GetGreateTime(false));
			matchRatio = Convert.ToSingle(confXmlDoc.SelectSingleNode("/Data/ScoreRule/Combine").Attributes["matchRatio"].Value);
			vsGreatTime = Convert.ToSingle(PlayerSettings.GetInstance().ConfData.GetGreateTime(true));
			vsMatchRatio = Convert.ToSingle(confXmlDoc.SelectSingleNode("/Data/VS/ScoreRule/Combine").Attributes["matchRatio"].Value);
			isInitialized = true;
		}
		catch(Exception ex)
		{
			isInitialized = false;
			MessageBox.GetInstance().ShowMessage("ScoreManager>SetInit Exception :" + ex.Message, null, null, null, 0f, true, null, true, null, false);
		}
	}
	/// <summary>
	/// Scores one group and sets ratio to the match multiplier applied, or 0 if none. PKOPHIMMPKJ
	/// gives a flat per-block score. OKHDAGNGBHJ uses the count table plus a combo bonus.
	/// NDDCDGECNDE and MEPIKHJBEKE score per block, and a time multiplier may follow.
	/// </summary>
	public int GetScore(int combo, BlockInfo[] deleteBlocks, BlockCrashEvent.BlockCrashKind comboType, out float ratio)
	{
		ratio = 0f;
		if(!isInitialized)
		{
			return 0;
		}
		int num = 0;
		// This early return skips the time multiplier and always uses the single-player
		// individualScore.
		if(BlockManager.Instance.ItemManager.PKOPHIMMPKJ)
		{
			return num + deleteBlocks.Length * individualScore;
		}
		bool flag = MainPanelScript.Instance.CurrentMode == MainPanelScript.GameMode.Online;
		switch(comboType)
		{
		// Any other crash kind scores 0 and skips the time multiplier.
		default:
			return num;
		case BlockCrashEvent.BlockCrashKind.OKHDAGNGBHJ:
		{
			int num2 = deleteBlocks.Length;
			// In bonus count mode the count is capped, so a group of 8 blocks looks up key 5.
			if(MainPanelScript.Instance.IsBonusCountMode())
			{
				num2 = Mathf.Min(MaxBonusCountBlocks, num2);
			}
			int num3 = 0;
			float num4 = (!flag) ? matchRatio : vsMatchRatio;
			Dictionary<int, int> dictionary = flag ? vsCrashCubeScores : crashCubeScores;
			// A pending fever switches to the fever tables. A count with no table entry adds
			// nothing, but the combo bonus below still applies.
			if(!FeverControl.Instance.IsFeverPending)
			{
				if(dictionary.ContainsKey(num2))
				{
					num3 = dictionary[num2];
					// If any block has b_sameCombine, the group's table value is multiplied and
					// rounded to nearest by Convert.ToInt32, e.g. 100 × 1.25 = 125.
					if(Array.Find(deleteBlocks, (BlockInfo block) => block.b_sameCombine) != null)
					{
						ratio = num4;
						num3 = Convert.ToInt32(num3 * num4);
					}
					num += num3;
				}
			}
			else
			{
				dictionary = (flag ? vsFeverCrashCubeScores : feverCrashCubeScores);
				if(dictionary.ContainsKey(num2))
				{
					num3 = dictionary[num2];
					if(Array.Find(deleteBlocks, (BlockInfo block) => block.b_sameCombine) != null)
					{
						ratio = num4;
						num3 = Convert.ToInt32(num3 * num4);
					}
					num += num3;
				}
			}
			Dictionary<int, int> dictionary2 = flag ? vsComboScores : comboScores;
			// The combo bonus applies only for an exact key; combo 0 or an unlisted count adds
			// nothing.
			if(combo > 0 && dictionary2.ContainsKey(combo))
			{
				num += dictionary2[combo];
			}
			break;
		}
		case BlockCrashEvent.BlockCrashKind.NDDCDGECNDE:
		case BlockCrashEvent.BlockCrashKind.MEPIKHJBEKE:
		{
			int num5 = deleteBlocks.Length;
			// In state MHEPIKFOANK every block is worth 300 in either mode, e.g. 4 blocks give
			// 1200; otherwise the count is multiplied by the mode's individualScore.
			num = ((!MainPanelScript.Instance.State.Equals(GameStateEvent.GameState.MHEPIKFOANK)) ? (num5 * (flag ? vsIndividualScore : individualScore)) : (num5 * SpecialStateBlockScore));
			break;
		}
		}
		// Outside active fever, when TimeGage.GAJDEJONACE is at or below greatTime, the total is
		// scaled, e.g. 500 × 1.2 = 600.
		if(!FeverControl.Instance.IsFeverActive)
		{
			float num6 = (!flag) ? greatTime : vsGreatTime;
			float num7 = flag ? vsLimitTimeMultiplyRatio : limitTimeMultiplyRatio;
			if(BlockManager.Instance.TimeGage.GAJDEJONACE <= num6)
			{
				num = Convert.ToInt32(num * num7);
			}
		}
		return num;
	}
	/// <summary>
	/// Each group is looked up separately and groups without a table entry are skipped via
	/// continue. The combo bonus and time multiplier are applied once to the sum, and no ratio is
	/// reported.
	/// </summary>
	public int GetScore(int combo, List<BlockInfo[]> deleteBlocksList, BlockCrashEvent.BlockCrashKind comboType)
	{
		if(!isInitialized)
		{
			return 0;
		}
		int num = 0;
		bool flag = MainPanelScript.Instance.CurrentMode == MainPanelScript.GameMode.Online;
		float num2 = flag ? vsMatchRatio : matchRatio;
		if(BlockManager.Instance.ItemManager.PKOPHIMMPKJ)
		{
			for(int i = 0; i < deleteBlocksList.Count; i++)
			{
				num += deleteBlocksList[i].Length * individualScore;
			}
			return num;
		}
		switch(comboType)
		{
		default:
			return num;
		case BlockCrashEvent.BlockCrashKind.OKHDAGNGBHJ:
		{
			Dictionary<int, int> dictionary2 = flag ? vsCrashCubeScores : crashCubeScores;
			for(int i = 0; i < deleteBlocksList.Count; i++)
			{
				int num3 = deleteBlocksList[i].Length;
				if(MainPanelScript.Instance.IsBonusCountMode())
				{
					num3 = Mathf.Min(MaxBonusCountBlocks, num3);
				}
				int num4 = 0;
				if(!FeverControl.Instance.IsFeverPending)
				{
					if(!dictionary2.ContainsKey(num3))
					{
						continue;
					}
					num4 = dictionary2[num3];
					if(Array.Find(deleteBlocksList[i], (BlockInfo block) => block.b_sameCombine) != null)
					{
						num4 = Convert.ToInt32(num4 * num2);
					}
					num += num4;
				}
				else
				{
					Dictionary<int, int> feverDictionary = (flag ? vsFeverCrashCubeScores : feverCrashCubeScores);
					if(!feverDictionary.ContainsKey(num3))
					{
						continue;
					}
					num4 = feverDictionary[num3];
					if(Array.Find(deleteBlocksList[i], (BlockInfo block) => block.b_sameCombine) != null)
					{
						num4 = Convert.ToInt32(num4 * num2);
					}
					num += num4;
				}
			}
			Dictionary<int, int> dictionary = flag ? vsComboScores : comboScores;
			if(combo > 0 && dictionary.ContainsKey(combo))
			{
				num += dictionary[combo];
			}
			break;
		}
		case BlockCrashEvent.BlockCrashKind.NDDCDGECNDE:
		case BlockCrashEvent.BlockCrashKind.MEPIKHJBEKE:
		{
			// Block counts are summed across groups, e.g. groups of 3 and 4 score as 7 blocks.
			int num5 = deleteBlocksList.Sum((BlockInfo[] blocks) => blocks.Length);
			num = ((!MainPanelScript.Instance.State.Equals(GameStateEvent.GameState.MHEPIKFOANK)) ? (num5 * (flag ? vsIndividualScore : individualScore)) : (num5 * SpecialStateBlockScore));
			break;
		}
		}
		float num6 = flag ? vsGreatTime : greatTime;
		float num7 = flag ? vsLimitTimeMultiplyRatio : limitTimeMultiplyRatio;
		if(!FeverControl.Instance.IsFeverActive && BlockManager.Instance.TimeGage.GAJDEJONACE <= num6)
		{
			num = Convert.ToInt32(num * num7);
		}
		return num;
	}
}
