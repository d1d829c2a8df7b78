using UnityEngine;

/// <summary>
/// Drop-down list for the debug windows (immediate-mode GUI): a button showing the chosen entry;
/// pressing it opens the list below it until an entry is picked. Call Show from OnGUI.
/// </summary>
public class ComboBox
{
	private Rect rect;
	private GUIContent buttonContent;
	private GUIContent[] listContent;
	private string buttonStyle;
	private string boxStyle;
	private GUIStyle listStyle;

	private bool isClickedComboButton;
	private int selectedItemIndex;

	public ComboBox(Rect rect, GUIContent buttonContent, GUIContent[] listContent, string buttonStyle, string boxStyle, GUIStyle listStyle)
	{
		this.rect = rect;
		this.buttonContent = buttonContent;
		this.listContent = listContent;
		this.buttonStyle = buttonStyle;
		this.boxStyle = boxStyle;
		this.listStyle = listStyle;
	}

	/// <summary>
	/// Draws the box and returns the index of the chosen entry.
	/// </summary>
	public int Show()
	{
		if (GUI.Button(rect, buttonContent, buttonStyle))
		{
			isClickedComboButton = !isClickedComboButton;
		}

		if (isClickedComboButton)
		{
			Rect listRect = new Rect(rect.x, rect.y + rect.height, rect.width, rect.height * listContent.Length);
			GUI.Box(listRect, string.Empty, boxStyle);
			int newSelectedItemIndex = GUI.SelectionGrid(listRect, selectedItemIndex, listContent, 1, listStyle);
			if (newSelectedItemIndex != selectedItemIndex)
			{
				selectedItemIndex = newSelectedItemIndex;
				buttonContent = listContent[selectedItemIndex];
				isClickedComboButton = false;
			}
		}

		return selectedItemIndex;
	}
}
