using System.Collections.Generic;

namespace JALTEVIK.Utils.Generics
{
    /// <summary>
    /// Keeps one value per key for a derived holder.
    /// </summary>
    public class GenericSimpleHolder<TKey, TValue>
    {
        /// <summary>
        /// Values by key.
        /// </summary>
        protected readonly Dictionary<TKey, TValue> _collection = new Dictionary<TKey, TValue>();

        /// <summary>
        /// Access to the values is locked when true.
        /// </summary>
        private readonly bool _isSynchronized;

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="isSynchronized">Lock access to the values</param>
        protected GenericSimpleHolder(bool isSynchronized)
        {
            _isSynchronized = isSynchronized;
        }

        /// <summary>
        /// Sets the value of the key, replacing any earlier one.
        /// </summary>
        protected void SetValue(TKey key, TValue value)
        {
            if (!_isSynchronized)
            {
                _collection[key] = value;
                return;
            }

            lock (_collection)
                _collection[key] = value;
        }

        /// <summary>
        /// Returns the value of a key that the holder holds.
        /// </summary>
        protected TValue GetValue(TKey key)
        {
            if (!_isSynchronized)
                return _collection[key];

            lock (_collection)
                return _collection[key];
        }
    }
}
