/*
 * Float setting with an optional Incremental mode. In that mode the value is split into a
 * server-confirmed base, stored under "base_" + key, and a local delta, stored under key, and
 * content returns their sum. Uploaded folds the delta into the base after a successful upload.
 * Merge combines server and local values per merge type, and its Incremental and override paths
 * write both base and delta straight away.
 */
using UnityEngine;
using System.Collections.Generic;
using SecPlayerPrefs;


public class PrefFloat : Pref {
	public float defaultContent;
	
	private float m_content;

    private float m_base;
	
	public PrefFloat(string _key,MergeType _merge,float _default,bool _preload = false) {		
		key = _key;

		checkedKey = false;
		
		loaded = false;
		
		defaultContent = _default;
		
		merge = _merge;
		
		if (_preload) {
			float _c = content;
		}
	}
	
	public float content {
		get {
			if (!loaded) {
				m_content = SecurePlayerPrefs.GetFloat(key,defaultContent);
                if (merge == MergeType.Incremental)
                {
                    m_base = SecurePlayerPrefs.GetFloat("base_" + key, 0f);
                }
				
				loaded = true;
			}

            // For example, a base of 10 and a delta of 3 read as 13.
            return merge == MergeType.Incremental ? (m_content + m_base) : m_content;
		}
	}

    public override void Save()
    {
		if (deferred) {
			deferred = false;

            // Only the delta is written here; the base is always written immediately wherever it
            // changes.
            SecurePlayerPrefs.SetFloat(key, m_content);
		
            SaveDirty();
		}
    }

    public override void Uploaded()
    {
        if (merge == MergeType.Incremental && m_content != 0)
        {
            m_base += m_content;
			m_content = 0;

            SecurePlayerPrefs.SetFloat("base_" + key, m_base);
			SecurePlayerPrefs.SetFloat(key,m_content);
        }
    }

    public override void UploadReq(Dictionary<string, object> _updater, string _path)
    {
        if (GetDirty())
        {
            _updater[_path + key] = content;
            // Logs the upload path of each value that is sent.
            Debug.Log((_path + key));
        }
    }

	public void SetValue(float _value, bool _deferred = false) {	
		
		if (!loaded) {
			float _c = content;
		}

		if (_value != (merge == MergeType.Incremental ? m_content+m_base : m_content)) {
            hasKey = true;
            checkedKey = true;

			// In Incremental mode, setting 14 with base 10 stores a delta of 4, so content returns
			// 14.
			m_content = merge == MergeType.Incremental ? (_value - m_base) : _value;
			
			deferred = _deferred;
			
			if (!_deferred)
			{
				SecurePlayerPrefs.SetFloat(key,m_content);
			}

            SetDirty(true,_deferred);
		}
	}

    public override string ToSaveString()
    {
        // The value is written with five decimals using the current culture's number format.
        return key + "\n" + content.ToString("0.00000") + "\n";
    }

    public override int Merge(object _value, bool _override = false)
    {
        // Accepts a boxed long or a boxed double; any other boxed type throws on the cast.
        float _v = _value is long ? (long)_value : (float)(double)_value;

        if (_override || merge == MergeType.Server)
        {
            if (merge == MergeType.Incremental)
            {
                m_base = _v;
                m_content = 0f;

                SecurePlayerPrefs.SetFloat("base_" + key, m_base);
                SecurePlayerPrefs.SetFloat(key, m_content);
            }
            else
            {
                SetValue(_v, true);
            }
        }
        else switch (merge)
        {

            case MergeType.Greater:

                var _max = Mathf.Max(content, _v);

                SetValue(_max, true);

                break;

            case MergeType.Incremental:

				if (!loaded) {
					var _c = content;
				}

				// If the local save count is ahead, the server value is ignored and the delta is
				// folded into the local base. Otherwise the base becomes the server value plus the
				// unsent delta, so server 15 with delta 3 gives base 18.
				if (SaveCentral.saveCount.content > SaveCentral.saveCountServer.content) {
					m_base += m_content;
				}
				else if (SaveCentral.saveCount.content <= SaveCentral.saveCountServer.content) {
					m_base = _v + m_content;
				}

				m_content = 0f;
				
				if (m_base < 0f) {
					m_base = 0f;
				}
				
				SecurePlayerPrefs.SetFloat("base_" + key, m_base);
				SecurePlayerPrefs.SetFloat(key, m_content);

                break;
            case MergeType.Local:

                if (!HasKey())
                {
                    SetValue(_v, true);
                }

                break;
        }
		// The pref stays dirty when the merged local value still differs from the server's, so it
		// is sent back on the next upload.
		SetDirty(_v != (merge == MergeType.Incremental ? m_content + m_base : m_content),false);
        return 2;
    }

    public override void Erase()
    {
        if (merge == MergeType.Incremental)
        {
            m_base = 0f;
        }
        m_content = defaultContent;

		base.Erase();
    }
}
