/*
 * Long setting with lazy loading, immediate or deferred writes and an Incremental mode that keeps
 * a server base under "base_" + key and a local delta under key. Merge resolves server against
 * local per merge type. It then sets the dirty flag by comparing the result with the server value,
 * so differing values are uploaded again.
 */
using UnityEngine;
using System.Collections.Generic;
using SecPlayerPrefs;


public class PrefLong : Pref {
	public long defaultContent;

	private long m_content;

    private long m_base;
	
	public PrefLong(string _key,MergeType _merge,long _default,bool _preload = false) {		
		key = _key;

		checkedKey = false;
		
		loaded = false;
		
		defaultContent = _default;
		
		merge = _merge;
		
		if (_preload) {
			long _c = content;
		}
	}
	
	public long content {
		get {
			if (!loaded) {
				m_content = SecurePlayerPrefs.GetLong(key,defaultContent);
                if (merge == MergeType.Incremental)
                {
                    m_base = SecurePlayerPrefs.GetLong("base_" + key,0);
                }
				
				loaded = true;
				
				// Loading also reads the stored dirty flag, so it is cached from the first access
				// on.
				GetDirty();
			}

            return merge == MergeType.Incremental ? (m_content + m_base) : m_content;
		}
	}

    public override void Save()
    {
		if (deferred) {
			deferred = false;

            SecurePlayerPrefs.SetLong(key, m_content);
		
            SaveDirty();
		}
    }

    /// <summary>
    /// Runs after a successful upload. Nothing changes when the delta is zero or the mode is not
    /// Incremental.
    /// </summary>
    public override void Uploaded()
    {
        if (merge == MergeType.Incremental && m_content != 0)
        {
            m_base += m_content;
			m_content = 0;

            SecurePlayerPrefs.SetLong("base_" + key, m_base);
			SecurePlayerPrefs.SetLong(key,m_content);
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

	public void SetValue(long _value, bool _deferred = false) {	
		
		if (!loaded) {
			long _c = content;
		}

		// The check compares against the full value, so setting the current sum writes nothing and
		// leaves the dirty flag alone.
		if (_value != (merge == MergeType.Incremental ? m_content+m_base : m_content)) {
            hasKey = true;
            checkedKey = true;

			m_content = merge == MergeType.Incremental ? (_value - m_base) : _value;
			
			deferred = _deferred;
			
			if (!_deferred)
			{
				SecurePlayerPrefs.SetLong(key,m_content);
			}

            SetDirty(true,_deferred);
		}
	}

    public override string ToSaveString()
    {
		return key + "\n" + content + "\n";
    }

    public override int Merge(object _value, bool _override = false)
    {
        // Only a boxed long is accepted; any other type throws on the unboxing cast.
        long _v = (long)_value;

        if (_override || merge == MergeType.Server)
        {
            // An override or Server merge resets an Incremental pref so that the server value
            // becomes its base and any local delta is dropped.
            if (merge == MergeType.Incremental)
            {
                m_base = _v;
                m_content = 0;

                SecurePlayerPrefs.SetLong("base_" + key, m_base);
                SecurePlayerPrefs.SetLong(key, m_content);
            }
            else
            {
                SetValue(_v, true);
            }
        }
        else switch (merge)
        {

            case MergeType.Greater:

                // Greater keeps the larger of local and server, and Lower keeps the smaller. Both
                // changes are deferred until Save.
                var _max = content < _v ? _v : content;

                SetValue(_max,true);

                break;

            case MergeType.Lower:

                var _min = content > _v ? _v : content;

                SetValue(_min,true);

                break;

            case MergeType.Incremental:

				if (!loaded) {
					var _c = content;
				}

				// The count comparison decides which side wins. With base 10, delta 3 and server
				// 15, a local count that is ahead yields base 13; otherwise the base is 18. Either
				// way the delta is reset to 0.
				if (SaveCentral.saveCount.content > SaveCentral.saveCountServer.content) {
					m_base += m_content;
				}
				else if (SaveCentral.saveCount.content <= SaveCentral.saveCountServer.content) {
					m_base = _v + m_content;
				}

				m_content = 0;
				
				if (m_base < 0) {
					m_base = 0;
				}
				
				SecurePlayerPrefs.SetLong("base_" + key, m_base);
				SecurePlayerPrefs.SetLong(key, m_content);

                break;
            case MergeType.Local:

                if (!HasKey())
                {
                    SetValue(_v,true);
                }

                break;
        }
		SetDirty(_v != (merge == MergeType.Incremental ? m_content + m_base : m_content),false);
        return 2;
    }

    public override void Erase()
    {
        if (merge == MergeType.Incremental)
        {
            m_base = 0;
        }
        m_content = defaultContent;

		base.Erase();
    }
}
