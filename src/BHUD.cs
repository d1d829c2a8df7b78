using UnityEngine;

/// <summary>
/// Base of the overlays drawn over a village entity (labels, bars, signals). The entity is set by
/// setBuildingAndRegisterListeners before init runs; the overlay shows while its object is active.
/// </summary>
public class BHUD : MonoBehaviour
{
	public float _offsetYPosition;
	// Delay before a raised label drops back, used by the level and name labels.
	public float _timeShowAndHide = 0.3f;

	protected BattleMapGameEntity _bmEntity;

	public virtual void init()
	{
	}

	public void setBuildingAndRegisterListeners(BattleMapGameEntity battleMapEntity)
	{
		_bmEntity = battleMapEntity;
		init();
		registerAllListeners();
	}

	protected virtual void registerAllListeners()
	{
	}

	public virtual void unRegisterAllListeners()
	{
	}

	public virtual void show()
	{
		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}
	}

	public void hide()
	{
		if (gameObject.activeSelf)
		{
			gameObject.SetActive(false);
		}
	}

	public bool isVisible()
	{
		return gameObject.activeSelf;
	}

	/// <summary>
	/// Above the middle of the footprint: half its height at 0.16375 world units per tile, halved
	/// again, plus _offsetYPosition.
	/// </summary>
	public virtual void setPositionInMiddleTop()
	{
		Point size = _bmEntity.getCommonModel().getTotalSize();
		Vector2 center = _bmEntity.getCenter();
		CSTransform.setPosition(transform, center.x, center.y + size.y * 0.5f * 0.16375f * 0.5f + _offsetYPosition);
	}

	public float getTimeShowAndHide()
	{
		return _timeShowAndHide;
	}

	protected virtual void OnDestroy()
	{
	}
}
