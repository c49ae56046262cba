/*
 * A loading screen that makes sure the Android manager exists, fits the background texture, and
 * loads MainScene asynchronously while driving a progress bar and a localized status label.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;

public class LoadingPage : MonoBehaviour {
	public UISlider ProgressBar;
	public UILabel StatusLabel;
	public UISprite BackgroundSprite;
	public UITexture backgroundTexture;

	void Start () {
		// The Java side sends its launch messages to the AndroidManager, which exists from the start.
		AndroidManagerScript.GetInstance();
		LayoutManager.AdjustResizeUISprite (backgroundTexture);
		OnGetLocaleLangHandler();
	}
	
	private IEnumerator StartLoadLevel(string levelname)
	{
		var async = SceneManager.LoadSceneAsync (levelname);

		if(async != null){
			// While activation is held back, progress stops at 0.9. The loop rescales 0 to 0.9
			// onto 0 to 1, so 0.45 shows as 0.5.
			async.allowSceneActivation = false;

			string displayLoadingText = "Loading Scene" ;

			string Curlang = Application.systemLanguage.ToString();
			// This prefix match covers every Chinese variant. Only ChineseTraditional gets the
			// traditional text.
			if(Curlang.StartsWith(SystemLanguage.Chinese.ToString()))
			{
				bool istansilate =  Curlang.Equals(SystemLanguage.ChineseTraditional.ToString());
				if(istansilate){
					displayLoadingText = "加載中" ;
				}else{
					displayLoadingText = "加载中" ;
				}
			}

			StatusLabel.text = string.Format ("{0} ...", displayLoadingText);

			while (!async.isDone) {
				if (async.progress < 0.9f) {
					ProgressBar.sliderValue = async.progress / 0.9f;
				} else {
					break;
				}
				yield return null;
			}
				
			// Sets the bar to full, then yields one frame before activation so the full bar is
			// drawn.
			ProgressBar.sliderValue = async.progress / 0.9f;
			yield return null;
			async.allowSceneActivation = true;
		}else{
			NormalMessageBox.GetInstnace().ShowMessageBox("LoadingPage>StartLoadLevel async is null ! ", 3f);
		}
	}
	
	/// <summary>
	/// The GameEvent argument is optional and not read.
	/// </summary>
	void OnGetLocaleLangHandler(GameEvent resultDic = null){
		StartCoroutine(StartLoadLevel("MainScene"));
	}

}
