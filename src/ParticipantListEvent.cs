/*
 * Event carrying a Google Play Games participant together with an optional participant list, which
 * is null when omitted.
 */
using System.Collections.Generic;
using UnityEngine;
using GooglePlayGames.BasicApi.Multiplayer;

public class ParticipantListEvent : GameEvent {
	public Participant Player;
	public List<Participant> Roster;

	public ParticipantListEvent(string type, Participant sender, List<Participant> list=null) : base(type) {
		Player = sender;
		Roster = list;
	}
}
