/*
 * Stand-in for Il2CppInterop's object base (each object has a native pointer of its own) and for
 * the IL2CPP System collections the game hands out, which behave as the .NET ones.
 */
namespace Il2CppInterop.Runtime
{
    public class Il2CppObjectBase
    {
        public Il2CppObjectBase(IntPtr pointer) => Pointer = pointer;

        protected Il2CppObjectBase() : this(UnityEngine.FrameLoop.NewPointer())
        {
        }

        public IntPtr Pointer { get; }
    }
}

namespace Il2CppSystem.Collections.Generic
{
    using System.Collections;
    using Il2CppInterop.Runtime;
    using SystemGeneric = System.Collections.Generic;

    /// <summary>
    /// The indexer here can only read, and there is no Remove, Clear or Insert, while
    /// Il2CppSystem's List has a settable indexer and those methods.
    /// </summary>
    public sealed class List<T> : Il2CppObjectBase, IEnumerable<T>
    {
        private readonly SystemGeneric.List<T> _items = new();

        public int Count => _items.Count;

        public T this[int index] => _items[index];

        public void Add(T item) => _items.Add(item);

        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class Dictionary<TKey, TValue> : Il2CppObjectBase, IEnumerable<SystemGeneric.KeyValuePair<TKey, TValue>>
    {
        private readonly SystemGeneric.Dictionary<TKey, TValue> _items = new();

        public int Count => _items.Count;

        public TValue this[TKey key]
        {
            get => _items[key];
            set => _items[key] = value;
        }

        public bool TryGetValue(TKey key, out TValue value) => _items.TryGetValue(key, out value);

        public IEnumerator<SystemGeneric.KeyValuePair<TKey, TValue>> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
