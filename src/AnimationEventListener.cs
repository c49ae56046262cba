/*
 * Rebroadcasts each animation event name as an AnimationEvent tagged with one shared dispatch
 * name.
 */
using UnityEngine;

public class AnimationEventListener : EventDispatcher {

	public static string DispatchEventName = "AnimationEventListenerDispatch";
	
	public virtual void OnTriggerAnimationEvent(string AnimationEventName){
		DispatchEvent(new AnimationEvent(DispatchEventName,AnimationEventName));
	}
}
