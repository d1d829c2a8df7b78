/*
 * A chat button that shows a text, reports that same text to its GUIChatFullMessage parent when
 * clicked, and lets callers change its width while the height stays the same. Whichever method
 * runs first fetches the RectTransform.
 */
using UnityEngine;
using TMPro;

public class GUIChatPositionButton : MonoBehaviour
{
	private GUIChatFullMessage _parent;
	private string _text;

	private RectTransform _rectTr;

	// Use this for initialization
	public void updateData(GUIChatFullMessage parent, string text)
	{
		_parent = parent;
		_text = text;
		transform.Find("Text").GetComponent<TextMeshProUGUI>().text = _text;

		if (_rectTr == null)
		{
			_rectTr = GetComponent<RectTransform>();
		}
	}

	public void clickInPos()
	{
		_parent.clickInPosButton(_text);
	}

	public void setWidth(float width)
	{
		if (_rectTr == null)
		{
			_rectTr = GetComponent<RectTransform>();
		}

		_rectTr.sizeDelta = new Vector2(width, _rectTr.sizeDelta.y);
	}
}
