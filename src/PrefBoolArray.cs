/*
 * Groups a fixed number of PrefBool elements keyed key_0, key_1 and so on, and forwards saving,
 * upload, dirty tracking, merging and erasing to every element. The array's own key is never
 * stored as a value; it only prefixes the upload path and the save string.
 */
using UnityEngine;
using System.Collections.Generic;
using SecPlayerPrefs;

public class PrefBoolArray : Pref {
	public PrefBool[] prefs;
	
	public PrefBoolArray(string _key,MergeType _merge,bool _default, int _length,bool _preload = false) {
		key = _key;
		
		prefs = new PrefBool[_length];

        for (int _item = 0; _item < _length; ++_item)
        {
            prefs[_item] = new PrefBool(_key + "_" + _item, _merge, _default, _preload);
        }
	}


    public override void Save()
    {
        for (int _item = 0; _item < prefs.Length; ++_item)
        {
            prefs[_item].Save();
        }
    }

    public override void UploadReq(Dictionary<string, object> _updater, string _path)
    {
        for (int _item = 0; _item < prefs.Length; ++_item)
        {
            // Elements upload under a sub-path named after the array. With path "u/" and key
            // "stars", element 0 goes to "u/stars/stars_0".
            prefs[_item].UploadReq(_updater, _path + key + @"/");
        }
    }

    public override string ToSaveString()
    {
        string _res = key + "\n" + prefs.Length + "\n";

        for (int _item = 0; _item < prefs.Length; ++_item)
        {
            _res += prefs[_item].ToSaveString();
        }
        
        return _res;
    }

    /// <summary>
    /// merge is never set on the array, so it stays at Greater. As a result, the inherited
    /// GetDirtyLight reports any dirty element, whatever merge type the elements use.
    /// </summary>
    public override bool GetDirty()
    {
        for (int _item = 0; _item < prefs.Length; ++_item)
        {
            if (prefs[_item].GetDirty())
            {
                return true;
            }
        }
        return false;
    }

    public override void SetDirty(bool _value, bool _deferred)
    {
        for (int _item = 0; _item < prefs.Length; ++_item)
        {
            prefs[_item].SetDirty(_value, _deferred);
        }
    }

    public override int Merge(object _value, bool _override = false)
    {
        var _aux = (Dictionary<string, object>)_value;

        int _res = 2;

        for (int _item = 0; _item < prefs.Length; ++_item)
        {
            object _v;
            // The server value must be a dictionary keyed by element key. An element missing from
            // it is marked dirty so its local value gets uploaded.
            _aux.TryGetValue(key + "_" + _item, out _v);
            if (_v != null)
            {
                // Each merged element adds its own result, so three merged elements return 2 + 2 +
                // 2 + 2 = 8.
                _res += prefs[_item].Merge(_v, _override);
            }
            else
            {
                prefs[_item].SetDirty(true, false);
            }
        }

        return _res;
    }

    public override void Erase()
    {
        for (int _item = 0; _item < prefs.Length; ++_item)
        {
            prefs[_item].Erase();
        }
    }
}
