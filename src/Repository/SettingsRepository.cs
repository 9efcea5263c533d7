/*
 * Persists a settings object as XML in one row of the settings table, chosen by the subclass's Id;
 * Save and GetById each open their own context, and the overridable Serialize and Deserialize pair
 * maps each [SettingForSave] property to an element and back through its type converter.
 */
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using JALTEVIK.BusinessLogic.Attributes;
using JALTEVIK.Data;

namespace JALTEVIK.BusinessLogic.Repository
{
    /// <summary>
    /// Stores one settings object in the settings table, in the row whose id is its settings type
    /// id. By default the properties marked [SettingForSave] are written as XML elements named
    /// after the attribute.
    /// </summary>
    public abstract class SettingsRepository<T> where T : class, IBaseObject, new()
    {
        protected abstract SettingsTypeId Id { get; }

        /// <summary>
        /// The stored object, or null when its row does not exist.
        /// </summary>
        public T GetById(long id)
        {
            // Looks up whatever id is passed, not only Id; for example a repository whose Id is
            // UserLogSettingsId saves into row 2, and GetById(2) reads that row back.
            using (var context = new JalteVikEntities())
            {
                var row = context.settings.Find(id);
                return row == null ? null : Deserialize(row, row.value);
            }
        }

        public void Save(T data)
        {
            using (var context = new JalteVikEntities())
            {
                var row = context.settings.Find((long)Id);
                if (row == null)
                {
                    // The key is set from the enum rather than generated by the database, so the
                    // new row's id matches Id and later lookups find it.
                    row = new setting { id = (int)Id };
                    context.settings.Add(row);
                }
                row.value = Serialize(data);
                context.SaveChanges();
            }
        }

        protected virtual string Serialize(T value)
        {
            var root = new XElement("settings");
            foreach (var property in SettingProperties())
            {
                // Values go through the invariant culture, so XML written on a machine with one
                // set of regional settings parses the same way on another.
                var converter = TypeDescriptor.GetConverter(property.PropertyType);
                root.Add(new XElement(property.GetCustomAttribute<SettingForSaveAttribute>().Name,
                                      converter.ConvertToInvariantString(property.GetValue(value))));
            }
            return root.ToString();
        }

        protected virtual T Deserialize(setting row, string value)
        {
            var result = new T();
            var root = XElement.Parse(value);
            foreach (var property in SettingProperties())
            {
                var element = root.Element(property.GetCustomAttribute<SettingForSaveAttribute>().Name);
                // A property with no matching element keeps the value new T() gave it, so
                // properties added later still load from older XML.
                if (element != null)
                {
                    var converter = TypeDescriptor.GetConverter(property.PropertyType);
                    property.SetValue(result, converter.ConvertFromInvariantString(element.Value));
                }
            }
            return result;
        }

        private static PropertyInfo[] SettingProperties()
        {
            return typeof(T).GetProperties().Where(p => p.GetCustomAttribute<SettingForSaveAttribute>() != null).ToArray();
        }
    }
}
