using UnityEngine;

/// <summary>
/// Takes floating damage numbers and icons from their pools and places them under the battle map's
/// floating element container.
/// </summary>
public class FloatingElementFactory
{
	private Transform _container;

	public FloatingElementFactory(Transform container)
	{
		_container = container;
	}

	public FloatingElement createDamFloatNumber(FloatingElementInfo info)
	{
		// A critical hit's number uses the critical style.
		if (info.criticalHit && info.type == FloatingElementType.TEXT)
		{
			info.type = FloatingElementType.CRITICAL_TEXT;
		}
		PrefabPool pool;
		switch (info.type)
		{
			case FloatingElementType.CRITICAL_TEXT: pool = PoolSystem.criticalDamageFloatingNumberPrefabPool; break;
			case FloatingElementType.IMAGE: pool = PoolSystem.imageFloatingElementPrefabPool; break;
			default: pool = PoolSystem.floatingElementPrefabPool; break;
		}
		GameObject go = pool.newObject();
		go.transform.SetParent(_container, false);
		FloatingElement element = go.GetComponent<FloatingElement>();
		element.init(info);
		return element;
	}
}
