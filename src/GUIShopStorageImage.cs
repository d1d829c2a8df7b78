/*
 * Shows a full-capacity storage or collector sprite for a resource on a shop entry, and places it
 * at a fixed offset for each kind.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIShopStorageImage : MonoBehaviour
{
    public void hide()
    {
        this.GetComponent<Image>().enabled = false;
    }

    public void updateImage(EResource res, bool isCollector)
    {
        //Update the image
        this.GetComponent<Image>().enabled = true;

        // The name is resource, kind and capacity in lower case: GOLD as a collector gives
        // "gold_mine_full", FOOD as a collector gives "food_collector_full", and FOOD as storage
        // gives "food_storage_full".
        string spriteName = res.ToString().ToLower();
        spriteName += "_" + (isCollector ? res == EResource.GOLD ? "mine" : "collector" : "storage");
        spriteName += "_" + BHUDStorageImage.TCapacity.FULL.ToString().ToLower();

        Sprite s = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(spriteName, "textures/buildings");
        this.GetComponent<Image>().sprite = s;

        //Update the position
        Vector3 localPosition = new Vector3();

        // Offsets are set by hand: collectors sit at x -62 (food lower, at y -51.1), and storages
        // sit at x 0 (stones higher at y 44.2, the others at 17.5).
        if (isCollector)
        {
            if (res == EResource.FOOD)
            {
                localPosition = new Vector3(-62f, -51.1f, 0f);
            }
            else
            {
                localPosition = new Vector3(-62f, -46f, 0f);
            }
        }
        else
        {
            if (res == EResource.STONES)
            {
                localPosition = new Vector3(0f, 44.2f, 0f);
            }
            else
            {
                localPosition = new Vector3(0f, 17.5f, 0f);                
            }
        }

        this.transform.localPosition = localPosition;        
    }
}
