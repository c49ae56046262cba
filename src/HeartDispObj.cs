/*
 * Shows the heart count and a countdown to the next charge, both read from the intro's HeartPanel.
 * Enabling the object, or a ChangeHeartEvent registered in Start, re-reads the values and restarts
 * the countdown; disabling it stops the countdown. When hearts are full, "Max" is shown instead of
 * a timer. SetTensionTopHeartIcon bounces the heart icon up and back along a three-point path.
 */
using UnityEngine;
using System.Collections;
using System;

public class HeartDispObj : MonoBehaviour {

	public bool isAnimated = false;
	public UILabel countLabel;
	public UILabel timerLabel;
	public GarronixButtonScale heartScale;
	public Font timerFont;
	
	/// <summary>
	/// Nullable so the first world position is captured once; later bounces start from it and do
	/// not drift.
	/// </summary>
	private Vector3? _originPosition;

	private Vector3[] path;

	private GarronixButtonScale _chargeLabelBtn;

	private DateTime hearBaseTime;

	void Awake() {
		if (isAnimated) {
			_chargeLabelBtn = timerLabel.transform.transform.GetComponent<GarronixButtonScale>();
		}
	}

	void Start(){
		AddEvent();
	}

	void OnEnable() {
		StartChkChargeRemainTime();
	}

	void OnDisable() {
		StopAllCoroutines();
	}

	void StartChkChargeRemainTime () {
		HeartPanel heartPanel = IntroScript.Instance.HeartView;

		hearBaseTime = heartPanel.GetChargeHeartStartTime();
		countLabel.text = heartPanel.GetCurrentHeartCnt().ToString();
		
		// Prevents two countdowns from running when the charge event and OnEnable both restart it.
		StopAllCoroutines();
		if (heartPanel.IsChargeMaxHeart()) {
			if (LocalizeModule.GetInstance().IsChineseSystem) {
				timerLabel.text = LocalizeModule.GetValue("Max", "Max");
				timerLabel.trueTypeFont = LocalizeModule.GetInstance().DefaultFont;
			} else {
				timerLabel.text = "Max";
				timerLabel.trueTypeFont = timerFont;
			}
		} else {
			StartCoroutine(ChkChargeRemainTime());
			timerLabel.trueTypeFont = timerFont;
		}
	}

	IEnumerator ChkChargeRemainTime() {
		int baseHeartTime = IntroScript.Instance.HeartView.ChargeIntervalSeconds;		
		while (true) {
			// 現在の日付から、秒数を取得
			long elapsedTick =
				baseHeartTime - Convert.ToInt64((DateTime.Now - hearBaseTime).TotalSeconds);
			// When it goes negative, the label keeps its last text until a ChangeHeartEvent
			// restarts the display.
			if (elapsedTick < 0) {
				// 0秒未満なら終了
				yield break;
			}
			TimeSpan ts = TimeSpan.FromSeconds (elapsedTick);
			timerLabel.text = string.Format ("{0:00}:{1:00}", ts.Minutes, ts.Seconds);
			if (isAnimated) {
				_chargeLabelBtn.OnHoverForce (true, 1.3f, 0.08f, 0.6f, 0.12f);
			}
			yield return new WaitForSeconds(1);
		}
	}

	/// <summary>
	/// タンションを上げるトップハートアイコンを上へ移動し、元の位置に戻す
	/// </summary>
	public void SetTensionTopHeartIcon() {
		if (!gameObject.activeInHierarchy) {
			return;
		}

		if (!_originPosition.HasValue) {
			_originPosition = heartScale.transform.position;
		}
		Vector3 baseLocalPos = _originPosition.Value;

		heartScale.OnHoverForce (true, 0.5f, 0f, 0.35f, -1f);
		
		path = new Vector3[3];
		path[0] = baseLocalPos;
		path[1] = baseLocalPos + transform.TransformVector(Vector3.up * 30);
		path[2] = baseLocalPos;
		// Cancels any running bounce so a new call restarts from the first point of the path.
		LeanTween.cancel(heartScale.gameObject);

		LeanTween.value(heartScale.gameObject, 0f, 1f, 1f).setEase(LeanTweenType.easeOutBack).setOnUpdate(OnUpdateTensionTopHeartIcon);
	}

	// ==================================================
	void AddEvent(){
		IntroScript.Instance.HeartView.AddEventListener(HeartPanel.ChangeHeartEvent, gameObject, "OnChargeHeartFromElapsetime", 0, false, string.Empty);
	}

	void OnChargeHeartFromElapsetime(ChargeEventData eventArgs) {
		StartChkChargeRemainTime();
	}

	void OnUpdateTensionTopHeartIcon(float value) {
		iTween.PutOnPath(heartScale.gameObject, path, value);
	}
}
