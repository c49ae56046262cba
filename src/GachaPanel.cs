/*
 * Runs a capsule-draw panel: opening it scales the panel in, loads collection data if needed and
 * starts idle ball physics, and pressing Play spends the cost, shakes the balls for about three
 * seconds, picks a collection element and animates the resulting ball into a single-row collection
 * view. Control passes from the Play click to ShakeGachaBall, then CompleteShakeGachaBall, then
 * animation events from the ball, then GainGachaBallToCollectionOnelist, which re-enables Play.
 * mbIsGacha spans that whole sequence and blocks Play, Close and the reward button.
 * mGachaBallIndex carries the pick from the shake stage to the fly-in stage.
 */
using UnityEngine;
using UniLinq;
using System.Collections;
using System.Collections.Generic;

public class GachaPanel : MonoBehaviour 
{
	public static GachaPanel Instance;

	public float RotateSpeed;
	public GameObject PanelRoot;
	public UIButton CloseButton;
	public UIButton PlayButton;
	
	public UILabel PriceLabel;
	public UITexture BackgroundTexture;
	public Transform HighlightTransform;
	
	public JellybeanDispObj CoinDisplay;
	public GameObject ExtraObject;
	public GameObject OverlayObject;
	
	public ParticleSystem GlowParticles;
	public ParticleSystem[] SparkParticles;
	public GachaBall Ball;
	
	public Animator BallAnimator;
	public CollectionListItem CollectionItem;

	/// <summary>
	/// Holds the last state passed to LaunchPanel, so repeated calls with the same value do
	/// nothing.
	/// </summary>
	private bool mbActivePanel = false;
	/// <summary>
	/// True only while the shake loop runs; ShakeBody polls it to stop jittering.
	/// </summary>
	private bool mbIsShaking = false;
	private bool mbIsGacha = false;
	/// <summary>
	/// Counts consecutive draws that landed on an already-taken element; it is persisted under
	/// gachaFailCntKey so it survives restarts.
	/// </summary>
	private int mNumGachaFail = 0;
	private Vector3 mStartListPos;
	private AudioSource mGachaSource;
	private BallSelection mGachaBallIndex;
	/// <summary>
	/// mBalls and mBallScripts are parallel arrays: index i in both refers to the same child of
	/// BodyArea/balls.
	/// </summary>
	private Rigidbody2D[] mBalls;
	private GachaBall[] mBallScripts;
	/// <summary>
	/// Length in seconds of the shake loop; it also scales the pitch ramp of the looping sound.
	/// </summary>
	private float mShakeDuration = 3f;
	private readonly static string gachaFailCntKey = "GachaFailCnt"; 
	public static int GachaCost = 300;
	
	// Use this for initialization
	void Start () {
		Instance = this;
		SetInit ();
	}
	
	void SetInit()
	{
		PriceLabel.text = System.Convert.ToString(GachaCost);

		// Collects every Rigidbody2D under BodyArea/balls, so the component order of that
		// hierarchy decides the array order.
		mBalls = PanelRoot.transform.Find ("BodyArea/balls").GetComponentsInChildren<Rigidbody2D> ();
		mBallScripts = new GachaBall[mBalls.Length];
		for (int i = 0; i < mBallScripts.Length; i++)
		{
			mBallScripts[i] = mBalls[i].transform.GetComponent<GachaBall>();
		}
		
		for( int i = 0; i< SparkParticles.Length; ++i)
		{
			SparkParticles[i].enableEmission = false;
		}
		CollectionItem.gameObject.SetActive(false);

		// Captured while the list item is still at its layout position; the slide-in and slide-out
		// tweens are offsets from this point.
		mStartListPos = CollectionItem.transform.localPosition;

		mGachaSource = new AudioSource ();
		mGachaSource = gameObject.AddComponent<AudioSource> ();
		mGachaSource.loop = true;
		mGachaSource.clip = Resources.Load ("Sounds/Common/ResultCalculEffectSnd") as AudioClip;
		mGachaSource.playOnAwake = false;

		LayoutManager.AdjustResizeUISprite(BackgroundTexture);		

		mNumGachaFail = GlobalConfig.GetInstance().GetPlayerPrefs(gachaFailCntKey, 0);

		AddEvent();
	}
	
	public void LaunchPanel(bool _bPanelActive)
	{
		// Guards against repeated open or close, which would otherwise push the close callback
		// onto PopupListManager twice or replay the scale tween.
		if(mbActivePanel.Equals(_bPanelActive)) return;
		mbActivePanel = _bPanelActive;
		
		// Stops the highlight rotation and any shake or fly-in still running, so closing mid-draw
		// halts the sequence.
		StopAllCoroutines();
		
		if(mbActivePanel)
		{
			mbIsShaking = false;
			mbIsGacha = false;
			CloseButton.isEnabled = true;

			gameObject.SetActive (true);
			
			GlowParticles.enableEmission = false;
			Ball.gameObject.SetActive (false);
			CollectionItem.gameObject.SetActive (false);
			
			UpdatePlayBtnState (-1);
			CoinDisplay.UpdateCoinInfo (PlayerSettings.GetInstance().JewelWeight, false, 0.3f);
			
			StartCoroutine(RotateHighlight());
			
			float animTime = 0.4f;
			
			// The panel grows from zero to full size over 0.4s; on completion
			// OnCompleteLaunchHandlerAtGachaPanel starts the idle balls.
			PanelRoot.transform.localScale = Vector3.zero;
			
			LeanTween.scale (PanelRoot, Vector3.one, animTime).setEase (LeanTweenType.easeOutBack).setOnStart(()=>
			{
				OverlayObject.SetActive (false);
			}).setOnComplete(OnCompleteLaunchHandlerAtGachaPanel);
			
			IntroScript.Instance.LogScreenAtAnalytics(AnalyticsScreen.GachaPanel);
			
			// Registers the close callback so a back or close request routed through
			// PopupListManager can close this panel.
			PopupListManager.GetInstance ().PushList (ClosePopupPanelFromPopupListManager);
			
			SoundCenter.GetInstance().BGPlaySound("Sounds/Common/GachaBGSnd", true, null, true, true, 0f, 1f);
		}
		else
		{
			// On close there is no tween, so the completion handler is called directly to hide the
			// overlay and the panel.
			OnCompleteLaunchHandlerAtGachaPanel();

			SoundCenter.GetInstance().BGPlaySound("Sounds/Common/TitleBGSnd", true, null, true, true, 0f, 1f);
		}
		
		IntroScript.Instance.PauseAni(mbActivePanel);
	}
	
	/// <summary>
	/// Spins the highlight at RotateSpeed degrees per second, scaled by frame time; it only ends
	/// through StopAllCoroutines.
	/// </summary>
	IEnumerator RotateHighlight()
	{
		while (true) 
		{
			HighlightTransform.Rotate(Vector3.back, RotateSpeed * Time.deltaTime);
			yield return null;
		}
	}
	
	IEnumerator DispPlayBtnTention()
	{
		yield return new WaitForSeconds (0.5f);
		while (true)
		{
			if (PlayButton.gameObject.activeSelf) 
			{
				PlayButton.GetComponent<GarronixButtonScale> ().OnHoverForce (true, 1f, 0f, -1, -1);
				
			}

			yield return new WaitForSeconds(2f);
		}
	}


	
	/// <summary>
	/// Idle state after the panel opens: reactivates every ball, including the two hidden by the
	/// last draw, and gives each a small random upward push and spin.
	/// </summary>
	void StartGacha ()
	{
		PlayButton.gameObject.SetActive (true);
		if (PlayButton.isEnabled) 
		{
			PlayButton.transform.GetComponent<GarronixElasticScale> ().PlayButtonAni();
		}
		
		OverlayObject.SetActive (true);

		foreach (Rigidbody2D ball in mBalls)
		{
			ball.gameObject.SetActive (true);
			
			ball.AddForce (Vector2.up * Random.Range (15f, 20f));
			ball.AddTorque (Random.Range (0.1f, 1f));
		}
	}
	
	private struct BallSelection
	{
		public int nRankIndex;
		public int nElementIndex;
		
		public BallSelection(int _nRankIndex, int _nElementIndex)
		{
			nRankIndex = _nRankIndex;
			nElementIndex = _nElementIndex;
		}
	}

	/// <summary>
	/// Chooses a rank index and element index, and updates the persisted duplicate counter based on
	/// whether the chosen element was already taken.
	/// </summary>
	BallSelection GetRandomGachaBall ()
	{
		bool bRestart = true;
		List<CollectionItemBase> gachaDatas = IntroScript.Instance.CollectionView.CollectionItems;
		int nTotalOpenedCount = 0;
		
		// Counts true entries in every item's JelatinTaken array, i.e. elements the player already
		// owns.
		nTotalOpenedCount = gachaDatas.Sum (p => ((CollectionItemData)p).JelatinTaken.Sum (l => l ? 1 : 0));
		int outBallIndex = 0;
		int outElementIndex = 0;
		int randomCase = -1;
		
		// Players with three or fewer elements, and any player after ten duplicates in a row, get
		// case 0, which picks a not-yet-taken element when one exists.
		if(nTotalOpenedCount <= 3)
		{
			randomCase = 0;
		}
		else if (mNumGachaFail >= 10) 
		{
			randomCase = 0;
			mNumGachaFail = 0;
			GlobalConfig.GetInstance().SetPlayerPrefs(gachaFailCntKey, mNumGachaFail);
		} 
		else
		{
			// weight is an integer from 0 to 95: values 24 to 95 (72 of 96, 75%) pick an
			// already-taken element in case 1, and 0 to 23 (25%) pick uniformly in case 2.
			int weight = Random.Range(0, 96);
			if(weight >= 24)
			{
				randomCase = 1;
			}
			else
			{
				randomCase = 2;
			}
		}
		
		switch(randomCase)
		{
		// Builds every [rank, element] pair still false in JelatinTaken and picks one at random.
		case 0:
			List<int[]> closeCards = new List<int[]>();
			for ( int rankIndex = 0; rankIndex < gachaDatas.Count; rankIndex++ )
			{
				bool[] opened = ((CollectionItemData)gachaDatas[rankIndex]).JelatinTaken;
				for ( int elmIndex = 0; elmIndex < opened.Length; elmIndex++ )
				{
					if (!opened[elmIndex])
					{
						closeCards.Add(new int[]{ rankIndex, elmIndex });
					}
				}
			}

			if (closeCards.Count == 0) //오픈 해야할 카드가 없다면 랜덤으로 돌린다
			{
				outBallIndex = Random.Range(0, gachaDatas.Count );
				outElementIndex = Random.Range(0, 4);
			}
			else
			{
                int[] idx = closeCards[Random.Range(0, closeCards.Count)];
				outBallIndex = idx[0];
				outElementIndex = idx[1];
			}
			break;

		case 1:
			List<int[]> openCards = new List<int[]>();
			for ( int rankIndex = 0; rankIndex < gachaDatas.Count; rankIndex++ )
			{
				bool[] opened = ((CollectionItemData)gachaDatas[rankIndex]).JelatinTaken;
				for ( int elmIndex = 0; elmIndex < opened.Length; elmIndex++ )
				{
					if (opened[elmIndex])
					{
						openCards.Add(new int[]{ rankIndex, elmIndex });
					}
				}
			}
			if (openCards.Count == 0) //오픈된 카드가 없다면 랜덤으로 돌린다
			{
				outBallIndex = Random.Range(0, gachaDatas.Count);
				outElementIndex = Random.Range(0, 4);
			}
			else
			{
                int[] idx = openCards[Random.Range(0, openCards.Count)];
				outBallIndex = idx[0];
				outElementIndex = idx[1];
			}
			break;
			
			// The element index is drawn from 0 to 3 regardless of the item's array length.
			case 2:
				outBallIndex = Random.Range(0, gachaDatas.Count );
				outElementIndex = Random.Range(0, 4);
				break;
		}
		
		// bRestart starts true, so this becomes true exactly when the chosen element is already
		// taken. Example: counter 9 and a duplicate gives 10, forcing case 0 next time; any new
		// element resets it to 0.
		bRestart = ((CollectionItemData)gachaDatas[outBallIndex]).JelatinTaken[outElementIndex] == bRestart;
		if(bRestart)
		{
			mNumGachaFail ++;
			GlobalConfig.GetInstance().SetPlayerPrefs(gachaFailCntKey, mNumGachaFail);
		}
		else
		{
			mNumGachaFail = 0;
			GlobalConfig.GetInstance().SetPlayerPrefs(gachaFailCntKey, mNumGachaFail);
		}
		
		return new BallSelection(outBallIndex, outElementIndex);
		
	}
	
	/// <summary>
	/// Started from the Play click; everything before the first yield runs within that click, so
	/// mbIsGacha is already true when the cost is deducted.
	/// </summary>
	IEnumerator ShakeGachaBall()
	{
		PlayButton.gameObject.SetActive (false);
		mbIsShaking = true;
		mbIsGacha = true;

		for(int i = 0; i < mBalls.Length; ++i)
		{
			mBalls[i].gameObject.SetActive (true);
		}

		for(int i = 0; i< SparkParticles.Length; ++i)
		{
			SparkParticles[i].enableEmission = true;
		}
		CollectionItem.gameObject.SetActive (false);
		if(BallAnimator.isInitialized)
		BallAnimator.SetInteger ("GachaGetBallState", 0);
		Ball.gameObject.SetActive (false);
		// Depth 203 keeps the prize ball at this layer until the OnComeOutBall animation event
		// raises it to 350.
		Ball.ChangeBallDepth (203);
		Ball.transform.localScale = Vector3.zero;
		
		bool bIsSoundOn = PlayerSettings.GetInstance().UseEffectSound;
		if (bIsSoundOn) mGachaSource.Play ();
		SoundCenter.GetInstance().PlaySound("Sounds/Common/GachaEffectSnd");
		StartCoroutine(ShakeBody());
		
		float timeStartee = Time.time;
		float timeDiff = 0.0f;
		// timeDiff runs from 0 to 1 over mShakeDuration, so with 3s the loop lasts about three
		// seconds and the looping sound's pitch rises from 0 toward 1.
		while (timeDiff < 1.0f)
		{
			timeDiff = (Time.time - timeStartee) / mShakeDuration;
			if (bIsSoundOn) mGachaSource.pitch = timeDiff;
			int randGachaForce;
			for(int i = 0; i < mBalls.Length; ++i )
			{
				// Random.Range with ints excludes the upper bound, so each ball gets either a
				// sideways push with spin or a small upward impulse.
				randGachaForce = Random.Range(0, 2);
				switch(randGachaForce)
				{
					case 0:
						mBalls [i].AddForce (Vector2.right * Random.Range (5f, 20f));
						mBalls [i].AddTorque (Random.Range (0.1f, 1f));
						mBallScripts[i].ShakeBall();
						break;
					case 1:
						mBalls [i].AddForce (Vector2.up * Random.Range (0.1f, 0.2f), ForceMode2D.Impulse);
						mBallScripts[i].ShakeBall();
						break;
					default:
						break;
				}
			}
			
			// Pulses are spaced 0.2s to 0.5s apart, so a 3s shake gives roughly six to fifteen
			// pulses per ball.
			yield return new WaitForSeconds (Random.Range (0.2f, 0.5f));
		}
		
		mbIsShaking = false;
		if (bIsSoundOn) mGachaSource.Stop ();
		
		yield return new WaitForSeconds (0.5f);
		CompleteShakeGachaBall ();
	}

	IEnumerator ShakeBody()
	{
		Transform bodyArea = PanelRoot.transform.Find ("BodyArea");
		float shakeRange = 20f;
		float shakeInterval = 1f / 30f;

		while (true)
		{
			// The position is set before the flag is checked, so one last random offset is applied
			// before the loop exits and the reset to zero below.
			bodyArea.localPosition = new Vector2 (Random.Range (-shakeRange, shakeRange), Random.Range (-shakeRange, shakeRange));
			if (!mbIsShaking) break;
			yield return new WaitForSeconds (shakeInterval);
		}

		bodyArea.localPosition = Vector2.zero;
	}
	
	/// <summary>
	/// Switches from sparks to glow, shows the prize ball, starts its exit animation and makes the
	/// pick that the later fly-in uses.
	/// </summary>
	void CompleteShakeGachaBall ()//가차볼 굴러나가기
	{
		for(int i = 0; i< SparkParticles.Length; ++i)
		{
			SparkParticles[i].enableEmission = false;
		}
		
		GlowParticles.enableEmission = true;
		GlowParticles.Play ();
		
		Ball.gameObject.SetActive (true);
		
		BallAnimator.enabled = true;
		BallAnimator.SetInteger ("GachaGetBallState", 1);
		// The pick happens here, after the shake, so the ball's rank and element visuals can be
		// set before it rolls out.
		mGachaBallIndex = GetRandomGachaBall ();
		Ball.StartGetOut ();
		
		Ball.ChangeBallProp (mGachaBallIndex.nRankIndex, mGachaBallIndex.nElementIndex);
		
		SoundCenter.GetInstance().PlaySound("Sounds/Common/GetOutGachaSnd");

		// Sorting by local y ascending puts the two lowest balls first; hiding them removes the
		// two nearest the exit, which needs at least two balls under BodyArea/balls.
		var orderedBalls = mBalls.OrderBy(ball=>ball.transform.localPosition.y);
		var games = orderedBalls.Select (ball => ball.gameObject);
		var ballArr = games.ToArray ();
		
		ballArr[0].SetActive(false);
		ballArr[1].SetActive(false);
		
		DailyMissionModule.Instance.PlayGacha ();
	}
	
	/// <summary>
	/// Passing -1 reads the current balance. Example with cost 300: a balance of 299 disables Play
	/// and dims the price to 0.5 alpha, and 300 enables it unless a draw is running.
	/// </summary>
	private bool UpdatePlayBtnState (int _nJellyCnt = -1)
	{
		if(_nJellyCnt == -1)
			_nJellyCnt = PlayerSettings.GetInstance().JewelWeight;
		
		bool bActiveBtn = _nJellyCnt >= GachaCost && !mbIsGacha;
		PlayButton.isEnabled = bActiveBtn;
		PriceLabel.alpha = bActiveBtn ? 1f : 0.5f;
		return bActiveBtn;
	}
	
	IEnumerator GainGachaBallToCollectionOnelist ()
	{
		// Uses the UI screen width as a horizontal offset, so the list item starts one screen to
		// the right and slides in.
		float NewStartYPos = LayoutManager.UiScreenWidth;
		CollectionItem.transform.localPosition = mStartListPos + Vector3.right * NewStartYPos;
		CollectionItem.gameObject.SetActive (true);
		LeanTween.moveLocal (CollectionItem.gameObject, mStartListPos, 0.5f).setEase (LeanTweenType.easeOutBack);
		CollectionItem.UpdateCollectionOneList (mGachaBallIndex.nRankIndex);
		BallAnimator.enabled = false;
		
		Transform gachaballTrans = Ball.transform;
		gachaballTrans.rotation = Quaternion.identity;
		// Targets the chosen element's slot within the list item, adding the item's current local
		// y and converting from this panel's local space into world space.
		Vector3 lastPointInCollectionOnelist = gameObject.transform.TransformPoint(CollectionItem.GetJelatinRelativePos(mGachaBallIndex.nElementIndex) + new Vector3 (0f, CollectionItem.transform.localPosition.y, 0f));
		Vector3 startPos = gachaballTrans.position;
		
		bool bCenterPhase = false;
		
		float animationTime = 0.8f;
		float nTimediff = 0f;
		float nTimeStartee = 0f;
		float nLerpTime = 0f;
		
		Transform boxTransform = Ball.BallTexture.transform;
		Quaternion BoxPositionStart = boxTransform.rotation;
        	Quaternion BoxPositionEnd = Quaternion.Inverse(boxTransform.rotation);
		
		Vector3[] path = new Vector3[3];
		path[0] = startPos;
		// The middle waypoint is the midpoint raised by one unit, which gives the flight an arc.
		path[1] = (startPos + lastPointInCollectionOnelist) / 2 + Vector3.up * 1f;
		path[2] = lastPointInCollectionOnelist;
		
		Vector3 originalScale = gachaballTrans.localScale;
		
		while(true)
		{
			nTimeStartee += Time.deltaTime;
			// Time is clamped at 1 so the last frame lands exactly on the target slot, and
			// easeOutQuad slows the approach.
			nTimediff = Mathf.Min(1f, nTimeStartee / animationTime);
			nLerpTime = GARRONIX.Easing.easeOutQuad(0f, 1f, nTimediff);
			iTween.PutOnPath(gachaballTrans.gameObject, path, nLerpTime);
			gachaballTrans.localRotation = Quaternion.Slerp(BoxPositionStart, BoxPositionEnd, nLerpTime);
			gachaballTrans.localScale = Vector3.Slerp(originalScale, Vector3.one * 1.5f, nLerpTime);
			
			// The case-break effect fires once, halfway through the 0.8s flight.
			if(!bCenterPhase && nTimediff > 0.5f)
			{
				bCenterPhase = true;
				Ball.BreakCase ();
			}
			
			if (nTimediff >= 1f) break;
			
			yield return null;
		}
		
		gachaballTrans.gameObject.SetActive(false);
		// The element is recorded in the collection only after the flight completes, then shown in
		// the list item.
		IntroScript.Instance.CollectionView.TakeGacha(mGachaBallIndex.nRankIndex, mGachaBallIndex.nElementIndex);
		CollectionItem.GetJelatin (mGachaBallIndex.nRankIndex, mGachaBallIndex.nElementIndex);
		// Holds the result on screen for two seconds before Play and Close become usable again.
		yield return new WaitForSeconds (2f);
		mbIsGacha = false;
		PlayButton.gameObject.SetActive (true);
		CloseButton.isEnabled = true;
		UpdatePlayBtnState ();
		GarronixElasticScale playBtnScale = PlayButton.transform.GetComponent<GarronixElasticScale> ();
		if (PlayButton.isEnabled)
		{
			playBtnScale.PlayButtonAni ();
		}
		else
		{
			playBtnScale.StopButtonAni();
		}
		
		// Slides the list item one screen width to the left, and the completion handler hides it.
		LeanTween.moveLocal (CollectionItem.gameObject, mStartListPos + Vector3.left * NewStartYPos, 0.3f).setEase (LeanTweenType.easeInOutBack).setOnComplete(OnCompleteGainGachaBallCollectionOneListHandler);
	}

	bool ClosePopupPanelFromPopupListManager (bool _bOnCloseRequest)
	{
		// A close request is refused while the close button is disabled, which is the case during
		// a draw.
		if (_bOnCloseRequest && !CloseButton.isEnabled) return false;

		LaunchPanel (false);
		return true;
	}

	#region Event
	
	private void AddEvent()
	{

		GameObjectHelper.MakeEventDelegate(this, CloseButton, "OnClickBtnHandlerAtGachaPanel", CloseButton.onClick);
		GameObjectHelper.MakeEventDelegate(this, PlayButton, "OnClickBtnHandlerAtGachaPanel", PlayButton.onClick);
		
		PlayerSettings.GetInstance().AddEventListener(PlayerSettings.JellyDataChangedEventName, gameObject, "OnChangeJelatinDataHandler");
		Ball.AddEventListener(AnimationEventListener.DispatchEventName, gameObject, "OnComeoutGachaBallHandler");
		
		GameObjectHelper.MakeEventDelegate(this, CollectionItem.RewardButton, "OnClickBtnHandlerAtGachaPanel", CollectionItem.RewardButton.onClick);
	}
	
	private void OnClickBtnHandlerAtGachaPanel(UIWidgetContainer _evtTarget)
	{
		if(_evtTarget == CloseButton)
		{
			PopupListManager.GetInstance ().PopList (ClosePopupPanelFromPopupListManager, false);
		}
		else if (_evtTarget == PlayButton)
		{
			// Buttons are disabled before the coroutine starts so a second tap during the same
			// frame cannot start another draw.
			PlayButton.isEnabled = false;
			CloseButton.isEnabled = false;
			PriceLabel.alpha = 0.5f;
			
			StartCoroutine (ShakeGachaBall ());
			PlayerSettings.GetInstance().JewelWeight -= GachaCost;
		}
		else if (CollectionItem.RewardButton && _evtTarget == CollectionItem.RewardButton && !mbIsGacha)
		{
			OnClickBtnHandlerAtGachaPanel (CloseButton);
			IntroScript.Instance.LaunchCollectionListToIndex (CollectionItem.mnLineIndex);
		}

		SoundCenter.GetInstance().PlaySound("Sounds/Common/NormalClickSnd");
	}
	
	void OnCompleteLaunchHandlerAtGachaPanel()
	{
		if(mbActivePanel)
		{
			CollectionPanel myCollection = IntroScript.Instance.CollectionView;
			Debug.Log("complete load collection info !!!----------------   :" + myCollection.IsInfoLoaded);
			if(!myCollection.IsInfoLoaded)
			{
				// StartGacha runs only once collection data exists, because the draw reads
				// CollectionItems.
				myCollection.LoadCollectionInfo(StartGacha);
			}
			else
			{
				StartGacha();
			}
		}
		else
		{
			OverlayObject.SetActive (false);
			gameObject.SetActive (false);
		}
	}
	
	void OnChangeJelatinDataHandler(GameEvent _evtData)
	{
		int cnt = PlayerSettings.GetInstance().JewelWeight;
		
		// Balance changes from any source refresh the coin display and re-evaluate whether Play
		// can be pressed.
		CoinDisplay.UpdateCoinInfo (cnt, true, 0.3f);
		
		UpdatePlayBtnState (cnt);
	}
	
	/// <summary>
	/// Receives animation events from the prize ball: the first raises its draw depth as it exits,
	/// the second resets the animator state and starts the fly-in.
	/// </summary>
	void OnComeoutGachaBallHandler(AnimationEvent _evtData)
	{
		switch(_evtData.mStrEventName)
		{
		case "OnComeOutBall":
			Ball.ChangeBallDepth (350);
			break;
			
		case "OnCompleteComeoutGacha":
			BallAnimator.SetInteger ("GachaGetBallState", 0);
			
			StartCoroutine(GainGachaBallToCollectionOnelist ());
			break;
		}
	}
	
	void OnCompleteGainGachaBallCollectionOneListHandler ()
	{
		CollectionItem.gameObject.SetActive (false);
	}
	#endregion
}
