/*
 * Runs one endless side-scrolling round. The game stays frozen at Time.timeScale 0 until the first
 * touch ends; it then scores by elapsed time and raises the level every LevelDuration seconds, and
 * the public GameOver freezes it again. Every frame, Update adds saw-group prefabs and C objects
 * ahead of the player's x. Each saw group is drawn from SawTypes by comparing its up, mid and down
 * flags with LastSawType, skipping those still in RecentSawTypes. One finger drags C objects
 * vertically and carries the player along when near. The button handlers load scenes, toggle the
 * high-score panel and show an ad, and GameOver saves a beaten best score.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.Monetization;

public class EngineScript : MonoBehaviour
{
    /// <summary>
    /// Set by the first finished touch. Course spawning in Update runs before this too, while
    /// scoring, dragging and level-ups wait on timeScale.
    /// </summary>
    private bool Started = false;
    public AudioSource AudioBackgroundMusic;
    public AudioSource AudioBtnClick;
    public AudioSource AudioLevelUp;
    public AudioSource AudioGameOver;
    public GameObject b1;
    public GameObject b2;
    public GameObject b3;
    public GameObject b4;
    public GameObject C;
    public GameObject[] Saws;
    /// <summary>
    /// Indexed by SawType.Index, so it needs an entry for every index in SawTypes (0 through 45).
    /// Each prefab also needs an OScript whose End gives the group's length.
    /// </summary>
    public GameObject[] SawGroups;
    /// <summary>
    /// Built once in Start. RecentSawTypes holds these same instances, and because SawType does not
    /// override Equals, Contains matches them by reference.
    /// </summary>
    private List<SawType> SawTypes;
    public GameObject BtnDemo;
    public GameObject BtnGameOver;
    public GameObject TouchToStart;
    public GameObject BtnPlay;
    public GameObject BtnHighScore;
    public GameObject BtnHighScoresList;
    private GameObject ScoreText;
    private GameObject Player;
    private int Level;
    private Material SmokeMaterial;
    /// <summary>
    /// Smoke colours indexed by level. HandleLevelUp wraps the index with modulo, so levels past
    /// the tenth repeat the cycle.
    /// </summary>
    private Color[] colors;
    public string placementId = "video";
    string gameId = "YOUR_GAME_ID";
    bool testMode = true;

    public void ShowAd()
    {
        StartCoroutine(ShowAdWhenReady());
    }

    IEnumerator ShowAdWhenReady()
    {
        // WaitForSeconds runs on scaled time, so this polling only advances while Time.timeScale
        // is above zero.
        while (!Monetization.IsReady(placementId))
        {
            yield return new WaitForSeconds(0.25f);
        }

        // The cast yields null if the placement holds some other kind of content, and then nothing
        // is shown.
        ShowAdPlacementContent ad = Monetization.GetPlacementContent(placementId) as ShowAdPlacementContent;

        if (ad != null)
        {
            ad.Show();
        }
    }

    void Start()
    {
        Monetization.Initialize(gameId, testMode);
        // Scaled time, and Time.time with it, stands still while timeScale is 0. StartTime
        // therefore still equals Time.time when the first touch unpauses, and the score starts at
        // 0.
        Time.timeScale = 0;
        StartTime = Time.time;
        Level = 1;
        Application.targetFrameRate = 60;
        SawTypes = new List<SawType>();
        // Only the up, mid and down flags and Index are read when picking groups. Index must match
        // the entry's position in SawGroups.
        SawTypes.Add(new SawType { Index = 0, up = false, mid = true, down = false, level = 1 });
        SawTypes.Add(new SawType { Index = 1, up = false, mid = true, down = false, level = 1 });
        SawTypes.Add(new SawType { Index = 2, up = false, mid = true, down = false, level = 1 });
        SawTypes.Add(new SawType { Index = 3, up = false, mid = true, down = false, level = 1 });
        SawTypes.Add(new SawType { Index = 4, up = false, mid = true, down = false, level = 1 });
        SawTypes.Add(new SawType { Index = 5, up = false, mid = true, down = false, level = 1 });
        SawTypes.Add(new SawType { Index = 6, up = false, mid = true, down = false, level = 1 });
        SawTypes.Add(new SawType { Index = 7, up = false, mid = true, down = false, level = 1 });
        SawTypes.Add(new SawType { Index = 8, up = false, mid = true, down = false, level = 1 });
        SawTypes.Add(new SawType { Index = 9, up = false, mid = true, down = false, level = 1 });
        SawTypes.Add(new SawType { Index = 10, up = false, mid = true, down = false, level = 1 });
        SawTypes.Add(new SawType { Index = 11, up = false, mid = true, down = true, level = 1 });
        SawTypes.Add(new SawType { Index = 12, up = true, mid = false, down = false, level = 1 });
        SawTypes.Add(new SawType { Index = 13, up = false, mid = true, down = false, level = 1 });
        SawTypes.Add(new SawType { Index = 14, up = false, mid = true, down = true, level = 1 });
        SawTypes.Add(new SawType { Index = 15, up = true, mid = true, down = false, level = 1 });
        SawTypes.Add(new SawType { Index = 16, up = false, mid = true, down = true, level = 1 });
        SawTypes.Add(new SawType { Index = 17, up = false, mid = true, down = false, level = 1 });
        SawTypes.Add(new SawType { Index = 18, up = true, mid = true, down = false, level = 1 });
        SawTypes.Add(new SawType { Index = 19, up = false, mid = true, down = false, level = 1 });
        SawTypes.Add(new SawType { Index = 20, up = false, mid = true, down = true, level = 1 });
        SawTypes.Add(new SawType { Index = 21, up = true, mid = true, down = false, level = 1 });
        SawTypes.Add(new SawType { Index = 22, up = true, mid = true, down = false, level = 1 });
        SawTypes.Add(new SawType { Index = 23, up = false, mid = true, down = true, level = 1 });
        SawTypes.Add(new SawType { Index = 24, up = true, mid = true, down = false, level = 1 });
        SawTypes.Add(new SawType { Index = 25, up = true, mid = true, down = false, level = 1 });
        SawTypes.Add(new SawType { Index = 26, up = false, mid = true, down = true, level = 1 });
        SawTypes.Add(new SawType { Index = 27, up = true, mid = true, down = false, level = 1 });
        SawTypes.Add(new SawType { Index = 28, up = false, mid = true, down = true, level = 1 });
        SawTypes.Add(new SawType { Index = 29, up = false, mid = true, down = true, level = 1 });
        SawTypes.Add(new SawType { Index = 30, up = false, mid = true, down = true, level = 1 });
        SawTypes.Add(new SawType { Index = 31, up = false, mid = false, down = true, level = 1 });
        SawTypes.Add(new SawType { Index = 32, up = true, mid = false, down = false, level = 1 });
        SawTypes.Add(new SawType { Index = 33, up = false, mid = true, down = false, level = 2 });
        SawTypes.Add(new SawType { Index = 34, up = false, mid = false, down = true, level = 1 });
        SawTypes.Add(new SawType { Index = 35, up = false, mid = true, down = false, level = 1 });
        SawTypes.Add(new SawType { Index = 36, up = true, mid = false, down = false, level = 1 });
        SawTypes.Add(new SawType { Index = 37, up = false, mid = true, down = false, level = 2 });
        SawTypes.Add(new SawType { Index = 38, up = false, mid = false, down = true, level = 1 });
        SawTypes.Add(new SawType { Index = 39, up = false, mid = true, down = false, level = 1 });
        SawTypes.Add(new SawType { Index = 40, up = true, mid = false, down = false, level = 1 });
        SawTypes.Add(new SawType { Index = 41, up = false, mid = false, down = true, level = 1 });
        SawTypes.Add(new SawType { Index = 42, up = true, mid = false, down = false, level = 1 });
        SawTypes.Add(new SawType { Index = 43, up = false, mid = true, down = false, level = 2 });
        SawTypes.Add(new SawType { Index = 44, up = false, mid = false, down = true, level = 1 });
        SawTypes.Add(new SawType { Index = 45, up = true, mid = false, down = false, level = 1 });

        Player = GameObject.Find("female");
        ScoreText = GameObject.Find("ScoreText");
        SmokeMaterial = GameObject.Find("Smoke").GetComponent<Renderer>().material;
        // These lookups replace whatever AudioSources were assigned in the Inspector, so scene
        // objects with these exact names are required.
        AudioBackgroundMusic = GameObject.Find("AudioBackgroundMusic").GetComponent<AudioSource>();
        AudioBtnClick = GameObject.Find("AudioBtnClick").GetComponent<AudioSource>();
        AudioLevelUp = GameObject.Find("AudioLevelUp").GetComponent<AudioSource>();
        AudioGameOver = GameObject.Find("AudioGameOver").GetComponent<AudioSource>();

        Color LightBlue;
        ColorUtility.TryParseHtmlString("#84A8D2", out LightBlue);
        Color SkyBlue;
        ColorUtility.TryParseHtmlString("#83CED1", out SkyBlue);
        Color Tan;
        ColorUtility.TryParseHtmlString("#D18E83", out Tan);
        Color Lilac;
        ColorUtility.TryParseHtmlString("#CA83D1", out Lilac);
        Color Wheat;
        ColorUtility.TryParseHtmlString("#FFF194", out Wheat);
        Color Sienna;
        ColorUtility.TryParseHtmlString("#B0511F", out Sienna);
        Color Green;
        ColorUtility.TryParseHtmlString("#3CB020", out Green);
        Color DarkOrchid;
        ColorUtility.TryParseHtmlString("#B02086", out DarkOrchid);
        Color Indigo;
        ColorUtility.TryParseHtmlString("#3D48B5", out Indigo);
        // LightBlue fills both of the first two slots, so the smoke shows no visible change from
        // level 1 to level 2.
        colors = new Color[] { LightBlue, LightBlue, Tan, Wheat, Sienna, Green, Lilac, DarkOrchid, SkyBlue ,Indigo };
    }

    void Update()
    {
        // Only touch 0 is checked, and the round starts when the finger lifts rather than when it
        // lands.
        if (Started == false && Input.touchCount > 0)
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                TouchToStart.SetActive(false);
                Started = true;
                Time.timeScale = 1;
                AudioBtnClick.Play();
                AudioBackgroundMusic.Play();
            }
        float PlayerX = Player.transform.position.x;
        float BoundariesX = 20;
        // Keeps the built course at least 23 units past the player's x. At most one group is added
        // per frame.
        if (SawGroupsEnd < PlayerX + BoundariesX + 3)
        {
            List<SawType> tempList = new List<SawType>();
            // Each branch excludes every type that shares a flag with the previous pick. The
            // checks are ordered so that two-flag picks are tested before single flags.
            if (LastSawType.up && LastSawType.mid)
            {
                // The first clause is implied by !s.up, so this keeps exactly the types without
                // up.
                tempList = SawTypes.Where(s=>(!s.up || !s.mid) && !s.up && !RecentSawTypes.Contains(s)).ToList();
            }
            else if (LastSawType.down && LastSawType.mid)
            {
                tempList = SawTypes.Where(s => (!s.down || !s.mid) && !s.down && !RecentSawTypes.Contains(s)).ToList();
            }
            else if (LastSawType.up)
            {
                tempList = SawTypes.Where(s => !s.up && !RecentSawTypes.Contains(s)).ToList();
            }
            else if (LastSawType.mid)
            {
                // Example: the initial LastSawType has only mid set, so the first pick comes from
                // the types with mid false (such as 12, 31 or 32).
                tempList = SawTypes.Where(s => !s.mid && !RecentSawTypes.Contains(s)).ToList();
            }
            else if (LastSawType.down)
            {
                tempList = SawTypes.Where(s => !s.down && !RecentSawTypes.Contains(s)).ToList();
            }
            // The integer overload of Random.Range excludes its maximum, giving an index from 0 to
            // Count - 1.
            int i = Random.Range(0, tempList.Count);
            LastSawType = tempList[i];
            GameObject SawGroup = SawGroups[tempList[i].Index];
            Instantiate(
            SawGroup,
            new Vector3(SawGroupsEnd, 0, 0),
            Quaternion.identity
            );
            // The next group is placed where this one ends, measured by the prefab's End.
            SawGroupsEnd += SawGroup.GetComponent<OScript>().End;
            // RecentSawTypes keeps the last six types placed, which the filters above leave out.
            RecentSawTypes.Enqueue(LastSawType);
            if (RecentSawTypes.Count > 6)
                RecentSawTypes.Dequeue();
        }

        // C objects are spaced 7 units apart and kept at least 30 units past the player's x.
        if (LastCX < PlayerX + BoundariesX + 10)
        {
            // Y moves at most 3 from the previous value and stays within 2 to 10. Example: with
            // LastCY at 0 the range is 2 to 3; if it then lands on 2.5, the next range is 2 to
            // 5.5.
            LastCY = Random.Range(Mathf.Clamp(LastCY - 3, 2, 10), Mathf.Clamp(LastCY + 3, 2, 10));
            LastCX += 7;
            Instantiate(
            C,
            new Vector3(LastCX, LastCY, 0),
            Quaternion.identity
            );
        }

        // Everything below pauses with the game, including the frame of GameOver. On the frame the
        // first touch starts the round, timeScale is already 1 here.
        if (Time.timeScale == 0) return;

        // Ten points per second of play; for example, 12.34 seconds gives 123.
        Score = (int)((Time.time - StartTime)*10);
        ScoreText.GetComponentInChildren<TextMeshProUGUI>().text = "Score: " + Score;

        HandleCMovement();
        HandleSpikeMovement();
        HandleLevelUp();

        // Exponential moving average of the unscaled frame time, moving 10% toward each new
        // sample.
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
    }

    void HandleCMovement()
    {
        // Touch 0 drives a grab, drag and release cycle that works on currentC.
        if (Input.touchCount >= 1)
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                var pos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
                Collider2D[] colliders = Physics2D.OverlapPointAll(pos);
                foreach (Collider2D c in colliders)
                {
                    // If several overlapping colliders are tagged C, the last one in the array is
                    // grabbed.
                    if (c.gameObject.tag == "C")
                    {
                        currentC = c.gameObject;
                        // Keeps the grab point under the finger, so the object does not jump to
                        // centre on the touch.
                        offset = currentC.transform.position.y - pos.y;
                    }
                }
            }
            else if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                if (currentC != null)
                {
                    var pos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
                    float oldY = currentC.transform.position.y;
                    currentC.transform.position = new Vector3(currentC.transform.position.x, pos.y + offset, 0f);
                    // When the player's x is within 2.8 units on either side, the player is moved
                    // by the same vertical change as the C object.
                    if (Player.transform.position.x + 2.8f > currentC.transform.position.x)
                        if (Player.transform.position.x - 2.8f < currentC.transform.position.x)
                            Player.transform.position = new Vector3(Player.transform.position.x, Player.transform.position.y - oldY + currentC.transform.position.y, Player.transform.position.z);
                }
            }
            else if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                currentC = null;
            }
    }

    void HandleSpikeMovement()
    {
        // Two pairs of pieces leapfrog each other. Once the camera has passed both pieces of a
        // pair, the one further back moves 27.9 units beyond the other.
        float CamX = Camera.main.transform.position.x;
        if (CamX > b1.transform.position.x)
            if (CamX > b2.transform.position.x)
            {
                if (b1.transform.position.x > b2.transform.position.x)
                {
                    b2.transform.position = new Vector3(b1.transform.position.x + 27.9f, b2.transform.position.y, b2.transform.position.z);
                }
                else
                {
                    // Example: with b1 at 0, b2 at 27.9 and the camera at 28, b1 moves to 55.8.
                    b1.transform.position = new Vector3(b2.transform.position.x + 27.9f, b1.transform.position.y, b1.transform.position.z);
                }
            }
        if (CamX > b3.transform.position.x)
            if (CamX > b4.transform.position.x)
            {
                if (b3.transform.position.x > b4.transform.position.x)
                {
                    b4.transform.position = new Vector3(b3.transform.position.x + 27.9f, b4.transform.position.y, b4.transform.position.z);
                }
                else
                {
                    b3.transform.position = new Vector3(b4.transform.position.x + 27.9f, b3.transform.position.y, b3.transform.position.z);
                }
            }
    }

    void HandleLevelUp()
    {
        // This local shadows UnityEngine.Time, so the class has to be written out in full.
        float Time = UnityEngine.Time.time - StartTime;
        // At most one level per frame. Example: past 10 seconds Level becomes 2, and past 20
        // seconds it becomes 3.
        if (Time > Level * LevelDuration)
        {
            AudioLevelUp.Play();
            Level++;
            // Each level adds 0.05 to the player's speed.
            Player.GetComponent<PlayerScript>().IncreaseSpeed(0.05f);
        }
        // The smoke fades from the previous level's colour to the current one. The fraction is
        // fractional time only while the whole seconds are a multiple of LevelDuration, and
        // otherwise it is 1. Example: at 20.4 seconds, with Level 3, the colour is 40% of the way
        // from colors[2] to colors[3]; at 25.3 seconds it is fully colors[3].
        SmokeMaterial.SetColor(
            "_Color",
            Color.Lerp(
                colors[(Level - 1) % colors.Length],
                colors[Level % colors.Length],
                System.Math.Truncate(Time) % LevelDuration == 0 ? Time - (float)(System.Math.Truncate(Time)) : 1f
            )
        );
    }

    IEnumerator LoadYourAsyncScene(string scene)
    {
        // Loading a single scene unloads this one, so the coroutine is left waiting until the new
        // scene takes over.
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(scene);

        // Wait until the asynchronous scene fully loads
        while (!asyncLoad.isDone)
        {
            yield return null;
        }
    }

    public void PlayBtnClick()
    {
        StartCoroutine(LoadYourAsyncScene("Game"));
    }

    public void ShowHighScore()
    {
        // Asks the PlayFabScript on this same GameObject to fetch the list, then shows the panel.
        GetComponent<PlayFabScript>().GetHighScoresList();
        BtnHighScoresList.SetActive(true);
    }

    public void CloseHighScore()
    {
        BtnHighScoresList.SetActive(false);
    }

    public void LoadDemo()
    {
        StartCoroutine(LoadYourAsyncScene("Demo"));
    }

    /// <summary>
    /// Freezes the round and shows the end-of-round buttons. The best score is compared with the
    /// "Score" preference, which defaults to 0.
    /// </summary>
    public void GameOver()
    {
        AudioLevelUp.Stop();
        AudioBackgroundMusic.Stop();
        AudioGameOver.Play();
        Player.GetComponent<Animator>().SetFloat("speed", 0);
        Time.timeScale = 0;

        BtnPlay.SetActive(true);
        BtnGameOver.SetActive(true);
        BtnDemo.SetActive(true);
        BtnHighScore.SetActive(true);

        // Example: a score of 250 against a stored 180 labels the button "New High Score (250)".
        // It widens the button to 700, saves 250 and sends it to PlayFabScript.
        if (Score > PlayerPrefs.GetInt("Score", 0))
        {
            BtnHighScore.GetComponentInChildren<TextMeshProUGUI>().text = "New High Score (" + Score.ToString() + ")";
            BtnHighScore.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 700);
            PlayerPrefs.SetInt("Score", Score);
            GetComponent<PlayFabScript>().UpdateScore(Score, true);
        }
    }

    /// <summary>
    /// Static, so it is shared by all instances. Start resets it for each round.
    /// </summary>
    public static float StartTime;
    private float deltaTime = 0.0f;
    int Score;
    float SawGroupsEnd=0;
    float LastCX = -5;
    float LastCY;
    GameObject currentC;
    float offset;
    /// <summary>
    /// Seconds per level, which HandleLevelUp uses for both the level-up threshold and the colour
    /// fade.
    /// </summary>
    int LevelDuration = 10;
    Queue RecentSawTypes = new Queue(6);
    /// <summary>
    /// A separate instance from the one in SawTypes with the same Index. Only its flags matter, and
    /// they steer the first pick away from mid.
    /// </summary>
    SawType LastSawType = new SawType { Index = 0, up = false, mid = true, down = false, level = 1 };
    readonly Vector3 PlayerStartPosition = new Vector3(-10.28f, 4.15f, 0);
}

/// <summary>
/// Describes one saw-group prefab by its index and three flags, which Update matches against the
/// previous pick.
/// </summary>
class SawType
{
    public int Index { get; set; }
    public bool up { get; set; }
    public bool mid { get; set; }
    public bool down { get; set; }
    public int level { get; set; }
}
