// The game's own collections (src/ names them, the first commit holds no definition), written from their callers.
using System.Collections;

namespace System.Collections.Generic
{
	/// A list on an array that grows as needed. (cap, count) starts with count default items.
	public class FastArray<T>
	{
		protected T[] Items;
		public int Count { get; protected set; }
		public int Capacity { get { return Items.Length; } }
		public FastArray(int capacity) { Items = new T[capacity]; }
		public FastArray(int capacity, int count) : this(Math.Max(capacity, count)) { Count = count; }
		/// Highest index + 1 that the indexer takes.
		protected virtual int Limit { get { return Count; } }
		public T this[int i]
		{
			get { if ((uint)i >= (uint)Limit) throw new ArgumentOutOfRangeException("index"); return Items[i]; }
			set { if ((uint)i >= (uint)Limit) throw new ArgumentOutOfRangeException("index"); Items[i] = value; }
		}
		public T this[uint i] { get { return this[(int)i]; } }
		public void Reserve(int capacity) { if (capacity > Items.Length) Array.Resize(ref Items, capacity); }
		/// Count becomes n; the slots keep what they hold (UIDraggableCircularPanel fills, resizes to 0, then back).
		public void Resize(int n) { Reserve(n); Count = n; }
		public void Fill(int start, int n, Func<int, T> make)
		{
			Reserve(start + n);
			for (int i = start; i < start + n; i++) Items[i] = make(i);
			Count = Math.Max(Count, start + n);
		}
		public void Add(T v) { if (Count == Items.Length) Reserve(Math.Max(4, Count * 2)); Items[Count++] = v; }
		public void AddRange(T[] a, int start, int n) { Reserve(Count + n); Array.Copy(a, start, Items, Count, n); Count += n; }
		public void RemoveAt(int i) { RemoveRange(i, 1); }
		/// n < 0 removes to the end.
		public void RemoveRange(int start, int n)
		{
			if (n < 0) n = Count - start;
			if (start < 0 || n < 0 || start + n > Count) throw new ArgumentOutOfRangeException("start");
			Array.Copy(Items, start + n, Items, start, Count - start - n);
			Array.Clear(Items, Count - n, n);
			Count -= n;
		}
		public bool Remove(T v) { int i = IndexOf(v); if (i >= 0) RemoveAt(i); return i >= 0; }
		public int IndexOf(T v) { return Array.IndexOf(Items, v, 0, Count); }
		public bool Contains(T v) { return IndexOf(v) >= 0; }
		public void Clear() { Array.Clear(Items, 0, Count); Count = 0; }
		/// Clears and gives the memory back, keeping room for capacity items.
		public void Purge(int capacity) { Items = new T[capacity]; Count = 0; }
		public void Sort(Comparison<T> comparison) { Array.Sort(Items, 0, Count, Comparer<T>.Create(comparison)); }
		public T[] ToArray() { T[] a = new T[Count]; Array.Copy(Items, a, Count); return a; }
	}

	/// Its indexer takes any index below Capacity (PlayData fills every slot after Clear, then Resize keeps them;
	/// the shop's rows of four read the slots past the last id, which hold 0).
	public class FastValueArray<T> : FastArray<T>
	{
		public FastValueArray(int capacity) : base(capacity) { }
		public FastValueArray(int capacity, int count) : base(capacity, count) { }
		protected override int Limit { get { return Capacity; } }
		public static FastValueArray<T> Copy(FastValueArray<T> src)
		{
			var ret = new FastValueArray<T>(src.Capacity);
			ret.AddRange(src.Items, 0, src.Count);
			return ret;
		}
	}

	public class FixedArray<T> : FastArray<T>
	{
		public FixedArray(int capacity) : base(capacity) { }
		public FixedArray(int capacity, int count) : base(capacity, count) { }
	}

	public class FixedValueArray<T> : FastValueArray<T>
	{
		public FixedValueArray(int capacity) : base(capacity) { }
		public FixedValueArray(int capacity, int count) : base(capacity, count) { }
	}

	/// Objects made once by alloc and handed out again after Clear; at most capacity of them.
	public class FixedPool<T> : IEnumerable<T>
	{
		readonly List<T> Items;
		readonly Func<FixedPool<T>, T> Allocator;
		public int Count { get; private set; }
		public FixedPool(int capacity, int count, Func<FixedPool<T>, T> alloc)
		{
			Items = new List<T>(capacity);
			Allocator = alloc;
			while (Items.Count < count) Items.Add(alloc(this));
		}
		public T Alloc()
		{
			if (Count == Items.Count) {
				if (Count == Items.Capacity) throw new InvalidOperationException("FixedPool is full: " + Count);
				Items.Add(Allocator(this));
			}
			return Items[Count++];
		}
		public void Clear() { Count = 0; }
		public T this[int i] { get { if ((uint)i >= (uint)Count) throw new ArgumentOutOfRangeException("i"); return Items[i]; } }
		public IEnumerator<T> GetEnumerator() { for (int i = 0; i < Count; i++) yield return Items[i]; }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class CachedList<T> : LinkedList<T>
	{
		public int Capacity { get; private set; }
		public CachedList(int capacity) { Capacity = capacity; }
	}

	/// The items in use, in a linked list; AllocLast reuses a removed node and its item, or makes one with alloc.
	public class CachedPool<T> : LinkedList<T>
	{
		readonly Stack<LinkedListNode<T>> Free = new Stack<LinkedListNode<T>>();
		readonly Func<CachedPool<T>, T> Allocator;
		/// How many items alloc has made.
		public int AllocCount { get; private set; }
		public CachedPool(int capacity, Func<CachedPool<T>, T> alloc) { Allocator = alloc; }
		public LinkedListNode<T> AllocLast()
		{
			LinkedListNode<T> node = Free.Count > 0 ? Free.Pop() : null;
			if (node == null) { AllocCount++; node = new LinkedListNode<T>(Allocator(this)); }
			AddLast(node);
			return node;
		}
		public new void Remove(T value)
		{
			LinkedListNode<T> node = Find(value);
			if (node != null) { base.Remove(node); Free.Push(node); }
		}
	}

	/// A cache of weighted entries, each counted by its users (Add and Commit take a use, Decommit gives it back).
	/// Past capacity entries or memoryCapacity total weight, entries nobody uses go, least recently used first.
	/// Decommit may come from a finalizer (PoolDictionaryAutoObj), hence the lock.
	public class PoolDictionary<TKey, TValue>
	{
		class Entry { public TValue Value; public int Weight, Uses; public long LastUse; }
		readonly Dictionary<TKey, Entry> Map = new Dictionary<TKey, Entry>();
		readonly int Capacity, MemoryCapacity;
		long Clock;
		public PoolDictionary(int capacity, int memoryCapacity) { Capacity = capacity; MemoryCapacity = memoryCapacity; }
		public void Add(TKey key, TValue value, int weight)
		{
			lock (Map) {
				Map.Add(key, new Entry { Value = value, Weight = weight, Uses = 1, LastUse = ++Clock });
				Fit();
			}
		}
		public bool Commit(TKey key, out TValue value)
		{
			lock (Map) {
				Entry e;
				bool found = Map.TryGetValue(key, out e);
				if (found) { e.Uses++; e.LastUse = ++Clock; }
				value = found ? e.Value : default(TValue);
				return found;
			}
		}
		/// removeUnused: drop the entry at once when its last user leaves.
		public void Decommit(TKey key, bool removeUnused)
		{
			lock (Map) {
				Entry e;
				if (!Map.TryGetValue(key, out e) || e.Uses == 0) return;
				if (--e.Uses == 0 && removeUnused) Map.Remove(key);
				else Fit();
			}
		}
		public bool ModifyWeight(TKey key, int weight)
		{
			lock (Map) {
				Entry e;
				if (!Map.TryGetValue(key, out e)) return false;
				e.Weight = weight;
				Fit();
				return true;
			}
		}
		public void Remove(TKey key) { lock (Map) Map.Remove(key); }
		public void Purge() { lock (Map) Map.Clear(); }
		public void RemoveUnusedAll()
		{
			lock (Map) foreach (var p in new List<KeyValuePair<TKey, Entry>>(Map)) if (p.Value.Uses == 0) Map.Remove(p.Key);
		}
		void Fit()
		{
			for (;;) {
				long weight = 0;
				KeyValuePair<TKey, Entry> oldest = default(KeyValuePair<TKey, Entry>);
				foreach (var p in Map) {
					weight += p.Value.Weight;
					if (p.Value.Uses == 0 && (oldest.Value == null || p.Value.LastUse < oldest.Value.LastUse)) oldest = p;
				}
				if ((Map.Count <= Capacity && weight <= MemoryCapacity) || oldest.Value == null) return;
				Map.Remove(oldest.Key);
			}
		}
	}
}
