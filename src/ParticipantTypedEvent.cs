/*
 * A TypedEvent that also carries the Google Play Games participant the event concerns, next to its
 * type string and VsState kind.
 */
using UnityEngine;
using GooglePlayGames.BasicApi.Multiplayer;

public class ParticipantTypedEvent : TypedEvent {
	public GooglePlayGames.BasicApi.Multiplayer.Participant Subject;

	public ParticipantTypedEvent(
		string 			type,
		MultiplayModule.VsState 	kind,
		GooglePlayGames.BasicApi.Multiplayer.Participant sender
	) : base(type, kind)
	{
		Subject = sender;
	}
}
