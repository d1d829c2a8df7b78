/*
 * Shows a storage, mine or collector building sprite in its "full" state, placed and sized for an
 * info panel. The sprite name is built from the lowercased resource name, a building kind and the
 * lowercased FULL capacity name. The size is three times the sprite's native size. The anchored
 * position comes from hand-tuned tables keyed by collector or storage, by resource and by level.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIInfoStorageImage : MonoBehaviour
{
    public void updateImage(TID tid, EResource res, bool isCollector, int level)
    {
        GetComponent<Image>().enabled = true;
        string name = res.ToString().ToLower();
        // A gold collector is named "mine", any other collector is named "collector", and a
        // non-collector is named "storage". For example, STONES with isCollector false gives
        // "stones_storage" before the capacity suffix.
        name += "_" + (isCollector ? (res == EResource.GOLD ? "mine" : "collector") : "storage");
        // Appends the lowercased FULL member name, so this image always shows the full-capacity
        // sprite.
        name += "_" + BHUDStorageImage.TCapacity.FULL.ToString().ToLower();
        Sprite sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(name, "textures/buildings");
        GetComponent<Image>().sprite = sprite;
        // Every branch below assigns position, so this zero value is only an initial value.
        Vector3 position = Vector3.zero;
        // SetNativeSize must follow the sprite assignment so that it measures the new sprite.
        GetComponent<Image>().SetNativeSize();
        (transform as RectTransform).sizeDelta *= 3f;
        // The tripled size is captured here and written back at the end, together with the
        // position.
        Vector2 size = (transform as RectTransform).sizeDelta;
        if (isCollector)
        {
            if (res == EResource.GOLD)
            {
                // Both cases give (34, 80), so every gold mine level uses the same position.
                switch (level)
                {
                    case 1:
                        position = new Vector3(34, 80, 0);
                        break;
                    default:
                        position = new Vector3(34, 80, 0);
                        break;
                }
            }
            else
            {
                // For non-gold collectors, level 1 and level 4 have their own offsets, and every
                // other level uses (34, 68).
                switch (level)
                {
                    case 1:
                        position = new Vector3(36.7f, 63.4f, 0);
                        break;
                    case 4:
                        position = new Vector3(36.7f, 68, 0);
                        break;
                    default:
                        position = new Vector3(34, 68, 0);
                        break;
                }
            }
        }
        else
        {
            if (res == EResource.STONES)
            {
                // STONES storage has one position for level 1. Level 2 and all higher levels share
                // (87.7, 204.5).
                switch (level)
                {
                    case 1:
                        position = new Vector3(82.2f, 176.5f, 0);
                        break;
                    case 2:
                        position = new Vector3(87.7f, 204.5f, 0);
                        break;
                    default:
                        position = new Vector3(87.7f, 204.5f, 0);
                        break;
                }
            }
            else
            {
                if (res == EResource.GOLD)
                {
                    // The gold storage position rises with level up to level 8. Any level above 8
                    // reuses the level 8 position, (101, 218).
                    switch (level)
                    {
                        case 1:
                            position = new Vector3(80, 98, 0);
                            break;
                        case 2:
                            position = new Vector3(80, 112, 0);
                            break;
                        case 3:
                            position = new Vector3(80, 123, 0);
                            break;
                        case 4:
                            position = new Vector3(100, 190, 0);
                            break;
                        case 5:
                            position = new Vector3(100, 194, 0);
                            break;
                        case 6:
                            position = new Vector3(100, 194, 0);
                            break;
                        case 7:
                            position = new Vector3(104, 205, 0);
                            break;
                        case 8:
                            position = new Vector3(101, 218, 0);
                            break;
                        default:
                            position = new Vector3(101, 218, 0);
                            break;
                    }
                }
                else
                {
                    // Non-gold, non-stones storages match the gold table for levels 1 to 6. They
                    // differ at level 7 (104, 212) and level 8 (101, 220). Any other level falls
                    // to (101, 218).
                    switch (level)
                    {
                        case 1:
                            position = new Vector3(80, 98, 0);
                            break;
                        case 2:
                            position = new Vector3(80, 112, 0);
                            break;
                        case 3:
                            position = new Vector3(80, 123, 0);
                            break;
                        case 4:
                            position = new Vector3(100, 190, 0);
                            break;
                        case 5:
                            position = new Vector3(100, 194, 0);
                            break;
                        case 6:
                            position = new Vector3(100, 194, 0);
                            break;
                        case 7:
                            position = new Vector3(104, 212, 0);
                            break;
                        case 8:
                            position = new Vector3(101, 220, 0);
                            break;
                        default:
                            position = new Vector3(101, 218, 0);
                            break;
                    }
                }
            }
        }
        (transform as RectTransform).anchoredPosition = position;
        (transform as RectTransform).sizeDelta = size;
    }
}
