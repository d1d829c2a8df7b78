using TMPro;
using UnityEngine;

/// <summary>
/// A HUD label whose text is set from code.
/// </summary>
public class GUIStandardText : MonoBehaviour
{
	private TextMeshProUGUI _text;

	public void setText(string text)
	{
		if (_text == null)
		{
			_text = GetComponent<TextMeshProUGUI>();
		}
		_text.text = text;
	}
}
