using C5;
using UnityEngine;

/// <summary>
/// Delivers telegrams to the entities registered in the EntityManager, at once or after a delay.
/// The dispatcher's clock advances with the game's battle dt, so delays follow replay speed.
/// </summary>
public class MessageDispatcher : SingletonMono<MessageDispatcher>
{
	private IntervalHeap<Telegram> priorityQ = new IntervalHeap<Telegram>();
	private double currentTime;
	private long sent;

	/// <summary>
	/// A zero delay with immediately set delivers before returning (and returns null); any other
	/// telegram is queued and its handle returned. With ignoreMissingReceiver a receiver that is gone
	/// is skipped silently instead of logged.
	/// </summary>
	public IPriorityQueueHandle<Telegram> DispatchMsg(double delay, int sender, int receiver, MessageType msg, object extraInfo, bool immediately = false, bool ignoreMissingReceiver = false)
	{
		Telegram telegram = new Telegram();
		telegram.sender = sender;
		telegram.receiver = receiver;
		telegram.msg = msg;
		telegram.extraInfo = extraInfo;
		telegram.order = sent++;
		if (delay <= 0 && immediately)
		{
			discharge(telegram, ignoreMissingReceiver);
			return null;
		}
		telegram.dispatchTime = currentTime + (delay > 0 ? delay : 0);
		IPriorityQueueHandle<Telegram> handle = null;
		priorityQ.Add(ref handle, telegram);
		return handle;
	}

	/// <summary>
	/// Returns the removed telegram, or null when the handle is null or its telegram was already
	/// delivered or deleted.
	/// </summary>
	public Telegram DeleteMsg(IPriorityQueueHandle<Telegram> handle, bool ignoreMissing = false)
	{
		Telegram telegram = null;
		if (!FindMsg(handle, ref telegram, ignoreMissing))
		{
			return null;
		}
		return priorityQ.Delete(handle);
	}

	public bool FindMsg(IPriorityQueueHandle<Telegram> handle, ref Telegram telegram, bool ignoreMissing = false)
	{
		Telegram found;
		if (handle != null && priorityQ.Find(handle, out found))
		{
			telegram = found;
			return true;
		}
		if (!ignoreMissing && handle != null)
		{
			Debug.LogWarning("MessageDispatcher: telegram already delivered or deleted");
		}
		return false;
	}

	public void Update()
	{
		currentTime += SingletonMono<GlobalTimePlanner>.Instance.battleDt;
		while (!priorityQ.IsEmpty && priorityQ.FindMin().dispatchTime <= currentTime)
		{
			discharge(priorityQ.DeleteMin(), true);
		}
	}

	private void discharge(Telegram telegram, bool ignoreMissingReceiver)
	{
		object receiver = Singleton<EntityManager>.Instance.getEntityFromID(telegram.receiver);
		if (receiver == null)
		{
			if (!ignoreMissingReceiver)
			{
				Debug.LogWarning("MessageDispatcher: no receiver with id " + telegram.receiver + " for " + telegram.msg);
			}
			return;
		}
		Entity entity = receiver as Entity;
		if (entity != null)
		{
			entity.handleMessage(telegram);
		}
		else
		{
			((BaseGameEntity)receiver).handleMessage(telegram);
		}
	}
}
