using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Finds and masks the words listed in Resources/bad_words (one a line), as whole words and in any
/// case.
/// </summary>
public class TextFilter
{
	private readonly Regex badWords;

	public TextFilter()
	{
		string[] words = Resources.Load<TextAsset>("bad_words").text.Split(new[] { '\n', '\r' }, System.StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < words.Length; i++)
		{
			words[i] = Regex.Escape(words[i].Trim());
		}
		badWords = new Regex(@"\b(" + string.Join("|", words) + @")\b", RegexOptions.IgnoreCase);
	}

	public bool textHasBadWords(string text)
	{
		return badWords.IsMatch(text);
	}

	/// <summary>
	/// Each listed word becomes as many '*' as it has letters.
	/// </summary>
	public string replaceBadWordsIfNecesary(string text)
	{
		return badWords.Replace(text, match => new string('*', match.Length));
	}
}
