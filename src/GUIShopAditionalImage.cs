/*
 * Shows an extra building sprite over a shop entry, with its sprite and position both chosen by
 * the model's TID. Only the mana charge tower has a sprite name and an offset; every other TID
 * gets an empty sprite name and a zero position.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIShopAditionalImage : MonoBehaviour
{
    public void hide()
    {
        this.GetComponent<Image>().enabled = false;
    }

    /// <summary>
    /// Re-enables the image that hide turned off, then sets the sprite and the position from the
    /// same TID.
    /// </summary>
    public void updateImage(ICommonModel model)
    {
        //Update the image
        this.GetComponent<Image>().enabled = true;

        string spriteName = getSpriteName(model);
        Sprite s = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(spriteName, "textures/buildings");
        this.GetComponent<Image>().sprite = s;

        //Update the position        
        Vector3 localPosition = this.getLocalPosition(model);
        this.transform.localPosition = localPosition;        
    }

    private string getSpriteName(ICommonModel model)
    {
        TID tid = model.getTID();
        switch (tid)
        {
            case TID.TID_BUILDING_MANA_CHARGE_TOWER:
                return "mana_charge_crystal";
        }
       
        return string.Empty;
    }

    public Vector3 getLocalPosition(ICommonModel model)
    {
        TID tid = model.getTID();
        switch (tid)
        {
            case TID.TID_BUILDING_MANA_CHARGE_TOWER:
                return this.getLocalPositionManaChargeTower(model.getLevel());
        }
        return Vector3.zero;
    }

    private Vector3 getLocalPositionManaChargeTower(int level)
    {
        // The level is read, but the offset is (0, 126, 0) at every level.
        int lv = level;     //For now all buildings have the same position

        return new Vector3(0f, 126f, 0f);        
    }


}
