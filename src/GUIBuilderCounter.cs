using UnityEngine;

/// <summary>
/// HUD counter of builders, shown as free/total, with the button that opens the builder offer
/// while more builders can still be bought.
/// </summary>
public class GUIBuilderCounter : ResourceCounter
{
	protected override void Awake()
	{
		_resource = EResource.BUILDER;
		base.Awake();
	}

	protected override void changeVarValue()
	{
		_currentResourceText.text = _currentAmount.ToString("0.") + "/" + _maxAmount.ToString("0.");
		checks();
	}

	/// <summary>
	/// The offer button stays while the player has fewer builders than MAX_BUILDERS.
	/// </summary>
	public void checks()
	{
		Transform button = transform.Find("AddButton");
		int builderMax = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceM().getMaxValue(EResource.BUILDER);
		button.gameObject.SetActive(builderMax < BaseModel<GlobalsModel>.FindByName(GlobalsModel.MAX_BUILDERS).NumberValue);
	}

	public void clickInAddBuilder()
	{
		if (SingletonMono<GameInfo>.Instance.playingTutorial)
			return;
		SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.OfferDialog);
	}
}
