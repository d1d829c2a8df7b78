using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// The main player's name plate on the village HUD ("ExpCounter"): the clan tag, if any, and the name.
/// </summary>
public class PlayerExpCounter : MonoBehaviour
{
	private TextMeshProUGUI _nameText;

	private void Start()
	{
		// The player is loaded with the village, after the HUD starts.
		SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += updateData;
		if (Singleton<DataPersistent>.Instance.getMainPlayer() != null)
		{
			updateData();
		}
	}

	public void updateData()
	{
		if (_nameText == null)
		{
			_nameText = transform.Find("Name").GetComponent<TextMeshProUGUI>();
		}
		Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
		string text = player.getPlayerInfo().getPlayerName();
		if (player.getClanSys().hasClan())
		{
			string tag = TextModel.findByNameAndReplaceLbs(TID.TID_TAG_TEXT, new KeyValuePair<string, string>("<current>", player.getClanSys().getClanInfo().tag));
			text = tag + " " + text;
		}
		_nameText.text = text;
	}
}
