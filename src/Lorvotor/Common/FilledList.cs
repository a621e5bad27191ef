/*
 * Keeps a pool of reusable T objects with a separate count of how many are in use, so clearing or
 * shrinking only lowers the count and keeps the objects. The constructor builds capacity objects
 * through their parameterless constructor but starts with Count at zero. Add hands out the next
 * pooled object after calling its Clear, or creates and appends a new one once the pool runs out.
 * The indexer and FilledItemEnumerator expose only positions below Count, and the enumerator
 * rereads Count on every step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace Lorvotor.Common
{
    public class FilledList<T> : IEnumerable<T> where T : FilledItemBase, new()
    {
        /// <summary>
        /// Holds every object created so far; entries at or past m_Count are idle and wait to be
        /// reused by Add.
        /// </summary>
        private List<T> m_BaseList;
        private int m_Count;

        public FilledList(int capacity)
        {
            this.m_BaseList = new List<T>(capacity);
            ConstructorInfo info = typeof(T).GetConstructor(new Type[0]);

            // Each pre-built object gets its pool position in Index.
            for (int i = 0; i < capacity; i++)
            {
                m_BaseList.Add((T)info.Invoke(null));
                T t = this.m_BaseList[i];
                t.Index = i;
            }
        }

        public int Count
        {
            get { return m_Count; }
        }

        public virtual T Add()
        {
            T t = default(T);

            // Pool used up: with capacity 2 and two Adds done, the third Add creates a third
            // object and the pool grows to 3.
            if (this.m_Count >= this.m_BaseList.Count)
            {
                t = this.NewInstance();
                this.m_BaseList.Add(t);
            }
            else
            {
                // Reuses an idle object; Clear wipes whatever its previous use left behind.
                t = this.m_BaseList[m_Count];
                t.Clear();
            }
            this.m_Count++;
            return t;
        }

        public void Reduce(int num)
        {
            // Count 3 with Reduce(5) gives -2, which is clamped to 0; no objects are dropped.
            this.m_Count -= num;
            if (this.m_Count < 0)
            {
                this.m_Count = 0;
            }
        }

        public void Clear()
        {
            this.m_Count = 0;
        }

        private T NewInstance()
        {
            ConstructorInfo info = typeof(T).GetConstructor(new Type[0]);
            return (T)info.Invoke(null);
        }

        public T this[int i]
        {
            get
            {
                // Positions at or past Count throw even when a pooled object exists there.
                if (i < this.m_Count)
                {
                    return m_BaseList[i];
                }
                throw new ArgumentOutOfRangeException();
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return new FilledItemEnumerator<T>(this);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    public class FilledItemEnumerator<T> : IEnumerator<T> where T : FilledItemBase, new()
    {
        private FilledList<T> m_List;
        private int m_Index;

        public FilledItemEnumerator(FilledList<T> list)
        {
            this.m_List = list;
            this.m_Index = -1;
        }

        public T Current
        {
            get { return this.m_List[this.m_Index]; }
        }

        // IEnumerator

        public void Dispose() 
        { 
        }

        object IEnumerator.Current
        {
            get { return this.Current; }
        }

        /// <summary>
        /// Count is read on each step, so a Clear or Reduce during enumeration ends the loop early.
        /// </summary>
        public bool MoveNext()
        {
            this.m_Index++;
            if (this.m_Index >= this.m_List.Count)
            {
                return false;
            }
            return true;
        }

        public void Reset()
        {
            this.m_Index = -1;
        }
    }
}
