/*
 * Shows stacked tutorial message boxes built from a prefab: GetInstance hands out the resident box
 * while it is hidden and clones a new one from the prefab while it is showing. ShowMessage sizes
 * the background to the trimmed text, places the box, sets its panel depth above the earlier
 * boxes, adds it to the shared static list and starts the fade-in, character blink and backdrop
 * coroutines. A confirm click, the auto-close timer or CloseAllMessageBox closes a box: it leaves
 * the list at once, tweens out, and when the tween ends the resident box is hidden while a clone
 * is destroyed. The static fields are shared by every box.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using GARRONIX;

/// <summary>
/// 튜토리얼용 단순화 메시지박스
/// </summary>
public class TutorialMessageBox : MonoBehaviour {

    /// <summary>
    /// The first box GetInstance creates; it survives scene loads and is hidden rather than
    /// destroyed when closed, so it can be reused.
    /// </summary>
    private static TutorialMessageBox _instance;

    /// <summary>
    /// 최초 Panel이 가지는 Depth order값
    /// </summary>
    private static int _instanceOrderInLayer;

    /// <summary>
    /// 메시지박스 리스트 - 다중 호출 가능
    /// </summary>
    private static List<TutorialMessageBox> _instances = new List<TutorialMessageBox>();

    /// <summary>
    /// 게임오브젝트 생성 좌표
    /// </summary>
    private static Vector3 _instanceStartPostion = new Vector3();

    /// <summary>
    /// Its _fontSize value is set to the text height plus padding in ShowMessage and serves as the
    /// box height in the position math.
    /// </summary>
    public UISprite BackgroundSprite;

    public UILabel MessageLabel;

    public UISprite BlindSprite;
    public UISprite CharacterSprite;

    public UIButton ConfirmButton;

    public Transform MessageRoot;
    public Transform ClickHandRoot;


    /// <summary>
    /// Only the resident box sets this in ShowMessage; OnCompleteCloseMoveHandler clears it, and
    /// GetInstance reads it through IsShown to decide whether to clone.
    /// </summary>
    protected bool IsOpen = false;


    private bool _showCharacAni;

    private bool _showBGBlind;

    /// <summary>
    /// Set once a close starts, so later close requests are ignored unless forced; ShowMessage
    /// clears it.
    /// </summary>
    private bool _deadlockMsgBox;

    /// <summary>
    /// 메시지박스 배경 최소 넓이
    /// </summary>
    private int MSGBG_MIN_WIDTH;

    /// <summary>
    /// 메시지 라벨 최대 넓이
    /// </summary>
    private int LABEL_MAX_WIDTH;

    /// <summary>
    /// UI 레이어 마스크
    /// </summary>
    private int UILayer;

    /// <summary>
    /// 메시지박스 위치 유형 (0 : 중앙, -1 : 하단)
    /// </summary>
    private int _msgPosType;

    private float m_fPixelSizeAdjustment;

    /// <summary>
    /// The prefab's own MessageRoot position, used as the centered spot when the position type is
    /// 0.
    /// </summary>
    private Vector3 m_imgStartPos;

    private Vector3 _showPos;
    /// <summary>
    /// Point below the bottom screen edge that a bottom box slides to while closing.
    /// </summary>
    private Vector3 _hidePos;

    private Vector3 _middleMsgScl;
    /// <summary>
    /// Start point of the slide-out tween, chosen in ShowMessage from the position type.
    /// </summary>
    private Vector3 _middleMsgPos;

    /// <summary>
    /// Only the first handler and first parameter from ShowMessage's arrays are kept; they run
    /// after a confirm click.
    /// </summary>
    private Action<object> _onClickEvtHandler;
    private object _onClickEvtParam;

    #region - Main Function -

    /// <summary>
    /// Boxes in the order they were opened; the last entry is the topmost one.
    /// </summary>
    public static List<TutorialMessageBox> ActiveBoxList { get { return _instances; } }

    public bool IsShown { get { return IsOpen; } }

    void Awake() {
        m_fPixelSizeAdjustment = UIRoot.GetPixelSizeAdjustment(gameObject);

        LayoutManager.AdjustResizeUISprite(BlindSprite);

        m_imgStartPos = MessageRoot.localPosition;
        MessageLabel._hasKeyWordParsing = true;

        SetInit();
    }

    /// <summary>
    /// Widths follow the UI screen width, e.g. 720 gives a background of at least 504 and a label
    /// of at most 597.
    /// </summary>
    private void SetInit() {
        int bgOrientaionSize = LayoutManager.UiScreenWidth;
        MSGBG_MIN_WIDTH = (int)(bgOrientaionSize * 0.7f);
		LABEL_MAX_WIDTH = (int)(bgOrientaionSize * 0.83f);

        UILayer = 1 << LayerMask.NameToLayer("NGUILayer");

        if (LocalizeModule.GetInstance().IsChineseSystem) {
            MessageLabel.trueTypeFont = LocalizeModule.GetInstance().DefaultFont;
        }
    }

    /// <summary>
    /// A clone gets a null-or-box result: any exception while loading or placing the prefab is
    /// swallowed, so callers can receive null.
    /// </summary>
    public static TutorialMessageBox GetInstance() {
        if (_instance == null || _instance.IsShown) {
            TutorialMessageBox rlt = null;
            try {
                GameObject obj = Instantiate(Resources.Load("Prefabs/TutorialMessageBox"), Vector3.one, Quaternion.identity) as GameObject;

                obj.transform.parent = UICamera.currentCamera.transform;
                obj.transform.localScale = Vector3.one;
                // Parented under the current UI camera and pushed 2000 units back along z.
                _instanceStartPostion = Vector3.zero + Vector3.back * 2000;
                obj.transform.localPosition = _instanceStartPostion;

                obj.name = "MessageBoxSingletonObj";

                obj.layer = LayerMask.NameToLayer("NGUILayer");

                rlt = obj.GetComponent<TutorialMessageBox>();

                // Only the first box becomes resident; its panel depth becomes the base for every
                // later box and the list is reset.
                if (_instance == null) {
                    _instance = rlt;

                    DontDestroyOnLoad(_instance.gameObject);
                    _instanceOrderInLayer = _instance.gameObject.GetComponent<UIPanel>().depth;
                    _instances = new List<TutorialMessageBox>();
                }
            } catch (Exception) { }
            return rlt;
        } else {
            return _instance;
        }
    }
    #endregion    

    #region -SHOW / CLOSE Function -

    public TutorialMessageBox ShowMessage(string STR_MSG, string[] arrEtcBtnText = null, Action<object>[] arrOnClickEvtHandler = null, object[] arrEvtParam = null, int msgPosType = -1, bool closeOnClick = false, Vector3 clickHandPos = new Vector3(), float autoCloseSec = 0, bool flg = false, Exception e = null, bool showBGBlind = true) {
        if (_instance == this) IsOpen = true;
        _showCharacAni = closeOnClick;
        _msgPosType = msgPosType;

        // An empty list gives 0, so the first box keeps the base depth.
        int index = _instances.Count > 0 ? _instances[_instances.Count - 1].GetComponent<UIPanel>().depth - _instanceOrderInLayer + 1 : 0;
        _instances.Add(this);
        gameObject.SetActive(true);

        // The panel depth is the base depth plus one more than the box on top, so a box opened
        // later draws above earlier ones. Example: base 10 with two boxes open gives 10 and 11.
        transform.GetComponent<UIPanel>().depth = _instanceOrderInLayer + index;

        MessageLabel.gameObject.SetActive(true);
        // 텍스트를 넣어 총 넓이를 구한 다음 배경 이미지의 스케일을 조정해준다
        MessageLabel.overflowMethod = UILabel.Overflow.ResizeFreely;
        // The label first grows freely to hold the whole text on one line; if that is wider than
        // LABEL_MAX_WIDTH, it is pinned at that width and wraps, growing in height instead.
        MessageLabel.text = STR_MSG.Trim();
        if (MessageLabel.width > LABEL_MAX_WIDTH) {
            MessageLabel.overflowMethod = UILabel.Overflow.ResizeHeight;
            MessageLabel.width = LABEL_MAX_WIDTH;
        }
        Vector3 msgAreaWidget = WidgetBounds.CalculateRelativeWidgetBounds(MessageLabel.transform).size;
        // The text height comes from the label's widget bounds and falls back to the font size
        // when the bounds are zero high.
        int msgLength = (int)msgAreaWidget.y != 0 ? (int)msgAreaWidget.y : MessageLabel._fontSize;

        MessageLabel.transform.localPosition = Vector3.right * (-MessageLabel.width * 0.5f);
        // Example: text 100 high gives a background 180 high; the width is the label width plus
        // 120, but never below MSGBG_MIN_WIDTH.
        BackgroundSprite._fontSize = msgLength + 80;
        BackgroundSprite.width = Mathf.Max(MSGBG_MIN_WIDTH, (int)(MessageLabel.width + 120));

        CharacterSprite.gameObject.SetActive(true);
        // The character sits 68 units above the box's top edge, e.g. y = 158 for a box 180 high.
        CharacterSprite.transform.localPosition = new Vector3(0, BackgroundSprite._fontSize * 0.5f + 68, 0);

        // Stops the blink, hand and click coroutines left over from an earlier show of this same
        // box.
        StopAllCoroutines();
        StartCoroutine(CharacAni());

        // Type 1 is treated as bottom; any value other than 0 or -1 leaves the previous position
        // in place.
        if (msgPosType == 1) {
            msgPosType = -1;
        }

        switch (msgPosType) {
            case 0: _middleMsgPos = m_imgStartPos; break;
            // Example: screen height 1280 and box height 180 give y = -(640 - 92) = -548, leaving
            // the box bottom 2 units above the screen edge, then shifted by clickHandPos.
            case -1: _middleMsgPos = (Vector3.down * (LayoutManager.UiScreenHeight * 0.5f - (BackgroundSprite._fontSize * 0.5f + 2f)) + clickHandPos); break;
        }

        BackgroundSprite.alpha = 0;
        MessageRoot.localPosition = _middleMsgPos;

        bool exceptCancel = (arrEtcBtnText != null && arrEtcBtnText.Length > 0);
        ConfirmButton.gameObject.SetActive(false);
        ClickHandRoot.gameObject.SetActive(false);

        _onClickEvtHandler = (arrOnClickEvtHandler != null && arrOnClickEvtHandler.Length > 0) ? arrOnClickEvtHandler[0] : null;
        _onClickEvtParam = (arrEvtParam != null && arrEvtParam.Length > 0) ? arrEvtParam[0] : null;

        if (exceptCancel) {
            // The hand indicator goes near the lower-right corner of the box and appears after 1.5
            // seconds.
            ClickHandRoot.localPosition = Vector3.down * (BackgroundSprite._fontSize * 0.5f - 50) + Vector3.right * (BackgroundSprite.width * 0.5f - 15);
            StartCoroutine("ShowClickHandIndicate", 1.5f);
        }

        _deadlockMsgBox = false;

        // Clears a timer from an earlier show; a new one is set only when no button texts were
        // passed.
        CancelInvoke("AutoClose");
        if (autoCloseSec > 0 && arrEtcBtnText == null) {
            Invoke("AutoClose", autoCloseSec);
        }

        MessageRoot.localScale = Vector3.one;

        if (gameObject.GetComponent<iTween>()) {
            LeanTween.cancel(gameObject);
        }
        _showPos = MessageRoot.localPosition;
        _middleMsgScl = MessageRoot.localScale;
        // Below the screen by half the box height, the character height and 30 more units.
        _hidePos = Vector3.down * (LayoutManager.UiScreenHeight * 0.5f + BackgroundSprite._fontSize * 0.5f + CharacterSprite._fontSize + 30);
        LeanTween.value(gameObject, 0, 1, 1f).setEase(LeanTweenType.easeOutQuad).setOnUpdate(OnUpdateShowMsgHandler);

        // After half a second, the first left mouse press anywhere counts as a confirm click.
        if (closeOnClick) {
            StopCoroutine("ChkCloseClickMessageBox");
            StartCoroutine("ChkCloseClickMessageBox", 0.5f);
        } 

        if (flg) {
            UnityEngine.Debug.Log("ShowMessage :" + STR_MSG);
        }
        // In the editor, the passed exception is rethrown after the box is already listed and
        // showing.
        if (Application.isEditor && e != null) {
            throw e;
        }

        _showBGBlind = showBGBlind;
        SetBlindBGAlpha(true);
        return this;
    }

	
	/// <summary>
	/// Centered boxes shrink while others slide down; both fade out over 0.85 seconds. The box
	/// leaves the list at once, before the tween ends.
	/// </summary>
	public void CloseMessageBox(bool force = false) {
        if (_deadlockMsgBox && !force) return;
        _deadlockMsgBox = true;

        Action<float> finAction;

        if (_msgPosType == 0) {
            finAction = OnUpdateHideMiddleMsgHandler;
        } else {
            finAction = OnUpdateHideMsgHandler;
        }

        LeanTween.value(gameObject, 0, 1, 0.85f).setEase(LeanTweenType.easeInOutBack).setOnUpdate(finAction).setOnComplete(OnCompleteCloseMoveHandler);

        _instances.RemoveAt(_instances.IndexOf(this));
        // Stopping the coroutines ends the blink and click watcher; the backdrop then runs only
        // its fade-out.
        StopAllCoroutines();
        SetBlindBGAlpha(false);
    }

    #endregion

    void AutoClose() {
        if (!_deadlockMsgBox) CloseMessageBox();
    }

    /// <summary>
    /// Polls once per frame; after the confirm path it asks the Android side for a short vibration.
    /// </summary>
    private IEnumerator ChkCloseClickMessageBox(float wait = 0) {
        yield return new WaitForSeconds(wait);
        while (true) {
            if (Input.GetMouseButtonDown(0)) {
                OnClickBtnHandler(ConfirmButton);
                AndroidManagerScript.GetInstance().CallAndroidMessage("VibrateExec_small", string.Empty);
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Alternates two frames: the first stays 0.7 to 1.8 seconds, the second 0.2 seconds, until
    /// stopped.
    /// </summary>
    IEnumerator CharacAni() {
        bool showFrame = true;

        float wait = 0;

        while (true) {
            wait = showFrame ? UnityEngine.Random.Range(0.2F, 1.3F) + 0.5F : 0.2F;
            CharacterSprite.spriteName = showFrame ? "TutorialCharac" : "TutorialCharac1";
            yield return new WaitForSeconds(wait);

            showFrame = !showFrame;
        }
    }

    IEnumerator ShowClickHandIndicate(float wait) {
        yield return new WaitForSeconds(wait);
        ClickHandRoot.gameObject.SetActive(true);
    }

    public void InvisibleCharac() {
        CharacterSprite.gameObject.SetActive(false);
    }

    private void MakeEventDelegate(UIButton button) {
        EventDelegate.Parameter param = new EventDelegate.Parameter();
        param.obj = button;
        param.expectedType = button.GetType();
        EventDelegate rlt = new EventDelegate(this, "OnClickBtnHandler");
        rlt.parameters[0] = param;
        EventDelegate.Add(button.onClick, rlt);
    }

    /// <summary>
    /// With one listed box its IsShown decides; with two or more the answer is always true.
    /// </summary>
    public static bool IsLaunchMessagebox() {
        if (_instance == null) {
            return false;
        }

        switch (_instances.Count) {
            case 0: return false;
            case 1: return _instances[0].IsShown;
            default: return true;
        }
    }

    public static void CloseAllMessageBox() {
        if (_instance == null) {
            return;
        }

        // CloseMessageBox removes each box from the list, so this loop moves backward.
        for (int i = _instances.Count - 1; i >= 0; i--) {
            _instances[i].CloseMessageBox();
        }
    }

    #region - Blind BG Alpha Func -

    private void SetBlindBGAlpha(bool blurEffect) {
        StopCoroutine("ExecSetBlindBGAlpha");
        StartCoroutine("ExecSetBlindBGAlpha", blurEffect);
    }

    /// <summary>
    /// With blurEffect the backdrop eases from 0 to 0.6 over 0.4 seconds and holds 2 seconds; both
    /// paths then ease from 0.6 down to 0 over 1 second.
    /// </summary>
    IEnumerator ExecSetBlindBGAlpha(bool blurEffect) {
        float asoc = 0.6f; // alphaStartOpaqueCoef       
        float t = 0;
        float dt = 0.4f;
        float ba = 0; // blindAlpha

        if (blurEffect) {
            BlindSprite.alpha = 0;
            while (true) {
                ba = GARRONIX.Easing.easeOutSine(0, asoc, (t += Time.deltaTime) / dt);

                BlindSprite.alpha = ba;

                if (t >= dt) {
                    yield return new WaitForSeconds(2f);
                    break;
                }

                yield return null;
            }
        }

        t = 0;
        dt = 1f;
        ba = 0;

        while (true) {
            ba = GARRONIX.Easing.easeOutSine(asoc, 0, (t += Time.deltaTime) / dt);
            BlindSprite.alpha = ba;

            if (t >= dt) {
                break;
            }

            yield return null;
        }
    }

    #endregion

    #region -bUIButton OnClick-

    /// <summary>
    /// The box closes before the handler runs; a button other than ConfirmButton closes it with no
    /// handler and no sound.
    /// </summary>
    public void OnClickBtnHandler(UIButton button_) {
        CloseMessageBox();
        if (button_ == ConfirmButton) {
            if ((object)_onClickEvtHandler != null) {
                if (_onClickEvtParam == null) {
                    _onClickEvtHandler.Invoke(null);
                } else {
                    _onClickEvtHandler.Invoke(_onClickEvtParam);
                }
            }
        } 
        else {
            return;
        }
        
        SoundCenter.GetInstance().PlaySound("Sounds/Common/NormalClickSnd", false, 1f, 0f, 1f, null);
    }

    #endregion -bUIButton OnClick-

    /// <summary>
    /// Runs when the close tween ends: the resident box is kept hidden for reuse and clones are
    /// destroyed.
    /// </summary>
    private void OnCompleteCloseMoveHandler() {
        if (this == _instance) {
            IsOpen = false;
            gameObject.SetActive(false);
        } else {
            Destroy(gameObject);
        }
    }

    #region - LeanTween UpdateListeners -

    private void OnUpdateShowMsgHandler(float t) {
        BackgroundSprite.alpha = t;
    }

    private void OnUpdateHideMsgHandler(float t) {
        MessageRoot.localPosition = GARRONIX.Easing.NormalLerp(_middleMsgPos, _hidePos, t);
        BackgroundSprite.alpha = 1 - t;
        // Past the halfway point of the tween the text and button are hidden, leaving only the
        // fading background.
        if (MessageLabel.gameObject.activeSelf && t > 0.5f) {
            MessageLabel.gameObject.SetActive(false);
            ConfirmButton.gameObject.SetActive(false);
        }
    }

    private void OnUpdateHideMiddleMsgHandler(float t) {
        MessageRoot.localScale = Vector3.one * (1 - t);
        BackgroundSprite.alpha = 1 - t;
        if (MessageLabel.gameObject.activeSelf && t > 0.5f) {
            MessageLabel.gameObject.SetActive(false);
            ConfirmButton.gameObject.SetActive(false);
        }
    }
    #endregion
}
