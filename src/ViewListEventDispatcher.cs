/*
 * Turns hover and press callbacks into MouseEvents sent through the base dispatcher, and while
 * pressed reports pointer movement on each frame it changes.
 */
using UnityEngine;
using System.Collections;

public class ViewListEventDispatcher : EventDispatcher {
	
	public Camera EventCamera;
	
	public bool ColliderEnabled {
		get {
			Collider c = GetComponent<Collider>(); 
			return (c != null && c.enabled);
		}
		
		set {
			Collider c = GetComponent<Collider>();
			if(c == null) return;
			
			if(c.enabled != value)
				c.enabled = value;
		}
	}

	protected override void OnHover(bool isOver) {
		DispatchEvent(new MouseEvent(isOver? MouseEvent.MouseOver : MouseEvent.MouseOut, Vector3.zero));
	}

	
	protected override void OnPress (bool pressed)
	{
        DispatchEvent(new MouseEvent(pressed? MouseEvent.MouseDown : MouseEvent.MouseUp, Input.mousePosition));
		
		// Starting the coroutine by name lets the release stop it by name; it sends MouseMove only
		// when the mouse position differs from the last frame.
		if(pressed) StartCoroutine("OnMouseMove__Handler");
		else StopCoroutine("OnMouseMove__Handler");
	}
	
	protected IEnumerator OnMouseMove__Handler() { 
		Vector3 mp = Input.mousePosition;
		Vector3 oldMp = mp;

		while(true) {
			mp = Input.mousePosition;
			
			if(mp != oldMp) {
                DispatchEvent(new MouseEvent(MouseEvent.MouseMove, mp));
			}

			oldMp = mp;
			yield return null;
		}
	}
	
}
