/*
 * Shows a sliding, fading popup with a message and an optional confirm button, and runs one stored
 * callback when it is confirmed or closed. GetInstance keeps one persistent box that is hidden and
 * reused; while that box is open it builds a throwaway copy that destroys itself after closing.
 * ShowMessage lays out the box, places it at the top, middle or bottom according to moveMode, and
 * tweens it in; CloseMessageBox tweens it out, and OnCompleteCloseMoveHandler then hides or
 * destroys it. Clicks reach OnClickBtnHandler through the button, or through a polling coroutine
 * when a background click is set to close the box.
 */
using System.Collections;
using UnityEngine;
using GARRONIX;

public class MissionMessageBox : MonoBehaviour {


    #region .   Object & Layout Variables  
    /// <summary>
    /// The first box created; it survives scene loads and is the only box whose isOpen is ever set.
    /// </summary>
    static MissionMessageBox instance;

    public UISprite background;

    public UILabel messageLabel;

    public UISprite titleSprite;
    public UIButton confirmButton;

    public Transform boxRoot;
    protected bool isOpen = false;
    #endregion

    #region .    Layout Variables  
    int maxWidth;
    /// <summary>
    /// Panel depth read from the first box and applied to every box in ShowMessage.
    /// </summary>
    static int popupLayer;
    static Vector3 farPos;
    float uIPixelSizeAdjustment = 1f;

    #endregion

    #region .   Move Variables

    bool toTopDepth;
    bool hideForBlindClick;
    bool isClosing;

    int blindClickLayerMask;
    /// <summary>
    /// 0 keeps the prefab position, 1 places the box at the top and -1 at the bottom; the sign also
    /// sets the direction of the hide slide.
    /// </summary>
    int moveMode;

    Vector3 alwaysMiddlePos;
    Vector3 upPos;
    Vector3 showPos;
    Vector3 hidePos;
    Vector3 baseScale;

    #endregion

    #region .    EventDelegate
    System.Action<object> confirmAction;
    object confirmActionArg;

    #endregion

    public bool IsOpen {
        get {
            return isOpen;
        }

    }

    void Awake() {
        uIPixelSizeAdjustment = UIRoot.GetPixelSizeAdjustment(gameObject);
        alwaysMiddlePos = boxRoot.localPosition;
        messageLabel.multiLine = true;

        SetInit();
    }

    void SetInit() {
        // Minimum box width, e.g. 896 for a UI screen width of 1280.
        maxWidth = (int)(LayoutManager.UiScreenWidth * 0.7f);
        blindClickLayerMask = (1 << LayerMask.NameToLayer("NGUILayer"));

        if(LocalizeModule.GetInstance().IsChineseSystem) {
            messageLabel.font = LocalizeModule.GetInstance().DefaultFont;
            titleSprite.spriteName = !LocalizeModule.GetInstance().IsChineseOriginal() ?
                "missionMsgTitle_cnTD" : "missionMsgTitle_cn";
            titleSprite.MakePixelPerfect();
        }
    }

    // Singleton Builder

    public static MissionMessageBox GetInstance() {

        // A new box is built when none exists or the persistent one is open, so a visible message
        // is never overwritten; null is returned if building it throws.
        if (instance == null || instance.IsOpen) {
            MissionMessageBox localMessageBox = null;            
            try {

                GameObject prefabMessageBoxObj = Instantiate(Resources.Load("Prefabs/MissionMessageBox"), Vector3.one, Quaternion.identity) as GameObject;

                prefabMessageBoxObj.transform.parent = UICamera.mainCamera.transform;
                prefabMessageBoxObj.transform.localScale = Vector3.one;

                farPos = Vector3.zero + Vector3.back * 2000;

                prefabMessageBoxObj.transform.localPosition = farPos;

                prefabMessageBoxObj.name = "MessageBoxSingletonObj";
                prefabMessageBoxObj.layer = LayerMask.NameToLayer("NGUILayer");

                localMessageBox = prefabMessageBoxObj.GetComponent<MissionMessageBox>();

                // Only the first box built is stored; later copies are returned without being
                // kept.
                if (instance == null) {                                      
                    
                    instance = localMessageBox;
                    DontDestroyOnLoad(instance.gameObject);
                    popupLayer = instance.gameObject.GetComponent<UIPanel>().depth;
                }
                
            } catch (System.Exception) {
            }

            return localMessageBox;
        }
        return instance;
    }

    public MissionMessageBox ShowMessage(string message, string[] btnCaptions = null,
        System.Action<object>[] confirmActions = null, object[] actionArgs = null
        , int moveMode = -1, bool hideForBlindClick = false,
        float autoCloseTime = 0,
        bool hasShowAction = false, System.Exception alwaysThrow = null, bool toTopDepth = true) {

        if (instance == this) {
            isOpen = true;
        }
        this.hideForBlindClick = hideForBlindClick;
        this.moveMode = moveMode;


        gameObject.SetActive(true);

        transform.GetComponent<UIPanel>().depth = popupLayer;
        messageLabel.gameObject.SetActive(true);
        messageLabel.text = message.Trim();

        // A 300x80 label with a 896 minimum width gives an 896x210 background, and the title then
        // sits 94.5 units above the label.
        background.height = (int)(messageLabel.height + 130);
        background.width = Mathf.Max(maxWidth, (int)(messageLabel.width + 120));

        background.transform.localPosition = Vector3.zero;

        titleSprite.transform.localPosition =
            messageLabel.transform.localPosition
           + (Vector3.up * background.height * 0.45f);


        switch (moveMode) {
            case 0: this.showPos = alwaysMiddlePos; break;
            // For moveMode 1 on a 720-pixel screen with a 1.5 adjustment and a 210-high box,
            // showPos.y = 540 - 170 = 370; values other than 0, 1 and -1 keep the previous
            // showPos.
            case 1: this.showPos = Vector3.up * (
                (Screen.height * LayoutManager.pixelSizeAdjustment * 0.5f)
                - ((background.height * .8f) + 2f)); break;
            case -1: this.showPos = Vector3.down * (
                (Screen.height * LayoutManager.pixelSizeAdjustment * 0.5f)
                - ((background.height * 0.5f) + 2f)); break;
        }

        background.alpha = 0f;

        confirmButton.gameObject.SetActive(btnCaptions != null
            && btnCaptions.Length > 0);


        // Only the first action and the first argument are kept, whatever the array lengths.
        confirmAction = confirmActions == null ? null : confirmActions[0];
        confirmActionArg = actionArgs == null ? null : actionArgs[0];

        confirmButton.transform.localPosition = Vector3.down * (messageLabel.height * 0.5f + 10f) +
                    Vector3.right * (float)messageLabel.width * 0.5f;

        isClosing = false;

        // Cancels any timer from an earlier message so it cannot close this one; auto-close
        // applies only when no captions are given.
        CancelInvoke("AutoClose");
        if (autoCloseTime > 0 && btnCaptions == null) {
            Invoke("AutoClose", autoCloseTime);
        }


        boxRoot.localScale = Vector3.one;
        if (gameObject.GetComponent<iTween>()) {
            LeanTween.cancel(gameObject);
        }

        baseScale = boxRoot.localScale;

        // The hidden spot lies one box height plus 20 beyond showPos in the moveMode direction,
        // e.g. y = 370 + 230 = 600; for moveMode 0 it equals showPos, so that box only fades.
        hidePos = showPos + Vector3.up * (moveMode * (background.height + 20));
        upPos = hidePos;

        boxRoot.localPosition = upPos;


        float delayTime = 0.8f;

        // Slides from the hidden spot to showPos over 0.8 s while fading in.
        LeanTween.value(gameObject, 0, 1, delayTime
            ).setEase(LeanTweenType.easeOutBack
            ).setOnUpdate(OnUpdateShowMsgHandler);

        if (hideForBlindClick) {
            // Started by name so that the by-name StopCoroutine can end the poll of a previous
            // message.
            StopCoroutine("ChkCloseClickMessageBox");
            StartCoroutine("ChkCloseClickMessageBox", 0.5f);
        }

        // In the editor the given exception is thrown after the box has already been shown.
        if (Application.isEditor && alwaysThrow != null) {
            throw alwaysThrow;
        }

        this.toTopDepth = toTopDepth;

        return this;

    } // ShowMessage ()


    public void CloseMessageBox(bool attackClose = false) {

        // A close request is ignored while a close tween runs, unless attackClose forces a new
        // one.
        if (isClosing && !attackClose) {
            return;
        }

        isClosing = true;
        System.Action<float> UpdateHandler;
        if (moveMode == 0) {
            UpdateHandler = OnUpdateHideMiddleMsgHandler;
        } else {
            UpdateHandler = OnUpdateHideMsgHandler;
        }

        LeanTween.value(gameObject, 0, 1, 0.85f
            ).setEase(LeanTweenType.easeInOutBack
            ).setOnUpdate(UpdateHandler
            ).setOnComplete(OnCompleteCloseMoveHandler);
        // Ends the background-click poll so that it cannot fire during or after the close.
        StopAllCoroutines();
    } // CloseMessageBox()

    void AutoClose() {
        if (!isClosing) {
            CloseMessageBox();
        }
    }


    IEnumerator ChkCloseClickMessageBox(float initialDelay = 0) {

        yield return new WaitForSeconds(initialDelay);

        while (true) {

            RaycastHit hitInfo = new RaycastHit();
            // Only a left click whose ray hits the background collider on NGUILayer counts, and it
            // is handled like a press of confirm.
            if (Input.GetMouseButtonDown(0)
                && Physics.Raycast(UICamera.mainCamera.ScreenPointToRay(Input.mousePosition),
                out hitInfo, Mathf.Infinity, blindClickLayerMask)
                && hitInfo.collider.transform == background.transform) {

                OnClickBtnHandler(confirmButton);
                yield break;
            }

            yield return null;
        }
    } // ChkCloseClickMessageBox()

    /// <summary>
    /// Registers OnClickBtnHandler on the button's onClick, with the button itself as the argument.
    /// </summary>
    void MakeEventDelegate(UIButton btn) {
        EventDelegate eventButtonClick = new EventDelegate(this, "OnClickBtnHandler");
        EventDelegate.Parameter parameter = new EventDelegate.Parameter();
        parameter.obj = btn;
        parameter.expectedType = btn.GetType();
        eventButtonClick.parameters[0] = parameter;
        EventDelegate.Add(btn.onClick, eventButtonClick);
    }

    public static bool IsLaunchMessagebox() {
        return false;
    }

    public static void CloseAllMessageBox()
    {
        if (instance == null)
        {
            return;
        }
        // Only the persistent box is closed; copies are not tracked.
        instance.CloseMessageBox();
    }

    // Button Click Event Handler 
    public void OnClickBtnHandler(UIButton btn) {
        CloseMessageBox();
        if (btn == this.confirmButton) {

            if (confirmAction != null) {
                // The action is cleared before it runs, so OnCompleteCloseMoveHandler, which runs
                // any remaining confirmAction, cannot call it again.
                System.Action<object> action = confirmAction;
                confirmAction = null;
                if (confirmActionArg == null) {
                    action(null);
                } else {
                    action(confirmActionArg);
                }
            }
        } else {
            // A click from any other button closes the box without the click sound.
            return;
        }

        SoundCenter.GetInstance().PlaySound("Sounds/Common/NormalClickSnd", false, 1f, 0f, 1f, null);
    } // OnClickBtnHandler ()

    // Callback
    void OnCompleteCloseMoveHandler() {

        // The persistent box is hidden for reuse and runs any confirm action still pending, as
        // after an auto-close; copies are destroyed.
        if (this == instance) {
            isOpen = false;

            gameObject.SetActive(false);
            if (confirmAction != null) {
                confirmAction(confirmActionArg);
            }
        } else {
            Destroy(gameObject);
        }
    }

    void OnUpdateShowMsgHandler(float ratio) {
        background.alpha = ratio;
        boxRoot.localPosition = Easing.NormalLerp(upPos, showPos, ratio);
    }

    void OnUpdateHideMsgHandler(float ratio) {
        boxRoot.localPosition = Easing.NormalLerp(showPos, hidePos, ratio);
        background.alpha = 1 - ratio;

        // After the halfway point the label and button are switched off; ShowMessage turns the
        // label back on, and the button only when captions are given.
        if (messageLabel.gameObject.activeSelf && ratio > 0.5f) {
            messageLabel.gameObject.SetActive(false);
            confirmButton.gameObject.SetActive(false);

        }
    }

    /// <summary>
    /// Used for moveMode 0, where the box stays in place and only fades.
    /// </summary>
    void OnUpdateHideMiddleMsgHandler(float ratio) {
        background.alpha = 1 - ratio;

        if (messageLabel.gameObject.activeSelf && ratio > 0.5f) {
            messageLabel.gameObject.SetActive(false);
            confirmButton.gameObject.SetActive(false);

        }
    }
}
