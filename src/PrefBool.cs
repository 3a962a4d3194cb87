/*
 * Boolean setting stored as 0 or 1 in SecurePlayerPrefs and read lazily on first access. A change
 * is written at once, or left for Save when it is deferred. Merge combines a server value with the
 * local one according to the merge type, then marks the pref dirty when the two still differ.
 */
using UnityEngine;
using System.Collections.Generic;
using SecPlayerPrefs;

public class PrefBool : Pref {
	public bool defaultContent;
	
	private bool m_content;
	
	public PrefBool(string _key,MergeType _merge,bool _default,bool _preload = false) {		
		key = _key;

		checkedKey = false;
		
		loaded = false;
		
		defaultContent = _default;
		
		merge = _merge;
		
		if (_preload) {
			bool _c = content;
		}
	}
	
	public bool content {
		get {
			if (!loaded) {
				m_content = SecurePlayerPrefs.GetInt(key,defaultContent ? 1 : 0) == 0 ? false : true;
				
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

			SecurePlayerPrefs.SetInt(key,m_content ? 1 : 0);

			SaveDirty();
		}
    }

    public override void UploadReq(Dictionary<string, object> _updater, string _path)
    {
        if (GetDirty())
        {
            _updater[_path + key] = content;
        }
    }
	
	public void SetValue(bool _value, bool _deferred = false) {	
		if (!loaded) {
			bool _c = content;
		}

		// The key checks make the first SetValue always write, even when the value equals the
		// default, so afterwards the key exists in storage.
		if (_value != m_content || !checkedKey || !hasKey) {
            hasKey = true;
            checkedKey = true;

			m_content = _value;
			
			deferred = _deferred;
			
			if (!_deferred) {
				SecurePlayerPrefs.SetInt(key,m_content ? 1 : 0);
			}

            SetDirty(true,_deferred);
		}
	}

    public override string ToSaveString()
    {
        return key + "\n" + (content ? @"1" : @"0") + "\n";
    }

    public override int Merge(object _value, bool _override = false)
    {
        bool _v = (bool)_value;

        if (_override || merge == MergeType.Server)
        {
            SetValue(_v,true);

        }
        else switch (merge)
        {

            case MergeType.Greater:

				// Greater keeps true if either side is true; Lower, below, keeps true only when
				// both sides are.
				SetValue(content || _v,true);

                break;

            case MergeType.Lower:
		
				SetValue(content && _v,true);
				
                break;

            case MergeType.Local:

                // A Local pref takes the server value only when nothing is stored locally.
                if (!HasKey())
                {
                    SetValue(_v,true);
                }

                break;
        }
		
		// The pref is flagged for upload when the merged local value differs from the server's.
		// For example, Greater with local true and server false stays true and becomes dirty.
		SetDirty(_v != m_content,false);

        return 2;
    }

    public override void Erase()
    {
        m_content = defaultContent;

		base.Erase();
    }
}
