// Stand-in for the C5 collections library: the priority-queue interfaces and the bad-handle exception.
using System;

namespace C5
{
	public interface IPriorityQueueHandle<T>
	{
	}

	/// <summary>
	/// C5's IPriorityQueue extends IExtensible and is enumerable; this stub declares only the queue
	/// operations.
	/// </summary>
	public interface IPriorityQueue<T>
	{
		int Count { get; }
		bool IsEmpty { get; }
		T this[IPriorityQueueHandle<T> handle] { get; set; }
		bool Add(T item);
		bool Add(ref IPriorityQueueHandle<T> handle, T item);
		T FindMin();
		T FindMin(out IPriorityQueueHandle<T> handle);
		T DeleteMin();
		T DeleteMin(out IPriorityQueueHandle<T> handle);
		T FindMax();
		T FindMax(out IPriorityQueueHandle<T> handle);
		T DeleteMax();
		T DeleteMax(out IPriorityQueueHandle<T> handle);
		bool Find(IPriorityQueueHandle<T> handle, out T item);
		T Delete(IPriorityQueueHandle<T> handle);
		T Replace(IPriorityQueueHandle<T> handle, T item);
	}

	public class InvalidPriorityQueueHandleException : Exception
	{
		public InvalidPriorityQueueHandleException(string message) : base(message) { }
	}

	public class NoSuchItemException : Exception
	{
		public NoSuchItemException(string message) : base(message) { }
	}
}
