using System;

namespace JALTEVIK.BusinessLogic.Attributes
{
    /// <summary>
    /// Marks a property that SettingsRepository stores under the given name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SettingForSaveAttribute : Attribute
    {
        public SettingForSaveAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
