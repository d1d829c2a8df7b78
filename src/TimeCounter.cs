using TMPro;
using UnityEngine;

/// <summary>
/// The battle clock of the attack HUD.
/// </summary>
public class TimeCounter : MonoBehaviour
{
	private TextMeshProUGUI _text;

	public void init()
	{
		_text = GetComponentInChildren<TextMeshProUGUI>(true);
		_text.text = string.Empty;
	}

	public void updateTime(int seconds)
	{
		_text.text = TimeUtils.getTimeString(seconds);
	}
}
