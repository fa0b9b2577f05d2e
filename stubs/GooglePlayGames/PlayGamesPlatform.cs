// Stand-in for the games service plugin (Google Play Games): it signs the player in at once, keeps
// the best score of each leaderboard and each achievement's progress, and logs what its screens
// would show. Written from the game's calls alone.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        public static bool DebugLogEnabled;
        public static readonly PlayGamesPlatform Instance = new PlayGamesPlatform();
        public readonly Dictionary<string, long> scores = new Dictionary<string, long>();
        public readonly Dictionary<string, double> achievements = new Dictionary<string, double>();
        readonly PlayGamesLocalUser user = new PlayGamesLocalUser();

        public static void Activate() { Social.Active = Instance; }

        public ILocalUser localUser { get { return user; } }

        /// <summary>
        /// Keeps only the higher score per board and calls back true at once, unlike Play Games,
        /// which sends the score to the service and reports its answer later.
        /// </summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!scores.TryGetValue(board, out long best) || score > best)
            {
                scores[board] = score;
            }
            callback(true);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            achievements[achievementID] = progress;
            callback(true);
        }

        public void ShowLeaderboardUI()
        {
            foreach (var s in scores)
            {
                Debug.Log("Leaderboard " + s.Key + ": " + s.Value);
            }
        }

        public void ShowAchievementsUI()
        {
            foreach (var a in achievements)
            {
                Debug.Log("Achievement " + a.Key + ": " + a.Value + "%");
            }
        }
    }

    public class PlayGamesLocalUser : ILocalUser
    {
        public class PlayerStats { }

        public bool authenticated { get; private set; }

        /// <summary>
        /// Sign-in here succeeds at once; Play Games runs a sign-in flow that can fail.
        /// </summary>
        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            callback(true);
        }
    }

    public class PlatformConfiguration { }

    public class TokenClient { }

    public enum CommonStatusCodes { Success }
}

namespace GooglePlayGames.Native.PInvoke
{
    class NativeClient { }
}

namespace GooglePlayGames.OurUtils
{
    class Logger { }
}

namespace GooglePlayGames.BasicApi
{
    public enum ResponseStatus { Success }
}

namespace GooglePlayGames.BasicApi.Events
{
    public interface IEvent { }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class Invitation { }
}

namespace Com.Google.Android.Gms.Common
{
    public class Status { }
}

namespace Com.Google.Android.Gms.Common.Api
{
    public class PendingResult<R> { }

    public class GoogleApiClient { }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public class PlayerStats { }

    public class Stats_LoadPlayerStatsResultObject { }
}
