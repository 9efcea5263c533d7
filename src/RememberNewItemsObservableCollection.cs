/*
 * Extends ObservableCollection with an indexer, an enumerator and an Add that are declared new, so
 * they hide the inherited members only when called through this type. It also adds an event raised
 * by a protected virtual helper.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace JALTEVIK.BusinessLogic
{
    /// <typeparam name="T"></typeparam>
    class RememberNewItemsObservableCollection<T> : ObservableCollection<T>
    {
        public new T this[int index]
        {
            get { return base[index]; }
            set { base[index] = value; }
        }
        public event EventHandler CollectionOnEnumeratedEvent;

        /// <summary>
        /// Declared new and non-generic, so foreach on this type yields items as object, while code
        /// holding the base type or IEnumerable&lt;T&gt; uses the inherited enumerator.
        /// </summary>
        public new System.Collections.IEnumerator GetEnumerator()
        {
            return base.GetEnumerator();
        }

        protected virtual void RaiseCollectionOnEnumeratedEvent()
        {
            // Copying the delegate to a local first means a handler removed on another thread
            // between the null check and the call cannot cause a null reference.
            EventHandler handler = CollectionOnEnumeratedEvent;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public new void Add(T item)
        {
        }
    }

}
