/*
 * Shows a yellow FPS and timeScale label at the top right of the screen, hidden at start and
 * toggled with F5.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 画面上に FPSを表示する
/// </summary>
public class DispFPSUI : MonoBehaviour {

	void Start(){
		this.m_DefaultSkin = Resources.Load("Common/garronixSkin") as GUISkin;
		this.StartCoroutine(ChkFPS());
		// Start runs after field initialization, so the label starts hidden despite the true
		// initializer.
		isVisible = false;

	}

	private bool isVisible = true;
	private float UpdateInterval = 0.5f;
	
	private float m_fFps;
	private int now_timeScale;
	
	private GUISkin m_DefaultSkin;
	
	IEnumerator ChkFPS() {
		float timeFromLastUpdate = UpdateInterval;
		
		float frameCnt = 0;
		int cntFrame = 0;
		
		yield return null;
		while (true) {
			timeFromLastUpdate -= Time.deltaTime;
			
			// Sums timeScale / deltaTime per frame and averages it over about half a second; e.g.
			// 30 frames of 1/60 s at timeScale 1 give 60.
			frameCnt += Time.timeScale / Time.deltaTime;
			cntFrame++;
			if (timeFromLastUpdate < 0) {
				this.m_fFps = frameCnt / cntFrame;
				timeFromLastUpdate = UpdateInterval;
				frameCnt = 0;
				cntFrame = 0;
			}
			yield return null;
		}
	}	

	void Update () {
		if(Input.GetKeyDown (UnityEngine.KeyCode.F5)){
			this.isVisible = !this.isVisible;
		}
	}

	void OnGUI( ) {
		if (!isVisible) return;
		GUI.skin = this.m_DefaultSkin;
		GUILayout.BeginVertical (GUILayout.Width(Screen.width));
		GUILayout.BeginHorizontal(GUILayout.Width(Screen.width));
		var displayWidth = 200;
		// Pushes the 200-pixel label against the right edge.
		GUILayout.Space(Screen.width - displayWidth);
		GUI.color = Color.yellow;
		GUILayout.Label(string.Format("FPS: {0}  timeScale:{1}", this.m_fFps.ToString("f2"),Time.timeScale), GUILayout.Width(displayWidth));
		GUILayout.EndHorizontal ();
		GUILayout.EndVertical ();
	}
};
