using System;
using SimpleJSON;
using UnityEngine;
using Warlanders.Networking;

/// <summary>
/// Small key/value settings of the player kept in PlayerPrefs. Values written with
/// Mode.LocalAndServer are also sent to the game server (saveSysSet), which hands them all back
/// at start-up (saveSysGet -> setValuesFromServer), so they follow the player to another device.
/// </summary>
public class SaveSys
{
	public enum Mode
	{
		Local,
		LocalAndServer
	}

	public static event Action OnGetValuesFromServer;

	public string getString(string key, string defaultValue, Mode mode = Mode.Local)
	{
		return PlayerPrefs.GetString(key, defaultValue);
	}

	public void setString(string key, string value, Mode mode)
	{
		PlayerPrefs.SetString(key, value);
		PlayerPrefs.Save();
		if (mode == Mode.LocalAndServer)
			Client.sendCmd(CMD.saveSysSet, key, value);
	}

	/// <summary>
	/// True when the key holds a value other than emptyValue.
	/// </summary>
	public bool existKey(string key, string emptyValue)
	{
		return PlayerPrefs.HasKey(key) && PlayerPrefs.GetString(key, emptyValue) != emptyValue;
	}

	public void deleteAll()
	{
		PlayerPrefs.DeleteAll();
		PlayerPrefs.Save();
	}

	/// <summary>
	/// The server's answer is an object of key -> value; each value replaces the local one.
	/// </summary>
	public void setValuesFromServer(JSONNode values)
	{
		foreach (System.Collections.Generic.KeyValuePair<string, JSONNode> pair in values.AsObject)
		{
			PlayerPrefs.SetString(pair.Key, pair.Value.Value);
		}
		PlayerPrefs.Save();
		if (OnGetValuesFromServer != null)
			OnGetValuesFromServer();
	}
}
