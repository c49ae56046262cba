/*
 * Overrides the base list's release and tween-time rules for the collection list. On release it
 * removes the drag listeners and then takes one of four actions. It settles on the current target,
 * stops the flick when nothing moved, bounces back when dragged past the limits, or flicks to a
 * whole-numbered cue point.
 */
using UnityEngine;
using GARRONIX;

public class CollectionList : ViewList
{
	protected override void OnMouseUpHandler(MouseEvent e)
	{
		Dispatcher.RemoveEventListener(MouseEvent.MouseUp, gameObject, "OnMouseUpHandler");
		Dispatcher.RemoveEventListener(MouseEvent.MouseMove, gameObject, "OnMouseMoveHandler");
		// Records whether the current position lies within the scroll limits, which decides
		// between settling or stopping and bouncing back.
		bool insideFlick = CurrentCuePoint >= MinLimit && CurrentCuePoint <= MaxLimit;
		if (!HasDragged)
		{
			if (insideFlick)
			{
				if (!CurrentCuePoint.Equals(TargetCuePoint))
				{
					AssignMoveCuePoint(new TweenSettings(TargetCuePoint, float.NaN, true, true, false));
				}
				return;
			}
		}
		HasDragged = false;
		if (!DragExceeded)
		{
			if (!CurrentCuePoint.Equals(TargetCuePoint))
			{
				AssignMoveCuePoint(new TweenSettings(TargetCuePoint, float.NaN, true, true, false));
			}
			return;
		}
		// When the drag has returned to a whole-numbered starting cue inside the limits, the flick
		// ends with no tween.
		if (TargetCuePoint == DragStartCuePoint)
		{
			if (insideFlick && TargetCuePoint % 1f == 0f)
			{
				RemoveFlickEvent();
				return;
			}
		}
		if (CurrentCuePoint > MaxLimit || CurrentCuePoint < MinLimit)
		{
			IsFlicking = true;
			ReposMoveFlick();
			FlickVelocity = 0;
			SoundCenter.GetInstance().PlaySound("Sounds/ReturnSnd");
		}
		else
		{
			if (CurrentCuePoint.Equals(FlickStartCuePoint))
			{
				return;
			}
			// The flick distance is capped at one less than the number of visible lines. The
			// result is rounded to a whole cue and clamped into the limits.
			float speed = Mathf.Min((float)(VisibleLineCount - 1), Easing.ReturenEquation(0, 0, 1, 2.5f, TargetCuePoint - DragStartCuePoint));
			float newFrame = Mathf.Max(MinLimit, Mathf.Min(MaxLimit, (float)Mathf.RoundToInt(TargetCuePoint - speed)));
			AssignMoveCuePoint(new TweenSettings(newFrame, float.NaN, true, true, false));
			DispatchEvent(new GameEvent(ViewList.FlickStartEventType));
		}
	}
	
	protected override float GetTweenTime()
	{
		// Tween time is truncated to hundredths and kept between 0 and 3 seconds.
		return Mathf.Max(0f, Mathf.Min(3f, Mathf.Floor(Easing.ReturenEquation(5f, 3f, 1f, 0.8f, Mathf.Abs(CurrentCuePoint - TargetCuePoint)) * 100f) / 100f));
	}
}
