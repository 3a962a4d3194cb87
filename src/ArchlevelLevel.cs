/*
 * Turns a tab-separated level script into the game's level list. The script comes from the remote
 * config key when it has a value, and from a bundled text resource otherwise. Initialize parses
 * once at startup and registers CheckOnline so later remote values are parsed again, each pass
 * replacing Level.levels as a whole. ProcessData walks the tab-separated entries and hands each
 * one that starts with lv to ProcessLevel. ProcessLevel reads the level name, its round and board
 * entry pairs, then any modifier entries, and reports how many entries it used so the scan can
 * carry on after them. Fields inside an entry are split on | and fall back to defaults when they
 * do not parse.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public static class ArchlevelLevel
{
    /// <summary>
    /// Remote config key; with backend_version 3 this reads archlevel_3.
    /// </summary>
    public static string configName {
        get {
            return string.Concat("archlevel_", backend_version.ToString());
        }
    }

    /// <summary>
    /// Resources path of the bundled fallback script, loaded as a TextAsset when the remote value
    /// is empty.
    /// </summary>
    public const string localpath = "Archlevel/data";

    const int backend_version = 3;
    static string cachedRaw = null;

    public static void Initialize()
    {
        // Registered before the first read so that whenever ServerConfigs invokes its callbacks,
        // CheckOnline reads the key again.
        ServerConfigs.RegisterCallback(CheckOnline);
        var raw = ServerConfigs.GetString(configName, string.Empty);
        if(string.IsNullOrEmpty(raw))
        {
            // An empty or missing remote value falls back to the bundled script; that resource has
            // to exist, since asset is used without a check.
            var asset = Resources.Load(localpath) as TextAsset;
            raw = asset.text;
        }
        ProcessData(raw);
    }

    static void CheckOnline()
    {
        // Only a non-empty remote value is parsed again; otherwise the levels already loaded stay
        // in place.
        var raw = ServerConfigs.GetString(configName, string.Empty);
        if (!string.IsNullOrEmpty(raw))
        {
            ProcessData(raw);
        }
    }

    static string loadedVersion = string.Empty;
    /// <summary>
    /// Set once a parse finishes, whichever source the script came from.
    /// </summary>
    public static bool loaded = false;

    static System.Action gp = null;

    /// <summary>
    /// Field separator inside one entry; entries themselves are separated by tabs.
    /// </summary>
    static readonly char[] separator = new char[] { '|' };

    static void ProcessData(string _rawData)
    {
        // Each tab-separated piece acts as one line of the script, e.g. lv|Intro, then an r| entry
        // and its boards entry.
        var split = _rawData.Split('\t');

        if (split.Length > 0)
        {
            var levels = new System.Collections.Generic.List<Level>(120);

            int idx = 0;
            while(idx < split.Length)
            {
                // Only lv entries start a level; anything else between levels is skipped one entry
                // at a time.
                if(split[idx].StartsWith("lv"))
                {
                    // levels.Count is the index the new level gets, so a survival level that is
                    // not added leaves its index to the next level and the list indexes stay
                    // contiguous.
                    var args = ProcessLevel(levels.Count, idx, split);
                    // size counts the lv entry plus every round and modifier entry consumed, so
                    // the scan resumes right after this level.
                    idx += args.size;

                    if (args.level.id == "survival") // super special level, shall not be added to the main list.
                        Game2.serverSurvival = args.level;
                    else
                        levels.Add(args.level);
                } else
                {
                    ++idx;
                }
            }

            // The new list replaces the old one as a whole, so a later parse drops levels that are
            // absent from the new script.
            Level.levels = levels;
        }

        loaded = true;
    }

    /// <summary>
    /// Carries back the parsed level and how many entries it spanned.
    /// </summary>
    private struct ProcessLevelResult
    {
        public int size;
        public Level level;
    }

    // Algorythm
    // Levels always have at least one round.
    // Each round must have at least one board.
    // Then optional information about the level such as
    // lasers, star system, skulls, display colors are used . 
    static ProcessLevelResult ProcessLevel(int _index, int _line, string[] _lines)
    {
        // Count of entries consumed from _line onward; returned as size.
        int lines = 0;

        string[] split;

        // First line is always name
        split = _lines[_line + lines].Split(separator);
        // The level name is the second field of the lv entry, e.g. lv|Intro gives Intro.
        string name = split[1].Trim();
        ++lines;

        
        // Make rounds
        bool exit = false;
        var rounds = new List<Round>(5);
        while(!exit && _line + lines < _lines.Length)
        {
            int currLine = _line + lines;
            string s = _lines[currLine];
            // A round uses two entries: the r| entry with its settings and the next entry listing
            // its boards, hence the step of 2.
            if(s.Length >= 2 && s[0] == 'r' && s[1] == '|')
            {
                rounds.Add(ProcessRound(currLine, _lines));
                lines += 2;
            } else
            {
                exit = true;
            }
        }

        // Make level itself
        Level l = new Level(_index, name, rounds.ToArray());

        // check if more info is attached
        exit = false;
        // Modifier entries are read until the first entry shorter than two characters or with an
        // unknown prefix. They may come in any order, except that dl reads the star values and so
        // has to follow the star entry.
        while(!exit && _line + lines < _lines.Length)
        {
            int currLine = _line + lines;
            string s = _lines[currLine];

            if (s.Length < 2)
            {
                exit = true;
                continue;
            }

            if(s[0] == 's')
            {
                // st (total time) and sr (rounds) are star goals; other s prefixes such as sk and
                // su fall through to the chain below.
                if (s[1] == 't' || s[1] == 'r') // star
                {
                    lines += ProcessStars(currLine, _lines, l);
                    continue;
                }
            }

            
            if (s[0] == 't' && s[1] == 'u') // tutorial
            {
                l.isTutorial = true;
                ++lines;
            } else
            if (s[0] == 's' && s[1] == 'k') // skulls
            {
                lines += ProcessSkulls( currLine, _lines, l );
            } else
            if (s[0] == 'c' && s[1] == '|') // colors
            {
                lines += ProcessColors(currLine, _lines, l );
            } else
            if (s[0] == 'l' && s[1] == '|') // lasers
            {
                lines += ProcessLaser( currLine, _lines, l );
            } else
            if(s[0] == 't' && s[1] == 'a') // time attack
            {
                lines += ProcessTimeAttack(currLine, _lines, l);
            } else
            if(s[0] == 's' && s[1] == 'u') // survival
            {
                lines += ProcessSurvival(currLine, _lines, l);
            } else
            if(s[0] == 'd' && s[1] == 'l') // density
            {
                lines += ProcessDensityLevels(currLine, _lines, l);
            } else
            if(s[0] == 'b' && s[1] == 'o') // Bombs! :D
            {
                lines += ProcessBombs(currLine, _lines, l);
            } else
            if(s[0] == 'n' && s[1] == 'u') // Numbers! :D
            {
                lines += ProcessNumbers(currLine, _lines, l);
            } else
            if(s[0] == 'r' && s[1] == 'j') // EJERCITO
            {
                lines += ProcessEjercito(currLine, _lines, l);
            } else
            if(s[0] == 'q' && s[1] == 'u') // TERREMOTOoOo
            {
                lines += ProcessTerremoto(currLine, _lines, l);
            } else
            if(s[0] == 'm' && s[1] == '|') // max rounds
            {
                lines += ProcessMaxRounds(currLine, _lines, l);
            } else 
            if(s[0] == 'g' && s[1] == 'o') // Game Over data.
            {
                lines += ProcessGameOver(currLine, _lines, l);
            } else
            {
                exit = true;
            }
        }

        return new ProcessLevelResult() { size = lines, level = l };
    }

    // Utils
    static Round ProcessRound(int _line, string[] _lines)
    {
        string[] split;
        split = _lines[_line].Split(separator);
        // Round entry layout is r|gameplay|width|height|illumination percent|display|vertical, and
        // all seven fields must be present because each is indexed directly. For example
        // r|0|5|7|40|1|1 gives gameplay 0, width 5, height 7, illumination 0.40, display 1 and
        // vertical on.
        Drawing.GamePlay gameplay = GetGameplay(split[1]);
        
        int width = GetNum(split[2], 6);
        int height = GetNum(split[3], 8);
        
        float illum = GetIllum(split[4], 0.4f);
        Sym.Display display = GetDisplay(split[5]);

        bool vertical = GetBool(split[6], false);
        
        // The boards entry right after the round lists one position per field.
        Sym.Position[] boards = GetBoards( _lines[_line + 1] );

        var r = new Round(gameplay, width, height, illum, new Sym(boards, display, vertical));
        return r;
    }
    
    static int ProcessStars(int _line, string[] _lines, Level _level)
    {
        string[] split = _lines[_line].Split(separator);
        
        // The second letter of the tag picks the goal: sr takes three integer round counts
        // defaulting to 10, 20 and 30, and st takes three float times with the same defaults.
        if(split[0][1] == 'r') // rounds
        {
            int p1 = GetNum( split[1], 10 );
            int p2 = GetNum( split[2], 20 );
            int p3 = GetNum( split[3], 30 );
            
            _level.SetStars(Level.StarValue.Rounds, p1, p2, p3);
        } else
        { // time
            float p1 = GetFloat( split[1], 10 );
            float p2 = GetFloat( split[2], 20 );
            float p3 = GetFloat( split[3], 30 );
            _level.SetStars(Level.StarValue.TotalTime, p1, p2, p3);
        }
        
        return 1;
    }
    static int ProcessSkulls(int _line, string[] _lines, Level _level)
    {
        string[] split = _lines[_line].Split(separator);
        
        // Read as a percent, so sk|25 gives 0.25; an unparsable field gives 0.4.
        float v = GetIllum( split[1], 0.4f );
        _level.SetSkulls(v);
        
        return 1;
    }
    static int ProcessLaser(int _line, string[] _lines, Level _level)
    {
        string[] split = _lines[_line].Split(separator);
        
        // The entry gives seconds per cycle and the level gets the reciprocal as speed, e.g. l|1|4
        // gives speed 0.25; field 1 is the laser type, defaulting to 1.
        float time = GetFloat( split[2], 8 );
        float speed = 1.0f / time;

        _level.SetLasers((Drawing.LaserType)GetNum( split[1], 1 ), speed);
        
        return 1;
    }
    static int ProcessNumbers(int _line, string[] _lines, Level _level)
    {
        string[] split = _lines[_line].Split(separator);
        // Lower and upper bounds, defaulting to -10 and 10; this entry always switches numbers on.
        int a = GetNum( split[1], -10 );
        int b = GetNum( split[2], 10 );

        _level.SetNumbers(true, a, b);

        return 1;
    }
    static int ProcessColors(int _line, string[] _lines, Level _level)
    {
        string[] split = _lines[_line].Split(separator);
        int v = GetNum( split[1], 2 );
        _level.SetColors(v);
        return 1;
    }
    static int ProcessEjercito(int _line, string[] _lines, Level _level)
    {
        string[] split = _lines[_line].Split(separator);
        int v = GetNum( split[1], 2 );
        _level.SetEjercito(v);
        return 1;
    }
    static int ProcessTerremoto(int _line, string[] _lines, Level _level)
    {
        // Only the first round is marked; any later rounds keep their own setting.
        _level.rounds[0].quake = true;
        return 1;
    }
    static int ProcessTimeAttack(int _line, string[] _lines, Level _level)
    {
        string[] split = _lines[_line].Split(separator);
        // Seconds, 120 when the field does not parse.
        int secs = GetNum( split[1], 120 );
        _level.SetTimeAttack(secs);
        return 1;
    }
    static int ProcessMaxRounds(int _line, string[] _lines, Level _level)
    {
        string[] split = _lines[_line].Split(separator);
        int rounds = GetNum( split[1], 10 );
        _level.maxRounds = rounds;
        return 1;
    }

    static int ProcessGameOver(int _line, string[] _lines, Level _level)
    {
        string[] split = _lines[_line].Split(separator);

        // Only the first character of field 1 matters; several go entries can set several flags,
        // and an unknown letter sets none.
        if(split[1][0] == 'r') // rate
        {
            _level.hasRate = true;
        } else if(split[1][0] == 'v') // video
        {
            _level.hasVideo = true;
        }else if(split[1][0] == 'p') // premium
        {
            _level.hasPremium = true;
        }else if(split[1][0] == 'i') // interstitial
        {
            _level.hasInterstitial = true;
        }
        return 1;
    }
    static int ProcessSurvival(int _line, string[] _lines, Level _level)
    {
        string[] split = _lines[_line].Split(separator);
        // Field order is start time, end time, then an integer round count; defaults 10, 5 and 20.
        float startTime = GetFloat( split[1], 10 );
        float endTime = GetFloat( split[2], 5 );
        int rounds = GetNum( split[3], 20);
        
        _level.SetSurvival(startTime, endTime, rounds);
        return 1;
    }
    static int ProcessDensityLevels(int _line, string[] _lines, Level _level)
    {
        string[] split = _lines[_line].Split(separator);
        // Fields are percents, so dl|30|45|60 gives 0.30, 0.45 and 0.60.
        float d1 = GetIllum( split[1], 0.3f );
        float d2 = GetIllum( split[2], 0.4f );
        float d3 = GetIllum( split[3], 0.5f );
        
        // Each density step starts at the round count of the matching star goal, rounded to the
        // nearest integer, e.g. 12.6 gives 13.
        _level.SetDensityLevels(new Level.FloatLevel[] {
                new Level.FloatLevel() { rounds = Mathf.RoundToInt( _level.GetStarVal(0) ), density = d1 },
                new Level.FloatLevel() { rounds = Mathf.RoundToInt( _level.GetStarVal(1) ), density = d2 },
                new Level.FloatLevel() { rounds = Mathf.RoundToInt( _level.GetStarVal(2) ), density = d3 }
            });
        
        return 1;
    }
    static int ProcessBombs( int _line, string[] _lines, Level _level )
    {
        string[] split = _lines[_line].Split(separator);
        // Fields are count, zaps and time, defaulting to 2, 2 and 5.
        int count = GetNum( split[1], 2 );
        int zaps = GetNum( split[2], 2 );
        float time = GetFloat( split[3], 5 );
        
        _level.SetBombs(count, zaps, time);
        
        return 1;
    }
    
    static int GetNum(string _s, int _default) {
        int n = _default;
        // TryParse writes 0 into n when it fails, so the default is returned explicitly rather
        // than through n.
        if( int.TryParse(_s, out n) ) {
            return n;
        }
        return _default;
    }
    static float GetFloat(string _s, float _default) {
        float n = _default;
        // float.TryParse here reads the invariant culture, so the script's dot decimals parse the
        // same whatever the device locale.
        if( float.TryParse(_s, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out n) ) {
            return n;
        }
        return _default;
    }

    static bool GetBool(string _s, bool _default) {
        // Any nonzero integer counts as true; text that is not an integer gives the default.
        return GetNum(_s, _default ? 1 : 0) != 0;
    }

    static float GetIllum(string _s, float _default) {
        // The default is scaled to the same percent units so it survives the round trip, e.g. 0.4
        // becomes 40 and then 0.4 again.
        int def = Mathf.RoundToInt( _default * 100.0f );
        int n = GetNum(_s, def);
        float v = n / 100.0f;
        return v;
    }
    
    static Drawing.GamePlay GetGameplay(string _s) {
        return (Drawing.GamePlay)GetNum(_s, 0);
    }

    static Sym.Position[] GetBoards(string _s) {
        string[] split = _s.Split(separator);
        Sym.Position[] boards = new Sym.Position[split.Length];
        for(int i = 0; i < split.Length; ++i) {
            // Fields that do not parse become position 3; an empty entry still yields one board,
            // since splitting it gives one empty field.
            boards[i] = (Sym.Position)GetNum( split[i], 3 );
        }
        return boards;
    }
    
    static Sym.Display GetDisplay(string _s) {
        return (Sym.Display)GetNum(_s, 0);
    }
}
