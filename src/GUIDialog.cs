using GarnoVik.Loading;

/// <summary>
/// A stand-alone dialog registered with GUIManager, so it counts as an open pop-up and can be opened
/// by its class name. Each show refreshes its contents through updateData.
/// </summary>
public class GUIDialog : GUIElement
{
	public override void init()
	{
		base.init();
		if (SingletonMono<GUIManager>.Instance != null)
		{
			SingletonMono<GUIManager>.Instance.removeGUIElement(this);
			SingletonMono<GUIManager>.Instance.addGUIElement(this);
		}
	}

	public override void show(bool addToPopUpOpen = true)
	{
		base.show(addToPopUpOpen);
		updateData();
	}

	public virtual void updateData()
	{
	}

	public void clickInExit()
	{
		hide();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (StartGameFlow.reLoading || GameApplication.quitting || SingletonMono<GUIManager>.Instance == null)
		{
			return;
		}
		SingletonMono<GUIManager>.Instance.removeGUIElement(this);
	}
}
