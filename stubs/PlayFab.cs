// Stand-in for the PlayFab client SDK and its server, which can't be reached here: a small
// in-memory leaderboard server behind PlayFabClientAPI. Callbacks run at once.
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;

namespace PlayFab
{
    public class PlayFabError
    {
        public string ErrorMessage;

        public string GenerateErrorReport() => ErrorMessage;
    }

    public static class PlayFabClientAPI
    {
        /// <summary>Device id → PlayFab id.</summary>
        static readonly Dictionary<string, string> accounts = new Dictionary<string, string>();
        /// <summary>Statistic → PlayFab id → value.</summary>
        static readonly Dictionary<string, Dictionary<string, int>> statistics = new Dictionary<string, Dictionary<string, int>>();
        static string player;

        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, ErrorCallback errorCallback)
        {
            if (!accounts.TryGetValue(request.AndroidDeviceId, out var id))
            {
                if (!request.CreateAccount)
                {
                    errorCallback(new PlayFabError { ErrorMessage = "AccountNotFound: no account for this device" });
                    return;
                }
                accounts[request.AndroidDeviceId] = id = (accounts.Count + 1).ToString("X16");
            }
            player = id;
            resultCallback(new LoginResult { PlayFabId = id });
        }

        public static void GetAccountInfo(GetAccountInfoRequest request, Action<GetAccountInfoResult> resultCallback, ErrorCallback errorCallback)
        {
            if (LoggedIn(errorCallback))
                resultCallback(new GetAccountInfoResult { AccountInfo = new UserAccountInfo { PlayFabId = player } });
        }

        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, ErrorCallback errorCallback)
        {
            if (!LoggedIn(errorCallback))
                return;
            foreach (var update in request.Statistics)
                Board(update.StatisticName)[player] = update.Value;
            resultCallback(new UpdatePlayerStatisticsResult());
        }

        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, ErrorCallback errorCallback)
        {
            if (LoggedIn(errorCallback))
                resultCallback(new GetLeaderboardResult { Leaderboard = Ranked(request.StatisticName).Skip(request.StartPosition).Take(request.MaxResultsCount).ToList() });
        }

        /// <summary>MaxResultsCount entries centred on the player (on the end of the list when the player has no value), kept inside the list.</summary>
        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, ErrorCallback errorCallback)
        {
            if (!LoggedIn(errorCallback))
                return;
            var ranked = Ranked(request.StatisticName);
            int index = ranked.FindIndex(e => e.PlayFabId == player);
            int start = Math.Max(0, Math.Min((index < 0 ? ranked.Count : index) - request.MaxResultsCount / 2, ranked.Count - request.MaxResultsCount));
            resultCallback(new GetLeaderboardAroundPlayerResult { Leaderboard = ranked.Skip(start).Take(request.MaxResultsCount).ToList() });
        }

        static bool LoggedIn(ErrorCallback errorCallback)
        {
            if (player == null)
                errorCallback(new PlayFabError { ErrorMessage = "NotAuthenticated: nobody is logged in" });
            return player != null;
        }

        static Dictionary<string, int> Board(string statisticName) =>
            statistics.TryGetValue(statisticName, out var board) ? board : statistics[statisticName] = new Dictionary<string, int>();

        /// <summary>Highest value first; Position is the 0-based rank.</summary>
        static List<PlayerLeaderboardEntry> Ranked(string statisticName) =>
            Board(statisticName).OrderByDescending(p => p.Value)
                .Select((p, i) => new PlayerLeaderboardEntry { PlayFabId = p.Key, StatValue = p.Value, Position = i }).ToList();
    }
}

namespace PlayFab.ClientModels
{
    public class LoginWithAndroidDeviceIDRequest
    {
        public string AndroidDeviceId;
        public bool CreateAccount;
        /// <summary>
        /// Never read by this stub; the real client sends it to the server with the login request.
        /// </summary>
        public string OS;
    }

    /// <summary>
    /// Carries only PlayFabId; the SDK's LoginResult also has fields such as SessionTicket and
    /// NewlyCreated.
    /// </summary>
    public class LoginResult
    {
        public string PlayFabId;
    }

    public class GetAccountInfoRequest
    {
    }

    public class GetAccountInfoResult
    {
        public UserAccountInfo AccountInfo;
    }

    public class UserAccountInfo
    {
        public string PlayFabId;
    }

    public class UpdatePlayerStatisticsRequest
    {
        public List<StatisticUpdate> Statistics;
    }

    public class StatisticUpdate
    {
        public string StatisticName;
        public int Value;
    }

    public class UpdatePlayerStatisticsResult
    {
    }

    public class GetLeaderboardRequest
    {
        public int StartPosition;
        public int MaxResultsCount;
        public string StatisticName;
    }

    public class GetLeaderboardResult
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
    }

    public class GetLeaderboardAroundPlayerRequest
    {
        public int MaxResultsCount;
        public string StatisticName;
    }

    public class GetLeaderboardAroundPlayerResult
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
    }

    public class PlayerLeaderboardEntry
    {
        public string PlayFabId;
        public int StatValue;
        public int Position;
    }
}
