// Stand-in for Google Play Games real-time multiplayer (GooglePlayGames.BasicApi.Multiplayer).
// The game's server is not rebuilt: a quick match, an invitation screen or an accepted invitation
// connects at once to a room with the local player ("p_self") and one opponent ("p_other").
// Packets the game sends are kept in Sent; DeliverFromOpponent hands the opponent's packets to
// the game's listener, OpponentLeaves and ReceiveInvitation play the opponent's other moves.
using System;
using System.Collections.Generic;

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

        RealTimeMultiplayerListener listener;
        List<Participant> participants;

        public void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener roomListener)
        {
            Connect(roomListener);
        }

        public void CreateWithInvitationScreen(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener roomListener)
        {
            Connect(roomListener);
        }

        public void AcceptInvitation(string invitationId, RealTimeMultiplayerListener roomListener)
        {
            Connect(roomListener);
        }

        public void DeclineInvitation(string invitationId)
        {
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

        public void LeaveRoom()
        {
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

        /// <summary>The opponent leaves the room.</summary>
        public void OpponentLeaves()
        {
            Participant other = GetParticipant(OpponentId);
            if (listener == null || other == null || other.Status == Participant.ParticipantStatus.Left)
                return;
            other.Status = Participant.ParticipantStatus.Left;
            listener.OnParticipantLeft(other);
            listener.OnPeersDisconnected(new string[] { OpponentId });
        }

        /// <summary>The opponent invites the local player, through the configured invitation delegate.</summary>
        public void ReceiveInvitation()
        {
            PlayGamesClientConfiguration config = PlayGamesPlatform.Instance.Configuration;
            if (config != null && config.InvitationDelegate != null)
                config.InvitationDelegate(new Invitation("inv_" + OpponentId, new Participant(OpponentId, OpponentName)), false);
        }
    }
}
