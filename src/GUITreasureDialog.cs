/*
 * Empty GUIElement subclass; all show and hide behaviour is inherited.
 */
using UnityEngine;
using UnityEngine.UI;
using GarnoVik.Loading;

public class GUITreasureDialog : GUIElement
{
}
