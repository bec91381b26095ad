/*
 * A static write cache over PlayerPrefs. Setters store values in memory, while getters and HasKey
 * check memory before PlayerPrefs. Flush writes everything to PlayerPrefs, empties the cache and
 * saves. Values that are set but not flushed live only in memory. Each type has its own
 * dictionary, so the same key can hold an int and a float at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class SaveHandler
{
	#region Properties
	static Dictionary<string, int> intDict = new Dictionary<string, int>();
	static Dictionary<string, float> floatDict = new Dictionary<string, float>();
	static Dictionary<string, string> stringDict = new Dictionary<string, string>();
	#endregion

	#region Set Methods
	public static void SetInt(string _key, int _value)
	{
		intDict[_key] = _value;
	}

	public static void SetFloat(string _key, float _value)
	{
		floatDict[_key] = _value;
	}

	public static void SetString(string _key, string _value)
	{
		stringDict[_key] = _value;
	}
	#endregion

	#region Get Methods
	public static int GetInt(string _key, int _default = 0)
	{
		// A cached value wins over the stored one; the default applies only when neither has the
		// key.
		if(intDict.ContainsKey(_key))
		{
			return intDict[_key];
		}
		else
		{
			return PlayerPrefs.GetInt(_key, _default);
		}
	}

	public static float GetFloat(string _key, float _default = 0)
	{
		if(floatDict.ContainsKey(_key))
		{
			return floatDict[_key];
		}
		else
		{
			return PlayerPrefs.GetFloat(_key, _default);
		}
	}

	public static string GetString(string _key, string _default = "")
	{
		if(stringDict.ContainsKey(_key))
		{
			return stringDict[_key];
		}
		else
		{
			return PlayerPrefs.GetString(_key, _default);
		}
	}
	#endregion

	#region Other Methods
	public static bool HasKey(string _key)
	{
		if(intDict.ContainsKey(_key) ||
		   floatDict.ContainsKey(_key) ||
		   stringDict.ContainsKey(_key))
		{
			return true;
		}

		return PlayerPrefs.HasKey(_key);
	}

	public static void DeleteAll()
	{
		intDict.Clear();
		floatDict.Clear();
		stringDict.Clear();

		PlayerPrefs.DeleteAll();
	}

	/// <summary>
	/// Removes the key from every cache and from PlayerPrefs, so a later get returns the default.
	/// </summary>
	public static void DeleteKey(string _key)
	{
		if(intDict.ContainsKey(_key))
		{
			intDict.Remove(_key);
		}

		if(floatDict.ContainsKey(_key))
		{
			floatDict.Remove(_key);
		}

		if(stringDict.ContainsKey(_key))
		{
			stringDict.Remove(_key);
		}

		if(PlayerPrefs.HasKey(_key))
		{
			PlayerPrefs.DeleteKey(_key);
		}
	}

	public static void Flush(bool _force = false)
	{
		foreach(string key in intDict.Keys)
		{
			int value = intDict[key];
			PlayerPrefs.SetInt(key, value);
		}

		foreach(string key in floatDict.Keys)
		{
			float value = floatDict[key];
			PlayerPrefs.SetFloat(key, value);
		}

		foreach(string key in stringDict.Keys)
		{
			string value = stringDict[key];
			PlayerPrefs.SetString(key, value);
		}

		// Clearing after the writes makes later reads fall through to PlayerPrefs, which now hold
		// the same values.
		intDict.Clear();
		floatDict.Clear();
		stringDict.Clear();

		PlayerPrefs.Save();
	}
	#endregion
}
