/*
 * One player's card in the versus top bar. Awake stores the laid-out position and collects the
 * widgets under ContentRoot, which UpdateLeadMark fades together as the lead mark. ResetUI slides
 * the card in from an offset, clears the score and hides those widgets. AddScore counts the score
 * label up, and ChkWinLose swaps the progress view for a result view.
 */
using UnityEngine;

public class VSUserUI : MonoBehaviour {
	public float ElasticSpeed = 1.0f;
	public UILabel NameLabel;
	public UILabel ScoreLabel;
	public UILabel ResultLabel;
	public int SlotIndex;			// box 좌 우 위치인지?
	public int Score;
	public GarronixElasticMove ElasticMover;
	public UISprite AvatarSprite;
	public UITexture AvatarTexture;
	public GameObject ProgressRoot;
	public GameObject CardRoot;
	public GameObject ContentRoot;
	public GameObject ResultRoot;
	public UISprite WinBadge;
	public UILabel ResultNameLabel;
	public UILabel ResultScoreLabel;
	public Color WinColor;
	public Color LoseColor;
	public int WinFontSize;
	public int LoseFontSize;

	/// <summary>
	/// Laid-out position taken in Awake; every slide-in ends here.
	/// </summary>
	Vector3 firstPosition;
	UIWidget[] scoreWidgets;			// 점수 ui widget 들
	bool ishasLeadMark;				// lead mark가 나타난 상태인가?

	void Awake() {
		firstPosition = transform.localPosition;
		scoreWidgets = ContentRoot.GetComponentsInChildren<UIWidget>();
	}
	void Start() {
		// Start point sits 300 units left per SlotIndex: slot 0 starts in place, slot 1 starts 300
		// units to the left.
		Vector3 posOwn = firstPosition + Vector3.right * 300f * -(SlotIndex);
		ElasticMover.transform.localPosition = posOwn;

		

		// Expects a child named "label" under ContentRoot.
		UILabel label = ContentRoot.transform.Find ("label").GetComponent<UILabel> ();
		label.text = LocalizeModule.GetValue ("VSLead", "VSLead !");
		if (LocalizeModule.GetInstance().IsChineseSystem) {
			Font specificFont = LocalizeModule.GetInstance().DefaultFont;

			label.trueTypeFont = specificFont;
			ResultLabel.trueTypeFont = specificFont;
		}
	}

	public void AddScore(int tempScore, int lastAddedScore) {
		Score = tempScore;

		// Counts up from the previous total, e.g. 1200 with 200 added runs from 1000 to 1200 over
		// 0.3 seconds. The cancel keeps an older count-up from overwriting the label.
		if (lastAddedScore != 0) {
			LeanTween.cancel (ScoreLabel.gameObject);
			LeanTween.value (ScoreLabel.gameObject,(float) (tempScore - lastAddedScore),(float) tempScore,0.3f).setEase(LeanTweenType.easeOutSine).setOnUpdate( 
				(float val) => {
					ScoreLabel.text = string.Format("{0:#,0}", val);
				}
			);
		}
		else
			ScoreLabel.text = string.Format("{0:#,0}", tempScore);
	}
	public void UpdateLeadMark(bool leadOwn) {
		// lead mark 표시의 변화가 있는가?

		if (ishasLeadMark != leadOwn) {
			LeanTween.cancel(ContentRoot);
			// Starts from the first widget's current alpha, so an interrupted fade reverses
			// without a jump; ContentRoot needs at least one widget.
			LeanTween.value(ContentRoot, AlphaScoreWidget,scoreWidgets[0].alpha, leadOwn ? 1.0f : 0.0f, 0.5f).setEase(LeanTweenType.easeOutBack);
		}
		ishasLeadMark = leadOwn;
	}
	void AlphaScoreWidget(float alpha) {
		for (int i = 0, maxi = scoreWidgets.Length; i < maxi; i++) {
			scoreWidgets[i].alpha = alpha;
		}
	}
	void AlphaCondition(float alpha) {
		AvatarSprite.alpha = alpha;
	}

	/**
	 * 초기화 처리
	 * */
	public void ResetUI(string name, Texture2D tex) {

		gameObject.SetActive (true);
		ishasLeadMark = false;
		this.Score = 0;

		NameLabel.text = string.Format("{0}", name);
		ScoreLabel.text = string.Format("{0}", Score);


		Vector3 pos1 = firstPosition + Vector3.right * 300f * -(SlotIndex);
		ElasticMover.transform.localPosition = pos1;

		// Elastic slide from the offset back to firstPosition over 0.7 seconds.
		this.ElasticMover.PlayAni (pos1, firstPosition, null, null, null, 0.7f, ElasticSpeed);
		CardRoot.transform.localScale = Vector3.one;

		// With a texture, the avatar sprite fades out over 0.4 seconds; without one it stays fully
		// visible.
		if ( tex != null ) {
			AvatarTexture.mainTexture = tex;
			LeanTween.cancel(AvatarSprite.gameObject);
			LeanTween.value(AvatarSprite.gameObject,AlphaCondition, 1.0f, 0.0f, 0.4f);
		} else {
			AvatarTexture.mainTexture = null;
			LeanTween.cancel(AvatarSprite.gameObject);
			AvatarSprite.alpha = 1.0f;
		}
		// Cancels any pending lead fade before zeroing, so a running tween can't restore the
		// alpha.
		LeanTween.cancel(ContentRoot);

		for (int i = 0, maxi = scoreWidgets.Length; i < maxi; i++) {
			scoreWidgets[i].alpha = 0;
		}

		WinBadge.alpha = 0;
		ProgressRoot.SetActive (true);
		ResultRoot.SetActive (false);
	}


	public void SetEnable(bool isEnable) {
		
		gameObject.SetActive (isEnable);
	}
	public void ChkWinLose(bool isWin) {
		
		// The losing card's reveal starts 0.4 seconds after the winner's.
		float delaySec = isWin ? 0.0f : 0.4f;
		float ani = 0.8f;

		LeanTween.value (ResultRoot, (float a) => {
			ResultScoreLabel.alpha = a;
			ResultNameLabel.alpha = a;
			ResultLabel.alpha = a;
		}
			, 0.0f, 1.0f, ani).setEase(LeanTweenType.easeOutBack).setDelay(delaySec).setOnStart(()=>{
			ProgressRoot.SetActive (false);
			ResultRoot.SetActive (true);


			ResultNameLabel.text = NameLabel.text;
			ResultScoreLabel.text = ScoreLabel.text;
			

			if (isWin) {
				ResultLabel.text = LocalizeModule.GetValue("VSWin", "WIN !");
				ResultLabel.color = WinColor;
				ResultLabel.fontSize = WinFontSize;
			} else {
				ResultLabel.text = LocalizeModule.GetValue("VSLose", "LOSE !");
				ResultLabel.color = LoseColor;
				ResultLabel.fontSize = LoseFontSize;
			}

			WinBadge.gameObject.SetActive(isWin);

			if (isWin) {
				float shineAlpha = isWin ? 0.0f : 1.0f;
				LeanTween.cancel(WinBadge.gameObject);
				LeanTween.value (WinBadge.gameObject, (float a) => {
					WinBadge.alpha = a;
				}, shineAlpha, isWin ? 1.0f : 0.0f, ani).setEase(LeanTweenType.easeOutBack).setOnStart(()=>{WinBadge.alpha = shineAlpha;});
			}

			// Result cards shrink to 70 percent; ResetUI restores full scale.
			CardRoot.transform.localScale = Vector3.one * 0.7f;
		});
	}
}
