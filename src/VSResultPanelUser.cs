/*
 * Fills and clears one player's card on the versus result screen. The parent calls ResetUI on each
 * open and UpdateUserInfo once scores are known. It then reads back the stored reward amounts
 * through HeartReward and GoldReward to grant them, so practice mode, which zeroes them here,
 * grants nothing.
 */
using UnityEngine;

using System.Net.Json;

using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;

public class VSResultPanelUser : MonoBehaviour {
	public UITexture AvatarTexture;
	public UILabel PlayerNameLabel;
	public UILabel ScoreLabel;
	public UILabel ScoreTitleLabel;
	public UILabel CountLabel;
	public UILabel RewardTitleLabel;
	
	public UILabel HeartLabel;
	public UILabel GoldLabel;
	public UILabel JellyLabel;
	public UILabel ResultLabel;

	public UISprite AvatarFrame;

	public Color[] resultColors;
	
	private bool isFinished = false;
	/// <summary>
	/// Stored after any practice-mode zeroing, so the properties report what was actually shown.
	/// </summary>
	private int rewardHeart, rewardGold, rewardJelatine;

	private void SetInit(){
		isFinished = true;
		
		ScoreTitleLabel.text = LocalizeModule.GetValue("VSScore", "SCORE !");
		RewardTitleLabel.text = LocalizeModule.GetValue("Reward", "Reward!");
		
		if (LocalizeModule.GetInstance().IsChineseSystem){
			Font f = LocalizeModule.GetInstance().DefaultFont;
			ScoreTitleLabel.trueTypeFont = f;
			RewardTitleLabel.trueTypeFont = f;
			ResultLabel.trueTypeFont = f;
		}
	}
	
	public void ResetUI(){
		// Localized titles and fonts are set lazily on the first reset.
		if (!isFinished){
			SetInit();
		}
		
		AvatarTexture.gameObject.SetActive(false);
		AvatarTexture.mainTexture = null;
		
		PlayerNameLabel.text = string.Empty;
		ScoreLabel.text = string.Empty;
		CountLabel.text = string.Empty;
		
		HeartLabel.text = GoldLabel.text = JellyLabel.text = string.Empty;
		ResultLabel.text = string.Empty;
	}
	
	public void UpdateUserInfo(Texture2D otherProfileImg, bool isWin, int winCount, int heimHealth, int rewardHeart, int rewardGold, int rewardJelatine){
		AvatarTexture.gameObject.SetActive(true);
		
		if (otherProfileImg != null){
			AvatarTexture.mainTexture = otherProfileImg;
						
			LeanTween.cancel(AvatarFrame.gameObject);
			// When an avatar is present, its frame fades from opaque to clear over 0.4s. The
			// earlier cancel stops a fade left running by the previous update.
			LeanTween.value(AvatarFrame.gameObject, f => {
				AvatarFrame.alpha = f;
			}, 1f, 0f, 0.4f);
		}
		
		ResultLabel.text = isWin ? LocalizeModule.GetValue("VSWin", "WIN !") : LocalizeModule.GetValue("VSLose", "LOSE !");
		// A win uses the larger 70 size and resultColors[0], a loss uses 45 and resultColors[1],
		// so the array needs at least two entries.
		ResultLabel.fontSize = isWin ? 70 : 45;
		ResultLabel.color = resultColors[isWin ? 0 : 1];
		
		// The "#,0" format groups thousands, so 12345 becomes "12,345" under an English culture.
		ScoreLabel.text = string.Format("{0:#,0}", heimHealth);
		CountLabel.text = string.Format("{0:#,0}", winCount);
		
		if (JellyGoMode.IsStageActive){
			rewardJelatine = rewardGold = rewardHeart = 0;
		}
		
		HeartLabel.text = rewardHeart.ToString();
		GoldLabel.text = rewardGold.ToString();
		JellyLabel.text = rewardJelatine.ToString();
		
		this.rewardHeart = rewardHeart;
		this.rewardGold = rewardGold;
		this.rewardJelatine = rewardJelatine;
	}
	
	public int HeartReward{
		get{
			return rewardHeart;
		}
	}
	
	public int GoldReward{
		get{
			return rewardGold;
		}
	}
	
	public int JellyReward{
		get{
			return rewardJelatine;
		}
	}
}
