using System;
using System.Collections.Generic;
using System.Linq;
using CommonServiceLocator;

namespace JALTEVIK.Utils
{
    /// <summary>
    /// Serves one instance per registered type to ServiceLocator.Current.
    /// </summary>
    public sealed class SingletonServiceLocator : ServiceLocatorImplBase
    {
        private readonly Dictionary<Type, Lazy<object>> _instances = new Dictionary<Type, Lazy<object>>();

        public void Register<T>(T instance)
        {
            _instances[typeof(T)] = new Lazy<object>(() => instance);
        }

        /// <summary>
        /// The instance is made on the first request; a request from another thread while it is
        /// being made waits for it, so a job fired from the planner's constructor gets that planner.
        /// </summary>
        public void Register<T>(Func<T> create)
        {
            _instances[typeof(T)] = new Lazy<object>(() => create());
        }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            return _instances[serviceType].Value;
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            return _instances.Where(i => i.Key == serviceType).Select(i => i.Value.Value);
        }
    }
}
