// Stand-in for Mirror's SyncList<T>: own code, written from the game's calls. In one world the list is
// shared; Callback(op, index, oldItem, newItem) is called on each change.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Mirror
{
    public class SyncList<T> : IList<T>
    {
        public enum Operation : byte { OP_ADD, OP_CLEAR, OP_INSERT, OP_REMOVEAT, OP_SET }

        readonly List<T> items = new List<T>();
        readonly IEqualityComparer<T> comparer = EqualityComparer<T>.Default;
        public Action<Operation, int, T, T> Callback;

        void Changed(Operation op, int index, T oldItem, T newItem) => Callback?.Invoke(op, index, oldItem, newItem);

        public int Count => items.Count;
        /// <summary>
        /// Always false here, so every change is accepted; in Mirror a SyncList reports read-only
        /// where it may not be written, such as on a client without authority over it, and a change
        /// there throws.
        /// </summary>
        public bool IsReadOnly => false;
        public T this[int index]
        {
            get => items[index];
            set
            {
                T old = items[index];
                if (comparer.Equals(old, value)) return;
                items[index] = value;
                Changed(Operation.OP_SET, index, old, value);
            }
        }

        public void Add(T item) { items.Add(item); Changed(Operation.OP_ADD, items.Count - 1, default, item); }
        public void Insert(int index, T item) { items.Insert(index, item); Changed(Operation.OP_INSERT, index, default, item); }
        public void Clear() { items.Clear(); Changed(Operation.OP_CLEAR, 0, default, default); }
        public bool Contains(T item) => IndexOf(item) >= 0;
        public int IndexOf(T item) { for (int i = 0; i < items.Count; i++) if (comparer.Equals(items[i], item)) return i; return -1; }
        public void CopyTo(T[] array, int index) => items.CopyTo(array, index);
        public bool Remove(T item)
        {
            int index = IndexOf(item);
            if (index < 0) return false;
            RemoveAt(index);
            return true;
        }
        public void RemoveAt(int index)
        {
            T old = items[index];
            items.RemoveAt(index);
            Changed(Operation.OP_REMOVEAT, index, old, default);
        }

        public List<T>.Enumerator GetEnumerator() => items.GetEnumerator();
        IEnumerator<T> IEnumerable<T>.GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }
}
