// Replacement for NGUI's BetterList<T>: a growable list with a public size that can be walked with foreach.
using System.Collections;
using System.Collections.Generic;

public class BetterList<T> : IEnumerable<T>
{
	readonly List<T> items = new List<T>();

	public int size => items.Count;
	public T this[int i] { get => items[i]; set => items[i] = value; }
	public void Add(T item) { items.Add(item); }
	public void Clear() { items.Clear(); }

	// Walks by index like NGUI's list, so adding during a foreach does not throw.
	public IEnumerator<T> GetEnumerator() { for (int i = 0; i < items.Count; i++) yield return items[i]; }
	IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
}
