// Stand-in for the C5 collections library's IntervalHeap: a double-ended priority queue with handles,
// kept as a min-heap and a max-heap over the same entries (each entry knows its place in both).
using System.Collections.Generic;

namespace C5
{
	/// <summary>
	/// Unlike C5's IntervalHeap, this stub cannot be enumerated and raises no collection-changed
	/// events.
	/// </summary>
	public class IntervalHeap<T> : IPriorityQueue<T>
	{
		private class Handle : IPriorityQueueHandle<T>
		{
			public T item;
			public int minPos = -1;
			public int maxPos = -1;
			public IntervalHeap<T> owner;
		}

		private readonly IComparer<T> comparer;
		private readonly List<Handle> minHeap;
		private readonly List<Handle> maxHeap;

		public IntervalHeap() : this(16, Comparer<T>.Default) { }
		public IntervalHeap(int capacity) : this(capacity, Comparer<T>.Default) { }
		public IntervalHeap(IComparer<T> comparer) : this(16, comparer) { }
		public IntervalHeap(int capacity, IComparer<T> comparer)
		{
			this.comparer = comparer ?? Comparer<T>.Default;
			minHeap = new List<Handle>(capacity);
			maxHeap = new List<Handle>(capacity);
		}

		public int Count { get { return minHeap.Count; } }
		public bool IsEmpty { get { return minHeap.Count == 0; } }

		public T this[IPriorityQueueHandle<T> handle]
		{
			get { return check(handle).item; }
			set { Replace(handle, value); }
		}

		public bool Add(T item)
		{
			IPriorityQueueHandle<T> h = null;
			return Add(ref h, item);
		}

		public bool Add(ref IPriorityQueueHandle<T> handle, T item)
		{
			var h = handle as Handle;
			if (h != null && h.owner != null)
				throw new InvalidPriorityQueueHandleException("Handle already in use");
			if (h == null)
			{
				h = new Handle();
				handle = h;
			}
			h.item = item;
			h.owner = this;
			h.minPos = minHeap.Count;
			minHeap.Add(h);
			up(minHeap, h.minPos, true);
			h.maxPos = maxHeap.Count;
			maxHeap.Add(h);
			up(maxHeap, h.maxPos, false);
			return true;
		}

		public T FindMin() { IPriorityQueueHandle<T> h; return FindMin(out h); }
		public T FindMin(out IPriorityQueueHandle<T> handle) { return find(minHeap, out handle); }
		public T FindMax() { IPriorityQueueHandle<T> h; return FindMax(out h); }
		public T FindMax(out IPriorityQueueHandle<T> handle) { return find(maxHeap, out handle); }

		public T DeleteMin() { IPriorityQueueHandle<T> h; return DeleteMin(out h); }
		public T DeleteMin(out IPriorityQueueHandle<T> handle) { find(minHeap, out handle); return Delete(handle); }
		public T DeleteMax() { IPriorityQueueHandle<T> h; return DeleteMax(out h); }
		public T DeleteMax(out IPriorityQueueHandle<T> handle) { find(maxHeap, out handle); return Delete(handle); }

		public bool Find(IPriorityQueueHandle<T> handle, out T item)
		{
			var h = handle as Handle;
			if (h == null || h.owner != this)
			{
				item = default(T);
				return false;
			}
			item = h.item;
			return true;
		}

		public T Delete(IPriorityQueueHandle<T> handle)
		{
			Handle h = check(handle);
			removeAt(minHeap, h.minPos, true);
			removeAt(maxHeap, h.maxPos, false);
			h.owner = null;
			h.minPos = h.maxPos = -1;
			return h.item;
		}

		public T Replace(IPriorityQueueHandle<T> handle, T item)
		{
			Handle h = check(handle);
			T old = h.item;
			h.item = item;
			fix(minHeap, h.minPos, true);
			fix(maxHeap, h.maxPos, false);
			return old;
		}

		private Handle check(IPriorityQueueHandle<T> handle)
		{
			var h = handle as Handle;
			if (h == null || h.owner != this)
				throw new InvalidPriorityQueueHandleException("Invalid handle");
			return h;
		}

		private T find(List<Handle> heap, out IPriorityQueueHandle<T> handle)
		{
			if (heap.Count == 0)
				throw new NoSuchItemException("Heap is empty");
			handle = heap[0];
			return heap[0].item;
		}

		// True when a must sit above b: smaller first in the min-heap, larger first in the max-heap.
		private bool above(Handle a, Handle b, bool min)
		{
			int c = comparer.Compare(a.item, b.item);
			return min ? c < 0 : c > 0;
		}

		private void place(List<Handle> heap, int i, Handle h, bool min)
		{
			heap[i] = h;
			if (min) h.minPos = i; else h.maxPos = i;
		}

		private void up(List<Handle> heap, int i, bool min)
		{
			Handle h = heap[i];
			while (i > 0)
			{
				int parent = (i - 1) / 2;
				if (!above(h, heap[parent], min)) break;
				place(heap, i, heap[parent], min);
				i = parent;
			}
			place(heap, i, h, min);
		}

		private void down(List<Handle> heap, int i, bool min)
		{
			Handle h = heap[i];
			int n = heap.Count;
			while (true)
			{
				int child = 2 * i + 1;
				if (child >= n) break;
				if (child + 1 < n && above(heap[child + 1], heap[child], min)) child++;
				if (!above(heap[child], h, min)) break;
				place(heap, i, heap[child], min);
				i = child;
			}
			place(heap, i, h, min);
		}

		private void fix(List<Handle> heap, int i, bool min)
		{
			Handle h = heap[i];
			up(heap, i, min);
			down(heap, min ? h.minPos : h.maxPos, min);
		}

		private void removeAt(List<Handle> heap, int i, bool min)
		{
			int last = heap.Count - 1;
			Handle moved = heap[last];
			heap.RemoveAt(last);
			if (i == last) return;
			place(heap, i, moved, min);
			fix(heap, i, min);
		}
	}
}
