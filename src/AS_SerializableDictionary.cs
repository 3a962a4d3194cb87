/*
 * String-to-string map kept as two parallel lists that Unity can serialize, where keys[i] belongs
 * to vals[i]. Lookups scan linearly, and a missing key reads as an empty string. SetValue only
 * updates existing keys, and the Add extension only inserts new ones.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AS_SerializableDictionary
{
	[SerializeField]
	public List<string> keys;
	[SerializeField]
	public List<string> vals;

	public AS_SerializableDictionary()
	{
		keys = new List<string>();
		vals = new List<string>();
	}

	public string GetValue(string key)
	{
		if(GetIndex(key) == -1)
		{
			return string.Empty;
		}
		return vals[GetIndex(key)];
	}

	public bool SetValue(string key, string val)
	{
		//Look for it
		if(GetIndex(key) == -1)
		{
			return false;
		}

		//Found it, set it
		vals[GetIndex(key)] = val;
		return true;
	}

	public int Count
	{
		get
		{
			return(keys.Count);
		}
	}

	public int GetIndex(string key)
	{
		if(!keys.Contains(key))
		{
			return -1;
		}
		return(keys.IndexOf(key));
	}
}

public static class ObjectDictionaryMethods
{
	/// <summary>
	/// Add the specified key and val.
	/// </summary>
	/// <returns>false if the key has already been added, otherwise true</returns>
	public static bool Add(this AS_SerializableDictionary dictionary, string key, string val) 
	{
		// Refusing duplicates keeps each key at a single index, so GetIndex's first match is the
		// only one.
		if(dictionary.keys.Contains(key))
		{
			return false;
		}
		else
		{
			dictionary.keys.Add(key);
			dictionary.vals.Add(val);
			return true;
		}
	}
}
