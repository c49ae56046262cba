/*
 * Runs the fever mode of the block game: a dot gauge fills as qualifying chain crashes occur,
 * fever starts when the count reaches a configured threshold, and it ends after a ten-step
 * countdown. Start registers handlers with MainPanelScript, BlockManager, BlockTouchControl and
 * the time gauge. Those handlers update shared flags (isFeverPending, countLocked,
 * lastBlockCrashed) that decide whether IncreaseFeverCount may add to the gauge. SetInit runs
 * lazily on the first Start game state, so the rollback cache, particle arrays and logo position
 * exist only after that. ApplyFeverMode stops all coroutines and then either starts the blink,
 * frame-colour and countdown coroutines or resets materials. In both directions it dispatches
 * FeverModeChangedEvent. Snapshots taken at block process states let Rollback restore an earlier
 * gauge and mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// フィーバーコントローラ
/// </summary>
public class FeverControl : EventDispatcher, IFeverHost
{
	/// <summary>
	/// Assigned in Awake, so it refers to whichever instance woke last.
	/// </summary>
	public static FeverControl Instance;

	/// <summary>
	/// Each fever point lights two sprites; UpdateFeverGage shows the first count entries and hides
	/// the rest.
	/// </summary>
	public UISprite[] gageSprites;		// フィーバーゲージ

	public Color gageNormalColor;			// 色
	public Color gageFeverColor;			// アクティブ色
	public Color plateDefaultColor;			// プレートフレーム色
	public Color frameColorA;
	public Color frameColorB;
	public Material blockMaterial;		// 通常時プレートマテリアル
	public Material frameMaterial;		// プレートフレームマテリアル
	public Material feverBlockMaterial;		// フィーバーフレーム部分
	public Texture blockDefaultTexture;			// 通常時プレートテクスチャ
	public Texture altTexture;			// フィーバー時プレートテクスチャ
	public Shader blockShader;			// 通常時シェーダ
	public Shader feverShader;			// フィーバー時シェーダ
	public Texture overlayDefaultTexture;			// 通常時テクスチャ
	public Texture overlayFeverTexture;			// フィーバー時テクスチャ
	public Material overlayMaterial;		// テクスチャマテリアル

	public Transform gageTransform;							// フィーバーゲージ TM
	public Transform feverMessageTransform;				// フィーバー演出ロゴ

	public ParticleSystem cleanBonusEffect;					// ボーナスブロック清掃エフェクトパーティクル
	public ParticleSystem blockParticles;					// Jewelボムエフェクトパーティクル

	public GameObject feverEffectRoot;							// パーティクルエフェクト親オブジェクト

	private bool isInitialized			= false;	// 初期化フラグ
	private bool isFeverActive;						// フィーバー状態
	private bool isFeverPending;						// ゲージ減少中
	/// <summary>
	/// Set when a point is added and cleared on CarryIn or fever start, so at most one point is
	/// added per carry-in unless IncreaseFeverCount is forced.
	/// </summary>
	private bool countLocked;						// 特殊ブロックによるフィーバーゲージ加算
	/// <summary>
	/// Records whether the previous crash event came while fever was not pending; a chain of 3 or
	/// more only adds a point when this was already true.
	/// </summary>
	private bool lastBlockCrashed;						// ブロック連鎖中
	private bool isPaused;						// 一時停止中
	private int feverCount;							// 現在のフィーバーゲージ数
	/// <summary>
	/// Filled from PlayerSettings each time the game enters the Start state, together with
	/// initialFeverCount and feverTimeLimit.
	/// </summary>
	private int feverThreshold;							// 最大フィーバーゲージ数
	private int initialFeverCount;							// 初回加算数
	/// <summary>
	/// Countdown steps left during fever, from 10 down to 1; Rollback can overwrite it while the
	/// countdown coroutine is reading it.
	/// </summary>
	private int remainingTime;							// フィーバー時間
	private int feverActivationCount;							// フィーバー発動回数
	private float colorChangeInterval;							// 色の変わる間隔
	/// <summary>
	/// Total fever duration in seconds, split into ten equal countdown steps.
	/// </summary>
	private float feverTimeLimit;							// フィーバー時間
	
	/// <summary>
	/// Null until SetInit has run, so the rollback methods depend on the first Start game state
	/// having happened.
	/// </summary>
	private RollbackCache rollbackCache;				// ロールバック情報
	private ParticleSystem[] feverParticles;					// パーティクルエフェクトオブジェクト
	/// <summary>
	/// Filled once in SetInit and then reused by the touch handler, which only rewrites velocities.
	/// </summary>
	private ParticleSystem.Particle[] particleBuffer;			// パーティクルエフェクト

	public bool IsFeverActive{
		get{return isFeverActive;}
	}
	public bool IsFeverPending{
		get{return isFeverPending;}
	}

	public int FeverThreshold{
		get{return feverThreshold;}
	}
	public int FeverActivationCount{
		get{return feverActivationCount;}
	}

	public float FeverTimeLimit{
		get{return feverTimeLimit;}
	}
	
	public static string FeverModeChangedEvent = "changeFeverMode";

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		FeverControl.Instance = this;
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
		// テクスチャマテリアルの設定
		this.overlayMaterial.SetTexture("_MainTex", this.overlayDefaultTexture);
		this.overlayMaterial.SetTextureOffset("_MainTex", Vector2.zero);

		// Registered in Start rather than Awake so the other singletons have set their Instance
		// fields in their own Awake.
		AddEvent();
	}


	/// <summary>
	/// フィーバーコントローラ初期化
	/// </summary>
	private void SetInit()
	{
		// SetInit runs once per component lifetime; later Start states only reload settings and
		// call Reset.
		if( isInitialized )				return;			// 初期化済みならすり抜け
		isInitialized		= true;
		colorChangeInterval	= 0.3f;				// 切り替え間隔

		// Parks the logo far to the right, the same point its entry tween starts from.
		this.feverMessageTransform.localPosition = Vector3.right * 1000.0f;		// フィーバー演出ロゴ画面外に飛ばしておく
		this.rollbackCache		= new RollbackCache();
		this.feverParticles		= this.feverEffectRoot.GetComponentsInChildren<ParticleSystem>();				// フィーバー演出パーティクル
		this.particleBuffer		= new ParticleSystem.Particle[blockParticles.maxParticles];

		// Copies the current bomb particles into the buffer that the touch handler later writes
		// back.
		blockParticles.GetParticles(this.particleBuffer);			// ボムエフェクトパーティクル初期化

		Reset();
		// In Chinese locales, the logo sprite is swapped according to IsChineseOriginal.
		if( LocalizeModule.GetInstance().IsChineseSystem ){
			UISprite SCRolling = this.feverMessageTransform.GetComponent<UISprite>();
			// 中国語環境はロゴ画像を差し替え
			SCRolling.spriteName = (!LocalizeModule.GetInstance().IsChineseOriginal())?"FeverTime_cnTD":"FeverTime_cn";
		}
	}

	/// <summary>
	/// リセット
	/// </summary>
	private void Reset(bool withFade=false)
	{
		// Leaves isFeverPending, countLocked, remainingTime and feverActivationCount untouched;
		// callers that need those values change them themselves.
		this.isFeverActive		= false;
		this.lastBlockCrashed	= false;
		this.isPaused	= false;
		this.feverCount		= 0;

		this.blockMaterial.shader		= this.blockShader;
		this.blockMaterial.SetTexture("_MainTex", this.blockDefaultTexture);
		this.frameMaterial.SetColor("_Color", this.plateDefaultColor);
		// Slows the bomb particles back to the non-fever speed; ApplyFeverMode raises it to 1.0.
		blockParticles.startSpeed		= 0.01f;
		blockParticles.Play();

		// Cancels every tween on this object, including the endless overlay scroll started at
		// fever start; the fade tween below is created afterwards, so it survives.
		LeanTween.cancel(this.gameObject);

		cleanBonusEffect.gameObject.SetActive(false);

		// タッチブロックの重ね合わせ用エフェクトを非表示にの際のフェード
		if(withFade)
		{
			FeverControl self			= this;
			GameObject touchPanel		= BlockTouchControl.Instance.TouchPanel;
			// Fades feverBlockMaterial's alpha from 0 to 1 over 1.5 s; with easeOutBack the value
			// can briefly pass 1 before settling.
			LeanTween.value(this.gameObject, 0.0f, 1.0f, 1.5f)
				.setEase(LeanTweenType.easeOutBack)
					.setOnStart(()=>{
						// Renderer.materials returns an array copy, so slot 1 is replaced in the
						// copy and the array is assigned back.
						Material[] materials 				= touchPanel.GetComponent<Renderer>().materials;
						materials[1]				= self.feverBlockMaterial;
						touchPanel.GetComponent<Renderer>().materials	= materials;
					})
					.setOnUpdate((float alpha)=>{
						Color color 				= self.feverBlockMaterial.GetColor("_Color");
						color.a		= alpha;
						self.feverBlockMaterial.SetColor("_Color", color);
					})
					.setOnComplete(()=>{
						// At the end of the fade, slot 1 goes back to the normal block material.
						Material[] materials 				= BlockTouchControl.Instance.TouchPanel.GetComponent<Renderer>().materials;
						materials[1]				= self.blockMaterial;
						touchPanel.GetComponent<Renderer>().materials	= materials;
					});
		}

		// テクスチャマテリアルをもとに戻す
		this.overlayMaterial.SetTexture("_MainTex", this.overlayDefaultTexture);
		this.overlayMaterial.SetTextureOffset("_MainTex", Vector2.zero);

		// A count of 0 hides every gauge sprite.
		this.UpdateFeverGage(0);
	}

	/// <summary>
	/// フィーバーゲージ増加
	/// </summary>
	public void IncreaseFeverCount(bool force=false)
	{
		// フィーバーゲージの加算処理は無視
		if( countLocked && !force )				return;
		// The time gauge and the game state must both allow counting, otherwise the call is
		// ignored.
		if(!BlockManager.Instance.TimeGage.IsPossibleFeverCount())					return;
		if( !MainPanelScript.Instance.State.Equals(GameStateEvent.GameState.Start) ) 	return;

		countLocked		= true;
		this.feverCount++;

		// Shows an odd sprite count first and the even total 0.15 s later, so the new point fills
		// in two halves. For example, feverCount 2 shows 3 sprites, then 4.
		this.UpdateFeverGage(this.feverCount*2-1);			// 加算数分のゲージ表示
		// Invoked by name; if fever starts within those 0.15 s, the delayed call draws the gauge
		// from the new feverCount.
		Invoke("UpdateFeverGageAdditionDisp", 0.15f);									// 0.15秒後に加算分のゲージを表示

		// Uses >=, so a threshold of 0 or less starts fever on the first point.
		if(this.feverCount >= this.feverThreshold)	{
			ApplyFeverMode(true);
		}

		SoundCenter.GetInstance().PlaySound("Sounds/Common/FeverCntSnd");
	}
	/// <summary>
	/// フィーバー最大ゲージ加算
	/// </summary>
	private void UpdateFeverGageAdditionDisp()
	{
		UpdateFeverGage(feverCount*2);
	}



	/// <summary>
	/// フィーバーモード切り替え
	/// </summary>
	public void ApplyFeverMode(bool active, bool withFade=false)
	{
		// A call that matches the current mode does nothing, so repeated stop requests are
		// harmless.
		if(this.isFeverActive == active )		return;
		this.isFeverActive = active;

		// 色替え点滅、フィーバー時間減少を停止
		StopAllCoroutines();
	
		GameObject touchPanel;
		// フィーバーモード開始
		if(this.isFeverActive ) {
			// Stays true after fever ends until TurnConsumed, CarryIn, a touch or a timeout copies
			// isFeverActive back into it; until then, crash events do not set lastBlockCrashed.
			this.isFeverPending	= true;
			this.countLocked	= false;
			this.isPaused	= false;

			// 演出ロゴ
			this.feverMessageTransform.gameObject.SetActive(true);
			this.feverMessageTransform.localPosition = Vector3.right * 1000.0f;
			// Slides the logo from the right to the centre; OnCompleteFeverMsgHandler then shrinks
			// it and moves it off to the left.
			this.feverMessageTransform.GetComponent<GarronixElasticMove>().PlayAni(Vector3.right * 1000.0f, Vector3.zero, null, OnCompleteFeverMsgHandler, null, -1.0f, -1.0f);

			// Replaces the accumulated gauge with initialFeverCount; TurnOnoffGage blinks over
			// this value.
			feverCount		= this.initialFeverCount;					// 初回追加ゲージ分
			this.feverActivationCount++;

			// フィーバー演出パーティクル
			blockParticles.startSpeed = 1.0f;
			// Stop before Play restarts the bomb particles so the new start speed applies.
			blockParticles.Stop();
			blockParticles.Play();
			this.feverEffectRoot.SetActive(true);

			foreach (ParticleSystem particle in feverParticles) {

				particle.enableEmission = true;
				particle.Play();
			}

			touchPanel 					= BlockTouchControl.Instance.TouchPanel;
			// Shrinks the touch panel to 0.9 and bounces it back to full size over 0.4 s.
			touchPanel.transform.localScale 				= Vector3.one * 0.9f;
			LeanTween.scale(touchPanel, Vector3.one, 0.4f).setEase(LeanTweenType.easeOutBounce);

			// フィーバー背景テクスチャ
			overlayMaterial.SetTexture("_MainTex", overlayFeverTexture);
			// The lambda captures this Vector2 and scrolls the overlay texture's y offset from 0
			// to 1 every 2 s without end, until Reset cancels the tween.
			Vector2 offset		= Vector3.zero;
			FeverControl self		= this;
			LeanTween.value(this.gameObject, 0f, 1.0f, 2f)
				.setOnUpdate((float value)=>{
					offset.y				= value;
					self.overlayMaterial.SetTextureOffset("_MainTex", offset);
				})
					.setRepeat(-1);

			// ゲージ更新
			this.UpdateFeverGage(this.feverCount*2);										// フィーバー開始ゲージ

			// 色替え点滅
			StartCoroutine(this.TurnOnoffGage());

			// Starts the frame-colour ping-pong; like the other fever coroutines, it is stopped
			// only by StopAllCoroutines in the next mode change.
			StartCoroutine(this.ChangePlateFrameColor());

			// チュートリアル時はフィーバー時間減少を行わない
			if( !TutorialManager.isTutorialActive ){
				// In tutorials the countdown is not started here;
				// StartDecreaseFeverCountFromTutorial starts it later.
				StartCoroutine(this.StartDecreaseFeverCount());
			}
			DispatchEvent(new FeverEventArgs(FeverControl.FeverModeChangedEvent, true));								// フィーバー開始を通知

			// The fever-start packet is sent only when this client is the online owner.
			if( BlockManager.Instance.IsOnlineOwnerMode )			MultiplayModule.GetInstance().SendPacketToOther(11, null);		// フィーバー開始通信

			// 効果音
			SoundCenter.GetInstance().PlaySound("Sounds/Common/FeverApplySnd");

			// BGM
			SoundCenter.GetInstance().BGStopSound();
			// Restarts the main BGM with its last argument set to 1.2.
			SoundCenter.GetInstance().BGPlaySound("Sounds/Common/MainBGSnd", true, null, false, true, 0f, 1.2f);
		}
		// フィーバーモード終了
		else {
			// 演出ロゴ
			this.feverMessageTransform.GetComponent<GarronixElasticMove>().StopAni();					// GarronixElasticMoveスクリプトを停止して
			this.feverMessageTransform.localPosition		= Vector3.right * 1000.0f;									// NGUIの画面外に飛ばしておく

			// フィーバー終了
			this.Reset(withFade);

			// フィーバー演出パーティクル
			foreach (ParticleSystem particle in feverParticles) {
				particle.Stop();
			}

			// BGM
			if(withFade)	{
				// The BGM is restarted only for faded endings, which come from the countdown
				// finishing or from Rollback.
				SoundCenter.GetInstance().BGStopSound();
				SoundCenter.GetInstance().BGPlaySound("Sounds/Common/MainBGSnd", true);
			}

			DispatchEvent(new FeverEventArgs(FeverControl.FeverModeChangedEvent, false));								// フィーバー終了を通知

			if( BlockManager.Instance.IsOnlineOwnerMode )			MultiplayModule.GetInstance().SendPacketToOther(12, null);		// フィーバー終了通信
		}
	}

	/// <summary>
	/// Turns the onoff gage.
	/// </summary>
	/// <returns>The onoff gage.</returns>
	IEnumerator TurnOnoffGage()
	{
		// Highlights one visible sprite at a time with the fever colour every 0.12 s. The index
		// wraps modulo feverCount+1, so with feverCount 3 it runs 0,1,2,3,0.
		for(int i=0; true; )
		{
			for(int j=0; j<this.gageSprites.Length; j++)
			{
				if( !this.gageSprites[j].gameObject.activeSelf )		continue;
				
				Color blinkColor	= (j != i ? this.gageNormalColor : this.gageFeverColor);
				this.gageSprites[j].color	= blinkColor;
			}
			
			i++;
			i %= (this.feverCount + 1);
			yield return new WaitForSeconds(0.12f);
		}
	}
	
	/// <summary>
	/// Changes the plate frame color.
	/// </summary>
	/// <returns>The plate frame color.</returns>
	IEnumerator ChangePlateFrameColor()
	{
		bool rising = true;
		// Ping-pongs the frame colour between frameColorA and frameColorB, 0.3 s each way. For
		// example, elapsed 0.33 wraps to 0.03 and flips direction, giving a ratio of 1−0.1 = 0.9.
		for(float elapsed=0.0f, period = 0.3f, ratio = 0.0f; true; )
		{
			ratio = ( elapsed += Time.deltaTime ) / period;
			if(ratio >= 1.0f)
			{
				rising		= !rising;
				ratio		%= 1.0f;
				elapsed	%= period;
			}
			if(!rising)		ratio = 1.0f - ratio;
			frameMaterial.SetColor("_Color", Color.Lerp(this.frameColorA, this.frameColorB, ratio));
			yield return null;
		}
	}
	
	/// <summary>
	/// Starts the decrease fever count.
	/// </summary>
	/// <returns>The decrease fever count.</returns>
	IEnumerator StartDecreaseFeverCount()
	{
		// With a 5 s time limit, each step lasts 0.5 s and the gauge shows 10, 9, … 1 sprites
		// before fever ends with a fade.
		float decreaseStep	= this.feverTimeLimit / 10.0f;
		this.remainingTime		= 10;
		yield return null;

		do {
			// The pause flag is checked only between steps, so a wait already under way still
			// finishes.
			while(this.isPaused)
			{
				yield return null;
			}
			UpdateFeverGage(this.remainingTime);
			yield return new WaitForSeconds(decreaseStep);
		} while(--this.remainingTime > 0);
		// Ends fever through the faded path; its StopAllCoroutines also ends this coroutine.
		this.ApplyFeverMode(false, true);
	}


	/// <summary>
	/// 外部からのフィーバータイム減少開始命令
	/// </summary>
	public void StartDecreaseFeverCountFromTutorial()
	{
		StartCoroutine(StartDecreaseFeverCount());
	}

	/// <summary>
	/// ボーナスブロック清掃開始/終了
	/// </summary>
	public void DispCleanBonusBlock(bool show, float delay=0.0f)
	{
		if(show){
			cleanBonusEffect.gameObject.SetActive(true);
			cleanBonusEffect.Play(true);
		}
		else{
			// The delay parameter is not used by either branch.
			cleanBonusEffect.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// 再戦準備用フィーバーモードOFFメソッド
	/// </summary>
	public void ReadyRematch()
	{
		// No fade, so the BGM is not restarted.
		this.ApplyFeverMode(false, false);
	}


	/// <summary>
	/// ロールバックのデータを一時キャッシュ
	/// </summary>
	public void CacheRollbackInfo()
	{
		this.rollbackCache.CacheData(this.isFeverActive, this.feverCount, this.remainingTime, this.countLocked, this.lastBlockCrashed);
	}
	/// <summary>
	/// ロールバック
	/// </summary>
	public void Rollback()
	{
		// キャッシュデータ取得
		bool wasActive	= this.isFeverActive;
		// rollbackCache.Rollback uses First and clears the list, so at least one snapshot must be
		// cached; First throws on an empty list.
		var snapshot	= this.rollbackCache.Rollback();
		bool rolledBackActive	= snapshot.Active;

		// フィーバーモードロールバック
		if(!wasActive.Equals(rolledBackActive))
			this.ApplyFeverMode(rolledBackActive, true);

		// 各値ロールバック
		feverCount		= snapshot.Count;
		// Values are restored after any mode switch because ApplyFeverMode overwrites feverCount
		// (Reset sets 0, activation sets initialFeverCount).
		countLocked	= snapshot.CountLocked;
		lastBlockCrashed	= snapshot.LastBlockCrashed;
		remainingTime		= snapshot.RemainingTime;

		// Redraws the gauge at two sprites per point for the restored count.
		UpdateFeverGage(feverCount*2);
	}
	/// <summary>
	/// キャッシュデータのクリア
	/// </summary>
	public void ResetCacheData()
	{
		this.rollbackCache.ResetCacheData();
	}


	/// <summary>
	/// イベント登録
	/// </summary>
	private void AddEvent()
	{
		// Handlers are bound by method-name strings, so renaming a handler breaks its
		// registration.
		MainPanelScript.Instance.AddEventListener(GameStateEvent.ChangeGameStateEvent, gameObject, "OnChangeGameStateHandlerAtFeverControl");
		BlockManager.Instance.AddEventListener(BlockManager.ChangeProcessStateEvent, gameObject, "OnChangeBlockStateHandlerAtFeverControl");		// ブロック状態変更
		BlockManager.Instance.AddEventListener(BlockCrashEvent.CrashBlockEvent, gameObject, "OnCrashBlockHandlerAtFeverControl");				// 特定のブロック破壊
		BlockManager.Instance.AddEventListener(BlockManager.NotingCrashBlockEvent, gameObject, "OnNothingCrashEventAtFeverControl");				// チェイン数0
		BlockTouchControl.Instance.AddEventListener(BlockTouchEvent.TouchBlockEvent, gameObject, "OnTouchBlockHandlerAtFeverControl");			// ブロックタッチ
		BlockManager.Instance.TimeGage.AddEventListener(TimeGageUI.TimeOutEventName, gameObject, "OnTimeOutGageHandlerAtFeverControl");		// タイムアウト
	}

	/// <summary>
	/// フィーバーゲージ更新
	/// </summary>
	private void UpdateFeverGage(int count)
	{
		bool visible;

		// One colour for all visible sprites; during fever TurnOnoffGage then overrides individual
		// sprites.
		Color gageColor	= this.isFeverActive ? this.gageFeverColor : this.gageNormalColor;

		for(int i = 0; i < this.gageSprites.Length; i++)
		{
			// For example, count 5 shows sprites 0–4 and hides the rest.
			visible	= i < count;

			this.gageSprites[i].gameObject.SetActive(visible);

			if(!visible)		continue;

			this.gageSprites[i].color	= gageColor;
		}
	}

	/// <summary>
	/// フィーバーゲージの表示領域情報
	/// </summary>
	public List<Vector3[]> GetFeverGageDotlinePosInfo()
	{
		// Returns one pair of screen points, the gauge's top-left and bottom-right, from its
		// widget bounds around gageTransform scaled by 1/pixelSizeAdjustment.
		float scale		= 1.0f / LayoutManager.pixelSizeAdjustment;
		// gaugeOrigin（TM）の座標を画面上に投影したものをOrigin座標とする
		Vector3 origin	= UICamera.mainCamera.WorldToScreenPoint(this.gageTransform.position);
		// gaugeOriginを原点としたバウンドから左上と右下の座標を取る
		Bounds bounds	= WidgetBounds.CalculateRelativeWidgetBounds(this.gageTransform, false);
		List<Vector3[]> result	= new List<Vector3[]>();
		result.Add(new Vector3[] {
			origin + new Vector3(bounds.min.x, bounds.max.y) * scale,
			origin + new Vector3(bounds.max.x, bounds.min.y) * scale
		});

		return result;
	}

	/// <summary>
	/// フィーバーゲージ減少の一時停止操作対象メソッド
	/// </summary>
	private void PauseTime(bool pause)
	{
		this.isPaused	= pause;
	}

	/// <summary>
	/// ゲーム状態変更イベントハンドラ <br />
	/// ゲーム初期状態/ゲームスタート/ゲーム終了<br />
	/// </summary>
	/// <param name="e">e.</param>
	private void OnChangeGameStateHandlerAtFeverControl(GameStateEvent e)
	{
		GameStateEvent.GameState state	= e.State;
		switch(state)
		{
		case GameStateEvent.GameState.Stop2:
			// Leaves fever without a fade.
			this.ApplyFeverMode(false);
			break;
		case GameStateEvent.GameState.Ready:
			break;
		case GameStateEvent.GameState.Start:
			// SetInit must run before Reset so materials, the cache and the particle arrays exist;
			// Reset then runs again with the newly loaded settings.
			if(!isInitialized)		this.SetInit();
			PlayerSettings.GetInstance().ConfData.GetFeverModeData(ref feverThreshold, ref initialFeverCount, ref feverTimeLimit);	// フィーバーモード情報取得
			this.feverActivationCount		= 0;
			this.Reset();
			break;
		case GameStateEvent.GameState.Pause:
			PauseTime(true);
			break;
		case GameStateEvent.GameState.Resume:
			PauseTime(false);
			break;
		case GameStateEvent.GameState.Finish:
			// Dropping snapshots at Finish stops a later Rollback from restoring a finished game.
			this.ResetCacheData();
			break;
		}
	}

	/// <summary>
	/// ブロック状態変更イベントハンドラ <br />
	/// フィーバー保留状態の更新 <br />
	/// ロールバック情報（キャッシュ）への登録 <br />
	/// </summary>
	private void OnChangeBlockStateHandlerAtFeverControl(BlockStateEvent e)
	{
		BlockManager.ProcessState state	= e.ProcessState;
		switch(state)
		{
		case BlockManager.ProcessState.Standby:
			CacheRollbackInfo();
			break;
		case BlockManager.ProcessState.TurnConsumed:
			// Caches after the turn is consumed, so the two stored snapshots span the last Standby
			// and TurnConsumed states.
			this.isFeverPending	= this.isFeverActive;
			this.CacheRollbackInfo();		// ターン数消費後のためロールバック情報をキャッシュ、
			break;
		case BlockManager.ProcessState.Crashing:
			break;
		case BlockManager.ProcessState.Dropping:
			break;
		case BlockManager.ProcessState.CarryIn:
			this.isFeverPending	= this.isFeverActive;
			this.countLocked	= false;
			// Outside fever, a partly filled gauge is cleared at carry-in unless the last crash
			// event set lastBlockCrashed.
			if(!this.isFeverActive && this.feverCount > 0 && !this.lastBlockCrashed)	this.Reset();
			break;
		default:
			break;
		}
	}
	/// <summary>
	/// ブロック破壊イベントハンドラ <br />
	/// フィーバーゲージの増減 <br />
	/// </summary>
	private void OnCrashBlockHandlerAtFeverControl(BlockCrashEvent e)
	{
		bool previousCrashed	= this.lastBlockCrashed;
		if(!this.isFeverPending)
		{
			this.lastBlockCrashed	= true;
		}
		else
		{
			this.lastBlockCrashed	= false;
		}

		// The Jewel effect plays on every crash during fever.
		if(this.isFeverActive)			UITopPanel.Instance.ApplyJewelDispEffect (true, true);// Jewel減少エフェクト

		// Needs the previous crash flag, a chain kind and a chain count of 3 or more; during fever
		// no points are added.
		if(previousCrashed						&& e.Kind.Equals(BlockCrashEvent.BlockCrashKind.Chain) && e.ChainCount >= 3)			// 3連鎖以上
		{
			if(!this.isFeverActive)						IncreaseFeverCount();
		}
	}
	/// <summary>
	/// ブロック破壊数０イベントハンドラ
	/// フィーバーゲージの増減
	/// </summary>
	private void OnNothingCrashEventAtFeverControl(GameEvent e)
	{
		// A turn with no crash breaks the streak, so the next CarryIn clears a partial gauge.
		this.lastBlockCrashed	= false;
	}

	/// <summary>
	/// ブロックタッチイベントハンドラ
	/// </summary>
	private void OnTouchBlockHandlerAtFeverControl(BlockTouchEvent e)
	{
		// Right and Left map directly, Up maps to Vector3.down and Down to Vector3.up; any other
		// direction leaves zero velocity.
		Vector3 direction		= Vector3.zero;
		switch(e.Direction)
		{
		case BlockTouchControl.TouchDirection.Right:
			direction		= Vector3.right;
			break;
		case BlockTouchControl.TouchDirection.Left:
			direction		= Vector3.left;
			break;
		case BlockTouchControl.TouchDirection.Up:
			direction		= Vector3.down;
			break;
		case BlockTouchControl.TouchDirection.Down:
			direction		= Vector3.up;
			break;
		default:
			break;
		}

		for(int i=0; i<this.particleBuffer.Length; i++)
		{
			// Each particle gets a random speed from 1 to 4 along the touch direction; the other
			// particle data stays as read in SetInit.
			this.particleBuffer[i].velocity	= direction * Random.Range(1.0f, 4.0f);
		}
		blockParticles.SetParticles(this.particleBuffer, this.particleBuffer.Length);

		this.isFeverPending	= this.isFeverActive;
	}
	/// <summary>
	/// タイムアウトイベントハンドラ
	/// </summary>
	private void OnTimeOutGageHandlerAtFeverControl(GameEvent e)
	{
		this.isFeverPending	= false;
		// Only tutorials clear a partial gauge on timeout.
		if( MainPanelScript.Instance.IsTutorial ){
			if( !this.isFeverActive && this.feverCount > 0 )		this.Reset();
		}
	}

	private void OnCompleteFeverMsgHandler()
	{
		this.feverMessageTransform.GetComponent<GarronixElasticScale>().PlayButtonAni(-1.0f, -1.0f, -1.0f, -1, true); 		// 演出ロゴを徐々に小さくしながら
		// After a 1 s delay, the logo moves to the left over 0.4 s and is then hidden.
		LeanTween.moveLocal(this.feverMessageTransform.gameObject, Vector3.left * 1000.0f, 0.4f).setDelay(1.0f).setEase(LeanTweenType.easeInOutBack).setOnComplete(OnCompleteGetoutFeverMsgHandler);
	}

	private void OnCompleteGetoutFeverMsgHandler()
	{
		this.feverMessageTransform.gameObject.SetActive(false);				// 演出ロゴを画面外に飛ばして非表示に
	}


	/// <summary>
	/// ロールバック情報クラス
	/// </summary>
	private class RollbackCache
	{
		/// <summary>
		/// Holds at most two snapshots, oldest first.
		/// </summary>
		private List<FeverSnapshot>  snapshots;	// ロールバック情報配列

		public RollbackCache()
		{
			this.snapshots 		= new List<FeverSnapshot>();
		}
		/// <summary>
		/// ロールバックに必要な情報をキャッシュする
		/// </summary>
		public void CacheData(bool active, int count, int remainingTime, bool countLocked, bool lastBlockCrashed)
		{
			FeverSnapshot snapshot	= new FeverSnapshot( active,  count,  remainingTime,  countLocked,  lastBlockCrashed);
			this.snapshots.Add(snapshot);

			// Trims to the newest two: caching A, B, then C leaves [B, C], and Rollback returns B.
			if(this.snapshots.Count > 2)	this.snapshots.RemoveAt(0);
		}
		/// <summary>
		/// ロールバックに必要な情報を返す
		/// </summary>
		public FeverSnapshot Rollback()
		{
			// Returns the oldest snapshot and empties the list, so a second Rollback without new
			// caching finds no snapshot.
			FeverSnapshot snapshot	= this.snapshots.First();
			this.snapshots.Clear();
			return snapshot;
		}
		/// <summary>
		/// キャッシュデータの削除
		/// </summary>
		public void ResetCacheData()
		{
			this.snapshots.Clear();
		}

		// データクラス
		public struct FeverSnapshot
		{
			/// <summary>
			/// A value type, so the returned snapshot is a copy independent of the list.
			/// </summary>
			public bool					Active;
			public int				Count;
			public int				RemainingTime;
			public bool					CountLocked;
			public bool					LastBlockCrashed;

			public FeverSnapshot(bool active, int count, int remainingTime, bool countLocked, bool lastBlockCrashed)
			{
				this.Active				= active;
				this.Count				= count;
				this.RemainingTime				= remainingTime;
				this.CountLocked				= countLocked;
				this.LastBlockCrashed				= lastBlockCrashed;
			}
		}
	}
}
