/*
 * Shows an extra overlay image on a building info panel, chosen by the model's TID. Only the mana
 * charge tower TID has a sprite name, a fixed anchored position and a size; any other TID gets an
 * empty sprite name, a zero position and a zero size. updateImage enables the Image, loads the
 * sprite from the building texture cache, and then applies position and size. hide only disables
 * the Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIInfoAditionalImage : MonoBehaviour
{
    public void hide()
    {
        GetComponent<Image>().enabled = false;
    }

    public void updateImage(ICommonModel model)
    {
        // The sprite is assigned before getNewSize runs, because the mana charge tower size comes
        // from SetNativeSize, which measures the sprite that is currently set.
        GetComponent<Image>().enabled = true;
        string spriteName = getSpriteName(model);
        Sprite sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(spriteName, "textures/buildings");
        GetComponent<Image>().sprite = sprite;
        Vector3 localPosition = getLocalPosition(model);
        Vector2 newSize = getNewSize(model);

        (transform as RectTransform).anchoredPosition = localPosition;
        (transform as RectTransform).sizeDelta = newSize;
    }

    string getSpriteName(ICommonModel model)
    {
        switch (model.getTID())
        {
            case TID.TID_BUILDING_MANA_CHARGE_TOWER:
                return "mana_charge_crystal";
        }

        return string.Empty;
    }

    public Vector3 getLocalPosition(ICommonModel model)
    {
        switch (model.getTID())
        {
            case TID.TID_BUILDING_MANA_CHARGE_TOWER:
                return getLocalPositionManaChargeTower(model.getLevel());
        }

        return Vector3.zero;
    }

    /// <summary>
    /// The level is switched on, but only the default case exists, so every level gets (59, -168).
    /// </summary>
    Vector3 getLocalPositionManaChargeTower(int level)
    {
        switch (level)
        {
            default:
                return new Vector3(59, -168, 0);
        }
    }

    public Vector2 getNewSize(ICommonModel model)
    {
        switch (model.getTID())
        {
            case TID.TID_BUILDING_MANA_CHARGE_TOWER:
                return getNewSizeManaChargeTower(model.getLevel());
        }

        // Vector3.zero converts implicitly to a zero Vector2 for TIDs that have no overlay.
        return Vector3.zero;
    }

    private Vector2 getNewSizeManaChargeTower(int level)
    {
        switch (level)
        {
            default:
                Image image = GetComponent<Image>();
                image.SetNativeSize();
                // The size is three times the sprite's native pixel size. For example, a native
                // size of 40x50 becomes 120x150.
                return image.rectTransform.sizeDelta * 3;
        }
    }
}
