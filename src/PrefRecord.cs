/*
 * Keeps one level's record in SecurePlayerPrefs under keys built as key plus a suffix: the best
 * rounds, time and errors, plus play statistics in two parts. The m_timesPlayed, m_average and
 * m_tries fields hold local play not yet uploaded, and the matching Base fields hold totals
 * already merged with the server. StackGame adds a finished game to the local part and sets
 * deferred, and Save writes the fields only while deferred is set. UploadReq sends combined totals
 * into an updater dictionary, and Uploaded then moves the local part into the base part. Merge
 * takes a remote dictionary, keeps the better best result and rebuilds the base part from the
 * remote totals plus local play.
 */
using SecPlayerPrefs;
using System.Collections.Generic;

public class PrefRecord : Pref
{
    /// <summary>
    /// The best result: rounds, time and errors belong together and are replaced as a set.
    /// </summary>
    public int m_rounds;
    public float m_time;
    public int m_errors;
    /// <summary>
    /// Local games since the last upload or merge; the real total is this plus m_timesPlayedBase.
    /// </summary>
    public int m_timesPlayed;
    public int m_timesPlayedBase;
    /// <summary>
    /// Running average over only the m_timesPlayed local games; DoAverage combines it with
    /// m_averageBase.
    /// </summary>
    public float m_average;
    public float m_averageBase;
    public int m_tries;
    public int m_triesBase;
    public int m_unlockedHints;

    /// <summary>
    /// With _preload false the fields keep their zero defaults and loaded stays false until Load
    /// runs.
    /// </summary>
    public PrefRecord(string _key, bool _preload = false)
    {
        key = _key;
        checkedKey = false;
        loaded = false;
        
        if(_preload)
        {
            Load();
        }
    }
    public void Load()
    {
        m_rounds = SecurePlayerPrefs.GetInt(key + "_rounds", 0);
        // Time and errors default to their maximum values, so a first stored result with equal
        // rounds loses the time and error tie-breaks to any real result.
        m_time = SecurePlayerPrefs.GetFloat(key + "_time", float.MaxValue);
        m_errors = SecurePlayerPrefs.GetInt(key + "_errors", int.MaxValue);
        m_timesPlayed = SecurePlayerPrefs.GetInt(key + "_timesPlayed", 0);
        m_timesPlayedBase = SecurePlayerPrefs.GetInt(key + "_timesPlayedBase", 0);
        m_average = SecurePlayerPrefs.GetFloat(key + "_average", 0);
        m_averageBase = SecurePlayerPrefs.GetFloat(key + "_averageBase", 0);
        m_tries = SecurePlayerPrefs.GetInt(key + "_tries", 0);
        m_triesBase = SecurePlayerPrefs.GetInt(key + "_triesBase", 0);
        m_unlockedHints = SecurePlayerPrefs.GetInt(key + "_unlockedHints", 0);

        loaded = true;
    }
    public void SaveHints()
    {
        SecurePlayerPrefs.SetInt(key + "_unlockedHints", m_unlockedHints);
        // Only the hints key is written here, not the whole set of fields that Save writes.
        SetDirty(true, false);
    }
    public void SaveTries()
    {
        SecurePlayerPrefs.SetInt(key + "_tries", m_tries);
        SetDirty(true, false);
    }
    /// <summary>
    /// Nothing is written unless StackGame or Merge set deferred. The Base fields are not written
    /// here; Uploaded and Merge store them.
    /// </summary>
    public override void Save()
    {
        if(deferred)
        {
            deferred = false;
            SecurePlayerPrefs.SetInt(key + "_rounds", m_rounds);
            SecurePlayerPrefs.SetFloat(key + "_time", m_time);
            SecurePlayerPrefs.SetInt(key + "_errors", m_errors);
            SecurePlayerPrefs.SetInt(key + "_timesPlayed", m_timesPlayed);
            SecurePlayerPrefs.SetFloat(key + "_average", m_average);
            SecurePlayerPrefs.SetInt(key + "_tries", m_tries);
            SecurePlayerPrefs.SetInt(key + "_unlockedHints", m_unlockedHints);
            SaveDirty();
        }
    }
    public override void Uploaded()
    {
        // The average is folded first because DoAverage needs the old m_timesPlayed and
        // m_timesPlayedBase, which the next block resets. Example: base 4 games at 10 and local 2
        // games at 16 give base 6 games at 12.
        if(m_average != 0f)
        {
            m_averageBase = DoAverage(m_timesPlayedBase, m_averageBase, m_timesPlayed, m_average);
            m_average = 0f;
            SecurePlayerPrefs.SetFloat(key + "_average", m_average);
            SecurePlayerPrefs.SetFloat(key + "_averageBase", m_averageBase);
        }
        if(m_timesPlayed != 0)
        {
            m_timesPlayedBase += m_timesPlayed;
            m_timesPlayed = 0;
            SecurePlayerPrefs.SetInt(key + "_timesPlayed", m_timesPlayed);
            SecurePlayerPrefs.SetInt(key + "_timesPlayedBase", m_timesPlayedBase);
        }
        if(m_tries != 0)
        {
            m_triesBase += m_tries;
            m_tries = 0;
            SecurePlayerPrefs.SetInt(key + "_tries", m_tries);
            SecurePlayerPrefs.SetInt(key + "_triesBase", m_triesBase);
        }
    }
    public override void UploadReq(Dictionary<string, object> _updater, string _path)
    {
        if(GetDirty())
        {
            _updater[_path + "/" + key + "/rounds"] = m_rounds;
            _updater[_path + "/" + key + "/time"] = m_time;
            _updater[_path + "/" + key + "/errors"] = m_errors;
            // The server gets totals: base plus local counts, and an average over both parts. None
            // of the fields change here.
            _updater[_path + "/" + key + "/timesPlayed"] = m_timesPlayed + m_timesPlayedBase;
            _updater[_path + "/" + key + "/tries"] = m_tries + m_triesBase;
            _updater[_path + "/" + key + "/unlockedHints"] = m_unlockedHints;
            _updater[_path + "/" + key + "/average"] = DoAverage(m_timesPlayedBase, m_averageBase, m_timesPlayed, m_average);
            UnityEngine.Debug.Log(_path + key);
        }
    }
    /// <summary>
    /// Writes only the best result, the base totals and the hints, one per line after the key;
    /// local play not yet merged is left out.
    /// </summary>
    public override string ToSaveString()
    {
        return key + "\n" + m_rounds.ToString() 
                        + "\n" + m_time.ToString() 
                        + "\n" + m_errors.ToString() 
                        + "\n" + m_timesPlayedBase.ToString()
                        + "\n" + m_averageBase.ToString()
                        + "\n" + m_triesBase.ToString()
                        + "\n" + m_unlockedHints.ToString()
                        + "\n";
    }
    public void StackGame(float _value)
    {
        m_timesPlayed++;
        // m_timesPlayed is increased first, so DoAverage gets the new count. Example: third game
        // of 16 on an average of 10 gives 12.
        m_average = DoAverage(m_timesPlayed, m_average, _value);
        deferred = true;
        SetDirty(true, true);
    }
    /// <summary>
    /// Updates a mean of _games - 1 values to a mean of _games values. With _games 1 the old
    /// average is dropped and the new value is returned as is.
    /// </summary>
    static float DoAverage(int _games, float _average, float _new)
    {
        if(_games == 1)
            return _new;
        return ((_games - 1) / (float)_games) * _average + _new / _games;
    }
    /// <summary>
    /// Adds _newGames games that all have the value _newAverage, one at a time. The result is the
    /// weighted mean (_games*_average + _newGames*_newAverage)/(_games+_newGames); with _newGames 0
    /// it returns _average.
    /// </summary>
    static float DoAverage(int _games, float _average, int _newGames, float _newAverage)
    {
        float ret = _average;
        for (int i = 1; i <= _newGames; i++)
        {
            ret = DoAverage(_games + i, ret, _newAverage);
        }
        return ret;
    }

    public override int Merge(object _value, bool _override = false)
    {
        Dictionary<string, object> dict = (Dictionary<string, object>)_value;
        
        int rounds = 0;
        string entry = "rounds";
        if(dict.ContainsKey(entry))
            rounds = dict[entry] is System.Int64 ? (int)(System.Int64)dict[entry] : (int)dict[entry];

        float time = 0f;
        entry = "time";
        if(dict.ContainsKey(entry))
            time = dict[entry] is System.Int64 ? (System.Int64)dict[entry] : (float)((double)dict[entry]);

        int errors = 0;
        entry = "errors";
        if(dict.ContainsKey(entry))
            errors = dict[entry] is System.Int64 ? (int)(System.Int64)dict[entry] : (int)dict[entry];

        int timesPlayed = 0;
        entry = "timesPlayed";
        if(dict.ContainsKey(entry))
            timesPlayed = dict[entry] is System.Int64 ? (int)(System.Int64)dict[entry] : (int)dict[entry];

        float average = 0f;
        entry = "average";
        if(dict.ContainsKey(entry))
            average = dict[entry] is System.Int64 ? (System.Int64)dict[entry] : (float)((double)dict[entry]);

        int tries = 0;
        entry = "tries";
        if(dict.ContainsKey(entry))
            tries = dict[entry] is System.Int64 ? (int)(System.Int64)dict[entry] : (int)dict[entry];

        int unlockedHints = 0;
        entry = "unlockedHints";
        if(dict.ContainsKey(entry))
            unlockedHints = dict[entry] is System.Int64 ? (int)(System.Int64)dict[entry] : (int)dict[entry];


        // The remote values are passed first, so BestNew means the remote best beats the local
        // one.
        Record.RecordSyncResult recordStat = Record.Compare_Rounds_Time_Errors(rounds, time, errors, m_rounds, m_time, m_errors);
        
        if(recordStat == Record.RecordSyncResult.BestNew || _override)
        {
            m_rounds = rounds;
            m_time = time;
            m_errors = errors;
        }
        else
        {
            // When the local best is kept, the record is flagged through SetDirty instead of being
            // replaced.
            SetDirty(true, false);
        }
        
        if(!_override)
        {
            // Remote counts are already totals, so they become the new base with this device's
            // local games added on top. Hints keep the higher of the two values.
            m_averageBase = DoAverage(timesPlayed, average, m_timesPlayed, m_average);
            m_timesPlayedBase = timesPlayed + m_timesPlayed;
            m_triesBase = tries + m_tries;
            m_unlockedHints = UnityEngine.Mathf.Max(m_unlockedHints, unlockedHints);
        }
        else
        {
            // With _override set, all remote values replace the local ones and local play is
            // discarded.
            m_averageBase = average;
            m_timesPlayedBase = timesPlayed;
            m_triesBase = tries;
            m_unlockedHints = unlockedHints;
        }
        
        // Local play is now counted in the base, so it is cleared. Then the base values are saved
        // here, because Save does not write them.
        m_timesPlayed = 0;
        m_tries = 0;
        m_average = 0f;
        SecurePlayerPrefs.SetInt(key + "_timesPlayedBase", m_timesPlayedBase);
        SecurePlayerPrefs.SetFloat(key + "_averageBase", m_averageBase);
        SecurePlayerPrefs.SetInt(key + "_triesBase", m_triesBase);

        deferred = true;
        Save();
        return 7;
    }
    public override void Erase()
    {
        m_rounds = 0;
        m_time = 0f;
        m_errors = 0;
        m_timesPlayed = 0;
        m_timesPlayedBase = 0;
        m_average = 0f;
        m_averageBase = 0f;
        m_tries = 0;
        m_triesBase = 0;
        m_unlockedHints = 0;
        
        base.Erase();
    }
}
