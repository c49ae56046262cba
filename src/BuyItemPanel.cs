/*
 * Runs the step between a play-button press and the game start. StartGame starts at once in
 * tutorial, or when JellyGoMode.IsStageActive is set. Otherwise it asks the heart view whether
 * enough hearts are available, passing callbacks that open the heart panel or close this panel.
 * With enough hearts, a heart sprite flies from the heart display to the current mode's button.
 * The heart count drops when that flight starts, and the game starts 0.2 s after it ends.
 * Meanwhile the button plays a stretch-and-return motion along a three-point path.
 */
using UnityEngine;
using System;

public class BuyItemPanel : EventDispatcher 
{
	public UISprite BuyButton;
	public HeartDispObj HeartIcon;
	public ParticleSystem ChargeEffect;
	private string dateFormat = "yyyy/MM/dd-HH:mm:ss";
	private string adTrainingStartDateKey = "calViewAdverTrainingStartDate";
	private string adTrainingStartCountKey = "viewAdverTrainStartCount";
    private DateTime adTrainingStartDate;
	private bool isTutorial;
	private Transform heartTarget;
	private Transform playButtonTransform;
	private Vector3[] tensionPath;

	public void StartGame()
	{
		this.gameObject.SetActive(true);

		// Item prices are refreshed for the current game mode before either branch can start the
		// game.
		this.ResetInfo();
		PlayMissionModule.Instance.LaunchPanel(false);

		if (MainPanelScript.Instance.IsTutorial || JellyGoMode.IsStageActive) 
		{
			this.CallStartMainGame();
			
			//--- 효과음 재생 ---
			SoundCenter.GetInstance().PlaySound("Sounds/Common/NormalClickSnd", false);
		}
		else
		{	
			// Both callbacks go to IsEnoughHeart in this order. The first opens the heart-charging
			// panel and the second only hides this panel.
			Action<object>[] _callbacks = new Action<object>[2]
			{
				this.GotoChargeHeart,
				(object data) =>
				{
					this.ClosePanel();
				},
			};

			Func<bool, bool> _closeCallback = (bool result) =>
			{
				this.ClosePanel();
				return true;
			};

			// Stops with just a click sound when hearts are short or the global tutorial flag is
			// unset. The panel stays active so the heart view's callbacks can still act on it.
			if (!IntroScript.Instance.HeartView.IsEnoughHeart(_callbacks, _closeCallback) || !GlobalConfig.GetInstance().TutorialDone)
			{
				//--- 효과음 재생 ---
				SoundCenter.GetInstance().PlaySound("Sounds/Common/NormalClickSnd", false);
				return;
			}

			this.BuyButton.gameObject.SetActive(true);

			float _time = 1.2f;

			// Starting from zero scale lets the elastic scale animation grow the sprite over the
			// same 1.2 s the flight takes.
			this.BuyButton.transform.localScale = Vector3.zero;
			    BuyButton.transform.GetComponent<GarronixElasticScale>().PlayButtonAni(_time);

            // Any mode other than these three leaves heartTarget as an earlier call set it.
            switch (MainPanelScript.Instance.CurrentMode)
            {
                case MainPanelScript.GameMode.Challenge:
                    heartTarget = IntroScript.Instance.PlayButton.transform;
                    break;
                case MainPanelScript.GameMode.Tutorial:
                    heartTarget = IntroScript.Instance.TrainingButton.transform;
                    break;
                case MainPanelScript.GameMode.Online:
                    heartTarget = IntroScript.Instance.VsButton.transform;
                    break;
            }

            // Both endpoints are world positions converted into the space of BuyButton's parent,
            // which is the space of the button's local position. The heart is deducted when the
            // move starts and the game is launched when it completes.
            this.BuyButton.transform.GetComponent<GarronixElasticMove>().PlayAni(
                this.BuyButton.transform.parent.InverseTransformPoint(IntroScript.Instance.HeartDisplay.transform.position),
                this.BuyButton.transform.parent.InverseTransformPoint(heartTarget.position),
                null,
                this.OnCompleteDecreaseHeartHandler,
                this.OnStartDecreseHeartHandler,
                _time
            );

			// Parents the particle trail onto the flying sprite so it travels with it.
			this.AttachHeartChargeHayateEffect();
			// The 0.8 s delay makes the button's tension motion begin before the 1.2 s flight
			// lands.
			this.ElasticPlayBtnMotion(.8f);

			//--- 효과음 재생 ---

			SoundCenter.GetInstance().PlaySound("Sounds/Common/FlickingSnd", false);
			SoundCenter.GetInstance().PlaySound("Sounds/Common/NormalClickSnd", false);
		}
	}

    private void ResetInfo()
    {
        BlockManager.Instance.ItemManager.UpdateItemPriceFromGameMode();
    }

    private void CallStartMainGame()
    {
        MainPanelScript.Instance.RealStartGame(false);
        this.ClosePanel();
    }

    /// <summary>
    /// Opens the heart panel and registers OnCloseHeartPanelHandler by name on its launch event, so
    /// this panel is hidden in response.
    /// </summary>
    private void GotoChargeHeart(object data)
	{
		HeartPanel _heartPanel = IntroScript.Instance.HeartView;
		_heartPanel.LaunchPanel(true, false);
		_heartPanel.AddEventListener(HeartPanel.LaunchHeartPanelEvent, this.gameObject, "OnCloseHeartPanelHandler", 0, true);
	}

	/// <summary>
	/// The effect is re-parented at zero offset and unit scale so it sits on the sprite's centre
	/// whatever its old parent was. The star texture is loaded from Resources on every call.
	/// </summary>
	private void AttachHeartChargeHayateEffect()
	{
		Transform _particleTransform = this.ChargeEffect.transform;
		_particleTransform.parent = this.BuyButton.transform;
		_particleTransform.localPosition = Vector3.zero;
		_particleTransform.localScale = Vector3.one;
		this.ChargeEffect.enableEmission =true;
		this.ChargeEffect.transform.GetComponent<Hayate>().enabled = true;
		this.ChargeEffect.GetComponent<Renderer>().material.SetTexture("_MainTex" , Resources.Load("Images/Effects/FollowJewelEffectImg/star0") as Texture);
	}

	/// <summary>
	/// Moving the effect back under this panel stops it following BuyButton, which has just been
	/// deactivated.
	/// </summary>
	private void DetachHeartChargeHayateEffect()
	{
		this.ChargeEffect.enableEmission = false;
		this.ChargeEffect.transform.GetComponent<Hayate>().enabled = false;
		this.ChargeEffect.transform.parent = this.transform;
	}
	
	private void ClosePanel()
	{
		this.gameObject.SetActive(false);
	}	

	private void OnStartDecreseHeartHandler()
	{
		IntroScript.Instance.HeartView.DecreaseHeartCnt();
	}

	/// <summary>
	/// Hides the sprite and restores the effect, then starts the game. A zero-length LeanTween
	/// delayed by 0.2 s fires its OnStart to make that call.
	/// </summary>
	private void OnCompleteDecreaseHeartHandler()
	{
		this.BuyButton.gameObject.SetActive(false);
		this.DetachHeartChargeHayateEffect();

		LeanTween.value(this.gameObject, 0f, 1f, 0f).setDelay(0.2f).setOnStart(()=>
		{
			this.CallStartMainGame();
		});
	}
	
	private void ElasticPlayBtnMotion(float delay)
	{
        switch (MainPanelScript.Instance.CurrentMode)
        {
            case MainPanelScript.GameMode.Challenge:
                this.playButtonTransform = IntroScript.Instance.PlayButton.transform;
                break;
            case MainPanelScript.GameMode.Tutorial:
                this.playButtonTransform = IntroScript.Instance.TrainingButton.transform;
                break;
            case MainPanelScript.GameMode.Online:
                this.playButtonTransform = IntroScript.Instance.VsButton.transform;
                break;
        }

        playButtonTransform.GetComponent<GarronixElasticScale>().PlayButtonAni();

		// Example: with the heart icon directly left of the button, _offsetDir is (1,0,0), and
		// _mid lies 50 panel-local units further right, away from the heart.
		Vector3 _offsetDir = (this.playButtonTransform.position - this.HeartIcon.transform.position).normalized;
		Vector3 _mid = this.playButtonTransform.position + this.transform.TransformVector(_offsetDir * 50);
		
		// Starting and ending on the button's own position makes the motion return it to where it
		// was.
		this.tensionPath = new Vector3[] {
			this.playButtonTransform.position, _mid, this.playButtonTransform.position
		};

		IntroScript.Instance.HeartDisplay.SetTensionTopHeartIcon();

		// Cancelling earlier tweens on the button keeps repeated calls from running several path
		// motions at once.
		LeanTween.cancel(playButtonTransform.gameObject);
		LeanTween.value(playButtonTransform.gameObject, 0f, 1f, 0.5f).setDelay(delay).setOnUpdate(this.OnUpdatePlaybtnTensionMoveHandler).setOnStart(this.OnStartPlaybtnTensionMoveHandler);
	}
	
	/// <summary>
	/// iTween.PutOnPath maps the 0-to-1 tween value to a point along the path: 0 is the button, the
	/// middle of the range lies near _mid, and 1 is the button again.
	/// </summary>
	private void OnUpdatePlaybtnTensionMoveHandler(float value)
	{
		iTween.PutOnPath(this.playButtonTransform.gameObject, this.tensionPath, value);
	}

	private void OnStartPlaybtnTensionMoveHandler()
	{
		SoundCenter.GetInstance().PlaySound("Sounds/Common/BlockBobbleSnd", false);
	}
	
	private void OnCloseHeartPanelHandler(GameEvent gameEvent)
	{
		this.ClosePanel();
	}
}
