using System;
using System.Collections.Generic;

/// <summary>
/// One text of the game; Name is the TID name (or another text key) and EN the English text, in
/// which labels such as "&lt;current&gt;" are replaced by the values the screen gives.
/// </summary>
[Serializable]
public class TextModel : BaseModel<TextModel>
{
	public string Name;
	public string EN;

	public static string findByNameAndReplaceLbs(TID tid, params KeyValuePair<string, string>[] labels)
	{
		return findByNameAndReplaceLbs(tid.ToString(), labels);
	}

	/// <summary>
	/// A key with no text row comes back as the key itself, so a missing text shows its name.
	/// </summary>
	public static string findByNameAndReplaceLbs(string name, params KeyValuePair<string, string>[] labels)
	{
		TextModel model = string.IsNullOrEmpty(name) ? null : FindByName(name);
		string text = model != null ? model.EN : name ?? string.Empty;
		for (int i = 0; i < labels.Length; i++)
		{
			text = text.Replace(labels[i].Key, labels[i].Value);
		}
		return text;
	}
}
