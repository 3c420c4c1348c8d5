// Stand-in for the Google Play Games plugin's PlayGamesPlatform. Sign-in takes the account from the setting
// PLAYGAMES_PLAYER (unset: sign-in fails); leaderboard scores and achievement progress are kept per player in
// a text file under Application.persistentDataPath; the services' screens print to the log; rooms are in
// RealTimeClient.cs. Callbacks come on the engine's frames (Engine.Post).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.RealTime;
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static PlayGamesPlatform instance;
        string player;

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get { return instance ?? (instance = new PlayGamesPlatform()); }
        }

        public RealTimeClient RealTime { get; } = new RealTimeClient();

        /// <summary>
        /// Only logs here; the plugin's Activate also makes this platform Unity's active Social
        /// platform.
        /// </summary>
        public static void Activate()
        {
            Log("activated");
        }

        /// <summary>
        /// The configuration, invitation delegate included, is ignored here, whereas the plugin
        /// builds its client from it.
        /// </summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (instance == null)
            {
                instance = new PlayGamesPlatform();
            }
        }

        /// <summary>
        /// An empty PLAYGAMES_PLAYER fails as an unset one does; the plugin instead signs in a
        /// Google account.
        /// </summary>
        public void Authenticate(Action<bool> callback)
        {
            player = Environment.GetEnvironmentVariable("PLAYGAMES_PLAYER");
            if (string.IsNullOrEmpty(player))
            {
                player = null;
            }
            Log(player == null ? "sign-in failed: no account (PLAYGAMES_PLAYER is unset)" : "signed in as " + player);
            bool success = player != null;
            Engine.Post(() => callback(success));
        }

        public void SignOut()
        {
            Log("signed out");
            player = null;
        }

        /// <summary>
        /// Overwrites the stored score even with a lower one, where the leaderboard service keeps
        /// the player's best.
        /// </summary>
        public void ReportScore(long score, string leaderboardId, Action<bool> callback)
        {
            Change("score", leaderboardId, old => score.ToString(CultureInfo.InvariantCulture), callback);
        }

        public void ReportProgress(string achievementId, double progress, Action<bool> callback)
        {
            Change("progress", achievementId, old => Math.Max(Number(old), progress).ToString(CultureInfo.InvariantCulture), callback);
        }

        public void IncrementAchievement(string achievementId, int steps, Action<bool> callback)
        {
            Change("steps", achievementId, old => (Number(old) + steps).ToString(CultureInfo.InvariantCulture), callback);
        }

        /// <summary>
        /// start, rowCount, collection and timeSpan are ignored; only this player's own stored
        /// score comes back.
        /// </summary>
        public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection,
            LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
        {
            LeaderboardScoreData data = new LeaderboardScoreData();
            string value;
            if (player != null && Read().TryGetValue("score\t" + leaderboardId, out value))
            {
                data.Valid = true;
                data.PlayerScore = new LeaderboardScore { formattedValue = value };
            }
            Engine.Post(() => callback(data));
        }

        public void ShowAchievementsUI()
        {
            Show("Achievements", "progress", "steps");
        }

        public void ShowLeaderboardUI()
        {
            Show("Leaderboard", "score");
        }

        void Show(string title, params string[] kinds)
        {
            if (player == null)
            {
                Debug.Log("PlayGames " + title + ": not signed in");
                return;
            }
            List<string> lines = Read().Where(e => kinds.Contains(e.Key.Split('\t')[0]))
                .Select(e => "  " + e.Key.Replace('\t', ' ') + " = " + e.Value).ToList();
            Debug.Log("PlayGames " + title + " of " + player + ":" + (lines.Count == 0 ? " (none)" : "\n" + string.Join("\n", lines)));
        }

        void Change(string kind, string id, Func<string, string> change, Action<bool> callback)
        {
            bool success = player != null;
            if (success)
            {
                Dictionary<string, string> entries = Read();
                string key = kind + "\t" + id;
                string old;
                entries.TryGetValue(key, out old);
                entries[key] = change(old);
                File.WriteAllLines(StorePath(), entries.Select(e => e.Key + "\t" + e.Value));
                Log(kind + " " + id + " = " + entries[key]);
            }
            if (callback != null)
            {
                Engine.Post(() => callback(success));
            }
        }

        static double Number(string text)
        {
            double value;
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        // One line per entry: kind, id and value separated by tabs.
        Dictionary<string, string> Read()
        {
            Dictionary<string, string> entries = new Dictionary<string, string>();
            string path = StorePath();
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    int last = line.LastIndexOf('\t');
                    if (last > 0)
                    {
                        entries[line.Substring(0, last)] = line.Substring(last + 1);
                    }
                }
            }
            return entries;
        }

        string StorePath()
        {
            string name = new string(player.Select(c => char.IsLetterOrDigit(c) ? c : '_').ToArray());
            return Path.Combine(Application.persistentDataPath, "playgames_" + name + ".txt");
        }

        internal static void Log(string text)
        {
            if (DebugLogEnabled)
            {
                Debug.Log("PlayGames: " + text);
            }
        }
    }
}
