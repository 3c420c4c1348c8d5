// Stand-in for the Google Play Games plugin's plain types: client configuration, invitation delegate,
// leaderboard query enums and results, and the namespaces/types that the game's plugin files import.
using System;
using GooglePlayGames.BasicApi.Multiplayer;

namespace GooglePlayGames.BasicApi
{
    public delegate void InvitationReceivedDelegate(Invitation invitation, bool shouldAutoAccept);

    public class PlayGamesClientConfiguration
    {
        public InvitationReceivedDelegate InvitationDelegate { get; private set; }

        public class Builder
        {
            InvitationReceivedDelegate invitationDelegate;

            public Builder WithInvitationDelegate(InvitationReceivedDelegate invitationDelegate)
            {
                this.invitationDelegate = invitationDelegate;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration { InvitationDelegate = invitationDelegate };
            }
        }
    }

    public enum LeaderboardStart
    {
        TopScores = 1,
        PlayerCentered = 2
    }

    public enum LeaderboardCollection
    {
        Public = 1,
        Social = 2
    }

    public enum LeaderboardTimeSpan
    {
        Daily = 1,
        Weekly = 2,
        AllTime = 3
    }

    public class LeaderboardScore
    {
        public string formattedValue;
    }

    public class LeaderboardScoreData
    {
        public bool Valid;
        public LeaderboardScore PlayerScore;
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    // The game imports this namespace but uses nothing from it.
    internal static class SavedGameNamespace
    {
    }
}

namespace GooglePlayGames.Native.PInvoke
{
    public class PlatformConfiguration
    {
    }
}
