/*
 * Plays a repeating scale animation whose X and Y come from two AnimationCurves times RestScale,
 * with Z held fixed. PlayButtonAni fills -1 arguments from defaults, optionally stops earlier
 * runs, and starts a coroutine that replays the curves until the repeat count is reached, then
 * calls the end callback.
 */
using UnityEngine;
using System.Collections;
using System;
public class GarronixElasticScale : MonoBehaviour
{

    public bool HoverAni;
    public float DefaultDelay;
    public AnimationCurve ScaleXCurve;
    public AnimationCurve ScaleYCurve;

    Action _actionEnd;

    public bool PressAni = true;
    public float DefaultDuration = 3;
    public float DefaultScale = 1;
    public int LoopCount = -1;
    public float RestScale = 1;

    public void PlayButtonAni(float duration_ = -1
        , float interval_ = -1
        , float delay_ = -1
        , int repat_ = -1
        ,bool destoryPrevios = true
        , Action actionEnd = null)
    {

        if (duration_ == -1)
            duration_ = DefaultDuration;
        if (interval_ == -1)
            interval_ = DefaultScale;
        if (delay_ == -1)
            delay_ = DefaultDelay;

        _actionEnd = actionEnd;

        // With destoryPrevios false, an earlier run keeps going, and both coroutines write
        // localScale each frame.
        if (destoryPrevios)
        StopAllCoroutines();

        if (gameObject.activeInHierarchy)
        StartCoroutine(PlayButtonAniCoroutine(duration_, interval_, delay_, repat_));
    }

    IEnumerator PlayButtonAniCoroutine(float duration_, float interval_, float delay_, int repat_)
    {
        yield return new WaitForSeconds(delay_);

        float e = 0, now = 0,count = 0;
            
            float sZ = transform.localScale.z;

        while (true)
        {
            now = (e += Time.deltaTime) / duration_;

            transform.localScale = new Vector3(ScaleXCurve.Evaluate(now) * RestScale,ScaleYCurve.Evaluate(now) * RestScale, sZ);

            // Each finished pass resets the timer and is counted; repat_ 2 ends after the second
            // pass, while -1, as OnHover and OnPress request, never ends.
            if (now >= 1)
            {
                e = 0;

                count++;

                if (count >= repat_ && repat_ != -1)
                {
                    break;
                }

                // After the interval wait, the loop still yields one frame before the next pass
                // starts.
                yield return new WaitForSeconds(interval_);
            }

            yield return null;

        }

        if (_actionEnd != null)
        {
            _actionEnd();
        }

    }

    public void StopButtonAni()
    {
        transform.localScale = Vector3.one * RestScale;
        StopAllCoroutines();
    }

    private void OnDisable()
    {
        // Resets to unit scale, not to RestScale as StopButtonAni does.
        transform.localScale = Vector3.one;
    }

    public void OnHover(bool hover)
    {
        if (!enabled)
            return;
        
        if (hover && HoverAni)
        {
            PlayButtonAni();
        }
    }
    
    public void OnPress(bool hover)
    {
        if (!enabled)
            return;
        
        if (hover && PressAni)
        {
            PlayButtonAni();
        }
    }
}
