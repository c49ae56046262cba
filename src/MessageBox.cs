/*
 * Shows modal NGUI message panels with up to two labelled buttons and an optional close button,
 * stacking further boxes in front when one is already open. GetInstance reuses one persistent
 * panel while it is hidden and otherwise instantiates a fresh copy from the prefab. ShowMessage
 * then sizes the frame to the text, places the box above earlier ones through the shared static
 * stack list, stores the button handlers and plays a slide-in tween. Closing goes through the
 * popup list callback or CloseMessageBox, which slides the content out and removes the box from
 * the stack; when the tween ends, the persistent panel is hidden and a copy is destroyed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GARRONIX;

public class MessageBox : MonoBehaviour
{
    /// <summary>
    /// 싱글톤
    /// </summary>
    static MessageBox singleton = null;
    /// <summary>
    /// UIPanel depth of the first, persistent panel, recorded once in GetInstance; each stacked box
    /// adds its stack index to this base.
    /// </summary>
    static int SingletonPanelStartDepth = 0;

    #region Public 변수들
    /// <summary>
    /// 메세지를 출력할 임시 레이블
    /// </summary>
    public UILabel MessageLabel;

    /// <summary>
    /// 백그라운드 이미지
    /// </summary>
    public UISprite BackgroundSprite;

    /// <summary>
    /// 메세지목록 이미지
    /// </summary>
    public UISprite FrameSprite;

    /// <summary>
    /// 왼쪽 버튼 이미지
    /// </summary>
    public UIButton ConfirmButton;

    /// <summary>
    /// 오른쪽 버튼 이미지
    /// </summary>
    public UIButton CancelButton;

    /// <summary>
    /// 종료 버튼
    /// </summary>
    public UIButton CheckButton;

    /// <summary>
    /// 엘리스틱 컴퍼넌트
    /// </summary>
    public GarronixElasticScale ElasticScale;
    #endregion

    #region 싱글톤 제어 관련
    /// <summary>
    /// Boxes currently open, in opening order, with the last entry topmost. The list is created
    /// only when GetInstance makes the persistent panel, so ShowMessage needs GetInstance to have
    /// run first.
    /// </summary>
    static List<MessageBox> MsgBoxStackList = null;
    /// <summary>
    /// Local position pushed 2000 units back along z; every box starts here before its depth offset
    /// is applied.
    /// </summary>
    static Vector3 PosionOffscreen = Vector3.zero;
    #endregion

    /// <summary>
    /// 오브젝트가 아직 파괴되지 않은 경우
    /// </summary>
    protected bool IsActive = false;
    /// <summary>
    /// ShowMessage sets this only on the persistent panel, and the end of its close tween clears
    /// it, so GetInstance creates a copy while the persistent panel is on screen.
    /// </summary>
    public bool IsShown { get { return IsActive; } }

    #region 개체를 출력할 영역 마진(카메라 뷰포트 내부에 대한 비율)
    /// <summary>
    /// Derived from the UI screen in Awake: _MarginX is the minimum frame height, _UseY the minimum
    /// frame width and _MarginY the maximum label height.
    /// </summary>
    int _MarginX;
    int _MarginY;
    int _UseY;
    #endregion

    float _PixelSizeAdjustment;

    /// <summary>
    /// When false, a hardware back key press cannot close this box.
    /// </summary>
    private bool _isAutoUnregister = false;
    /// <summary>
    /// Set by CloseMessageBox and cleared by ShowMessage, so AutoClose does nothing once the box is
    /// already closing.
    /// </summary>
    private bool _isClosed = false;

    #region 메세지박스 facility object
    /// <summary>
    /// __showPos is the content root's resting position from the prefab, __oriHide is where the
    /// slide-in starts and __perveShow is where the slide-out ends.
    /// </summary>
    Vector3 __showPos;
    Vector3 __oriHide;
    Vector3 __perveShow;
    Vector3 __perveHide;
    #endregion

    /// <summary>
    /// Child holding the frame, label and buttons; the show and hide tweens move this object, not
    /// the panel.
    /// </summary>
    Transform _contentObjs;

    /// <summary>
    /// Layout padding in UI pixels: 100 reserved under the label for the buttons, and 70 between
    /// the label and each frame edge.
    /// </summary>
    int LabelBottomPadding = 100;
    float _LabelPadding = 70f;

    /// <summary>
    /// Needs a ContentObjs child and a Label child under both buttons. It caches the content root,
    /// derives the margins, applies the localized font and registers the click delegates once per
    /// panel.
    /// </summary>
    void Awake()
    {
        //offset 값 계산
        _PixelSizeAdjustment = UIRoot.GetPixelSizeAdjustment(gameObject);

        //컨텐츠 출력 위치 추출
        _contentObjs = transform.Find("ContentObjs");
        __showPos = _contentObjs.localPosition;

        //최대 폭 설정
        MessageLabel.isStaticWidth = true;
        // For a 1280 by 720 UI screen this gives _MarginX 216, _UseY 896 and _MarginY 504.
        _MarginX = (int)(LayoutManager.UiScreenHeight * 0.3f);
        _UseY = (int)(LayoutManager.UiScreenWidth * 0.7f);
        _MarginY = (int)(LayoutManager.UiScreenHeight * 0.7f);

        //폰트 설정
        Font font = LocalizeModule.GetInstance().DefaultFont;
        MessageLabel.trueTypeFont = font;
        ConfirmButton.transform.Find("Label").GetComponent<UILabel>().trueTypeFont = font;
        CancelButton.transform.Find("Label").GetComponent<UILabel>().trueTypeFont = font;

        //이벤트 연결
        AddEvent();
    }

    /// <summary>
    /// The first panel created becomes the persistent one. It survives scene loads and sets up the
    /// depth base and the stack list; later copies do neither. Any exception while creating a panel
    /// is swallowed, and the method returns null.
    /// </summary>
    public static MessageBox GetInstance()
    {
        if (singleton == null || singleton.IsShown == true)
        {
            MessageBox messageboxObj = null;

            try
            {
                //패널을 생성
                GameObject msgPanel = Instantiate(Resources.Load("Prefabs/MessageBox"), Vector3.one, Quaternion.identity) as GameObject;
                //UIRoot로 set
                msgPanel.transform.parent = UICamera.UiCentral.transform;
                //스케일 초기화
                msgPanel.transform.localScale = Vector3.one;

                PosionOffscreen = Vector3.zero + Vector3.back * 2000;
                msgPanel.transform.localPosition = PosionOffscreen;
                msgPanel.name = "MessageBoxSingletonObj";
                msgPanel.layer = LayerMask.NameToLayer("NGUILayer");

                messageboxObj = msgPanel.GetComponent<MessageBox>();

                if (singleton == null)
                {
                    singleton = messageboxObj;
                    DontDestroyOnLoad(msgPanel);

                    SingletonPanelStartDepth = singleton.gameObject.GetComponent<UIPanel>().depth;

                    MsgBoxStackList = new List<MessageBox>();
                }
            }
            catch (Exception)
            {
            }
            return messageboxObj;
        }
        else
        {
            return singleton;
        }
    }

    /// <summary>
    /// An empty message hides the panel and returns null without touching the stack. A null btnName
    /// gives one OK button, while an empty array shows none. Non-null handler or parameter arrays
    /// are read at index 0, so they need at least one element. In the editor, a non-null
    /// suspectedException is thrown after layout, before the popup list registration.
    /// </summary>
    public MessageBox ShowMessage(string messageContent, string[] btnName = null, Action<object>[] _delBtnHandler = null, object[] btnParams = null, float autoCloseDelayTime = 0f, bool isDebug = false, Exception suspectedException = null, bool isAutoUnregister = true, Func<bool, bool> closePanelHandler = null, bool closeBtn = false)
    {
        if (string.IsNullOrEmpty(messageContent))
        {
            gameObject.SetActive(false);

            return null;
        }

        if (singleton == this)
        {
            IsActive = true;
        }

        int depth = 0;
        // Depth index is one above the current top box, measured from the base depth; an empty
        // stack gives 0.
        if (MsgBoxStackList.Count > 0)
        {
            depth = MsgBoxStackList[MsgBoxStackList.Count - 1].GetComponent<UIPanel>().depth - SingletonPanelStartDepth + 1;
        }
        MsgBoxStackList.Add(this);

        gameObject.SetActive(true);

        // The depth index, one above the current top box, sets both the z offset and the panel
        // depth. For example, a box at index 2 sits at z -2020 with depth = start + 2.

        transform.localPosition = PosionOffscreen + Vector3.back * depth * 10;
        transform.GetComponent<UIPanel>().depth = SingletonPanelStartDepth + depth;

        MessageLabel.overflowMethod = UILabel.Overflow.ResizeHeight;
        MessageLabel.text = messageContent;
        // ResizeHeight has already grown the label to fit the text; its width is then capped at
        // 80% of the screen width.
        MessageLabel.width = Mathf.Min((int)(LayoutManager.UiScreenWidth * 0.8f), MessageLabel.width);

        // Text taller than _MarginY switches to shrinking the font into that fixed height.
        if (MessageLabel.height > _MarginY)
        {
            MessageLabel.overflowMethod = UILabel.Overflow.ShrinkContent;
            MessageLabel.height = _MarginY;
        }

        float BottomLocalPosMargin = 30;
        // A 600 by 200 label with _UseY 896 gives width max(896, 740) = 896 and height max(216,
        // 200+140+100+30) = 470.
        FrameSprite.width = Mathf.Max(_UseY, (int)(MessageLabel.width + _LabelPadding * 2));
        FrameSprite.height = Mathf.Max(_MarginX, (int)(MessageLabel.height + _LabelPadding * 2 + LabelBottomPadding + BottomLocalPosMargin));

        // Button row sits below the label centre by half the label height plus 30 plus 50, which
        // is 180 for a 200-high label.
        Vector3 labellocalPos = Vector3.down * (MessageLabel.height * 0.5f + BottomLocalPosMargin + LabelBottomPadding * 0.5f);
        ConfirmButton.transform.localPosition = labellocalPos + Vector3.right * MessageLabel.width * 0.5f;
        CancelButton.transform.localPosition = labellocalPos + Vector3.left * MessageLabel.width * 0.5f;
        ConfirmButton.transform.localScale = Vector3.one;
        CancelButton.transform.localScale = Vector3.one;

        // Frame centre is the midpoint between the label's top edge and a point 50 above the
        // buttons.
        FrameSprite.transform.localPosition = new Vector3(0f, (MessageLabel.transform.localPosition.y + MessageLabel.height * 0.5f + ConfirmButton.transform.localPosition.y - LabelBottomPadding * 0.5f) * 0.5f, 0f);

        var isChineseSystem = LocalizeModule.GetInstance().IsChineseSystem;

        // Original argument kept, because auto-close is allowed only when the caller supplied no
        // button names.
        string[] pervBtnNames = btnName;

        if (btnName == null)
        {
            if (isChineseSystem)
            {
                // On Chinese systems the default button text comes from the localization module.
                btnName = new string[] { LocalizeModule.GetValue("OK", "OK") };
            }
            else
            {
                btnName = new string[] { "OK" };
            }
        }

        ConfirmButton.gameObject.SetActive(btnName != null && btnName.Length > 0);
        if (ConfirmButton.gameObject.activeSelf)
        {
            ConfirmButton.GetComponentInChildren<UILabel>().text = btnName[0];
        }

        CancelButton.gameObject.SetActive(btnName != null && btnName.Length > 1);
        if (CancelButton.gameObject.activeSelf)
        {
            CancelButton.GetComponentInChildren<UILabel>().text = btnName[1];
        }

        CheckButton.gameObject.SetActive(closeBtn);
        if (closeBtn)
        {
            // Close button sits 30 in from the frame's right edge and 100 below its top edge.
            CheckButton.transform.localPosition = new Vector3(FrameSprite.width * 0.5f - 30,
                                                             FrameSprite.height * 0.5f - _LabelPadding - 30, 0);
        }

        if (btnName != null)
        {
            switch (btnName.Length)
            {
                // One button is centred; two sit symmetrically about x = 0 with a 5 pixel gap,
                // both spaced by the confirm button's measured width. Longer arrays keep the
                // earlier offsets.
                case 1:
                    ConfirmButton.transform.localPosition = new Vector3(0, ConfirmButton.transform.localPosition.y, ConfirmButton.transform.localPosition.z);
                    break;
                case 2:
                    float buttonPadding = 5;

                    var pervBtnBounds = WidgetBounds.CalculateRelativeWidgetBounds(ConfirmButton.transform);
                    var pervBtnWidth = pervBtnBounds.size.x;

                    ConfirmButton.transform.localPosition = new Vector3(pervBtnWidth / 2 + buttonPadding / 2, ConfirmButton.transform.localPosition.y, ConfirmButton.transform.localPosition.z);

                    CancelButton.transform.localPosition = new Vector3(-pervBtnWidth / 2 - buttonPadding / 2, CancelButton.transform.localPosition.y, CancelButton.transform.localPosition.z);
                    break;
            }
        }

        _delLeftBtnHandler = _delBtnHandler == null ? null : _delBtnHandler[0];
        _delRightBtnHandler = _delBtnHandler == null || _delBtnHandler.Length <= 1 ? null : _delBtnHandler[1];
        _delClosePanelHandler = closePanelHandler;
        _leftBtnParam = btnParams == null ? null : btnParams[0];
        _rightBtnParam = btnParams == null || btnParams.Length <= 1 ? null : btnParams[1];
        _isClosed = false;

        // A reused persistent panel may still have a timer from its previous showing.
        CancelInvoke("AutoClose");
        if (autoCloseDelayTime > 0 && pervBtnNames == null)
        {
            Invoke("AutoClose", autoCloseDelayTime);
        }

        // Content starts one frame height above its resting position, and the show tween moves it
        // down from there.
        _contentObjs.localPosition = __showPos + Vector3.up * FrameSprite.height * 1;
        _contentObjs.localScale = Vector3.one;

        if (gameObject.GetComponent<iTween>())
        {
            LeanTween.cancel(gameObject);
        }

        __oriHide = _contentObjs.localPosition;
        // Slide-out target lies below rest by half the frame plus half the screen height, taking
        // the content off screen.
        __perveShow = __showPos + Vector3.down * (FrameSprite.height * 0.5f + LayoutManager.UiScreenHeight * 0.5f);

        __perveHide = _contentObjs.localScale;
        float oriShow_OriHide_During = 0.45f;

        // easeOutBack overshoots past 1, so the content dips past its rest position before
        // settling.
        LeanTween.value(gameObject, 0f, 1f, oriShow_OriHide_During).setEase(LeanTweenType.easeOutBack).setOnUpdate(OnUpdateShowMsgHandler);

        ElasticScale.transform.localScale = new Vector3(ElasticScale.ScaleXCurve.Evaluate(0), ElasticScale.ScaleYCurve.Evaluate(0), 1);
        // Elastic animation starts after 0.135 s, which is 30% of the 0.45 s slide.
        ElasticScale.PlayButtonAni(0.55f, -1, oriShow_OriHide_During * 0.3f);

        LayoutManager.AdjustResizeUISprite(BackgroundSprite);

        if (isDebug)
        {
            Debug.Log("ShowMessage :" + messageContent);
        }

        if (Application.isEditor && suspectedException != null)
        {
            throw suspectedException;
        }

        _isAutoUnregister = isAutoUnregister;

        // Both AutoClose and the back key reach this box through the callback registered here.
        PopupListManager.GetInstance().PushList(ClosePopupPanelFromPopupListManager);
        return this;
    }

    /// <summary>
    /// Buttons are hidden at once so no further clicks land. Leaving the stack immediately lets the
    /// next box shown take this depth.
    /// </summary>
    public void CloseMessageBox()
    {
        _isClosed = true;

        LeanTween.value(gameObject, 0f, 1f, 0.5f).setEase(LeanTweenType.easeOutBack).setOnUpdate(OnUpdateHideMsgHandler).setOnComplete(OnCompleteCloseMoveHandler);

        ConfirmButton.gameObject.SetActive(false);
        CancelButton.gameObject.SetActive(false);

        MsgBoxStackList.Remove(this);
    }

    /// <summary>
    /// Runs from the auto-close timer and from every button click, and only while the box is still
    /// open.
    /// </summary>
    void AutoClose()
    {
        if (false == _isClosed)
        {
            PopupListManager.GetInstance().PopList(ClosePopupPanelFromPopupListManager);
        }
    }

    /// <summary>
    /// Returns false to refuse a back key close when auto-unregister is off. Otherwise it closes
    /// the box, passes true to the close handler on a back key press, and returns true.
    /// </summary>
    bool ClosePopupPanelFromPopupListManager(bool isBackHardware)
    {
        if (_isAutoUnregister == false)
        {
            if (isBackHardware == true)
            {
                return false;
            }
        }

        CloseMessageBox();

        if (isBackHardware && _delClosePanelHandler != null)
        {
            _delClosePanelHandler(true);
        }

        return true;
    }

    void AddEvent()
    {
        //for left button
        MakeEventDelegate(ConfirmButton);

        //for right button
        MakeEventDelegate(CancelButton);

        //for close button
        MakeEventDelegate(CheckButton);
    }

    /// <summary>
    /// Each onClick calls OnClickBtnHandler with the button itself as argument, which is how that
    /// handler tells the three buttons apart.
    /// </summary>
    private void MakeEventDelegate(UIButton btn)
    {
        //add event on results menu.
        EventDelegate leftBtn_OnClickEvt = new EventDelegate(this, "OnClickBtnHandler");

        //make param
        EventDelegate.Parameter param = new EventDelegate.Parameter();
        param.obj = btn;
        param.expectedType = btn.GetType();
        leftBtn_OnClickEvt.parameters[0] = param;

        EventDelegate.Add(btn.onClick, leftBtn_OnClickEvt);
    }

    public static bool IsLaunchMessagebox()
    {
        // With exactly one box open, this returns that box's IsShown, which is true only for the
        // persistent panel; two or more boxes always return true.
        return singleton == null ? false : MsgBoxStackList.Count == 0 ? false : MsgBoxStackList.Count == 1 ? MsgBoxStackList[0].IsShown : true;
    }

    public void RemoveLabelBtn()
    {
        ConfirmButton.gameObject.SetActive(false);
        CancelButton.gameObject.SetActive(false);

        // Without the button area, the frame is the label height plus 140, but no less than
        // _MarginX.
        FrameSprite.height = Mathf.Max(_MarginX, (int)(MessageLabel.height + _LabelPadding * 2));
    }

    #region 버튼에 등록된 핸들러
    /// <summary>
    /// 왼쪽 버튼을 클릭했을때 실행할 동작
    /// </summary>
    Action<object> _delLeftBtnHandler = null;

    /// <summary>
    /// 오른쪽 버튼을 클릭했을 때 실행할 동작
    /// </summary>
    Action<object> _delRightBtnHandler = null;

    /// <summary>
    /// 백키에 의한 동작
    /// </summary>
    Func<bool, bool> _delClosePanelHandler = null;

    /// <summary>
    /// 각 핸들러의 매개변수
    /// </summary>
    object _leftBtnParam = null;
    object _rightBtnParam = null;
    #endregion

    /// <summary>
    /// Every click closes the box first, then runs the matching handler. The close button only
    /// closes and plays no sound.
    /// </summary>
    public void OnClickBtnHandler(UIButton btn)
    {
        AutoClose();

        if (btn == ConfirmButton)
        {
            if (_delLeftBtnHandler != null)
            {
                if (_leftBtnParam == null)
                {
                    _delLeftBtnHandler(null);
                }
                else
                {
                    _delLeftBtnHandler(_leftBtnParam);
                }
            }
        }
        else if (btn == CancelButton)
        {
            if (_delRightBtnHandler != null)
            {
                if (_rightBtnParam == null)
                {
                    _delRightBtnHandler(null);
                }
                else
                {
                    _delRightBtnHandler(_rightBtnParam);
                }
            }
        }
        else { return; }

        SoundCenter.GetInstance().PlaySound("Sounds/Common/" + "NormalClickSnd", false);
    }

    #region 메세지 출력후 지연 실행 핸들러
    /// <summary>
    /// Hiding rather than destroying lets GetInstance hand the persistent panel out again.
    /// </summary>
    void OnCompleteCloseMoveHandler()
    {
        //싱글톤일 경우 파괴하지말고 비활성화 시킨다.
        if (this == singleton)
        {
            IsActive = false;
            gameObject.SetActive(false);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void OnUpdateShowMsgHandler(float val)
    {
        // Background fades in along a curve, reaching 0.75 alpha when val is 1.
        BackgroundSprite.alpha = 1f - Mathf.Pow(1 - val * 0.5f, 2);
        _contentObjs.localPosition = Easing.NormalLerp(__oriHide, __showPos, val);
    }

    void OnUpdateHideMsgHandler(float val)
    {
        BackgroundSprite.alpha = 1 - val;
        _contentObjs.localPosition = Easing.NormalLerp(__showPos, __perveShow, val);
    }
    #endregion
}
