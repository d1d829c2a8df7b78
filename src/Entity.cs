/// <summary>
/// A plain (non scene) object with an id that can receive telegrams.
/// </summary>
public class Entity
{
	public int id;

	public Entity(int id)
	{
		this.id = id;
	}

	public int getID()
	{
		return id;
	}

	public virtual bool handleMessage(Telegram msg)
	{
		return false;
	}
}
