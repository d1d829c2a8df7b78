using UnityEngine;

/// <summary>
/// Fits its RectTransform to the content: an axis given as 0 takes the extent of the active child
/// rects, any other value is used as it is.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class UISize : MonoBehaviour
{
	public void resize(float width, float height)
	{
		float minX = 0f, maxX = 0f, minY = 0f, maxY = 0f;
		bool any = false;
		foreach (Transform child in transform)
		{
			RectTransform rt = child as RectTransform;
			if (rt == null || !child.gameObject.activeSelf)
				continue;
			Vector3 pos = rt.localPosition;
			Vector2 size = rt.sizeDelta;
			float left = pos.x - size.x * rt.pivot.x;
			float bottom = pos.y - size.y * rt.pivot.y;
			if (!any)
			{
				minX = left; maxX = left + size.x; minY = bottom; maxY = bottom + size.y;
				any = true;
			}
			else
			{
				minX = Mathf.Min(minX, left); maxX = Mathf.Max(maxX, left + size.x);
				minY = Mathf.Min(minY, bottom); maxY = Mathf.Max(maxY, bottom + size.y);
			}
		}

		RectTransform own = GetComponent<RectTransform>();
		own.sizeDelta = new Vector2(width != 0f ? width : maxX - minX, height != 0f ? height : maxY - minY);
	}
}
