/*
 * String setting loaded lazily from SecurePlayerPrefs and written at once or on a deferred Save.
 * Unlike the numeric prefs it has no Incremental mode, and a Local merge ignores the server value
 * entirely.
 */
using UnityEngine;
using System.Collections.Generic;
using SecPlayerPrefs;

public class PrefString : Pref {
	private string defaultContent;
	
	private string m_content;
	
	public PrefString(string _key,MergeType _merge,string _default,bool _preload = false) {		
		key = _key;

		checkedKey = false;
		
		loaded = false;
		
		defaultContent = _default;
		
		merge = _merge;
		
		if (_preload) {
			string _c = content;
		}
	}
	
	public string content {
		get {
			if (!loaded) {
				m_content = SecurePlayerPrefs.GetString(key,defaultContent);
				
				loaded = true;
				
				GetDirty();
			}

            return m_content;
		}

	}

    public override void Save()
    {
		if (deferred) {
			deferred = false;

            SecurePlayerPrefs.SetString(key, m_content);
		
            SaveDirty();
		}
    }

    public override void UploadReq(Dictionary<string, object> _updater, string _path)
    {
        if (GetDirty())
        {
            _updater[_path + key] = content;
            Debug.Log((_path + key));
        }
    }
	
	public void SetValue(string _value, bool _deferred = false) {	
		if (!loaded) {
			string _c = content;
		}

		// Strings compare by value, so setting the string that is already held writes nothing and
		// leaves the dirty flag alone.
		if (_value != m_content) {
            hasKey = true;
            checkedKey = true;

			m_content = _value;
			
			deferred = _deferred;
			
			if (!_deferred) {
                SecurePlayerPrefs.SetString(key, m_content);
			}

            SetDirty(true,_deferred);
		}
	}

    public override string ToSaveString()
    {
        // Content is URL-escaped so embedded newlines cannot break the line-based key and value
        // format that GetAllString concatenates.
        return key + "\n" + WWW.EscapeURL(content) + "\n";
    }

    public override int Merge(object _value, bool _override = false)
    {
        string _v = (string)_value;

        if (_override || merge == MergeType.Server)
        {
            SetValue(_v,true);
        }
        else if (merge != MergeType.Local)
        {
            SetValue(_v,true);
        }

        return 2;
    }
	
    public override void Erase()
    {
        // Restores the constructor default, which the next Save writes because Erase marks the
        // write as deferred.
        m_content = defaultContent;

		base.Erase();
    }
}
