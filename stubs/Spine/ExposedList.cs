// Stand-in for the skeletal-animation runtime's list type, not the runtime: a list whose array
// is open to the caller; Items.Length is the capacity and Count the entries in use.
using System;

namespace Spine
{
    public class ExposedList<T>
    {
        public T[] Items;
        public int Count;

        public ExposedList(int capacity = 4) { Items = new T[capacity]; }

        public int Capacity
        {
            get { return Items.Length; }
            set { Array.Resize(ref Items, value); }
        }

        public void Add(T item)
        {
            if (Count == Items.Length) Capacity = Math.Max(4, Count * 2);
            Items[Count++] = item;
        }
    }
}
