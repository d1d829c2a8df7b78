using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A clan's banner, symbol and tag. With no clan the badge is hidden.
/// </summary>
public class GUIClanBadge : MonoBehaviour
{
	public Image _banner;
	public Image _symbol;
	public TextMeshProUGUI _tag;

	public void setUp(ClanInfo clanInfo)
	{
		gameObject.SetActive(clanInfo != null);
		if (clanInfo == null)
		{
			return;
		}
		_banner.color = ClanFlagModel.getColor(clanInfo.iconBannerColor);
		_symbol.sprite = ClanFlagModel.getIconUI(clanInfo.iconSymbol);
		_symbol.color = ClanFlagModel.getColor(clanInfo.iconSymbolColor);
		_tag.text = TextModel.findByNameAndReplaceLbs(TID.TID_TAG_TEXT, new KeyValuePair<string, string>("<current>", clanInfo.tag));
	}
}
