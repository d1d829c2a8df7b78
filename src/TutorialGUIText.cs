/*
 * Caches the TextMeshProUGUI on this object in init and writes setText's string into it, so init
 * must run first.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class TutorialGUIText : TutorialGUI
{

    TextMeshProUGUI _text;

    public override void init()
    {
        base.init();
        _text = GetComponent<TextMeshProUGUI>();
    }

    public override void setText(string text)
    {
        _text.text = text;
    }
}
