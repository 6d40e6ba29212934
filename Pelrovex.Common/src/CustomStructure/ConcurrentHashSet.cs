/*
 * Wraps a HashSet behind one private lock, so each call runs alone; GetAll copies the contents
 * under that lock, so callers can enumerate the copy while other threads add or remove.
 */
using System.Collections.Generic;

namespace Pelrovex.Common.CustomStructure
{
    /// <summary>
    /// Потокобезопасное множество
    /// </summary>
    public class ConcurrentHashSet<T>
    {
        /// <summary>
        /// Read or changed only inside lock (_lock) and never handed out.
        /// </summary>
        private readonly HashSet<T> _set = new HashSet<T>();
        private readonly object _lock = new object();

        public bool Add(T item)
        {
            lock (_lock) return _set.Add(item);
        }

        public bool Remove(T item)
        {
            lock (_lock) return _set.Remove(item);
        }

        public void Clear()
        {
            lock (_lock) _set.Clear();
        }

        public bool Contains(T item)
        {
            lock (_lock) return _set.Contains(item);
        }

        /// <summary>
        /// Копия содержимого на момент вызова
        /// </summary>
        public List<T> GetAll()
        {
            lock (_lock) return new List<T>(_set);
        }
    }
}
