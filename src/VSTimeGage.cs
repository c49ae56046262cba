/*
 * Runs the versus-match countdown shown in TimeLabel. ResetUI loads the match length from
 * VSManager, and GameStart shows it as mm:ss, fades the label in and starts a coroutine that ticks
 * once a second until time runs out, then calls VSManager.GameTimeOver. GameOut stops the
 * countdown.
 */
using UnityEngine;
using System.Collections;


public class VSTimeGage : MonoBehaviour {

	public UILabel TimeLabel;

	public Color WarningColor;
	public Color NormalColor;

	bool isTimeout = false;
	public bool AMPDEKEMIBF { get { return isTimeout; } }

	/// <summary>
	/// Match length in seconds. ResetUI must set it before GameStart, and AddVSPlaytime can raise
	/// it while the countdown runs.
	/// </summary>
	int gameTimeSeconds;

	public bool IsTimeOver {
		get {
			return isTimeout;
		}
	}

	public void ResetUI(){
		var vsMgr = VSManager.Instance;
		gameTimeSeconds = vsMgr.PlayTime;
	}

	
	public void GameStart() {
		isTimeout = false;
		float delaySeconds = 2.5f;
		TimeLabel.color = NormalColor;
		TimeLabel.alpha = 0.0f;
		TimeLabel.text = string.Format("{0:D2}:{1:D2}", Mathf.FloorToInt(gameTimeSeconds / 60), gameTimeSeconds % 60);
		LeanTween.alpha(TimeLabel.gameObject, 0.8f, 1.0f).setDelay(delaySeconds);

		StopAllCoroutines ();
		// Ticking begins 3.3 seconds after start, once the fade, which waits 2.5 seconds and lasts
		// 1 second, is mostly done.
		StartCoroutine( CountDownGameTime (delaySeconds + 0.8f));
	}
	public void GameOut() {
		StopAllCoroutines ();
	}

	
	IEnumerator CountDownGameTime(float delaySeconds){
		yield return new WaitForSeconds (delaySeconds);

		int countTime = 1;
		float tempTime = countTime;
		int elapsedSeconds = 0;		
		int leftSeconds = gameTimeSeconds;

		float rate = 0;
		TimeLabel.color = NormalColor;

		while (true) {
			yield return new WaitForSeconds (tempTime);

			elapsedSeconds += countTime;
			// Reads gameTimeSeconds on every tick, so added time counts even mid-countdown.
			leftSeconds = gameTimeSeconds - elapsedSeconds;
			rate = Mathf.Min(1f, (float)elapsedSeconds / gameTimeSeconds);

			TimeLabel.text = string.Format("{0:D2}:{1:D2}", Mathf.FloorToInt(leftSeconds / 60), leftSeconds % 60);

			// For a 90-second match, 82 elapsed gives 0.91, so the warning color appears with 8
			// seconds left.
			if (rate > 0.9f)
				TimeLabel.color = WarningColor;
			
			if (rate >= 1.0) {
				isTimeout = true;
				VSManager.Instance.GameTimeOver();
				yield break;
			}


		}
	}

	public void AddVSPlaytime(int playtime)
	{
		Debug.Log("VSTimeGage>AddVSPlayTime  :" + playtime);

		// Adds a fixed 60 seconds; the argument is only logged.
		gameTimeSeconds += 60;

		
	}
}
