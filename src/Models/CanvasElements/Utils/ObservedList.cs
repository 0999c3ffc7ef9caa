using System.Collections;

namespace Solrotix.Canvas.Base.Models.CanvasElements.Utils;

/// <summary>
/// A list that reports every change made through it: HasBeenEdited is set and OnUpdate is called.
/// Polygon rebuilds its path only when HasBeenEdited is set, and clears it once it has.
/// </summary>
public class ObservedList<T> : IList<T>
{
    private readonly List<T> _items;

    public event Action? OnUpdate;

    public bool HasBeenEdited { get; set; }

    public ObservedList(IEnumerable<T> items, Action? onUpdate)
    {
        _items = new List<T>(items);
        OnUpdate += onUpdate;
    }

    private void Edited()
    {
        HasBeenEdited = true;
        OnUpdate?.Invoke();
    }

    public T this[int index]
    {
        get => _items[index];
        set
        {
            _items[index] = value;
            Edited();
        }
    }

    public int Count => _items.Count;

    public bool IsReadOnly => false;

    public void Add(T item)
    {
        _items.Add(item);
        Edited();
    }

    public void Insert(int index, T item)
    {
        _items.Insert(index, item);
        Edited();
    }

    public bool Remove(T item)
    {
        var removed = _items.Remove(item);
        if (removed)
        {
            Edited();
        }
        return removed;
    }

    public void RemoveAt(int index)
    {
        _items.RemoveAt(index);
        Edited();
    }

    public void Clear()
    {
        _items.Clear();
        Edited();
    }

    public bool Contains(T item) => _items.Contains(item);

    public int IndexOf(T item) => _items.IndexOf(item);

    public void CopyTo(T[] array, int arrayIndex) => _items.CopyTo(array, arrayIndex);

    public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
