/*
 * Builds the results board shown after a quest. Awake creates the Level1 rival table and finds the
 * row template, and Start needs both. Start then ranks the player's time against one weighted
 * random time per rival, updates the stored best time and fills one cloned row per result. Times
 * are in seconds and print as minutes, seconds and milliseconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameResultCreator : MonoBehaviour
{
    /// <summary>
    /// min and max bound a rival's time, mean is where the weighting centers, and power sets how
    /// tightly results cluster around mean.
    /// </summary>
    private struct Competitor
    {
        public string name;
        public float min;
        public float max;
        public float mean;
        public float power;
    }

    private class Result
    {
        public string name;
        public float time;
    }

    private Transform scoreEntry;
    private Transform highScoreContainer;
    private List<Result> highScoreList;
    private Dictionary<string, Competitor[]> levelCompetitors;

    private void Start()
    {
        highScoreList = CreateResults(8, "Level1", "You", GameManager.instance.totalTime);
        // A best time of 0 counts as unset, so the first finished run always becomes the best.
        if (GameManager.instance.bestTime == 0 || GameManager.instance.bestTime > GameManager.instance.totalTime)
        {
            GameManager.instance.bestTime = GameManager.instance.totalTime;
        }
        // Added after sorting, so the personal best is always the last row and is not ranked.
        highScoreList.Add(new Result { name = "Personal Best", time = GameManager.instance.bestTime });
        scoreEntry.gameObject.SetActive(false);
        // Rows are spaced 80 units apart. The list holds the player, six rivals and the personal
        // best, so the personal best is row 7 and the offset for row 8 never applies.
        for (int i = 0; i < 8; i++)
        {
            Transform entry = Instantiate(scoreEntry, highScoreContainer);
            var rect = entry.GetComponent<RectTransform>();
            if (i == 8)
            {
                rect.anchoredPosition = new Vector2(0, -80f * i + 10f);
            } else {
                rect.anchoredPosition = new Vector2(0, -80f * i);
            }
            entry.gameObject.SetActive(true);
            entry.Find("Name").GetComponent<Text>().text = highScoreList[i].name;
            entry.Find("Time").GetComponent<Text>().text = PrintTime(highScoreList[i]);
        }
    }

    private void Awake()
    {
        CreateCompetitors();

        highScoreContainer = transform.Find("HighScoreContainer");
        scoreEntry = highScoreContainer.Find("ScoreEntry");
    }

    /// <summary>
    /// Adds the player plus one random time per rival, sorts ascending so the fastest comes first,
    /// and keeps at most maxResults. Six rivals make seven results, under the cap of 8. An unknown
    /// levelName throws KeyNotFoundException.
    /// </summary>
    private List<Result> CreateResults(int maxResults, string levelName, string playerName, float playerTime)
    {
        List<Result> results = new List<Result>(maxResults);
        Competitor[] competitors = levelCompetitors[levelName];
        results.Add(new Result { name = playerName, time = playerTime });  // player always in list
        foreach (Competitor competitor in competitors)
        {
            float random = RandomRangeWeighted(competitor.min, competitor.max, competitor.mean, competitor.power);
            results.Add(new Result { name = competitor.name, time = random });
        }
        results.Sort((Result x, Result y) => { return x.time.CompareTo(y.time); });
        int count = Mathf.Min(results.Count, maxResults);
        return results.GetRange(0, count);
    }

    private void CreateCompetitors()
    {
        levelCompetitors = new Dictionary<string, Competitor[]>();
        Competitor[] competitors = {
            new Competitor { name = "Racer Rick", min = 90, max = 210, mean = 120, power = 1.5f },
            new Competitor { name = "Lightning Lucy", min = 80, max = 200, mean = 140, power = 1.5f },
            new Competitor { name = "Fiona the Finder", min = 90, max = 220, mean = 130, power = 2f },
            new Competitor { name = "Cliff the Clever", min = 80, max = 250, mean = 150, power = 2f},
            new Competitor { name = "Limping Larry", min = 120, max = 350, mean = 220, power = 1.5f },
            new Competitor { name = "Absent Abigail", min = 120, max = 320, mean = 200, power = 0.5f },
        };
        levelCompetitors.Add("Level1", competitors);
    }

    /// <summary>
    /// Random.value at 0.5 or above maps between mean and max, and below 0.5 maps between min and
    /// mean; each half is raised to power first. A power above 1 pulls results toward mean, and a
    /// power below 1 pushes them toward the ends. Example with 90, 220, 130 and 2: 0.75 gives x =
    /// 0.5, squared to 0.25, so 130 + 90 × 0.25 = 152.5. A value of 0.25 gives 130 − 40 × 0.25 =
    /// 120.
    /// </summary>
    private float RandomRangeWeighted(float min, float max, float mean, float power)
    {
        float random = UnityEngine.Random.value;
        float value;
        if (random >= 0.5f)
        {
            float x = (random - 0.5f) * 2;
            x = Mathf.Pow(x, power);
            value = (max - mean) * x + mean;
        }
        else
        {
            float x = (0.5f - random) * 2;
            x = Mathf.Pow(x, power);
            value = mean - (mean - min) * x;
        }
        return value;
    }

    /// <summary>
    /// Splits seconds into whole minutes, remaining seconds and milliseconds. Example: 125.5 gives
    /// ms = 125500 % 1000 = 500, s = 125 % 60 = 5 and m = 2, printed as 02 : 05 : 500.
    /// </summary>
    private string PrintTime(Result result)
    {
        int ms = (int)(result.time * 1000) % 1000;
        int s = (int)result.time % 60;
        int m = (int)(result.time / 60);
        return string.Format("{0:D2} : {1:D2} : {2:D3}", m, s, ms);
    }
}
