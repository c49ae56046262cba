using UnityEngine;
using System.Collections;

public class ElasticSlideMotion : EventDispatcher
{
    /// <summary>
    /// Progress finish event string
    /// </summary>
    public static string ElasticSlideCompleteEvent = "completeElasticSlideMotion";
    /// <summary>
    /// Movement rate
    /// </summary>
    private float _moveRatio = 0.85f;
    /// <summary>
    /// Diff rate
    /// </summary>
    private float _diffRatio = 0.1f;

    /////////////////////////////////////////////////////////////////////////
    //  FUNCTIONS
    /////////////////////////////////////////////////////////////////////////
    public ElasticSlideMotion()
    {
    }

    /// <summary>
    /// Restarts the motion from ptStart; StopAllCoroutines cancels any slide already running on
    /// this component, so only the latest call dispatches the complete event.
    /// </summary>
    public void SlideMove(Vector3 ptStart, Vector3 ptDest, float delay = 0f, float moveRatio = 0.85f, float diffRatio = 0.1f)
    {
        // set movement rate
        _moveRatio = moveRatio;
        _diffRatio = diffRatio;

        StopAllCoroutines();
        StartCoroutine(StartMotion(ptStart, ptDest, delay));
    }

    IEnumerator StartMotion(Vector3 ptStart, Vector3 ptDest, float delay = 0f)
    {
        yield return new WaitForSeconds(delay);

        Vector3 totMove = Vector3.zero;

        // Initialize 시작 위치로 이동
        gameObject.transform.localPosition = ptStart;

        // Each frame adds 10% of the remaining gap to the velocity and keeps 85% of it, so the
        // panel overshoots and springs back; it stops once a frame's step is 0.1 units or less,
        // which may leave it slightly off ptDest.
        while (true)
        {
            // 새로운 이동값을 구합니다.
            totMove += (ptDest - gameObject.transform.localPosition) * _diffRatio;

            // 바운스. 바운스될때는 이동량을 줄여준다.
            totMove *= _moveRatio;

            // 이동 적용
            gameObject.transform.localPosition += totMove;

            // 기본 이동값보다 적으면 중단
            if (totMove.magnitude <= Mathf.Pow(0.1f, 1))
            {
                DispatchEvent(new GameEvent(ElasticSlideCompleteEvent));
                yield break;
            }

            // Steps once per rendered frame, so the settle time depends on frame rate, not
            // seconds.
            yield return new WaitForEndOfFrame();
        }
    }
}
