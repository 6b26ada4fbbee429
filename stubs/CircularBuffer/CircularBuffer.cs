// Small working replacement for the CircularBuffer library: a fixed-capacity ring that drops the oldest item when full.
using System;
using System.Collections;
using System.Collections.Generic;

namespace CircularBuffer
{
    public class CircularBuffer<T> : IEnumerable<T>
    {
        readonly T[] buffer;
        int start, size;

        public CircularBuffer(int capacity)
        {
            if (capacity < 1) throw new ArgumentException("Circular buffer cannot have negative or zero capacity.", nameof(capacity));
            buffer = new T[capacity];
        }

        public int Capacity => buffer.Length;
        public int Size => size;

        /// <summary>Oldest item first.</summary>
        public T this[int index]
        {
            get
            {
                if (index < 0 || index >= size) throw new IndexOutOfRangeException();
                return buffer[(start + index) % buffer.Length];
            }
        }

        /// <summary>Adds at the back; when full, the oldest item goes.</summary>
        public void PushBack(T item)
        {
            if (size == buffer.Length)
            {
                buffer[start] = item;
                start = (start + 1) % buffer.Length;
            }
            else
            {
                buffer[(start + size) % buffer.Length] = item;
                size++;
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < size; i++) yield return this[i];
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
