/*
 * Gives one level record a view of its PrefRecord, which SaveCentral finds by the level's id. Best
 * rounds, time and errors are passed straight through. For timesPlayed and tries, the getters add
 * the pending and base parts, and the setters store the difference as the pending part.
 * UpdateRecord compares a finished game with the stored best: stars first, then
 * Compare_Time_Errors or Compare_Rounds_Time_Errors depending on the level's star value. It stores
 * a better result, adds the game to the statistics and saves.
 */
using UnityEngine;
using SymmetriaNS;

public class Record
{
    public enum RecordSyncResult
    {
        BestPrev,
        Same,
        BestNew
    }
    public Profile profile;
    public string id = string.Empty;
    public int level;
    public PrefRecord pref;
    
    public int prevStars;

    public Record(Profile _profile, int _level)
    {
        level = _level;
        profile = _profile;
        id = GetLevel().id;
        pref = SaveCentral.GetPref(id) as PrefRecord;
    }
    /// <summary>
    /// The level stays 0 here, so stars, mainValue and Compare all read Level.levels[0].
    /// </summary>
    public Record(string _id)
    {
        id = _id;
        pref = SaveCentral.GetPref(id) as PrefRecord;
    }
    public int stars
    {
        get
        {
            return GetLevel().Stars(time, rounds);
        }
    }

    #region variables
    public float time
    {
        get
        {
            return pref.m_time;
        }
        set
        {
            pref.m_time = value;
        }
    }
    public int rounds
    {
        get
        {
            return pref.m_rounds;
        }
        set
        {
            pref.m_rounds = value;
        }
    }
    public int errors
    {
        get
        {
            return pref.m_errors;
        }
        set
        {
            pref.m_errors = value;
        }
    }
    public int timesPlayed
    {
        get
        {
            return pref.m_timesPlayed + pref.m_timesPlayedBase;
        }
        set
        {
            // Only the pending part changes. Example: value 12 with a base of 10 stores 2.
            pref.m_timesPlayed = value - pref.m_timesPlayedBase;
        }
    }
    public int tries
    {
        get
        {
            return pref.m_tries + pref.m_triesBase;
        }
        set
        {
            pref.m_tries = value - pref.m_triesBase;
            pref.SaveTries();
        }
    }
    public bool hints
    {
        get
        {
            // Premium unlocks hints on every level, whatever is stored for this record.
            return Purchases.premium.content || pref.m_unlockedHints != 0;
        }
        set
        {
            pref.m_unlockedHints = value ? 1 : 0;
            pref.SaveHints();
        }
    }
    public string mainValue
    {
        get
        {
            string ret = string.Empty;
            Level lvl = GetLevel();
            if(lvl.sequencer == Level.Sequencer.TimeAttack)
            {
                ret = rounds.ToString();
            }
            else if(lvl.starValue == Level.StarValue.Rounds)
            {
                ret = rounds.ToString();
            }
            else if(lvl.starValue == Level.StarValue.TotalTime)
            {
                // Whole seconds are shown as mm:ss. Example: 125.7 is floored to 125 and shown as
                // "02:05".
                ret = (Mathf.FloorToInt(time) / 60).ToString("00") + ":" + (Mathf.FloorToInt(time) % 60).ToString("00");
            }
            return ret;
        }
    }
    #endregion
    
	public RecordSyncResult UpdateRecord(int _rounds, float _time, int _errors)
    {
        // The star count from before the update is kept, so callers can compare it with the new
        // stars.
        prevStars = stars;
        
		RecordSyncResult br = Compare(_rounds, _time, _errors);

		if(br == RecordSyncResult.BestNew)
		{
			rounds = _rounds;
			time = _time;
			errors = _errors;
		}
        // The game is counted in the statistics whether or not it is a new best; its value is
        // rounds or time, depending on the level's star value.
        pref.StackGame(GetLevel().starValue == Level.StarValue.Rounds ? _rounds : _time);
        pref.Save();
        
		return br;
    }
    public static RecordSyncResult Compare_Rounds_Time_Errors(int _rounds, float _time, int _errors, int _rounds2, float _time2, int _errors2)
    {
		RecordSyncResult ret = RecordSyncResult.Same;

        // Times that differ by less than 0.001 count as equal. Example: 30.0004 against 30.0 gives
        // a delta of 0, so errors decide.
        float timeDelta = _time - _time2;
        if(Mathf.Abs(timeDelta) < 0.001f)
        {
            timeDelta = 0f;
        }

        // More rounds wins; with equal rounds the lower time wins, and with equal times fewer
        // errors win.
        if(_rounds > _rounds2 || (_rounds == _rounds2 && timeDelta < 0f) || (_rounds == _rounds2 && timeDelta == 0f && _errors < _errors2))
        {
            ret = RecordSyncResult.BestNew;
        }
        else if(_rounds < _rounds2 || (_rounds == _rounds2 && timeDelta > 0f) || (_rounds == _rounds2 && timeDelta == 0f && _errors > _errors2))
        {
            ret = RecordSyncResult.BestPrev;
        }
        else
        {
            ret = RecordSyncResult.Same;
        }
		return ret;
    }
    public static RecordSyncResult Compare_Time_Errors(int _rounds, float _time, int _errors, int _rounds2, float _time2, int _errors2)
    {
		RecordSyncResult ret = RecordSyncResult.Same;

        float timeDelta = _time - _time2;
        if(Mathf.Abs(timeDelta) < 0.001f)
        {
            timeDelta = 0f;
        }

        // Rounds are ignored. A stored time of exactly 0 lets any new result win; otherwise the
        // lower time wins, then fewer errors.
        if(_time2 == 0 || timeDelta < 0f || (timeDelta == 0 && _errors < _errors2))
        {
            ret = RecordSyncResult.BestNew;
        }
        else if(timeDelta > 0f || (timeDelta == 0 && _errors > _errors2))
        {
            ret = RecordSyncResult.BestPrev;
        }
        else
        {
            ret = RecordSyncResult.Same;
        }
		return ret;
    }
    public RecordSyncResult Compare(int _rounds, float _time, int _taps)
    {
        RecordSyncResult ret = RecordSyncResult.Same;
        
        int stars = GetLevel().Stars(_time, _rounds);
        int prevStars = this.stars;

        // Stars computed from the level decide first; the time, rounds and error tie-breaks apply
        // only when the stars are equal.
        if(stars > prevStars)
        {
            ret = RecordSyncResult.BestNew;
        }
        else if(stars < prevStars)
        {
            ret = RecordSyncResult.BestPrev;
        }
        else if(GetLevel().starValue == Level.StarValue.TotalTime)
        {
            ret = Compare_Time_Errors(_rounds, _time, _taps, rounds, time, errors);
        }
        else
        {
            ret = Compare_Rounds_Time_Errors(_rounds, _time, _taps, rounds, time, errors);
        }
        return ret;
    }
    public Level GetLevel()
    {
        return Level.levels[level];
    }
}
