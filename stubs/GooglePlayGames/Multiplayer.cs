// Stand-in for Google Play Games real-time multiplayer (GooglePlayGames.BasicApi.Multiplayer).
// The game's server is not rebuilt: a quick match or an invitation screen searches for
// SearchSeconds of game time, an accepted invitation at once, then connects to a room with the
// local player ("p_self") and one opponent ("p_other"). InviteFromOpponent has the opponent
// invite the local player through the game's invitation delegate.
// Packets the game sends are kept in Sent; DeliverFromOpponent hands the opponent's packets to
// the game's listener, at once or (DeliverFromOpponentNextFrame) the next frame.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public interface RealTimeMultiplayerListener
    {
        void OnRoomSetupProgress(float percent);
        void OnRoomConnected(bool success);
        void OnLeftRoom();
        void OnParticipantLeft(Participant participant);
        void OnPeersConnected(string[] participantIds);
        void OnPeersDisconnected(string[] participantIds);
        void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data);
    }

    public delegate void InvitationReceivedDelegate(Invitation invitation, bool shouldAutoAccept);

    public class Participant
    {
        public enum ParticipantStatus
        {
            Unknown,
            Joined,
            Left
        }

        public Participant(string participantId, string displayName)
        {
            ParticipantId = participantId;
            DisplayName = displayName;
            Status = ParticipantStatus.Joined;
        }

        public string ParticipantId { get; private set; }
        public string DisplayName { get; private set; }
        public ParticipantStatus Status { get; internal set; }
    }

    public class Invitation
    {
        public Invitation(string invitationId, Participant inviter)
        {
            InvitationId = invitationId;
            Inviter = inviter;
        }

        public string InvitationId { get; private set; }
        public Participant Inviter { get; private set; }
    }

    public class RealTimeMultiplayerClient
    {
        public const string SelfId = "p_self";
        public const string OpponentId = "p_other";
        public const string OpponentName = "Opponent";

        /// <summary>Every packet the game sent while a room was connected, in order.</summary>
        public readonly List<byte[]> Sent = new List<byte[]>();

        const float SearchSeconds = 5f;

        RealTimeMultiplayerListener listener;
        List<Participant> participants;
        GameObject search;

        public void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener roomListener)
        {
            Search(roomListener);
        }

        public void CreateWithInvitationScreen(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener roomListener)
        {
            Search(roomListener);
        }

        void Search(RealTimeMultiplayerListener roomListener)
        {
            listener = roomListener;
            listener.OnRoomSetupProgress(20f);
            search = new GameObject("RoomSearch");
            search.AddComponent<RoomSearch>().StartCoroutine(ConnectLater(roomListener));
        }

        IEnumerator ConnectLater(RealTimeMultiplayerListener roomListener)
        {
            yield return new WaitForSeconds(SearchSeconds);
            UnityEngine.Object.Destroy(search);
            search = null;
            Connect(roomListener);
        }

        public void AcceptInvitation(string invitationId, RealTimeMultiplayerListener roomListener)
        {
            Connect(roomListener);
        }

        public void DeclineInvitation(string invitationId)
        {
        }

        /// <summary>The opponent invites the local player: the game's invitation delegate hears of it.</summary>
        public void InviteFromOpponent()
        {
            PlayGamesClientConfiguration config = PlayGamesPlatform.Instance.configuration;
            if (config == null)
                throw new InvalidOperationException("No invitation delegate is set.");
            config.InvitationDelegate(new Invitation("invitation_" + OpponentId, new Participant(OpponentId, OpponentName)), false);
        }

        void Connect(RealTimeMultiplayerListener roomListener)
        {
            listener = roomListener;
            participants = new List<Participant>
            {
                new Participant(SelfId, PlayGamesPlatform.Instance.GetUserDisplayName()),
                new Participant(OpponentId, OpponentName)
            };
            listener.OnRoomSetupProgress(50f);
            listener.OnRoomConnected(true);
        }

        class RoomSearch : MonoBehaviour
        {
        }

        /// <summary>Delivers the opponent's packets to the game the next frame, as the room would.</summary>
        public void DeliverFromOpponentNextFrame(params byte[][] packets)
        {
            if (listener == null)
                throw new InvalidOperationException("No room is connected.");
            GameObject sender = new GameObject("OpponentPackets");
            sender.AddComponent<RoomSearch>().StartCoroutine(DeliverNextFrame(sender, packets));
        }

        IEnumerator DeliverNextFrame(GameObject sender, byte[][] packets)
        {
            yield return null;
            UnityEngine.Object.Destroy(sender);
            foreach (byte[] packet in packets)
                DeliverFromOpponent(true, packet);
        }

        public void LeaveRoom()
        {
            if (search != null)
                UnityEngine.Object.Destroy(search);
            search = null;
            RealTimeMultiplayerListener left = listener;
            listener = null;
            participants = null;
            if (left != null)
                left.OnLeftRoom();
        }

        public bool IsRoomConnected()
        {
            return participants != null;
        }

        public void SendMessage(bool reliable, string participantId, byte[] data)
        {
            if (IsRoomConnected())
                Sent.Add(data);
        }

        public Participant GetSelf()
        {
            return GetParticipant(SelfId);
        }

        public Participant GetParticipant(string participantId)
        {
            return participants == null ? null : participants.Find(p => p.ParticipantId == participantId);
        }

        public List<Participant> GetConnectedParticipants()
        {
            return participants == null ? new List<Participant>() : participants.FindAll(p => p.Status == Participant.ParticipantStatus.Joined);
        }

        /// <summary>Delivers one packet from the opponent to the game, as the room would.</summary>
        public void DeliverFromOpponent(bool reliable, byte[] data)
        {
            if (listener == null)
                throw new InvalidOperationException("No room is connected.");
            listener.OnRealTimeMessageReceived(reliable, OpponentId, data);
        }
    }
}
