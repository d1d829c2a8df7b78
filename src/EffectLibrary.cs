/*
 * Builds FloatingElementInfo descriptors for a floating "+N" text and a mana bottle icon, each
 * living 2 seconds. The combined method returns the text and the icon side by side above a point.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using System.Text;

public class EffectLibrary
{
	public EffectLibrary() {
		
	}

    public static FloatingElementInfo createFloatingElementInfoImage(float x, float y) {
        FloatingElementInfo floatInfo = new FloatingElementInfo();
        floatInfo.type = FloatingElementType.IMAGE;
        Sprite s = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite("gui_mana_bottle_icon");
        floatInfo.sprite = s;
        floatInfo.posX = x;
        floatInfo.posY = y + 0.01f;
        floatInfo.lifeTime = 2f;
        floatInfo.scale = 0.75f;

        return floatInfo;
    }

    public static FloatingElementInfo createFloatingElementInfoText(float x, float y, int manaStolen, Color c) {
        FloatingElementInfo floatInfo = new FloatingElementInfo();
        // Reuses the shared builder, so its length is reset first. The amount indexes a table of
        // precomputed number strings and must lie within that table.
        StringBuilder sb = Utils.sharedSB;
        sb.Length = 0;
        floatInfo.text = sb.Append("+").Append(Utils.stringsFrom0ToXXX[manaStolen]).ToString();
        floatInfo.posX = x;
        floatInfo.posY = y;
        floatInfo.lifeTime = 2f;
        floatInfo.fontSize = 50;
        floatInfo.color = c;
        floatInfo.scale = 0.007f;

        return floatInfo;
    }

    public static FloatingElementInfo[] createFloatingElementInfoImageAndText(float x, float y, int manaAmount, Color c) {
        FloatingElementInfo[] floatInfos = new FloatingElementInfo[2];
        // The text goes 0.3 left of x and the icon 0.3 right. With y = 1 the text sits at 1.6 and
        // the icon at 1.62, because createFloatingElementInfoImage adds another 0.01.
        floatInfos[0] = createFloatingElementInfoText(x - 0.3f, y + 0.6f, manaAmount, c);
        floatInfos[1] = createFloatingElementInfoImage(x + 0.3f, y + 0.61f);
        return floatInfos;
    }
}
