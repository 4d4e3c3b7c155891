/*
 * Loads per-level rope settings from a CSV text asset into a static dictionary when the component
 * wakes, then serves static lookups of level data, the level reached for an exp total, and the exp
 * needed for a level. Those lookups need ReadCSV to have run first.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelData
{
    public float ropeLen;
    public float maxPullSpeed;
    public int expRequiredForLevel;
}

public class PlayerLevelController : MonoBehaviour
{
    [SerializeField]
    TextAsset levelData;
    public static Dictionary<int, LevelData> allLevels = new Dictionary<int, LevelData>();

    private void Awake()
    {
        ReadCSV();
    }

    void ReadCSV()
    {
        string inputString = levelData.text;

        //break sheet into lines using the end of lines as seperator
        inputString = inputString.Replace("\r\n", "\n");
        string[] lines = inputString.Split('\n');

        // Starts at 1 to skip the header row.
        for (int i = 1; i < lines.Length; i++)
        {
            // Skips blank lines, such as the one left by a trailing newline.
            if (lines[i] == string.Empty)
                continue;

            LevelData newLevelData = new LevelData();

            string[] strings = lines[i].Split(',');

            int key = int.Parse(strings[0]);

            //level, exp collected, ropelen, maxRopePull
            newLevelData.expRequiredForLevel = int.Parse(strings[1]);
            newLevelData.ropeLen = float.Parse(strings[2], System.Globalization.CultureInfo.InvariantCulture);
            newLevelData.maxPullSpeed = float.Parse(strings[3], System.Globalization.CultureInfo.InvariantCulture);

            allLevels[key] = newLevelData;
        }
    }

    public static LevelData GetLevelData(int level)
    {
        if (allLevels.ContainsKey(level))
        {
            return allLevels[level];
        }

        // A level with no row falls back to the nearest lower key, e.g. asking for 12 when rows
        // stop at 10 returns level 10.
        while (!allLevels.ContainsKey(level))
        {
            level = level - 1;
        }
        return allLevels[level];
    }

    public static int GetCurrentLevelFromExp(int exp)
    {
        // Stays 0 when there are no rows, or when exp is below the first threshold.
        int currentLevel = 0;

        foreach (KeyValuePair<int, LevelData> pair in allLevels)
        {
            // Relies on entries coming out in ascending threshold order: with keys 1,2,3 at
            // 0,100,250, exp 150 returns 2.
            if (exp >= pair.Value.expRequiredForLevel)
            {
                currentLevel = pair.Key;
            } else
            {
                break;
            }
        }

        return currentLevel;
    }

    public static int GetExpRequiredForLevel(int level)
    {
        if (allLevels.ContainsKey(level))
        {
            return allLevels[level].expRequiredForLevel;
        }

        while (!allLevels.ContainsKey(level))
        {
            level = level - 1;
        }

        return allLevels[level].expRequiredForLevel;
    }
}
