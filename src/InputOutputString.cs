using System.IO;
using UnityEngine;

/// <summary>
/// Files of the streaming assets folder: level and replay files read through a URL (WWW), and the
/// debug windows' saves.
/// </summary>
public static class InputOutputString
{
	private static string streamingUrl;

	public static void init()
	{
		string path = Application.streamingAssetsPath;
		streamingUrl = (path.Contains("://") ? path : "file://" + path) + "/";
	}

	/// <summary>
	/// URL of a file of the streaming assets folder.
	/// </summary>
	public static string getConcatPath(string relativePath)
	{
		if (streamingUrl == null)
			init();
		return streamingUrl + relativePath;
	}

	public static FileInfo[] getDirFiles(string path)
	{
		DirectoryInfo dir = new DirectoryInfo(path);
		return dir.Exists ? dir.GetFiles("*.json") : new FileInfo[0];
	}

	public static string readFile(string path)
	{
		return File.ReadAllText(path);
	}

	/// <summary>
	/// Writes under the streaming assets folder, where getConcatPath finds the file again.
	/// </summary>
	public static void saveFile(string relativePath, string content)
	{
		string path = Path.Combine(Application.streamingAssetsPath, relativePath.TrimStart('/'));
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, content);
	}
}
