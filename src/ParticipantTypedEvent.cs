using UnityEngine;
using GooglePlayGames.BasicApi.Multiplayer;

public class ParticipantTypedEvent : TypedEvent {
	public Participant Subject;

	/// <summary>
	/// Same as TypedEvent, plus the participant the state change concerns.
	/// </summary>
	public ParticipantTypedEvent(
		string 			type,
		MultiplayModule.VsState 	kind,
		Participant sender
	) : base(type, kind)
	{
		Subject = sender;
	}
}
