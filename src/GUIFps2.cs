/// <summary>
/// Declares no fields or methods, so instances carry no state or behaviour.
/// </summary>
public class GUIFps2 {
}
