/*
 * Top bar of a versus match that holds both players' cards, their game-over labels and the time
 * gage. GameStart resets the cards and labels, then starts the timer. Each score report goes
 * through AddScore, which stores the total, refreshes the lead marks and calls ChkGameOver. The
 * game-over and give-up handlers also end in ChkGameOver, which asks VSManager to end the match
 * when a finishing condition holds. ChkWinLose then shows the result on both cards.
 */
using UnityEngine;

public class VSUITopPanel : MonoBehaviour {

	public GameObject RootObject;
	public VSUserUI OwnUserUI;
	public VSUserUI OtherUserUI;

	public GarronixElasticMove OwnMover;
	public GarronixElasticMove OtherMover;

	public UILabel OwnGameOverLabel;
	public UILabel OtherGameOverLabel;

	public VSTimeGage TimeGage;
	public VSTimeGage KAKKPOPBOIJ { get { return TimeGage; } }

	/// <summary>
	/// True while own score is strictly above the other's; a tie leaves neither side in the lead.
	/// </summary>
	bool lastHasLead;
	int scoreOwn;
	int scoreOther;
	int lastScore; //--상대방 마지막 블럭 점수
	

	/// <summary>
	/// Per-block score passed with the other player's most recent AddScore call.
	/// </summary>
	public int OtherBonus {
		get {
			return lastScore;
		}
	}

	public void GameStart () {
		SetStage();
		TimeGage.GameStart ();
	}
	void SetStage() {
		VSManager vsMgr = VSManager.Instance;
		lastHasLead = false;
		RootObject.SetActive (true);
		this.scoreOwn = scoreOther = 0;

		if (LocalizeModule.GetInstance().IsChineseSystem) {
			Font specificFont = LocalizeModule.GetInstance().DefaultFont;
			OwnGameOverLabel.trueTypeFont = OtherGameOverLabel.trueTypeFont = specificFont;
		}
		OwnGameOverLabel.text = OtherGameOverLabel.text = LocalizeModule.GetValue("VSGameOver", "GAME OVER!");

		OwnGameOverLabel.gameObject.SetActive (false);
		OtherGameOverLabel.gameObject.SetActive (false);


		OwnUserUI.ResetUI (vsMgr.UserDisplayName, (Texture2D)vsMgr.matchPanel.OwnUserObj.ProfileImage.mainTexture);
		OtherUserUI.ResetUI (vsMgr.OtherPlayerName, (Texture2D)vsMgr.matchPanel.OtherUserObj.ProfileImage.mainTexture);
	}

	public void AddScore(bool isOwn, int score, int otherLastScore = 0, int lastAddedScore = 0) {

		if (isOwn) {
			scoreOwn = score;
			OwnUserUI.AddScore (score, lastAddedScore);			
		} else {
			scoreOther = score;
			this.lastScore = otherLastScore;
			OtherUserUI.AddScore (score, lastAddedScore);
		}

		// Compares against the previous lead state so the sound plays only when the lead flips.
		bool lastLead = lastHasLead;
		lastHasLead = OwnUserUI.Score > OtherUserUI.Score;
		// Only own updates that flip the lead play a sound; the other player's updates change the
		// flag silently.
		if (isOwn && lastLead != lastHasLead) {
			SoundCenter.GetInstance().PlaySound(string.Format("Sounds/Common/{0}", lastHasLead ? "YesScoreSnd" : "OppsSnd"));
		}

		OwnUserUI.UpdateLeadMark (lastHasLead);
		// Strict comparison on both sides, so a tie hides both lead marks.
		OtherUserUI.UpdateLeadMark (OtherUserUI.Score > OwnUserUI.Score);

		ChkGameOver ();
	}

	/// <summary>
	/// Ends the match when either score reaches VSManager.Score, when the other side is out and own
	/// is strictly ahead, when own is out and strictly behind, or when both are out. Example: own
	/// is out at 4000 while the other has 3000, so play goes on until the other passes 4000,
	/// reaches the target or is out too.
	/// </summary>
	public void ChkGameOver() {
		
		bool gameOver = false;
		var vsMgr = VSManager.Instance;

		if (scoreOwn >= vsMgr.Score) {
			gameOver = true;
			SoundCenter.GetInstance().PlaySound("FinishSnd");
		}

		else if (scoreOther >= vsMgr.Score)
			gameOver = true;

		else if (vsMgr.IsOtherGameOver && scoreOwn > scoreOther)
			gameOver = true;

		else if (vsMgr.IsOwnGameOver && scoreOwn < scoreOther)
			gameOver = true;

		else if (vsMgr.IsOwnGameOver && vsMgr.IsOtherGameOver)
			gameOver = true;

		if (gameOver)
			vsMgr.GameOut ();
	}
	public void GameTimeOver() {
		string message = LocalizeModule.GetValue("VSTimeout", "TIME OUT !");
		// Leaves own label unchanged while own failure display is showing.
		if (BlockManager.Instance.ProcessStateProp != BlockManager.ProcessState.FailDisplay) {
			OwnGameOverLabel.text = message;
		}
		OtherGameOverLabel.text = message;
	}
	public void OwnGameOver() {
		OwnGameOverLabel.gameObject.SetActive (true);
		ChkGameOver ();
	}
	public void OtherGameOver() {
		OtherGameOverLabel.gameObject.SetActive (true);
		ChkGameOver ();
	}

	public void ChkWinLose() {
		OtherGameOverLabel.text = OwnGameOverLabel.text = string.Empty;
		// A tie counts as a win on both cards and plays the win sound.
		bool isWinOwn = scoreOwn >= scoreOther;
		OwnUserUI.ChkWinLose (isWinOwn);
		OtherUserUI.ChkWinLose (scoreOther >= scoreOwn);
		SoundCenter.GetInstance().PlaySound(string.Format("{0}", isWinOwn ? "VSWinSnd" : "VSLosSnd"));
	}

	public bool IsTieScore() {
		return scoreOwn.Equals (scoreOther);
	}

	public bool IsWinOwn() {
		return scoreOwn >= scoreOther;
	}

	/// <summary>
	/// Give-up reuses the game-over path, so ChkGameOver decides whether the match ends.
	/// </summary>
	public void OtherUserGiveup() {
		OtherGameOverLabel.text = "GIVE UP";
		OtherGameOverLabel.gameObject.SetActive (true);
		ChkGameOver ();
	}
		
	public void ReadyRematch() {
		OwnUserUI.SetEnable (false);
		OtherUserUI.SetEnable (false);
		OwnGameOverLabel.gameObject.SetActive(false);
		OtherGameOverLabel.gameObject.SetActive(false);
		RootObject.SetActive (false);
	}

	public void OnChangeGameStateAtVSToppanel(GameStateEvent evnt)
	{
		switch(evnt.state)
		{
			case GameStateEvent.GameState.Start:
				GameStart();
			break;
			
			case GameStateEvent.GameState.Stop2:
				OwnUserUI.SetEnable(false);
				OtherUserUI.SetEnable(false);
			break;

			case GameStateEvent.GameState.GameOver:
			{
				OwnGameOverLabel.gameObject.SetActive(true);
				OtherGameOverLabel.gameObject.SetActive(true);

				// 게임이 아직 진행중이면, 점수를 강제로 업데이트해준다.(동점일 경우 1초간 끝났는지 모르는 문제)
				if(!TimeGage.IsTimeOver)			
				{
					// If a score reached the target before time ran out, the labels show final
					// scores, e.g. 10200 as "10,200".
					int deadLine = VSManager.Instance.Score;
					if(OwnUserUI.Score >= deadLine || OtherUserUI.Score >= deadLine)
					{
						OwnGameOverLabel.text = string.Format("{0:#,0}", OwnUserUI.Score);
						OtherGameOverLabel.text = string.Format("{0:#,0}", OtherUserUI.Score);
					}
				}
				
				TimeGage.GameOut();
			}
			break;
		}
	}
}
