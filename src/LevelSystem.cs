/*
 * Static entry point that initializes zone unlock thresholds, the level list and ArchlevelLevel,
 * and exposes the level count.
 */
using UnityEngine;
using System.Collections.Generic;

public static class LevelSystem
{
    public static int level;
    public static int levelCount
    {
        get
        {
            return Level.levels.Count;
        }
    }
    public static List<Zone> zones = null;

    public static void Initialize()
    {
        Zone.Initialize();
        Level.Initialize();
        ArchlevelLevel.Initialize();
    }
}
