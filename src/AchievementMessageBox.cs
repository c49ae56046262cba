/*
 * Shows pop-up messages that stack on top of each other above the UI camera. GetInstance hands
 * back the shared box when it is idle; otherwise it instantiates a new copy of the prefab.
 * GetInstance must run before ShowMessage, because the static layer list is only created when the
 * first copy is made. ShowMessage sets the panel depth, sizes the box to its text and slides or
 * fades it in. A confirm click, a tap on the background, the auto-close timer or
 * CloseAllMessageBox tweens the box out. When that tween ends, the shared box is hidden for reuse
 * and any extra copy is destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AchievementMessageBox : MonoBehaviour {
	static protected AchievementMessageBox _instance;
	/// <summary>
	/// Panel depth of the first instance, read in GetInstance; every open box's depth is this base
	/// plus its layer offset.
	/// </summary>
	static protected int _basePanelDepth;
	// 描画深度順
	static List<AchievementMessageBox> _layerList;
	static Vector3 _distanceFromCamera;

	/// <summary>
	/// メッセージボックスの背景
	/// </summary>
	public UISprite background;
	/// <summary>
	/// メッセージボックスのラベル
	/// </summary>
	public UILabel messageLabel;
	/// <summary>
	/// ボタン
	/// </summary>
	public UIButton confirmButton;

	/// <summary>
	/// メッセージボックス表示オブジェクト
	/// </summary>
	public Transform boxTransform;

	// ========== プロパティ ==========
	/// <summary>
	/// メッセージボックスオープンフラグ
	/// </summary>
	/// <value><c>true</c> if is message box open; otherwise, <c>false</c>.</value>
	protected bool isShowing = false;
	/// <summary>
	/// Only the shared instance ever sets this to true; copies keep false.
	/// </summary>
	public bool IsShowing{ get{ return isShowing; } }
	// ==================

	float _distanceToScreen;

	/// <summary>
	/// Makes a repeated CloseMessageBox call (button, timer, tap) a no-op until ShowMessage resets
	/// it.
	/// </summary>
	private bool _m_isClose;
	/// <summary>
	/// Added to the label size, e.g. a 300x60 label gives a background 180 high and max(limit, 420)
	/// wide.
	/// </summary>
	const int PADDING_SIZE = 120;		
	private bool _m_isAutoCloseMessageBox;

	/// <summary>
	/// 70% of the UI screen width, e.g. 1000 gives a minimum background width of 700.
	/// </summary>
	private int _defaultMessageLimitLength;

	/// <summary>
	/// Bitmask for the tap raycast in ChkCloseClickMessageBox.
	/// </summary>
	private int _classicEnableLayerMask;

	/// <summary>
	/// Prefab position of the box, captured before any ShowMessage moves it; used as the resting
	/// spot for ShowStyle 0.
	/// </summary>
	private Vector3 ltBasePos;
	private Vector3 diffPosition;
	private Vector3 postion;
	/// <summary>
	/// Off-screen point the box slides in from and back out to.
	/// </summary>
	private Vector3 _distanceToHidePos;
	private Vector3 _defScale;
	/// <summary>
	/// ShowStyle of the current message; CloseMessageBox uses it to pick the hide animation.
	/// </summary>
	private int _messageType = 0;

	private System.Action<object> _callbackAction;
	private object _callbackObject;

	void Awake(){
		_distanceToScreen = UIRoot.GetPixelSizeAdjustment(gameObject);

		ltBasePos = boxTransform.localPosition;
		messageLabel.supportEncoding = true;

		SetInit();
	}

	/// <summary>
	/// 初期化
	/// </summary>
	void SetInit() {
		_defaultMessageLimitLength = (int)(LayoutManager.UiScreenWidth * 0.7f);
		_classicEnableLayerMask = 1 << LayerMask.NameToLayer("NGUILayer");
	}
	
	public static AchievementMessageBox GetInstance() {
		AchievementMessageBox mb = null;
		// A new copy is made when no shared box exists yet or the shared one is busy; only the
		// first copy becomes shared and survives scene loads.
		if (_instance == null || _instance.IsShowing) {
			// 共有されていないオブジェクトの場合直接生成
			try{
				GameObject boxobj = Instantiate(Resources.Load("Prefabs/AchievementMessageBox"), Vector3.one, Quaternion.identity) as GameObject;
				boxobj.transform.parent = UICamera.mainCamera.transform;
				boxobj.transform.localScale = Vector3.one;
				// Local offset (0,0,-2000) from the UI camera.
				_distanceFromCamera = Vector3.zero + Vector3.back * 2000f;
				boxobj.transform.localPosition = _distanceFromCamera;
				boxobj.name = "MessageBoxSingletonObj";
				boxobj.layer = LayerMask.NameToLayer("NGUILayer");

				mb = boxobj.GetComponent<AchievementMessageBox>();
				if (_instance == null) {
					_instance = mb;
					DontDestroyOnLoad(_instance.gameObject);
					_basePanelDepth = _instance.gameObject.GetComponent<UIPanel>().depth;
					_layerList = new List<AchievementMessageBox>();
				}
			}catch(System.Exception){
			}
		} else {
			mb = _instance;
		}

		// Null if an exception was thrown before the component was fetched, since the catch
		// discards it.
		return mb;
	}

	/// <summary>
	/// Only the presence of btnArray and the first element of callbackArray and parArray are used;
	/// an unknown ShowStyle keeps the previous position. Returns this for chaining.
	/// </summary>
	public AchievementMessageBox ShowMessage(string sMessage, string[] btnArray=null, System.Action<object>[] callbackArray=null, object[] parArray=null, int ShowStyle = -1, bool OverLayFlg = false, float CloseTime = 0f, bool ListAdd = false, System.Exception ex = null, bool photoEnable = true){
		if (_instance == this) {
			isShowing = true;
		}
		this._m_isAutoCloseMessageBox = OverLayFlg;
		_messageType = ShowStyle;
		// Each box added later draws one panel depth above the box on top.
		int layerIndex = _layerList.Count > 0 ? _layerList[_layerList.Count - 1].GetComponent<UIPanel>().depth - _basePanelDepth + 1 : 0;
		_layerList.Add(this);
		this.gameObject.SetActive(true);

		// パネルの描画深度を下げる
		gameObject.transform.GetComponent<UIPanel>().depth = _basePanelDepth + layerIndex;
		
		messageLabel.gameObject.SetActive(true);
		// The text is assigned first so the label's height and width used for the background
		// reflect the new message.
		messageLabel.text = sMessage.Trim();
		background.height = (int)(messageLabel.height + PADDING_SIZE);
		background.width = Mathf.Max(_defaultMessageLimitLength, (int)(messageLabel.width + PADDING_SIZE));

		// ==========
		// 表示座標の初期化
		switch (ShowStyle) {
		case 0 :
			postion = ltBasePos;
			break;
		case 1 :
			// Half the screen height in UI units minus half the box and 2 units puts the top edge
			// just under the screen top, e.g. 568 - (90 + 2) = 476 for a 180-high box.
			postion = Vector3.up * (Screen.height * LayoutManager.pixelSizeAdjustment * 0.5f - (background.height * 0.5f + 2f));
			break;
		case -1 :
			
			postion = Vector3.down * (Screen.height * LayoutManager.pixelSizeAdjustment * 0.5f - (background.height * 0.5f + 2f));
			break;
		}
		background.alpha = 0f;
		// ==========

		// ボタン表示/非表示設定
		confirmButton.gameObject.SetActive(btnArray != null && btnArray.Length > 0);
		_callbackAction = callbackArray == null ? null : callbackArray[0];
		_callbackObject = parArray == null ? null : parArray[0];

		// Ok系ボタン位置調整
		confirmButton.transform.localPosition = Vector3.down * (messageLabel.height * 0.5f + 10f) + Vector3.right * messageLabel.width * 0.5f;

		_m_isClose = false;

		// A pending timer from an earlier use of a reused box must not close this message;
		// auto-close only applies when there are no buttons.
		CancelInvoke("AutoClose");
		if (CloseTime > 0f && btnArray == null) {
			Invoke("AutoClose", CloseTime);
		}
		
		// ========== 以後、アニメーション処理 ==========
		boxTransform.localScale = Vector3.one;
		if (gameObject.GetComponent<iTween>()) {
			LeanTween.cancel(gameObject);
		}
		_defScale = boxTransform.localScale;
		// ShowStyle 1 hides above, -1 below and 0 at the resting spot (fade only), e.g. height 180
		// with style -1 gives 200 units below.
		_distanceToHidePos = postion + Vector3.up * ShowStyle * (background.height + 20);
		diffPosition = _distanceToHidePos;
		boxTransform.localPosition = diffPosition;
		float time = 0.8f;
		LeanTween.value(gameObject, 0f, 1f, time).setEase(LeanTweenType.easeOutBack).setOnUpdate(OnUpdateShowMsgHandler);

		// After 0.5 s, a tap on the background acts like the confirm button.
		if (OverLayFlg) {
			StopCoroutine("ChkCloseClickMessageBox");
			StartCoroutine("ChkCloseClickMessageBox", 0.5f);
		}

		// In the editor, a supplied exception is rethrown after the box is already shown.
		if (Application.isEditor && ex != null) {
			throw ex;
		}

		_m_photoEnable = photoEnable;
		return this;
	}

	void AutoClose() {
		if (_m_isClose == false){
			CloseMessageBox();
		}
	}

	private bool _m_photoEnable;

	/// <summary>
	/// Polls once per frame until the background is hit; CloseMessageBox ends it through
	/// StopAllCoroutines.
	/// </summary>
	IEnumerator ChkCloseClickMessageBox(float countTime = 0f)
	{
		yield return new WaitForSeconds(countTime);

		while (true) {
			if (Input.GetMouseButtonDown (0)) {
				RaycastHit hit;
				Ray ray = UICamera.mainCamera.ScreenPointToRay (Input.mousePosition);

				if (Physics.Raycast (ray, out hit, Mathf.Infinity, _classicEnableLayerMask)) {
					if (hit.collider.transform == background.transform) {
						OnClickBtnHandler (confirmButton);
						yield break;
					}
				}
			}
			yield return null;
		}
	}

	// ==================================================
	/// <summary>
	/// ボタンのコールバックを生成する
	/// </summary>
	/// <param name="btn">ボタンオブジェクト</param>
	void MakeEventDelegate(UIButton btn) {
		// Binds OnClickBtnHandler by name and passes the button as its argument, so the confirm
		// check in the handler works.
		EventDelegate oe = new EventDelegate(this, "OnClickBtnHandler");
		EventDelegate.Parameter param = new EventDelegate.Parameter();
		param.obj = btn;
		param.expectedType = btn.GetType();
		oe.parameters [0] = param;

		EventDelegate.Add(btn.onClick, oe);
	}

	/// <summary>
	/// インスタンスの状態を返す
	/// </summary>
	/// <returns><c>true</c>, メッセージボックスが表示中, <c>false</c> otherwise.</returns>
	public static bool IsLaunchMessagebox() {
		if (_instance == null) {
			return false;
		}
		switch (_layerList.Count) {
		case 0:
			return false;
		case 1:
			return _layerList[0].IsShowing;
		default :
			return true;
		}
	}

	// ==================================================

	/// <summary>
	/// 表示メッセージボックスを全部閉じる
	/// </summary>
	public static void CloseAllMessageBox(){
		if (_instance == null) {
			return;
		}

		// ループ中に_layerListが変更されるため、生成順を反転
		for (int i=_layerList.Count - 1; i>=0; i--) {
			_layerList[i].CloseMessageBox();
		}
	}

	/// <summary>
	/// ボタン押下コールバック
	/// </summary>
	/// <param name="btn">ボタンオブジェクト</param>
	public void OnClickBtnHandler(UIButton btn) {
		// Closing happens first; the callback and the click sound only follow for confirmButton.
		this.CloseMessageBox();
		if (btn == confirmButton){
			if (_callbackAction != null){
				if (_callbackObject == null) {
					_callbackAction(null);
				} else {
					_callbackAction(_callbackObject);
				}
			}
		}else {
			return;
		}
		SoundCenter.GetInstance().PlaySound("Sounds/Common/NormalClickSnd");
	}

	/// <summary>
	/// メッセージボックスを閉じて破棄する
	/// </summary>
	public void CloseMessageBox(bool bForceClose=false) {
		if (_m_isClose && !bForceClose) {
			return;
		}
		_m_isClose = true;

		System.Action<float> OnUpdateHandler;
		// Style 0 only fades; the other styles slide to the hidden position while fading.
		if (_messageType == 0) {
			OnUpdateHandler = OnUpdateHideMiddleMsgHandler;
		} else {
			OnUpdateHandler = OnUpdateHideMsgHandler;
		}
		LeanTween.value(gameObject, 0f, 1f, 0.85f).setEase(LeanTweenType.easeInOutBack).setOnUpdate(OnUpdateHandler).setOnComplete(_OnCompleteCloseMoveHandler);
		// Removal happens now rather than when the tween ends, so new boxes and IsLaunchMessagebox
		// ignore a box that is closing.
		_layerList.RemoveAt(_layerList.IndexOf(this));
		StopAllCoroutines();
	}

	/// <summary>
	/// Runs after the 0.85 s hide tween.
	/// </summary>
	void _OnCompleteCloseMoveHandler(){
		if (this == _instance) {
			isShowing = false;
			gameObject.SetActive(false);
		} else {
			Destroy(gameObject);
		}
	}

	void OnUpdateShowMsgHandler(float value) {
		background.alpha = value;
		boxTransform.localPosition = GARRONIX.Easing.NormalLerp(diffPosition, postion, value);
	}
	void OnUpdateHideMsgHandler(float value) {
		boxTransform.localPosition = GARRONIX.Easing.NormalLerp(postion, _distanceToHidePos, value);
		background.alpha = 1f - value;
		// The label and button are hidden once the tween passes its halfway point.
		if (messageLabel.gameObject.activeSelf && value > 0.5f){
			messageLabel.gameObject.SetActive(false);
			confirmButton.gameObject.SetActive(false);
		}
	}

	void OnUpdateHideMiddleMsgHandler(float value) {
		background.alpha = 1f - value;

		if (messageLabel.gameObject.activeSelf && value > 0.5f){
			messageLabel.gameObject.SetActive(false);
			confirmButton.gameObject.SetActive(false);
		}
	}
}
