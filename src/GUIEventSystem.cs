using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Marks the GUI's event system object, which BothGUIManager hands out.
/// </summary>
public class GUIEventSystem : MonoBehaviour
{
}
