/*
 * Moves the object in local space between two points, with separate AnimationCurves shaping X and
 * Y progress. PlayAni stores optional callbacks in fields and starts a coroutine that places the
 * object at the start, waits the delay, calls the start callback, then updates position each
 * frame.
 */
using UnityEngine;
using System.Collections;
using System;
public class GarronixElasticMove : MonoBehaviour
{
    public float DefaultDelay;
    public AnimationCurve XCurve;
    public AnimationCurve YCurve;
    public static string CompleteMoveName = "completeElasticMove";

    Action<float> _actionPosition;
    Action _actionEnd;
    Action _actionStart;

    public float DefaultDuration = 3;

    public void PlayAni(Vector3 from, Vector3 to
        , Action<float> actionPosition = null
        , Action actionEnd = null
        ,Action actionStart =null
        ,float duration_ = -1
        ,float delay_ = -1
        ){

        if (duration_ == -1)
            duration_ = DefaultDuration;
        if (delay_ == -1)
            delay_ = DefaultDelay;

        // The callbacks are replaced before the earlier run is stopped, so an interrupted move
        // never calls its end callback.
        _actionPosition = actionPosition;
        _actionEnd = actionEnd;
        _actionStart = actionStart;
        StopAllCoroutines();

        if(gameObject.activeSelf)
        StartCoroutine(PlayAniCoroutine(from, to, duration_, delay_));
    }
    
    IEnumerator PlayAniCoroutine(Vector3 from, Vector3 to, float duration_, float delay_)
    {
        transform.localPosition = from;
        yield return new WaitForSeconds(delay_);
        float e = 0, now = 0,sx = from.x,dx = to.x,sy = from.y,dy = to.y;

        if(_actionStart != null)
        {
            _actionStart();
        }

        while (true)
        {
            // LerpUnclamped lets curve values outside 0..1 overshoot the endpoints; Z stays at
            // from.z.
            now = (e += Time.deltaTime) / duration_;

            transform.localPosition = new Vector3(
                Mathf.LerpUnclamped(sx, dx, XCurve.Evaluate(now)),
                Mathf.LerpUnclamped(sy, dy, YCurve.Evaluate(now)),
                from.z);

            if (_actionPosition != null)
            {
                _actionPosition(now);
            }

            // The check comes after the update, so the last frame evaluates the curves at now at
            // or just past 1.
            if (now >= 1)
                break;

            yield return null;

        }

        if (_actionEnd != null)
        {
            _actionEnd();
        }
    }

    public void StopAni()
    {
        StopAllCoroutines();
    }
}
