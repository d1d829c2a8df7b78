using UnityEngine;

/// <summary>
/// Shortcuts on Transform: deep child search and setting single parts of position, scale and
/// rotation while keeping the others.
/// </summary>
public static class Extensions
{
	/// <summary>
	/// Depth-first search of the whole hierarchy below the transform; null when no child has the name.
	/// </summary>
	public static Transform Search(this Transform t, string name)
	{
		for (int i = 0; i < t.childCount; i++)
		{
			Transform child = t.GetChild(i);
			if (child.name == name)
			{
				return child;
			}
			Transform found = Search(child, name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	public static T Search<T>(this Transform t, string name) where T : Component
	{
		Transform found = Search(t, name);
		return found != null ? found.GetComponent<T>() : null;
	}

	/// <summary>
	/// With detach the children leave the transform at once, so childCount is 0 before the
	/// destruction at the end of the frame.
	/// </summary>
	public static void DestroyAllChildren(this Transform t, bool detach)
	{
		for (int i = t.childCount - 1; i >= 0; i--)
		{
			Transform child = t.GetChild(i);
			if (detach)
			{
				child.SetParent(null);
			}
			Object.Destroy(child.gameObject);
		}
	}

	public static Vector2 getPosition(this Transform t)
	{
		Vector3 p = t.position;
		return new Vector2(p.x, p.y);
	}

	public static void setPosition(this Transform t, Vector2 pos)
	{
		t.position = new Vector3(pos.x, pos.y, t.position.z);
	}

	public static Vector2 getLocalPosition(this Transform t)
	{
		Vector3 p = t.localPosition;
		return new Vector2(p.x, p.y);
	}

	public static void setLocalPosition(this Transform t, Vector2 pos)
	{
		t.localPosition = new Vector3(pos.x, pos.y, t.localPosition.z);
	}

	public static void setLocalPosition(this Transform t, float x, float y)
	{
		t.localPosition = new Vector3(x, y, t.localPosition.z);
	}

	public static void setZ(this Transform t, float z)
	{
		Vector3 p = t.position;
		t.position = new Vector3(p.x, p.y, z);
	}

	public static void setScale(this Transform t, float x, float y)
	{
		t.localScale = new Vector3(x, y, t.localScale.z);
	}

	public static void setScale(this Transform t, float x, float y, float z)
	{
		t.localScale = new Vector3(x, y, z);
	}

	public static float getLocalScaleX(this Transform t)
	{
		return t.localScale.x;
	}

	public static float getLocalScaleY(this Transform t)
	{
		return t.localScale.y;
	}

	public static void setLocalScaleX(this Transform t, float x)
	{
		Vector3 s = t.localScale;
		t.localScale = new Vector3(x, s.y, s.z);
	}

	public static void setLocalScaleXY(this Transform t, float scale)
	{
		t.localScale = new Vector3(scale, scale, t.localScale.z);
	}

	public static void setRotationZ(this Transform t, float degrees)
	{
		Vector3 e = t.localEulerAngles;
		t.localEulerAngles = new Vector3(e.x, e.y, degrees);
	}

	/// <summary>
	/// Turns the transform so its x axis points along the direction.
	/// </summary>
	public static void setRotationZ(this Transform t, Vector2 direction)
	{
		setRotationZ(t, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg);
	}
}
