using UnityEngine;

/// <summary>
/// Lays out its active children on a grid of equal cells: along the rows when horizontal, filling
/// each column with _numPerColumns cells first, or down the columns otherwise. resize fits the list's
/// RectTransform to the laid out cells.
/// </summary>
public class UIList : MonoBehaviour
{
	public bool _horizontal = true;
	public int _numPerColumns = 1;
	public Vector2 _cellSize = new Vector2(200, 200);
	public Vector2 _spacing = new Vector2(10, 10);

	private int _columns;
	private int _rows;

	public void setNumPerColumns(int numPerColumns)
	{
		_numPerColumns = Mathf.Max(1, numPerColumns);
	}

	/// <summary>
	/// update also fits the size to the new layout; reverse lays the children out from the last one.
	/// </summary>
	public void Reposition(bool update = true, bool reverse = false)
	{
		int count = transform.childCount;
		int index = 0;
		int perLine = Mathf.Max(1, _numPerColumns);
		for (int i = 0; i < count; i++)
		{
			Transform child = transform.GetChild(reverse ? count - 1 - i : i);
			if (!child.gameObject.activeSelf)
			{
				continue;
			}
			// Horizontal lists fill a column of perLine cells, then move right; vertical lists fill a
			// row of perLine cells, then move down.
			int line = index / perLine;
			int slot = index % perLine;
			int column = _horizontal ? line : slot;
			int row = _horizontal ? slot : line;
			RectTransform rect = child.GetComponent<RectTransform>();
			rect.anchoredPosition = new Vector2(column * (_cellSize.x + _spacing.x), -row * (_cellSize.y + _spacing.y));
			index++;
		}
		int lines = (index + perLine - 1) / perLine;
		_columns = _horizontal ? lines : Mathf.Min(index, perLine);
		_rows = _horizontal ? Mathf.Min(index, perLine) : lines;
		if (update)
		{
			resize();
		}
	}

	public void resize(float extraWidth = 0f, float extraHeight = 0f)
	{
		float width = _columns > 0 ? _columns * _cellSize.x + (_columns - 1) * _spacing.x : 0f;
		float height = _rows > 0 ? _rows * _cellSize.y + (_rows - 1) * _spacing.y : 0f;
		GetComponent<RectTransform>().sizeDelta = new Vector2(width + extraWidth, height + extraHeight);
	}
}
