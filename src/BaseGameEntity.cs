using UnityEngine;

/// <summary>
/// A scene object with an id and a 2D position that telegrams can reach. update(dt) runs only while
/// the entity is scheduled in the BattleBatchUpdate (or when an owner calls it).
/// </summary>
public class BaseGameEntity : MonoBehaviour
{
	public int id;
	public Vector2 position;

	protected virtual void Awake()
	{
	}

	public void init(int id)
	{
		this.id = id;
	}

	public int getID()
	{
		return id;
	}

	public void setID(int id)
	{
		this.id = id;
	}

	public Vector2 getPos()
	{
		return position;
	}

	public void setPos(Vector2 pos)
	{
		position = pos;
		transform.setPosition(pos);
	}

	public void setPos(float x, float y)
	{
		setPos(new Vector2(x, y));
	}

	public virtual void update(float dt)
	{
	}

	public virtual bool handleMessage(Telegram msg)
	{
		return false;
	}

	public void scheduleUpdate()
	{
		SingletonMono<BattleBatchUpdate>.Instance.schedule(update);
	}

	public void unschedule()
	{
		BattleBatchUpdate batch = SingletonMono<BattleBatchUpdate>.Instance;
		if (batch != null)
		{
			batch.unschedule(update);
		}
	}
}
