/*
 * Base class for one persisted setting. It caches whether the key exists in SecurePlayerPrefs and
 * keeps a dirty flag, stored in plain PlayerPrefs under key + "_mod", that marks the value for
 * upload. Typed subclasses override loading, saving, merging, upload and erasing; the base
 * versions do nothing or return fixed values.
 */
using UnityEngine;
using System.Collections.Generic;
using SecPlayerPrefs;

public class Pref
{
	public string key;
	protected bool checkedKey = false;
	public bool hasKey = false;

	public enum MergeType {
        Greater = 0,
        Incremental = 1,
        Local = 2,
        Lower = 3,
		SpecialUnlock = 4,
		Server = 5,
    }
	public MergeType merge;

	public bool modified = false;
    private bool modifiedLoaded = false;

	protected bool loaded = false;

	protected bool deferred = false;

	public Pref() {		
	}

	public virtual void Save() {
	}

	public bool HasKey()
	{
		if (!checkedKey) {
			hasKey = SecurePlayerPrefs.HasKey(key);
			
			checkedKey = true;
		}
		
		return hasKey;
	}

	public virtual void Uploaded() {
	}

    public virtual bool GetDirty()
    {
        if (!modifiedLoaded)
        {
			modified = PlayerPrefs.GetInt(key+"_mod",0) == 0 ? false : true;
            modifiedLoaded = true;
        }
        return modified;
    }

	public virtual bool GetDirtyLight()
	{
		// Local and Server prefs are left out here, so on their own they never make
		// SaveCentral.NeedsUpdate report pending changes.
		return GetDirty() && merge != MergeType.Local && merge != MergeType.Server;
	}

	public virtual void SaveDirty()
    {
		PlayerPrefs.SetInt(key + "_mod",modified ? 1 : 0);
    }

    public virtual void UploadReq(Dictionary<string, object> _updater, string _path)
    {
    }

    public virtual void SetDirty(bool _value, bool _deferred)
    {
        if (modified != _value)
        {
            modified = _value;
            if (!_deferred)
            {
                // Storage is written only when the flag actually changes and the call is not
                // deferred. A deferred change reaches storage through SaveDirty when Save runs.
                PlayerPrefs.SetInt(key + "_mod", _value ? 1 : 0);
            }
        }
    }

    public virtual string ToSaveString()
    {
        return string.Empty;
    }

    public virtual int Merge(object _value, bool _override = false)
    {
        return 2;
    }

    public virtual void Erase() {
        checkedKey = false;
        loaded = false;
        // Subclasses put their field back to the default before calling this, so the next Save
        // writes that default. Clearing loaded and checkedKey makes later reads and HasKey calls
        // query storage again.
        deferred = true;
    }
}
