using UnityEngine.UI;

/// <summary>
/// The game's button type; it behaves as a plain UI Button (onClick, interactable, image).
/// </summary>
public class UIButton : Button
{
}
