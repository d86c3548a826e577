/*
 * Logs in to PlayFab with the device identifier, submits a "ScoreLeaderboard" statistic and writes
 * leaderboard positions and values into two TextMeshPro texts. GetHighScoresList clears the text
 * and both cached results, then starts two asynchronous requests: one for entries around the
 * player and one for the top ten. Each success callback stores its result and calls
 * PopulateHighScoresList, which rebuilds the text from whichever results are present. While
 * building, if the "Score" stored in PlayerPrefs is higher than the player's server value, the
 * score is sent again. PlayerId reads the account id from PlayerPrefs and fetches it on first use.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

using PlayFab;
using PlayFab.ClientModels;

public class PlayFabScript : MonoBehaviour
{
    /// <summary>
    /// Both objects need a TextMeshProUGUI on themselves or a child. PopulateHighScoresList writes
    /// one line per entry, so row N of PositionText matches row N of ScoreText.
    /// </summary>
    public GameObject PositionText;
    public GameObject ScoreText;

    public Dictionary<string, string> HighScoresList;

    /// <summary>
    /// A null value means that request has not returned since the last GetHighScoresList reset.
    /// </summary>
    private GetLeaderboardAroundPlayerResult _GetLeaderboardAroundPlayerResult;
    private GetLeaderboardResult _GetLeaderboardResult;

    // Start is called before the first frame update
    public void Start()
    {
        Login();
    }

    void Login()
    {
        var request = new LoginWithAndroidDeviceIDRequest
        {
            AndroidDeviceId = SystemInfo.deviceUniqueIdentifier, CreateAccount = true, OS = SystemInfo.operatingSystem
        };
        // The success and failure callbacks are both empty, so a failed login is not reported.
        PlayFabClientAPI.LoginWithAndroidDeviceID(request,
            result => { },
            error => { });
    }

    /// <summary>
    /// On first use PlayerPrefs holds only the default "XXXXXXXXXXXXXX". The getter then starts
    /// GetAccountInfo and still returns that default, because the callback stores the real id
    /// later. Comparisons against leaderboard ids fail until the id is stored. Any exception calls
    /// Login again and returns the default.
    /// </summary>
    public string PlayerId
    {
        get
        {
            try
            {
                if (PlayerPrefs.GetString("PlayerId", "XXXXXXXXXXXXXX") == "XXXXXXXXXXXXXX")
                {
                    PlayFabClientAPI.GetAccountInfo(new GetAccountInfoRequest(),
                        result =>
                        {
                            PlayerPrefs.SetString("PlayerId", result.AccountInfo.PlayFabId);
                        },
                        error =>
                        {
                        }
                    );
                }

                return PlayerPrefs.GetString("PlayerId", "XXXXXXXXXXXXXX");
            }
            catch
            {
                Login();
                return "XXXXXXXXXXXXXX";
            }
        }
    }

    public void UpdateScore(int Score, bool retry = true)
    {
        try
        {
            // The request result and error are ignored. An exception thrown while building or
            // sending the request triggers Login instead.
            var request = new UpdatePlayerStatisticsRequest()
            {
                Statistics = new List<StatisticUpdate>
                {
                    new StatisticUpdate {StatisticName = "ScoreLeaderboard", Value = Score},
                }
            };
            PlayFabClientAPI.UpdatePlayerStatistics(request,
                result => { },
                error => { });
        }
        catch
        {
            Login();
        }
    }

    // Build the request object and access the API
    void GetLeaderboardAroundPlayer() {
        try
        {
            // Returns up to 7 entries around the player. When the player is outside the top list,
            // these rows appear below the gap lines.
            var request = new GetLeaderboardAroundPlayerRequest
            {
                MaxResultsCount = 7,
                StatisticName = "ScoreLeaderboard",
            };
            PlayFabClientAPI.GetLeaderboardAroundPlayer(request,
                result =>
                {
                    _GetLeaderboardAroundPlayerResult = result;
                    PopulateHighScoresList();
                },
                error => { Debug.LogError(error.GenerateErrorReport()); });
        }
        catch
        {
            Login();
        }
    }
    
    void GetLeaderboard()
    {
        try
        {
            // Returns the top 10 starting at rank 0. All ten rows are shown when the player is
            // among them; otherwise only the first three are shown.
            var request = new GetLeaderboardRequest
            {
                StartPosition = 0,
                MaxResultsCount = 10,
                StatisticName = "ScoreLeaderboard",
            };
            PlayFabClientAPI.GetLeaderboard(request,
                result =>
                {
                    _GetLeaderboardResult = result;
                    PopulateHighScoresList();
                },
                error => { Debug.LogError(error.GenerateErrorReport()); });
        }
        catch
        {
            Login();
        }
    }

    /// <summary>
    /// Each call starts from empty strings and overwrites both texts. The final text is therefore
    /// the same whichever response arrives first, even though the first call shows only partial
    /// data.
    /// </summary>
    void PopulateHighScoresList()
    {
        string ScoreList = string.Empty;
        string PositionList = string.Empty;
        HighScoresList = new Dictionary<string, string>();


        if (_GetLeaderboardResult != null)
        {
            foreach (var item in _GetLeaderboardResult.Leaderboard)
            {
                // If the player is in the top list, only the full top list is shown and the method
                // returns without using the around-player result.
                if (item.PlayFabId == PlayerId)
                {
                    foreach (var item2 in _GetLeaderboardResult.Leaderboard)
                    {
                        PositionList = PositionList + item2.Position + (item2.PlayFabId == PlayerId ? " (You)" : string.Empty) + "\n";
                        // The resubmit only updates the server. This pass still shows the older
                        // server value.
                        if (item2.PlayFabId == PlayerId && PlayerPrefs.GetInt("Score", 0) > item2.StatValue)
                        {
                            UpdateScore(PlayerPrefs.GetInt("Score", 0));
                        }
                        ScoreList = ScoreList + item2.StatValue + "\n";
                    }
                    PositionText.GetComponentInChildren<TextMeshProUGUI>().text = PositionList;
                    ScoreText.GetComponentInChildren<TextMeshProUGUI>().text = ScoreList;
                    return;
                }
            }
            // The player is not in the top ten. The first three top rows are followed by two "."
            // lines as a visual gap. Example: three top rows, ".", ".", then up to seven
            // around-player rows.
            int count = 0;
            foreach (var item in _GetLeaderboardResult.Leaderboard)
            {
                if (item.PlayFabId == PlayerId && PlayerPrefs.GetInt("Score", 0) > item.StatValue)
                {
                    UpdateScore(PlayerPrefs.GetInt("Score", 0));
                }

                PositionList = PositionList + item.Position + (item.PlayFabId == PlayerId ? " (You)" : string.Empty) + "\n";
                ScoreList = ScoreList + item.StatValue + "\n";
                if (++count == 3)
                {
                    break;
                }
            }
            PositionList = PositionList + "." + "\n";
            ScoreList = ScoreList + "." + "\n";
            PositionList = PositionList + "." + "\n";
            ScoreList = ScoreList + "." + "\n";
        }

        // If the top list has not arrived yet, these rows make up the whole text.
        if (_GetLeaderboardAroundPlayerResult != null)
        {
            foreach (var item in _GetLeaderboardAroundPlayerResult.Leaderboard)
            {
                if (item.PlayFabId == PlayerId && PlayerPrefs.GetInt("Score", 0) > item.StatValue)
                {
                    UpdateScore(PlayerPrefs.GetInt("Score", 0));
                }

                PositionList = PositionList + item.Position + (item.PlayFabId == PlayerId ? " (You)" : string.Empty) + "\n";
                ScoreList = ScoreList + item.StatValue + "\n";
            }
        }

        PositionText.GetComponentInChildren<TextMeshProUGUI>().text = PositionList;
        ScoreText.GetComponentInChildren<TextMeshProUGUI>().text = ScoreList;
    }

    /// <summary>
    /// Resetting both cached results first stops PopulateHighScoresList from reusing results from
    /// an earlier call. The two requests may complete in either order.
    /// </summary>
    public void GetHighScoresList()
    {
        PositionText.GetComponentInChildren<TextMeshProUGUI>().text = string.Empty;
        ScoreText.GetComponentInChildren<TextMeshProUGUI>().text = string.Empty;
        _GetLeaderboardAroundPlayerResult = null;
        _GetLeaderboardResult = null;
        GetLeaderboardAroundPlayer();
        GetLeaderboard();
    }
}
