using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Intro block.
/// </summary>
public class IntroBlock : EventDispatcher
{
    /// <summary>
    /// The rubber-effect block body.
    /// </summary>
    public RubberEffect_garronix BlockBody;

    /// <summary>
    /// The block renderer.
    /// </summary>
    public Renderer BlockRenderer;

    /// <summary>
    /// The elastic scale target.
    /// </summary>
    public GameObject ScaleTarget;

    /// <summary>
    /// Whether the animation is paused.
    /// </summary>
    bool isPaused;

    /// <summary>
    /// The order number.
    /// </summary>
    int orderNumber;

    /// <summary>
    /// The move sign.
    /// </summary>
    int moveSign;

    /// <summary>
    /// The size block.
    /// </summary>
    float blockSize;

    /// <summary>
    /// The original pos.
    /// </summary>
    Vector3 originalPos;

    /// <summary>
    /// The start pos.
    /// </summary>
    Vector3 startPos;

    /// <summary>
    /// The end pos.
    /// </summary>
    Vector3 endPos;

    /// <summary>
    /// The end rotate.
    /// </summary>
    Vector3 endRotation;

    /// <summary>
    /// The completion callback.
    /// </summary>
    Action onComplete;

    /// <summary>
    /// The ani mgr.
    /// </summary>
    IntroBlockAni aniManager;

    /// <summary>
    /// The effect renderer.
    /// </summary>
    Renderer traceRenderer;

    /// <summary>
    /// The effect color.
    /// </summary>
    Color traceColor;

    /// <summary>
    /// Gets a value indicating whether this instance is pause ani.
    /// </summary>
    public bool IsPaused
    {
        get{
        return isPaused;
        }
    }

    /// <summary>
    /// Sets the block.
    /// </summary>
    /// <param name="scale">Scale.</param>
    /// <param name="orderNumber">Order number.</param>
    /// <param name="index">Index.</param>
    /// <param name="onComplete">Completion callback.</param>
    /// <param name="aniManager">Animation manager.</param>
	public void SetBlock(Vector3 scale, int orderNumber, int index,
        Action onComplete, IntroBlockAni aniManager)
    {
		isPaused = false;
		this.orderNumber = orderNumber;
        this.onComplete = onComplete;
        this.aniManager = aniManager;

		transform.localScale = scale;
        blockSize = scale.x;
		// Stacks blocks vertically by order: order 2 sits at zero, order 0 two block heights up.
		// Only scale.x is used, so blocks are assumed uniform in size.
		originalPos = Vector3.up * (2 - orderNumber) * blockSize;

        BlockBody.AssignBlockTouchTran(transform.parent);
        ScaleTarget.GetComponent<GarronixElasticScale>().RestScale = ScaleTarget.transform.localScale.x;

        // orderNumber must be a valid index into both manager arrays, or this throws.
        traceRenderer = aniManager.TraceRenderers[orderNumber];
        traceColor = aniManager.TraceBaseColors[orderNumber];
    }

    /// <summary>
    /// 移动
    /// </summary>
    /// <param name="direction">Direction.</param>
    /// <param name="blockType">Block type.</param>
    /// <param name="delay">wait time.</param>
    public void Move(Vector3 direction, int blockType, float delay = 0f)
    {
        // Hidden until the random start delay in ExecMove has passed, so no block shows at its old
        // pose meanwhile.
        ScaleTarget.SetActive(false);
        ChangeBlockType(blockType);

        // Cancels any running move or scatter so two coroutines never drive the same transform.
        StopAllCoroutines();
        StartCoroutine(ExecMove(direction, delay));
	}

    /// <summary>
    /// 块散开动画.
    /// </summary>
    /// <returns>The move.</returns>
    /// <param name="direction">Direction.</param>
    /// <param name="delay">wait time.</param>
    IEnumerator ExecMove(Vector3 direction, float delay)
    {
        //移动方向.
        moveSign = UnityEngine.Random.Range (0, 5) >= 3 ? 1 : -1;
        //移动距离.
        int distance = 5;

        // Start is placed five block widths behind the resting spot so the first slide ends
        // exactly at originalPos. With blockSize 1, moveSign 1 and direction right, start is 5
        // left of originalPos.
        startPos = originalPos + (direction * (-1) * moveSign * distance * blockSize);
		endPos = startPos + (direction * moveSign * distance * blockSize);
		transform.localPosition = startPos;
		transform.localRotation = Quaternion.identity;

        // A 90 degree roll per block width travelled makes the cube look like it tumbles. Five
        // widths gives 450 degrees about the axis from GetRotateAngAsTouchdir.
        endRotation = GetRotateAngAsTouchdir(direction) * moveSign * distance * 90;

        //移动持续时间.
        float duration = 0.35f + UnityEngine.Random.Range(0f, 0.2f);
        float elapsed = 0, progress = 0;

        yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 0.35f) + delay);
        ScaleTarget.SetActive(true);

        BlockBody.SetForceSleep(false);
        BlockBody.ResetToOriginVertex();

        // Int Range(0, 3) yields 0, 1 or 2, so this pop fires about one time in three.
        if (UnityEngine.Random.Range (0, 3) == 0)
        {
            yield return new WaitForSeconds(0.5f + UnityEngine.Random.Range(0f, 0.5f));
            ScaleTarget.GetComponent<GarronixElasticScale>().PlayButtonAni(-1f, -1f, 0, 1, true, null);
            yield return new WaitForSeconds(0.5f + UnityEngine.Random.Range(0f, 0.5f));
        }

        while (true)
        {
            if (isPaused)
            {
                yield return new WaitForSeconds(0.1f);
                continue;
            }

            // Both phases advance on wall-clock Time.deltaTime but yield WaitForFixedUpdate, so
            // steps per second follow the physics rate while progress follows real time. Progress
            // can overshoot 1; the block below snaps to the exact end.
            progress = (elapsed += Time.deltaTime) / duration;
			transform.localPosition = GARRONIX.Easing.NormalLerp(startPos, endPos, progress);
            transform.localRotation = Quaternion.Euler(endRotation * progress);

            if (progress >= 1f)
            {
                transform.localPosition = endPos;
                transform.localRotation = Quaternion.Euler(endRotation);

                // When the manager returns true the block stays parked at the centre and the
                // coroutine ends without the exit slide, so onComplete is not called from here.
                if (aniManager.OnCompleteIntroBlockCentertMove())
                {
                    break;
                }

                if (UnityEngine.Random.Range(0, 3) == 0)
                {
                    yield return new WaitForSeconds(1f);
                    ScaleTarget.GetComponent<GarronixElasticScale>
                        ().PlayButtonAni(-1f, -1f, 0, 1, true, null);
                    yield return new WaitForSeconds(0.5f + UnityEngine.Random.Range(0f, 0.5f));
                }

                yield return new WaitForSeconds(1.5f + UnityEngine.Random.Range(0f, 0.5f));
                // The trail is reset to full base colour before the exit slide fades it out.
                traceRenderer.material.SetColor("_TintColor", traceColor);
                distance = 7;
                elapsed = 0;
                startPos = endPos;
                endPos = startPos + (direction * moveSign * distance * blockSize);
                endRotation = GetRotateAngAsTouchdir(direction) * moveSign * distance * 90;
                duration = 0.7f + UnityEngine.Random.Range(0f, 0.1f);
                // Rotation restarts from identity so the exit roll is measured from zero, not
                // added on top of the first roll.
                transform.localRotation = Quaternion.identity;
                Color fadeColor = traceColor;
                while (true)
                {

                    if (isPaused)
                    {
                        yield return new WaitForSeconds(0.1f);
                        continue;
                    }

                    progress = (elapsed += Time.deltaTime) / duration;
                    transform.localPosition = GARRONIX.Easing.NormalLerp(startPos, endPos, progress);
                    transform.localRotation = Quaternion.Euler(endRotation * progress);
                    // Alpha starts at 1 and eases to 0 as progress reaches 1. Past 1 the value can
                    // leave the 0 to 1 range for one frame before the snap.
                    fadeColor.a = GARRONIX.Easing.easeOutQuad(0f, 1f, 1f - progress);
                    traceRenderer.material.SetColor("_TintColor", fadeColor);

                    if (progress >= 1f)
                    {
                        transform.localPosition = endPos;
                        transform.localRotation = Quaternion.Euler(endRotation);
                        // Hidden before onComplete so the callback sees the block already gone.
                        ScaleTarget.SetActive(false);
                        if(onComplete != null)
                        {
                            onComplete();
                        }

                        break;
                    }
                    yield return new WaitForFixedUpdate();
                }
                break;
            }
            yield return new WaitForFixedUpdate();
        }
	}

    /// <summary>
    /// 消散动画.
    /// </summary>
    /// <param name="direction">Direction.</param>
    public void MoveScatter(Vector3 direction)
    {
        StopAllCoroutines();
        // Coroutines cannot start on an inactive object, so the call returns with nothing running
        // and onComplete never fires.
        if(!gameObject.activeInHierarchy)
        {
            return;
        }

        StartCoroutine(ExecMoveScatter(direction));
    }

    /// <summary>
    /// 消散动画.
    /// </summary>
    /// <returns>The move scatter.</returns>
    /// <param name="direction">Direction.</param>
    private IEnumerator ExecMoveScatter(Vector3 direction)
    {
        int distance = 7;
        float elapsed = 0, progress = 0;
        // Scatters from wherever the block is now, even mid-slide, and reuses the moveSign from
        // the last ExecMove.
        startPos = transform.localPosition;
        endPos = startPos + (direction * moveSign * distance * blockSize);
        endRotation = GetRotateAngAsTouchdir(direction) * moveSign * distance * 90;
        float duration = 0.7f + UnityEngine.Random.Range(0f, 0.1f);
        transform.localRotation = Quaternion.identity;

        Color fadeColor = traceColor;

        while (true)
        {
            progress = (elapsed += Time.deltaTime) / duration;
            transform.localPosition = GARRONIX.Easing.NormalLerp(startPos, endPos, progress);
            transform.localRotation = Quaternion.Euler(endRotation * progress);
            // Unlike the normal exit this fade is linear, and it ignores isPaused.
            fadeColor.a = 1f - progress;
            traceRenderer.material.SetColor("_TintColor", fadeColor);

            if (progress >= 1f)
            {
                transform.localPosition = endPos;
                transform.localRotation = Quaternion.Euler(endRotation);
                ScaleTarget.SetActive(false);
                if (onComplete != null)
                {
                    onComplete();
                }

                break;
            }
            yield return new WaitForFixedUpdate();
        }

    }

    /// <summary>
    /// Changes the type of the block.
    /// </summary>
    /// <param name="blockType">Block type.</param>
    void ChangeBlockType(int blockType)
    {
        BlockRenderer.material = BlockManager.Instance.BlockMaterials[blockType];
    }

    /// <summary>
    /// 获得以 direction 为touch方向的 rotate方向.
    /// </summary>
    /// <returns>The rotate ang as touchdir.</returns>
    /// <param name="direction">Direction.</param>
    private Vector3 GetRotateAngAsTouchdir(Vector3 direction)
    {
        // Rotates the travel direction 90 degrees about Z (left maps to up), giving the axis a
        // cube rolls around when moving that way.
        return Quaternion.FromToRotation(Vector3.left, Vector3.up) * direction;
    }

    /// <summary>
    /// Pauses the ani.
    /// </summary>
    /// <param name="pause">Pause.</param>
    public void PauseAni(bool pause)
    {
		// Only the ExecMove loops read this flag, and they check it every 0.1 seconds, so resuming
		// can lag by up to that long.
		isPaused = pause;
	}

    /// <summary>
    /// Raises the start move block handler event.
    /// </summary>
    private void OnStartMoveBlockHandler()
    {
        BlockBody.ResetToOriginVertex();
        BlockBody.SetForceSleep(false);
    }

    /// <summary>
    /// Raises the update move block handler event.
    /// </summary>
    /// <param name="progress">Progress.</param>
    private void OnUpdateMoveBlockHandler(float progress) {
        transform.localPosition = GARRONIX.Easing.NormalLerp (startPos, endPos, progress);
        transform.localRotation = Quaternion.Euler (endRotation * progress);
    }

    /// <summary>
    /// Raises the complete move block handler event.
    /// </summary>
    private void OnCompleteMoveBlockHandler() {
        transform.localPosition = endPos;
        transform.localRotation = Quaternion.Euler (endRotation);
    }
}
