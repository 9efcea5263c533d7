using System.Collections.Generic;

namespace JALTEVIK.Utils.Generics
{
    /// <summary>
    /// Holds values by key.
    /// </summary>
    public class GenericSimpleHolder<TKey, TValue>
    {
        protected readonly Dictionary<TKey, TValue> _collection = new Dictionary<TKey, TValue>();

        private readonly bool _isSynchronized;

        /// <param name="isSynchronized">True to lock the collection in GetValue and SetValue.</param>
        protected GenericSimpleHolder(bool isSynchronized)
        {
            _isSynchronized = isSynchronized;
        }

        public TValue GetValue(TKey key)
        {
            if (!_isSynchronized)
            {
                return _collection[key];
            }
            lock (_collection)
            {
                return _collection[key];
            }
        }

        public void SetValue(TKey key, TValue value)
        {
            if (!_isSynchronized)
            {
                _collection[key] = value;
                return;
            }
            lock (_collection)
            {
                _collection[key] = value;
            }
        }
    }
}
