/*
 * Two dispatchers keep lists of listeners, each identified by target, event type and handler name
 * and sorted by ascending priority. They deliver an event by calling SendMessage with the handler
 * name on each active target. An event raised during a dispatch pass is queued, and the queue
 * drains after the pass. A listener added during a pass is held back until the pass ends.
 * EventDispatcher is a component that writes its own object into each event and turns hover and
 * press notifications into mouse events. SimpleEventDispatcher is a plain object with the same
 * list logic. GameEvent and MouseEvent carry the type string.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EventDispatcher: MonoBehaviour, IComparer<EventListener> {

	/// <summary>
	/// True for the length of one dispatch pass; while it is set, new listeners and new events are
	/// queued instead of applied.
	/// </summary>
	protected bool isDispatching;

	protected List<EventListener> listeners;

	/// <summary>
	/// Events raised during a pass; they are dispatched in arrival order once the pass ends.
	/// </summary>
	protected List<GameEvent> pendingEvents;

	/// <summary>
	/// Listeners added during a pass; they stay out of the list until the pass ends.
	/// </summary>
	protected List<EventListener> pendingListeners;
	
	protected virtual void InitEventDispatch()
	{
		listeners = new List<EventListener>();
		pendingEvents = new List<GameEvent>();
		pendingListeners = new List<EventListener>();
	}

	/// <summary>
	/// AddEventListener, RemoveEventListener and DispatchEvent also create the lists when they are
	/// missing, so listeners can be added before the component is enabled.
	/// </summary>
	protected virtual void OnEnable()
	{
		if (listeners == null)
		{
			InitEventDispatch();
		}
	}

	public void AddEventListener(string eventType, GameObject target, string handler, int priority = 0, bool removeAfterDispatch = false, string label = "")
	{
		if (listeners == null)
		{
			InitEventDispatch();
		}

		EventListener listener = new EventListener(target, eventType, handler, priority, removeAfterDispatch, label);
		if (isDispatching)
		{
			pendingListeners.Add(listener);
			return;
		}
		// Unity's == null is true for destroyed objects, so every add purges listeners whose
		// target has been destroyed.
		for (int i = listeners.Count - 1; i >= 0; i--)
		{
			if (listeners[i].Target == null)
			{
				listeners.RemoveAt(i);
			}
		}
		// A listener that matches on target, type and handler is not added a second time, so
		// re-adding it with a new priority keeps the old priority.
		if (listeners.Find((EventListener _f) => { return _f.CompareEventObj(listener); }) == null)
		{
			listeners.Add(listener);
			// Sorts by ascending priority. For example, priorities 5, 0 and 10 sort to 0, 5, 10,
			// and because dispatch walks from the end, 10 runs first.
			listeners.Sort((EventListener _a, EventListener _b) => { return _a.Priority.CompareTo(_b.Priority); });
		}
	}

	public bool RemoveEventListener(string eventType, GameObject target, string handler)
	{
		if (listeners == null)
		{
			InitEventDispatch();
		}
		bool flag = false;
		// Removes every match, walking backwards so that RemoveAt does not shift entries that have
		// not been checked yet.
		for (int i = listeners.Count - 1; i >= 0; i--)
		{
			if (listeners[i].CompareEventObjParam(target, eventType, handler))
			{
				flag = true;
				listeners.RemoveAt(i);
			}
		}
		return flag;
	}

	/// <summary>
	/// Matches on target alone, so it drops that object's listeners for every event type and
	/// handler.
	/// </summary>
	public bool RemoveEventListenerObj(GameObject target)
	{
		bool flag = false;
		for (int i = listeners.Count - 1; i >= 0; i--)
		{
			if (listeners[i].Target == target)
			{
				flag = true;
				listeners.RemoveAt(i);
			}
		}
		return flag;
	}

		
	public void RegisterRemoveEventListener(string eventType, GameObject target, string handler)
	{
		// Each request runs its own delayed removal, so several can be pending at a time.
		StartCoroutine("RemoveEventListenerFromRegister", new EventListener(target, eventType, handler, 0, false, string.Empty));
	}

	/// <summary>
	/// Yielding null postpones the removal by one frame, so the listener still gets events
	/// dispatched in the rest of the current frame.
	/// </summary>
	private IEnumerator RemoveEventListenerFromRegister(EventListener listener)
	{
		yield return null;
		RemoveEventListener(listener.EventType, listener.Target, listener.Handler);
	}

	public bool DispatchEvent(GameEvent data)
	{
		if (listeners == null)
		{
			InitEventDispatch();
		}

		// A dispatch started from inside a handler is queued and returns false, even when
		// listeners would match it.
		if (isDispatching)
		{
			pendingEvents.Add(data);
			return false;
		}
		isDispatching = true;
		bool flag = false;
		// Overwrites any target the caller set with this dispatcher's own object.
		data.Target = gameObject;
		// Walks a copy from the highest index down, so with the ascending priority sort the highest
		// priority runs first; listeners removed during the walk are skipped.
		EventListener[] snapshot = listeners.ToArray();
		for (int i = snapshot.Length - 1; i >= 0; i--)
		{
			// A handler may remove listeners not yet reached; those are no longer in the list and
			// are not called.
			if (!listeners.Contains(snapshot[i]))
			{
				continue;
			}
			EventListener listener = snapshot[i];
			if (listener.EventType == data.EventType)
			{
				GameObject target = listener.Target;
				if (target != null)
				{
					// An inactive target gets no call but still counts as a match. A one-shot
					// listener is removed even when its target was inactive.
					if (target.activeInHierarchy)
					{
						// SendMessage calls the method named Handler on every component of the
						// target and passes the event as the argument.
						target.SendMessage(listener.Handler, data);
					}
					if (listener.RemoveAfterDispatch)
					{
						RemoveEventListener(listener.EventType, listener.Target, listener.Handler);
					}
				}
				// The flag means some listener of this type was found, even one whose target has
				// been destroyed.
				flag = true;
			}
		}
		isDispatching = false;
		if (pendingListeners.Count > 0)
		{
			// Queued listeners go through AddEventListener for the null purge, duplicate check and
			// priority sort.
			foreach (EventListener pending in pendingListeners)
			{
				AddEventListener(pending.EventType, pending.Target, pending.Handler, pending.Priority, pending.RemoveAfterDispatch, pending.Label);
			}
			pendingListeners.Clear();
		}
		// Only the first queued event is taken here; its own DispatchEvent call takes the next
		// one, so the queue drains in order through recursion. Listeners queued during the pass
		// are already in the list by then, so they receive these events.
		if (pendingEvents.Count > 0)
		{
			GameEvent t = pendingEvents[0];
			pendingEvents.RemoveAt(0);
			DispatchEvent(t);
		}
		return flag;
	}

	/// <summary>
	/// Exact match on target, type and handler; priority and the one-shot flag are ignored.
	/// </summary>
	public bool HasEventListener(string eventType, GameObject target, string handler)
	{
		foreach (EventListener current in listeners)
		{
			if (current.CompareEventObjParam(target, eventType, handler))
			{
				return true;
			}
		}
		return false;
	}

	public bool HasEventListener(string eventType)
	{
		foreach (EventListener current in listeners)
		{
			if (current.EventType == eventType)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Orders by priority alone, ascending, the same order as the sort applied when a listener is
	/// added.
	/// </summary>
	public int Compare(EventListener _x, EventListener _y)
	{
		return _x.Priority.CompareTo(_y.Priority);
	}

	/// <summary>
	/// Lists each listener's index and label in current list order, so the lowest priority comes
	/// first.
	/// </summary>
	public string DispAddEventList()
	{
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(string.Format("DispAddEventList   count :{0} \n", listeners.Count));
		for (int i = 0; i < listeners.Count; i++)
		{
			stringBuilder.Append(string.Format("{0}:{1}\n", i, listeners[i].Label));
		}
		return stringBuilder.ToString();
	}

	 

	/// <summary>
	/// isOver true dispatches MouseOver, false MouseOut; isPressed true dispatches MouseDown, false
	/// MouseUp.
	/// </summary>
	protected virtual void OnHover(bool isOver)
	{
		DispatchEvent(new MouseEvent((!isOver) ? MouseEvent.MouseOut : MouseEvent.MouseOver));
	}

	protected virtual void OnPress(bool isPressed)
	{
		DispatchEvent(new MouseEvent((!isPressed) ? MouseEvent.MouseUp : MouseEvent.MouseDown));
	}
}

/// <summary>
/// Follows the same listener rules without a GameObject: it leaves the event's target unchanged and
/// has no delayed removal, labels or mouse hooks.
/// </summary>
public class SimpleEventDispatcher: IComparer<EventListener>
{
	protected bool isDispatching;

	protected List<EventListener> listeners;

	protected List<GameEvent> pendingEvents;

	protected List<EventListener> pendingListeners;
	
	protected virtual void InitEventDispatch()
	{
		listeners = new List<EventListener>();
		pendingEvents = new List<GameEvent>();
		pendingListeners = new List<EventListener>();
	}

    public void AddEventListener(string eventType, GameObject target, string handler, int priority = 0, bool removeAfterDispatch = false)
	{

		if (listeners == null)
		{
			InitEventDispatch();
		}
		
		EventListener listener = new EventListener(target, eventType, handler, priority, removeAfterDispatch, string.Empty);

		if (isDispatching)
		{
			pendingListeners.Add(listener);
			return;
		}
		for (int i = listeners.Count - 1; i >= 0; i--)
		{
			if (listeners[i].Target == null)
			{
				listeners.RemoveAt(i);
			}
		}
		if (listeners.Find((EventListener _f) => { return _f.CompareEventObj(listener); }) == null)
		{

			listeners.Add(listener);
			listeners.Sort((EventListener _a, EventListener _b) => { return _a.Priority.CompareTo(_b.Priority); });
		}
	}

	public bool RemoveEventListener(string eventType, GameObject target, string handler)
	{
		if (listeners == null)
		{
			InitEventDispatch();
		}
		bool flag = false;
		for (int i = listeners.Count - 1; i >= 0; i--)
		{
			if (listeners[i].CompareEventObjParam(target, eventType, handler))
			{
				flag = true;
				listeners.RemoveAt(i);
			}
		}
		return flag;
	}

	public bool RemoveEventListenerObj(GameObject target)
	{
		if (listeners == null)
		{
			InitEventDispatch();
		}
		bool flag = false;
		for (int i = listeners.Count - 1; i >= 0; i--)
		{
			if (listeners[i].Target == target)
			{
				flag = true;
				listeners.RemoveAt(i);
			}
		}
		return flag;
	}



	public bool DispatchEvent(GameEvent data)
	{
        if (listeners == null)
        {
            InitEventDispatch();
        }
		if (isDispatching)
		{
			// Events queued during a pass are compared by GetHashCode. Neither GameEvent nor
			// MouseEvent overrides it here, so queuing the same instance twice keeps one copy.
			if (pendingEvents.Find((GameEvent _f) => { return _f.GetHashCode().Equals(data.GetHashCode()); }) == null)
			{
				pendingEvents.Add(data);
			}
			return false;
		}
		isDispatching = true;
		bool flag = false;
		// Walks the live list from the end. If handlers have removed entries so that i is past the
		// end, the walk stops.
		for (int i = listeners.Count - 1; i >= 0; i--)
		{
			if (i >= listeners.Count)
			{
				break;
			}
			EventListener listener = listeners[i];
			if (listener.EventType == data.EventType)
			{
				GameObject target = listener.Target;
				if (target != null)
				{
					if (target.activeInHierarchy)
					{
						target.SendMessage(listener.Handler, data);
					}
					if (listener.RemoveAfterDispatch)
					{
						RemoveEventListener(listener.EventType, listener.Target, listener.Handler);
					}
				}

				flag = true;

			}
		}
		isDispatching = false;
		if (pendingListeners.Count > 0)
		{
			// Queued listeners are appended as they are, without the duplicate check or the sort.
			// They therefore sit at the end of the list, and since dispatch walks from the end,
			// they run first until the next add re-sorts.
			listeners.AddRange(pendingListeners);
			pendingListeners.Clear();
		}
		if (pendingEvents.Count > 0)
		{
			GameEvent t = pendingEvents[0];
			pendingEvents.RemoveAt(0);
			DispatchEvent(t);
		}
		return flag;
	}

	public bool HasEventListener(string eventType, GameObject target, string handler)
	{
        if (listeners == null)
        {
            InitEventDispatch();
        }
		foreach (EventListener current in listeners)
		{
			if (current.CompareEventObjParam(target, eventType, handler))
			{
				return true;
			}
		}
		return false;
	}

	public bool HasEventListener(string eventType)
	{
		if (listeners == null)
		{
			InitEventDispatch();
		}
		foreach (EventListener current in listeners)
		{
			if (current.EventType == eventType)
			{
				return true;
			}
		}
		return false;
	}

	public int Compare(EventListener _x, EventListener _y)
	{
		return _x.Priority.CompareTo(_y.Priority);
	}
}

/// <summary>
/// Describes one subscription and cannot be changed after construction. Adding and removing
/// identify it by target, event type and handler name.
/// </summary>
public class EventListener
{
	private bool removeAfterDispatch;

	private int priority;

	private string eventType;

	private string handler;

	private string label;

	private GameObject target;

	public EventListener(GameObject target, string eventType, string handler, int priority = 0, bool removeAfterDispatch = false, string label = "")
	{
		this.target = target;
		this.eventType = eventType;
		this.handler = handler;
		this.priority = priority;
		this.removeAfterDispatch = removeAfterDispatch;
		this.label = label;
	}

	public GameObject Target
	{
		get
		{
			return this.target;
		}
	}

	public string EventType
	{
		get
		{
			return this.eventType;
		}
	}

	public string Handler
	{
		get
		{
			return this.handler;
		}
	}

	public int Priority
	{
		get
		{
			return this.priority;
		}
	}

	public bool RemoveAfterDispatch
	{
		get
		{
			return this.removeAfterDispatch;
		}
	}

	public bool CompareEventObj(EventListener other)
	{
		// Compares targets with Unity's == and strings by value; priority, the one-shot flag and
		// the label play no part.
		if (other.Target == Target && other.EventType == EventType && other.Handler == Handler)
		{
			return true;
		}
		return false;
	}

	public bool CompareEventObjParam(GameObject obj, string type, string handlerName)
	{
		// Compares targets by instance ID, so both the argument and this listener's target must be
		// non-null references.
		if (obj.GetInstanceID().Equals(Target.GetInstanceID()) && type == EventType && handlerName == Handler)
		{
			return true;
		}
		return false;
	}

	public string Label
	{
		get
		{
			return label;
		}
	}

	public override string ToString()
	{
		return string.Format("target:{0} type:{1} handler:{2}", Target, EventType, Handler);
	}
}

/// <summary>
/// 事件基类
/// </summary>
public class GameEvent
{

	/// <summary>
	/// Matched against each listener's event type by string equality.
	/// </summary>
	public string EventType;

	/// <summary>
	/// EventDispatcher fills this in with its own object at dispatch.
	/// </summary>
	public GameObject Target;

	public GameEvent(string eventType)
	{
		this.EventType = eventType;
	}

	public static string EnterFrameType = "enterFrame";
}

public class MouseEvent: GameEvent
{
	public static string MouseOver = "mouseOver";

	public static string MouseOut = "mouseOut";

	public static string Click = "click";

	public static string MouseMove = "mouseMove";

	/// <summary>
	/// These type strings are public static fields and can be reassigned; dispatch compares them by
	/// value.
	/// </summary>
	public static string MouseDown = "mouseDownEvent";

	public static string MouseUp = "mouseUp";

	public static string DoubleClick = "doubleClick";

	public static string MouseWheel = "mouseWheel";

	/// <summary>
	/// Defaults to Vector3.zero; the hover and press events from EventDispatcher leave it at that.
	/// </summary>
	public Vector3 Position;

	public MouseEvent(string eventType, Vector3 position = default(Vector3)) : base(eventType)
	{
		this.Position = position;
	}
}
