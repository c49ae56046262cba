/*
 * Runs a looping intro in which a set of blocks repeatedly move, report back and restart, and
 * tracks how many rounds (phases) have finished. StartIntroBlockAni initializes on its first call,
 * shuffles a slot order and moves every block. Each block calls OnCompleteIntroBlockMove when it
 * finishes. Once all blocks have reported, CompleteBlockAnimation advances the phase and the next
 * round starts. Phase 2 hands control to IntroScript unless the intro already ended. A PlayerPrefs
 * flag marks the first launch, when the title animation waits for the blocks; on later launches
 * the hand-off happens at once.
 */
using UnityEngine;
using System.Collections.Generic;
using UniLinq;

public class IntroBlockAni : MonoBehaviour
{
    public UITexture TitleLogo;
    public UIButton SkipButton;
    public GameObject BlockContainer;
    public List<IntroBlock> Blocks;
    public AnimationEventListener AnimEventListener;
    public Transform[] BlockTraces;
    public Renderer[] TraceRenderers;
    public Color[] TraceBaseColors;
    /// <summary>
    /// Set during init from the PlayerPrefs flag; true means an earlier launch already stored it.
    /// </summary>
    private bool m_bOnlyViewBlockAni = false;
    private bool m_bInit = false;
    private bool m_bEndIntro = false;
    private bool m_bCompleted = false;
    private bool m_bForceEnding = false;
    /// <summary>
    /// Per-round counters, reset in StartIntroBlockAni: m_nTempBMove counts blocks that reached the
    /// centre, m_nTempBlockMove counts finished moves; each is compared to Blocks.Count.
    /// </summary>
    private int m_nTempBMove = 0;
    private int m_nTempBlockMove = 0;
    private int m_nPhase = 0;
    private Vector3 m_vBlockInitScale;
    /// <summary>
    /// Holds slot indices 0 to 4, reshuffled every round and handed out one per block, so the block
    /// list must not exceed five entries.
    /// </summary>
    private List<int> m_aryRand = null;

    public int Stage
    {
        get { return m_nPhase; }
    }

    void Start()
    {
        // Starts the secondary bounds target invisible by zeroing the alpha of its "_Color".
        Renderer blockTraceRender = BlockTouchControl.Instance.SecondaryBoundsTarget.GetComponent<Renderer>();
        Color col = blockTraceRender.material.GetColor("_Color");
        col.a = 0;
        blockTraceRender.material.color = col;
    }

    private void SetInit()
    {
        if (m_bInit)
            return;

        gameObject.SetActive(true);
        m_bInit = true;
        m_nTempBMove = 0;
        m_nPhase = 0;
        m_aryRand = Enumerable.Range(0, 5).ToList();
        m_vBlockInitScale = BlockContainer.transform.localScale;

        int dim = PlayerSettings.GetInstance().TileSize;
        // Fits the blocks to the board width; for example a bounds width of 10 with a tile size of
        // 5 gives 10 × 0.79 / 5 = 1.58.
        Vector3 blockScale = Vector3.one * (LayoutManager.Instance.ObjectBounds.size.x * 0.79f / dim);
        // 0.5625 is 9/16, so any screen wider than that ratio uses the plate-based scale instead.
        if ((float)LayoutManager.UiScreenWidth / (float)LayoutManager.UiScreenHeight > 0.5625f)
        {
            // layout for tablet
            blockScale = BlockTouchControl.Instance.GetAdjustPlateScaleFromScreen() / dim;
        }

        // SetBlock receives the scale in this object's local space.
        blockScale = transform.InverseTransformVector(blockScale);

        for (int i = 0; i < Blocks.Count; i++)
            Blocks[i].SetBlock(blockScale, i, dim, OnCompleteIntroBlockMove, this);

        InitBlockTrace();
        AddEvent();

        // The flag is read before it is written, so only the very first launch sees 0.
        m_bOnlyViewBlockAni = GlobalConfig.GetInstance().GetPlayerPrefs("onlyViewInitBlockAni", 0) == 1;
        if (!m_bOnlyViewBlockAni)
        {
            GlobalConfig.GetInstance().SetPlayerPrefs("onlyViewInitBlockAni", 1);
        }
        else
        {
            // On a repeat launch the title plays immediately and the intro is handed off without
            // waiting for a phase.
            StartTitleAni();
            IntroScript.Instance.ImmediatelyTouchLabelMsg();

            CallStartIntro();
        }

        if (LocalizeModule.GetInstance().IsChineseSystem)
        {
            TitleLogo.mainTexture = Resources.Load("Images/IntroPage/quavizo_logo_cn") as Texture;
            TitleLogo.MakePixelPerfect();
        }
    }

    private void OnDisable()
    {
        if (BlockContainer != null)
        {
            BlockTraceActive(false);
            BlockContainer.SetActive(false);
        }
    }

    public void StartIntroBlockAni(float _deplay = 0)
    {
        if (!m_bInit)
            SetInit();

        m_nTempBlockMove = 0;
        m_nTempBMove = 0;
        Vector3 dir = Vector3.left;

        int idx = 0;
        // Shuffles by giving each slot a random key from 0 to 4 and sorting stably; keys 3,0,3,1,0
        // for slots 0–4 give the order 1,4,3,0,2.
        List<int> rand = m_aryRand.Select(m => new Pair<int, int>(Random.Range(0, m_aryRand.Count), m)).OrderBy(t=>t.first).Select(t=>t.second).ToList();

        BlockContainer.SetActive(true);
        // idx is captured by the lambda, so each block takes the next shuffled slot in list order.
        Blocks.ForEach(m => m.Move(dir, rand[idx++], _deplay));
    }

    private void CompleteBlockAnimation()
    {
        // The first completed round makes phase 1 and rotates the container to 90°; the second
        // hands off the intro; every later round picks a random angle.
        m_nPhase += 1;
        switch (m_nPhase)
        {
            case 1:
                BlockContainer.transform.localRotation = Quaternion.Euler(BlockContainer.transform.localRotation.eulerAngles.x, 0, 90);
                break;
            case 2:
                if (!m_bEndIntro)
                    CallStartIntro();
                break;
            default:
                // Random.Range with ints excludes the maximum, giving 0–8 × 45°, where 0° and 360°
                // look the same.
                BlockContainer.transform.localRotation = Quaternion.Euler(BlockContainer.transform.localRotation.eulerAngles.x, 0, UnityEngine.Random.Range(0, 9) * 45);
                break;
        }
    }

    private void StartTitleAni()
    {
        TitleLogo.gameObject.SetActive(true);

        float time = 0.4f;
        float delay = 0.8f;

        // The logo drops to y=130 after 0.8 s with a 0.4 s bounce, and its completion scatters the
        // blocks.
        LeanTween.moveLocal(TitleLogo.gameObject, Vector3.up * 130, time).setDelay(delay).setEase(LeanTweenType.easeOutBounce).setOnComplete(OnCompleteTitleAniMove);
        // The scale pulse starts at 0.4 − 0.1 + 0.8 = 1.1 s, just before the move ends.
        TitleLogo.transform.GetComponent<GarronixElasticScale>().PlayButtonAni(0.8f, -1, time - 0.1f + delay);
    }

    public void HideTitleLabel()
    {
        TweenAlpha ta = TweenAlpha.Begin(TitleLogo.gameObject, 0.3f, 0);
        EventDelegate.Add(ta.onFinished, () => { TitleLogo.gameObject.SetActive(false); });
    }

    private void AddEvent()
    {
        // Binds the handler by its method name, so renaming OnClickSkipBtnHandler breaks the
        // button.
        GameObjectHelper.MakeEventDelegate(this, SkipButton, "OnClickSkipBtnHandler", SkipButton.onClick);
    }

    private void InitBlockTrace()
    {
        // Traces copy the first block's width at 96% with a thin 0.1 depth; BlockTraces needs at
        // least Blocks.Count entries.
        float blockSize = Blocks[0].transform.localScale.x;

        Vector3 enlargeBlockScale = new Vector3(blockSize, blockSize, 0.1f) * 0.96f;

        for (int i = 0; i < Blocks.Count; i++)
        {
            BlockTraces[i].localScale = enlargeBlockScale;
        }

        BlockTraceActive(false);
    }

    private void BlockTraceActive(bool bActive)
    {
        if (bActive)
        {
            // Pushes each trace along the container's forward axis by 0.52 of the block depth,
            // converted into the traces' parent space.
            Vector3 offsetBlockTrace = BlockContainer.transform.forward * Blocks[0].transform.localScale.z * 0.52f;
            offsetBlockTrace = BlockTraces[0].parent.InverseTransformDirection(offsetBlockTrace);
            for (int i = 0; i < BlockTraces.Length; i++)
            {
                Transform trace = BlockTraces[i];
                trace.gameObject.SetActive(bActive);
                trace.localPosition = Blocks[i].transform.localPosition + offsetBlockTrace;
            }
        }
        else
        {
            for (int i = 0; i < BlockTraces.Length; i++)
            {
                BlockTraces[i].gameObject.SetActive(bActive);
            }
        }
    }

    private void FadeOutBlockTrace(float _deplay)
    {
        // Only the first trace is checked to decide whether the traces are showing.
        if (!BlockTraces[0].gameObject.activeSelf)
            return;

        // Cancels every LeanTween on this object before fading, so a new fade replaces a running
        // one.
        LeanTween.cancel(gameObject);
        LeanTween.value(gameObject, 0, 1, 0.7f).setDelay(_deplay).setEase(LeanTweenType.easeOutCirc).setOnUpdate(OnUpdateFadeOutBlockTrace);
    }

    private void CallStartIntro()
    {
        // Setting this first stops phase 2 from calling the hand-off a second time.
        m_bEndIntro = true;

        IntroScript.Instance.StartIntro();

        SkipButton.gameObject.SetActive(false);

        BlockContainer.transform.localScale = m_vBlockInitScale * 0.9f;
    }

    public bool GetFirstPlayApp()
    {
        // True only until SetInit has stored the flag.
        return 0 == GlobalConfig.GetInstance().GetPlayerPrefs("onlyViewInitBlockAni", 0);
    }

    public void PauseAni(bool bPause)
    {
        Blocks.ForEach(m => m.PauseAni(bPause));
    }

    public bool OnCompleteIntroBlockCentertMove()
    {
        if (m_bForceEnding)
            return true;

        m_nTempBMove += 1;
        // The last block to reach the centre shows the traces; true is returned only when this
        // starts the first-launch title animation.
        if (m_nTempBMove >= Blocks.Count)
        {
            BlockTraceActive(true);
            if (m_nPhase == 1 && !m_bOnlyViewBlockAni)
            {
                StartTitleAni();
                return true;
            }
            else if (m_nPhase > 1)
            {
                TitleLogo.transform.GetComponent<GarronixElasticScale>().PlayButtonAni(1.1f, 0f, 0.5f);
            }
        }
        return false;
    }

    private void OnCompleteIntroBlockMove()
    {
        m_nTempBlockMove += 1;
        if (m_nTempBlockMove >= Blocks.Count)
        {
            CompleteBlockAnimation();

            // The next round waits 1.2 s, so the loop keeps running after the hand-off.
            StartIntroBlockAni(1.2f);
        }
    }

    private void OnCompleteTitleAniMove()
    {
        for (int i = 0; i < Blocks.Count; i++)
        {
            // Sends block i out at i × 72°, with 0° pointing right, which spreads five blocks
            // evenly around a circle.
            Blocks[i].MoveScatter(Quaternion.Euler(0, 0, i * 72) * Vector3.right);
        }

        if (TitleLogo.gameObject.activeInHierarchy)
        {
            // The logo moves on to y=392 only while it is still shown.
            TitleLogo.transform.GetComponent<GarronixElasticMove>().PlayAni(TitleLogo.transform.localPosition, Vector3.up * 392);
            TitleLogo.transform.GetComponent<GarronixElasticScale>().PlayButtonAni(1.1f, 0f, 0.7f, 1, false);
        }
    }

    private void OnClickSkipBtnHandler(UIWidgetContainer skipBtn)
    {
        m_bEndIntro = true;
        IntroScript.Instance.SkipIntroBlockAnimation();

        // Skipping hides the traces at once through their "_TintColor" alpha instead of fading
        // them.
        for (int i = 0; i < BlockTraces.Length; i++)
        {
            Color col = TraceBaseColors[i];
            col.a = 0;
            TraceRenderers[i].material.SetColor("_TintColor", col);
        }

        skipBtn.gameObject.SetActive(false);

        SoundCenter.GetInstance().PlaySound("Sounds/Common/NormalClickSnd");
    }

    private void OnUpdateFadeOutBlockTrace(float val)
    {
        for (int i = 0; i < BlockTraces.Length; i++)
        {
            Color col = TraceBaseColors[i];
            // The eased value runs from 0 to 1, so 0.25 gives an alpha of 0.75.
            col.a = 1 - val;
            TraceRenderers[i].material.SetColor("_TintColor", col);
        }
    }
}

/// <summary>
/// A plain value holder whose constructor copies its arguments into the matching fields.
/// </summary>
public struct ScreenMargins
{
    public int Count;
    public int Spacing;
    public int Margin;
    public int Padding;
    public int Offset;
    public ScreenMargins(int _count, int _spacing = 0, int _block = 0, int _margin = 0, int _padding = 0, int _offset = 0)
    {
        Count = _count;
        Spacing = _spacing;
        Margin = _margin;
        Padding = _padding;
        Offset = _offset;
    }
};
