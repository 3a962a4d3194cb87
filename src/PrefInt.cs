/*
 * Integer setting with the same lazy load, deferred write and Incremental base-plus-delta scheme
 * as the float and long prefs, plus a SpecialUnlock merge that compares signed values. Merge
 * applies server data per merge type. Its Incremental and override paths write base and delta
 * straight to SecurePlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;
using SecPlayerPrefs;

public class PrefInt : Pref {
	public int defaultContent;
	
	private int m_content;

    private int m_base;
	
	public PrefInt(string _key,MergeType _merge,int _default,bool _preload = false) {		
		key = _key;

		checkedKey = false;
		
		loaded = false;
		
		defaultContent = _default;
		
		merge = _merge;
		
		if (_preload) {
			int _c = content;
		}
	}
	
	public int content {
		get {
			if (!loaded) {
                m_content = SecurePlayerPrefs.GetInt(key, defaultContent);
                if (merge == MergeType.Incremental)
                {
                    m_base = SecurePlayerPrefs.GetInt("base_" + key, 0);
                }
				
                GetDirty();
                loaded = true;
			}

            return merge == MergeType.Incremental ? (m_content + m_base) : m_content;
		}
	}

    public override void Uploaded()
    {
        // Called after a successful upload, this makes the sent delta part of the base. Base 10
        // with delta 3 becomes base 13 with delta 0, so content is unchanged.
        if (merge == MergeType.Incremental && m_content != 0)
        {
            m_base += m_content;
            m_content = 0;

            SecurePlayerPrefs.SetInt("base_" + key, m_base);
            SecurePlayerPrefs.SetInt(key,m_content);
        }
    }

    public override void Save()
    {
		if (deferred) {
			deferred = false;
            SecurePlayerPrefs.SetInt(key, m_content);
		    SaveDirty();
        }
    }

    public override void UploadReq(Dictionary<string, object> _updater, string _path)
    {
        if (GetDirty())
        {
            _updater[_path+key] = content;
            Debug.Log((_path + key));
        }
    }
	
	public void SetValue(int _value, bool _deferred = false) {	
		if (!loaded) {
			var _c = content;
		}
		if (_value != (merge == MergeType.Incremental ? m_content+m_base : m_content))
        {

            hasKey = true;
            checkedKey = true;
			
			m_content = merge == MergeType.Incremental ? (_value - m_base) : _value;
			
			deferred = _deferred;
			
			// A deferred change is kept only in memory until Save writes it. The dirty flag is set
			// only on this immediate path.
			if (!_deferred)
			{
                SecurePlayerPrefs.SetInt(key, m_content);
                SetDirty(true, _deferred);
			}
		}
	}

    public override string ToSaveString()
    {
        return key + "\n" + content + "\n";
    }

    public override int Merge(object _value, bool _override = false)
    {
        // A boxed long is narrowed with an int cast; a boxed int is also accepted.
        int _v = _value is long ? (int)((long)_value) : (int)_value;

		if (_override || merge == MergeType.Server) {
            if (merge == MergeType.Incremental)
            {
                m_base = _v;
                m_content = 0;

                SecurePlayerPrefs.SetInt("base_" + key, m_base);
                SecurePlayerPrefs.SetInt(key, m_content);
            }
            else
            {
                SetValue(_v,true);
            }

			
		}
		else switch(merge) {

		    case MergeType.Greater:

    			SetValue(content > _v ? content : _v,true);

			    break;

		    case MergeType.Lower:

    			SetValue(content < _v ? content : _v,true);

				break;

		    case MergeType.SpecialUnlock:

				// When both values are negative the lower wins, and when both are positive the
				// higher wins. A positive local value beats a negative server value, and a
				// positive server value replaces a negative local one. If either value is zero,
				// nothing is set. These writes happen immediately.
				if (content < 0 && _v < 0) {
					SetValue(content < _v ? content : _v,false);
				}
				else if (content > 0 && _v > 0) {
					SetValue(content > _v ? content : _v,false);
				}
				else if (content > 0 && _v < 0) {
					SetValue(content,false);
				}
				else if (content < 0 && _v > 0) {
					SetValue(_v,false);
				}

				break;

            case MergeType.Incremental:

				if (!loaded) {
					var _c = content;
				}

				// With local count 5 ahead of server count 4, base 10 and delta 3 become base 13
				// and the server value is ignored. With equal counts and server value 20, the base
				// becomes 23.
				if (SaveCentral.saveCount.content > SaveCentral.saveCountServer.content) {
					m_base += m_content;
				}
				else if (SaveCentral.saveCount.content <= SaveCentral.saveCountServer.content) {
					m_base = _v + m_content;
				}


				
				// A negative base is clamped to 0 before both values are stored.
				if (m_base < 0) {
					m_base = 0;
				}
				m_content = 0;
				

                SecurePlayerPrefs.SetInt("base_" + key, m_base);
                SecurePlayerPrefs.SetInt(key, m_content);

				break;
			case MergeType.Local:
				
				if (!HasKey()) {
					SetValue(_v,true);
				}
				
				break;
		}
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
