using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A vertical scroll list of any length drawn with the few rows its content holds: as the list
/// scrolls, the rows are moved and rebound to the elements now in view through _onUpdateElement (row,
/// element index). It sits next to the ScrollRect it drives.
/// </summary>
public class UIInfiniteScroll : MonoBehaviour
{
	[Serializable]
	public class UpdateElementEvent : UnityEvent<GameObject, int> { }

	public UpdateElementEvent _onUpdateElement = new UpdateElementEvent();
	public float _elementHeight = 100f;

	private ScrollRect _scrollRect;
	private int _numElements;
	// Rows are first bound by SetNumElements (or moveTop/moveBot); until then a scroll at the top binds nothing, so an
	// owner such as GUIChat is not called back before it has its data.
	private int _firstIndex = 0;

	private ScrollRect getScrollRect()
	{
		if (_scrollRect == null)
		{
			_scrollRect = GetComponent<ScrollRect>();
		}
		return _scrollRect;
	}

	public RectTransform content
	{
		get { return getScrollRect().content; }
	}

	public Vector2 velocity
	{
		get { return getScrollRect().velocity; }
	}

	public float verticalNormalizedPosition
	{
		get { return getScrollRect().verticalNormalizedPosition; }
		set { getScrollRect().verticalNormalizedPosition = value; }
	}

	public void SetNumElements(int numElements)
	{
		_numElements = Mathf.Max(0, numElements);
		content.sizeDelta = new Vector2(content.sizeDelta.x, _numElements * _elementHeight);
		refresh(true);
	}

	public void moveTop()
	{
		getScrollRect().velocity = Vector2.zero;
		content.anchoredPosition = new Vector2(content.anchoredPosition.x, 0f);
		refresh(true);
	}

	public void moveBot()
	{
		getScrollRect().velocity = Vector2.zero;
		content.anchoredPosition = new Vector2(content.anchoredPosition.x, Mathf.Max(0f, _numElements * _elementHeight - viewHeight()));
		refresh(true);
	}

	public bool isInBotBorder()
	{
		return content.anchoredPosition.y + viewHeight() >= _numElements * _elementHeight - _elementHeight * 0.5f;
	}

	private float viewHeight()
	{
		RectTransform view = getScrollRect().viewport != null ? getScrollRect().viewport : (RectTransform)transform;
		return view.rect.height;
	}

	private void LateUpdate()
	{
		refresh(false);
	}

	/// <summary>
	/// Rows keep their order in the content; row i shows element first + i. Rows past the last element
	/// are bound too, so the callback can hide them.
	/// </summary>
	private void refresh(bool force)
	{
		int first = Mathf.Max(0, Mathf.FloorToInt(content.anchoredPosition.y / _elementHeight));
		if (!force && first == _firstIndex)
		{
			return;
		}
		_firstIndex = first;
		int rows = content.childCount;
		for (int i = 0; i < rows; i++)
		{
			Transform row = content.GetChild(i);
			int index = first + i;
			RectTransform rect = row.GetComponent<RectTransform>();
			rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, -index * _elementHeight);
			_onUpdateElement.Invoke(row.gameObject, index);
		}
	}
}
