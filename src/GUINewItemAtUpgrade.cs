/*
 * Fills an upgrade-preview item with the model's UI sprite and a label. The label is "X<amount>"
 * when the amount is positive, and "New" for the default 0 or any other non-positive amount.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUINewItemAtUpgrade : MonoBehaviour
{
    public void updateData(ICommonModel model, int amount = 0)
    {
        if (amount > 0)
        {
            setText("X" + amount);
        }
        else
        {
            setText("New");
        }

        Sprite sprite = model.getUISprite();
        transform.Find("Image").GetComponent<Image>().sprite = sprite;
    }

    public void setText(string text)
    {
        transform.Find("AmountText").GetComponent<TextMeshProUGUI>().text = text;
    }
}
