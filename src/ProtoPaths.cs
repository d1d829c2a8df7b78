using UnityEngine;

/// <summary>
/// Where the prototype's own files (saved maps) live on a device.
/// </summary>
public static class ProtoPaths
{
	public static string BASE_FOLDER
	{
		get { return Application.persistentDataPath; }
	}
}
