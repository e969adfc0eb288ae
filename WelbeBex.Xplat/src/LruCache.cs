using System.Collections.Generic;

namespace WelbeBex
{
	/// <summary>
	/// A cache that holds up to a maximum total size of values, dropping the least recently used values first to stay
	/// within it. Each value counts 1 towards the size, unless <see cref="SizeOf"/> says otherwise.
	/// </summary>
	public class LruCache<TKey, TValue>
	{
		readonly int maxSize;
		readonly Dictionary<TKey, LinkedListNode<(TKey key, TValue value, int size)>> entries = new Dictionary<TKey, LinkedListNode<(TKey, TValue, int)>>();
		readonly LinkedList<(TKey key, TValue value, int size)> recency = new LinkedList<(TKey, TValue, int)>(); // Most recently used first
		int size;

		public LruCache(int maxSize)
		{
			this.maxSize = maxSize;
		}

		/// <summary>
		/// The value cached for the key, which becomes the most recently used; or the default when there is none.
		/// </summary>
		public TValue Get(TKey key)
		{
			lock (entries)
			{
				if (!entries.TryGetValue(key, out var node))
					return default;

				recency.Remove(node);
				recency.AddFirst(node);
				return node.Value.value;
			}
		}

		/// <summary>
		/// Caches the value for the key, in place of any value it had, then drops values until the cache is within its size.
		/// </summary>
		public void Put(TKey key, TValue value)
		{
			lock (entries)
			{
				if (entries.TryGetValue(key, out var old))
				{
					Remove(old);
				}

				var node = recency.AddFirst((key, value, SizeOf(key, value)));
				entries[key] = node;
				size += node.Value.size;

				while (size > maxSize && recency.Last != null)
				{
					Remove(recency.Last);
				}
			}
		}

		public void EvictAll()
		{
			lock (entries)
			{
				entries.Clear();
				recency.Clear();
				size = 0;
			}
		}

		/// <summary>
		/// How much the value counts towards the cache's maximum size.
		/// </summary>
		protected virtual int SizeOf(TKey key, TValue value) => 1;

		void Remove(LinkedListNode<(TKey key, TValue value, int size)> node)
		{
			recency.Remove(node);
			entries.Remove(node.Value.key);
			size -= node.Value.size;
		}
	}
}
