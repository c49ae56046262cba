/*
 * Event tagged with a MultiplayModule.VsState kind next to its type string.
 */
using UnityEngine;

public class TypedEvent : GameEvent {
	public MultiplayModule.VsState EventKind;

	public TypedEvent(string type, MultiplayModule.VsState kind) : base(type)
	{
		EventKind = kind;
	}
}
