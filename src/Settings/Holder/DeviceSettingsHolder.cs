using System;
using System.Collections.Generic;
using System.Linq;
using JALTEVIK.Utils.Generics;

namespace JALTEVIK.BusinessLogic.Settings.Holder
{
    /// <summary>
    /// Представляет контейнер для хранения нативных объектов настроек выгруженных из устройств
    /// </summary>
    /// <remarks>Синглтон</remarks>
    public class DeviceSettingsHolder : GenericSimpleHolder<Guid, ICollection<object>>
    {
        /// <summary>
        /// Single shared cache for all devices, keyed by device Guid; entries persist between
        /// calls.
        /// </summary>
        public static readonly DeviceSettingsHolder Instance = new DeviceSettingsHolder();

        /// <summary>
        /// Инициализирует новый экземпляр класса
        /// </summary>
        protected DeviceSettingsHolder() : base(false) {}

        /// <summary>
        /// Добавляет структуру в данное хранилище по ключу
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="structure"></param>
        public void AddStructure(Guid guid, object structure)
        {
            // First structure for this key creates the list; later calls replace by exact runtime
            // type.
            if (!_collection.ContainsKey(guid))
            {
                SetValue(guid, new List<object> { structure });
                return;
            }

            // At most one structure per exact type is kept per key; a newer one replaces the
            // older. Matching is by exact type, so subclasses are stored separately.
            object olderStructure = GetValue(guid).FirstOrDefault(o => o.GetType() == structure.GetType());
            if (olderStructure != null)
                GetValue(guid).Remove(olderStructure);
            GetValue(guid).Add(structure);
        }

        /// <summary>
        /// Возвращает хранилище по ключу
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="type"></param>
        public object GetStructure(Guid guid, Type type)
        {
            // Returns null both for an unknown key and when no structure of the exact type was
            // stored.
            if (!_collection.ContainsKey(guid) ||
                !GetValue(guid).Any())
                return null;

            return GetValue(guid).FirstOrDefault(o => o.GetType() == type);
        }
    }
}
