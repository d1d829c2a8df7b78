/*
 * Displays one chest reward slot. The private helpers choose a background sprite and an icon from
 * Resources paths built from the element's data, for a hero item, a resource or a consumable. init
 * only logs the index and returns when it gets a null model.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIChestTreasureItem : MonoBehaviour
{
    public GUIChestTreasureItem()
	{
	}

    public void init(ItemModel elemnt, int index)
    {
        if (elemnt == null)
        {
            UnityEngine.Debug.Log("empty " + index);
            return;
        }
    }

    private void initItemElemnt(ITreasureChestElement elemn)
    {
        //change BG
        Image bg = this.transform.Find("Background").GetComponent<Image>();
        // The quality background comes from the item type in lower case plus "Q", so an ItemType
        // of "Epic" loads "gui/Dialogs/Items/Qualities/epicQ".
        string key = "gui/Dialogs/Items/Qualities/" + ((HeroItemModel)elemn.getModel()).ItemType.ToLower() + "Q";

        // Resources.Load returns null when no sprite exists at the path, and that null is then
        // assigned as is.
        UnityEngine.Sprite s = UnityEngine.Resources.Load<UnityEngine.Sprite>(key);
        bg.sprite = s;


        //change graphics

        Image graphic = this.transform.Find("Graphic").GetComponent<Image>();
        key = "items/inventoryItems/" + ((HeroItemModel)elemn.getModel()).ExportName;

        UnityEngine.Sprite s2 = UnityEngine.Resources.Load<UnityEngine.Sprite>(key);
        graphic.sprite = s2;
        // Item icons keep their sprite's own pixel size, while resource icons get a fixed 80x95
        // box.
        graphic.SetNativeSize();
    }

    private void initResourceElemnt(ITreasureChestElement elemn)
    {
        //change BG
        Image bg = this.transform.Find("Background").GetComponent<Image>();
        // Resources always use the normal quality background, whatever the resource.
        string key = "gui/Dialogs/Items/Qualities/NormalQ";

        UnityEngine.Sprite s = UnityEngine.Resources.Load<UnityEngine.Sprite>(key);
        bg.sprite = s;


        //change graphics

        Image graphic = this.transform.Find("Graphic").GetComponent<Image>();


        key = "gui/resources/" + elemn.getResourceName().ToLower();

        UnityEngine.Sprite s2 = UnityEngine.Resources.Load<UnityEngine.Sprite>(key);
        graphic.sprite = s2;
        graphic.GetComponent<RectTransform>().sizeDelta = new Vector2(80, 95);

    }

    private void initConsumibleElemnt(ITreasureChestElement elemn)
    {
        //change graphics
        this.transform.Find("Graphic").gameObject.SetActive(false);

        //change texts
        TMPro.TextMeshProUGUI lvlText = this.transform.Find("Texts/Level/Text").GetComponent<TMPro.TextMeshProUGUI>();
        // This prepends to the current text, so each call adds another "Con", giving "ConCon..."
        // after two calls.
        lvlText.text = "Con" + lvlText.text;
    }

}
