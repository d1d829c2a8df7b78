/// <summary>
/// Label over an army camp (made from the gui/Signals/StandardText prefab) for its unit count;
/// starts empty.
/// </summary>
public class BHUDUnitCounter : BHUD
{
	private GUIStandardText _text;

	public override void init()
	{
		base.init();
		_text = GetComponentInChildren<GUIStandardText>();
		_text.setText(string.Empty);
	}
}
