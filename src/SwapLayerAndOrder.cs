/*
 * Static helpers set the sorting layer, the sorting order or both on the SpriteRenderers of a
 * transform hierarchy. Each overload recurses into children before handling the target itself.
 * NO_LAYER and NO_ORDER mean "leave unchanged", which lets a single private setter serve all three
 * overloads.
 */
using UnityEngine;

public class SwapLayerAndOrder {
	public const string NO_LAYER = "";
	/// <summary>
	/// Sentinel order value, so a real sorting order of -999999 cannot be set through these
	/// helpers.
	/// </summary>
	public const int NO_ORDER = -999999;
	
	public static void setLayerAndOrderRecursive(Transform target, string layer) {

		// Only this overload checks for a null target; the other two expect a non-null one.
		if (target == null)
			return;

		for (int tc = 0; tc < target.childCount; tc++) {
			Transform childrenLayer = target.GetChild(tc);
			setLayerAndOrder(childrenLayer.GetComponent<SpriteRenderer>(), layer, NO_ORDER);
			setLayerAndOrderRecursive(childrenLayer, layer, NO_ORDER);
		}

		setLayerAndOrder(target.GetComponent<SpriteRenderer>(), layer, NO_ORDER);
	}
	
	public static void setLayerAndOrderRecursive(Transform target, int order) {
		for (int tc = 0; tc < target.childCount; tc++) {
			Transform childrenLayer = target.GetChild(tc);
			setLayerAndOrder(childrenLayer.GetComponent<SpriteRenderer>(), NO_LAYER, order);
			setLayerAndOrderRecursive(childrenLayer, NO_LAYER, order);
		}

		setLayerAndOrder(target.GetComponent<SpriteRenderer>(), NO_LAYER, order);
	}

	public static void setLayerAndOrderRecursive(Transform target, string layer, int order) {
		for (int tc = 0; tc < target.childCount; tc++) {
			Transform childrenLayer = target.GetChild(tc);
			setLayerAndOrder(childrenLayer.GetComponent<SpriteRenderer>(), layer, order);
			setLayerAndOrderRecursive(childrenLayer, layer, order);
		}

		setLayerAndOrder(target.GetComponent<SpriteRenderer>(), layer, order);
	}

	/// <summary>
	/// Objects without a SpriteRenderer pass null and are skipped. An empty or null layer keeps the
	/// current sorting layer.
	/// </summary>
	private static void setLayerAndOrder(SpriteRenderer sp, string layer, int order) {
		if (sp != null) {
			if (!string.IsNullOrEmpty(layer))
				sp.sortingLayerName = layer;
			if (order != NO_ORDER)
				sp.sortingOrder = order;
		}
	}
}
