/*
 * Overrides the mouse-up handling of a ViewList. When a press ends, it decides whether to snap
 * back to the target cue point, stop, spring back from beyond the limits, or advance one step in
 * the flick direction.
 */
using UnityEngine;
using System;

public class HowtoPlayList : ViewList {
	public bool JCEPPOIAOAP { get { return IsInitialized; } }
	public float FHPHOLBJKMM { get { return CuePoint; } }
	protected override void OnMouseUpHandler(MouseEvent roEvent) {
		Dispatcher.RemoveEventListener(MouseEvent.MouseUp,gameObject,"OnMouseUpHandler");
		Dispatcher.RemoveEventListener(MouseEvent.MouseMove,gameObject,"OnMouseMoveHandler");

		// True when the current cue point lies within the scroll limits.
		bool b = CurrentCuePoint >= MinLimit && CurrentCuePoint <= MaxLimit;
		
		if(!HasDragged) {//리스트만 클릭한 경우,
			if(b) {//리스트클릭은 유효한 상황.
				if(!CurrentCuePoint.Equals(TargetCuePoint)) {
					AssignMoveCuePoint(new TweenSettings(TargetCuePoint,float.NaN,true,true,false));
				}
				return;
			}
		}
		HasDragged = false;
		
		if(!DragExceeded) {
			if(!CurrentCuePoint.Equals(TargetCuePoint)) {
				AssignMoveCuePoint(new TweenSettings(TargetCuePoint,float.NaN,true,true,false));
			}
			return;
		}
		
		if(TargetCuePoint == DragStartCuePoint) {
			if(b) {
				// A whole-number target sits exactly on an item. Since the drag ended where it
				// started, the flick event is removed instead of moving.
				if(TargetCuePoint % 1f == 0) {
					RemoveFlickEvent();
					return;
				}
			}
		}
		
		if(CurrentCuePoint > MaxLimit || CurrentCuePoint < MinLimit) {
			IsFlicking = true;
			ReposMoveFlick();
			SoundCenter.GetInstance().PlaySound("Sounds/ReturnSnd",false);
		} else {
			if(CurrentCuePoint.Equals(FlickStartCuePoint)) {
				return;
			}
			// Steps one item from the target in the drag direction, clamped to the limits. For
			// example, with target 2, movement past the flick start and limits 0..4, the result is
			// 3.
			float cuePoint = Mathf.Max(MinLimit,Mathf.Min(MaxLimit,TargetCuePoint + (CurrentCuePoint > FlickStartCuePoint ? 1f : -1f)));
			AssignMoveCuePoint(new TweenSettings(cuePoint,float.NaN,true,true,false));
			
			DispatchEvent(new GameEvent(ViewList.FlickStartEventType));
		}
	}
}
