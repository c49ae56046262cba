/*
 * Slides this object's local position from a start point to a destination, then adds a dying
 * back-and-forth along the line of travel and dispatches SlideCompleteEvent. SlideMove cancels any
 * running slide on this component and starts a coroutine that waits the delay, eases x and y with
 * Easing.easeInBack over playTime while z stays at the destination's, and then runs the
 * oscillation frame by frame. Listeners receive the event only after the object has been snapped
 * exactly onto the destination.
 */
using UnityEngine;
using System.Collections;
using GARRONIX;

public class SlideMotion : EventDispatcher 
{
    /// <summary>
    /// Complete slide motion event string
    /// </summary>
    public static string SlideCompleteEvent = "completeSlideMotion";

    ////////////////////////////////////////////////////////////////////////////
    //  FUNCTION
    ////////////////////////////////////////////////////////////////////////////

    public void SlideMove(Vector3 ptStart, Vector3 ptDest, float playTime = 1f, float delay = 0f)
    {
        StopAllCoroutines();
        StartCoroutine(StartMotion(ptStart, ptDest, playTime, delay));
    }

    IEnumerator StartMotion(Vector3 ptStart, Vector3 ptDest, float playTime = 1f, float delay = 0f)
    {
        yield return new WaitForSeconds(delay);

        //	준비
        float st = Time.time;
        Vector3 calPosition = Vector3.zero;

        // 라디안 각도 구하기
        float rad = Mathf.Atan2(ptDest.y - ptStart.y, ptDest.x - ptStart.x);

        while (true)
        {
            //	이동
            float pt = (Time.time - st) / playTime;
            // pt is elapsed time over playTime; at 1 or more the slide part ends on this same
            // frame.
            calPosition.Set(Easing.easeInBack(ptStart.x, ptDest.x, pt), Easing.easeInBack(ptStart.y, ptDest.y, pt), ptDest.z);

            gameObject.transform.localPosition = calPosition;

            //	마무리
            if (pt >= 1f)
            {
                //  튕기는 값 설정
                float sinX = 0.31415926f;   // 2*PI / 20 = 껴서 한바퀴가 20 Frame 에 돌도록 설정 후 2*PI 는 지움
                float sinY = 0f;
                // Starting swing size in local units; shrinking it by 0.92 per frame drops it
                // below 1 after 64 frames, about three swings.
                float originFactor = 200f;
                Vector3 completePos = ptDest;

                while (true)
                {
                    float sinVal = Mathf.Sin(sinY);
                    float factor = originFactor * sinVal;
                    // Offsets from the destination along the travel direction by factor, which
                    // turns negative on half of each swing, so it overshoots both ways.
                    gameObject.transform.localPosition = completePos + Vector3.right * Mathf.Cos(rad) * factor + Vector3.up * Mathf.Sin(rad) * factor;
                    sinY += sinX;
                    originFactor *= 0.92f;

                    if (originFactor < 1f)
                    {
                        // 진동 끝
                        gameObject.transform.localPosition = completePos;
                        break;
                    }
                    else
                    {
                        yield return null;
                    }
                }

                DispatchEvent(new GameEvent(SlideCompleteEvent));
                yield break;
            }
            else
            {
                yield return null;
            }
        }
    }
}
