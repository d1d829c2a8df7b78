/// <summary>
/// The info bubble popup of the village GUI; it shows and hides like any other GUIElement.
/// </summary>
public class GUIAditionalGUIInfo : GUIElement
{
}
