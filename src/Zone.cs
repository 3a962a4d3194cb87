/*
 * Splits the level list into consecutive zones of fixed sizes and answers progress and unlock
 * questions from the current profile. ZoneCount gives each zone's size, and ZoneIndex sums the
 * sizes before a zone to find its first level. The other queries compare those bounds with the
 * profile's highest level reached and its star records. Star thresholds for unlocking start from
 * built-in defaults and are overwritten by server config values when LoadStars is called back.
 */
using UnityEngine;
using System.Collections.Generic;
using SymmetriaNS;

public class Zone
{
    public List<Level> levels;
    private static readonly int[] defaults = new int[] { 0, 2, 15, 25, 30, 50 };
    public int zoneIndex;
    public int levelIndex;
    public int levelCount;
    public const int maxZones = 5;
    public const int maxLe = 76;

    private static int[] starUnlocks;

    /// <summary>
    /// Needs Level.levels already filled, since it copies that zone's slice of it.
    /// </summary>
    public Zone(int _zone)
    {
        levels = new List<Level>();
        zoneIndex = _zone;
        levelIndex = ZoneIndex(_zone);
        levelCount = ZoneCount(_zone);
        for (int i = levelIndex; i < levelIndex + levelCount; i++)
        {
            levels.Add(Level.levels[i]);
        }
    }

    /// <summary>
    /// For example, ZoneIndex(2) = 10 + 18 = 28, so zone 2 spans levels 28..49.
    /// </summary>
    public static int ZoneIndex(int _zone)
    {
        int _tmpIndex = 0;
        if(_zone>0)
        for (int g = 0; g < _zone; g++)
        {
            _tmpIndex += ZoneCount(g);
        }
        return _tmpIndex;
    }

    public static bool ZoneFinished(int _zone)
    {
        return Profile.currentProfile.level.content >= ZoneIndex(_zone) + ZoneCount(_zone) - 1;
    }

    public static bool ZoneUnlocked(int _zone)
    {
        // Premium owners bypass the gold-star threshold.
        bool b = (Purchases.premium.content || !(StarUnlocks(_zone) > Profile.currentProfile.goldStars));
        return b;
    }

    public static float ZoneCompletion(int _zone)
    {
        // For example, level content 13 in zone 1 gives (1 + 13 - 10) / 18 ≈ 0.22.
        float _completion = Mathf.Clamp01((1f + Profile.currentProfile.level.content - ZoneIndex(_zone)) / ZoneCount(_zone));
        return _completion;
    }

    public static float ZoneGoldCompletion(int _zone)
    {
        int gold = 0;
        int index = ZoneIndex(_zone);
        for (int i = 0; i < ZoneCount(_zone); i++)
        {
            // Three or more stars counts as gold.
            if (Profile.currentProfile.records[index + i].stars >= 3)
            {
                gold++;
            }
        }
        float _completion = Mathf.Clamp01(gold / (float)ZoneCount(_zone));
        return _completion;
    }

    /// <summary>
    /// Requires Initialize to have run, since starUnlocks is allocated there.
    /// </summary>
    public static int StarUnlocks(int _zone)
    {
        return starUnlocks[_zone];
    }

    public static void Initialize()
    {
        ServerConfigs.RegisterCallback(LoadStars);
        starUnlocks = new int[defaults.Length];
        for (int i = 0; i < defaults.Length; i++)
        {
            starUnlocks[i] = defaults[i];
        }
    }

    public static void LoadStars()
    {
        for (int i = 0; i < defaults.Length; i++)
        {
            // Each threshold is read under the key "stars" plus the zone number, falling back to
            // the default.
            starUnlocks[i] = ServerConfigs.GetInt("stars" + i, defaults[i]);
        }
    }

    public static bool ZoneDone(int _zone)
    {
        return Profile.currentProfile.level.content >= ZoneIndex(_zone) - 1;
    }

    public static int ZoneCount(int _zone)
    {
        int _tmpIndex = 0;
        switch (_zone)
        {
            case (0):
                _tmpIndex = 10;
                break;
            case (1):
                _tmpIndex = 18;
                break;
            case (2):
                _tmpIndex = 22;
                break;
            case (3):
                _tmpIndex = 12;
                break;
            case (4):
                _tmpIndex = 14;
                break;
            case (5):
                _tmpIndex = 20;
                break;
            case (6):
                _tmpIndex = 4;
                break;
        }
        return _tmpIndex;
    }

    public static int ZoneIndexForLevel(int _level)
    {
        // Negative indices map to zone 0, and a level past the first maxZones zones returns
        // maxZones.
        if (_level <= -1) return 0;
        bool done = false;
        int check = 0;
        while (!done && check < maxZones)
        {
            int _index = Zone.ZoneIndex(check);
            if (_level >= _index && _level < Zone.ZoneCount(check) + _index)
            {
                done = true;
            }
            else
            {
                check++;
            }
        }
        return check;
    }
}
