// Stand-in for the Google Play Games plugin's multiplayer types: room participants, invitations and
// the listener that a game gives to the real-time client.
using System;

namespace GooglePlayGames.BasicApi.Multiplayer
{
    /// <summary>
    /// Only an id and a display name here; the plugin's Participant also reports its status, player
    /// and room connection.
    /// </summary>
    public class Participant : IComparable<Participant>
    {
        public Participant(string participantId, string displayName)
        {
            ParticipantId = participantId;
            DisplayName = displayName;
        }

        public string ParticipantId { get; private set; }

        public string DisplayName { get; private set; }

        public int CompareTo(Participant other)
        {
            return string.CompareOrdinal(ParticipantId, other.ParticipantId);
        }

        public override string ToString()
        {
            return DisplayName + " (" + ParticipantId + ")";
        }
    }

    public class Invitation
    {
        public Invitation(Participant inviter)
        {
            Inviter = inviter;
        }

        public Participant Inviter { get; private set; }
    }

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
}
