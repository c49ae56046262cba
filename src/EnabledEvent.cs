/*
 * Event reporting an enabled state; the constructor's success argument becomes IsEnabled.
 */
using UnityEngine;

public class EnabledEvent : GameEvent {
	public bool					IsEnabled;

	public EnabledEvent(string msgid, bool success) : base(msgid)
	{
		IsEnabled = success;
	}
};
