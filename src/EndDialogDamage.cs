/*
 * Shows up to three stars and a damage percentage. init finds the three star objects and hides
 * them all, and updateData then reveals stars and writes the damage text.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class EndDialogDamage : MonoBehaviour
{
    TextMeshProUGUI _text;
    Transform _star1;
    Transform _star2;
    Transform _star3;

    public void init()
    {
        _text = transform.Find("Text/Text").GetComponent<TextMeshProUGUI>();
        _star1 = transform.Find("StarsCounter/Star01");
        _star1.gameObject.SetActive(false);
        _star2 = transform.Find("StarsCounter/Star02");
        _star2.gameObject.SetActive(false);
        _star3 = transform.Find("StarsCounter/Star03");
        _star3.gameObject.SetActive(false);
    }

    public void updateData(int stars, float percentageDestroyed)
    {
        updateStars(stars);
        updatePercentageDestroyed(percentageDestroyed);
    }

    /// <summary>
    /// Stars are only ever switched on, never off, so the display keeps the highest count given
    /// since init. A value of 2 shows Star01 and Star02.
    /// </summary>
    public void updateStars(int stars)
    {
        if (stars >= 1)
        {
            _star1.gameObject.SetActive(true);
        }
        if (stars >= 2)
        {
            _star2.gameObject.SetActive(true);
        }
        if (stars >= 3)
        {
            _star3.gameObject.SetActive(true);
        }
    }

    public void updatePercentageDestroyed(float percentageDestroyed)
    {
        // The fraction is scaled to a percentage and rounded to whole digits, with at least two of
        // them: 0.734 becomes "73 % DAMAGE" and 0.05 becomes "05 % DAMAGE".
        _text.text = (percentageDestroyed*100f).ToString("00.") + " % DAMAGE";
    }

}
