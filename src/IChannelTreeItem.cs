using System.Collections.Generic;
using System.ComponentModel;

namespace JALTEVIK.BusinessLogic
{
    /// <summary>
    /// Представляет канал, либо группу каналов c именем. Предоставляет доступ как к родительскому объекту, так и к дочерним элементам в случае, если он является группой.
    /// </summary>
    public interface IChannelTreeItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Получает имя элемента. Для группы - пользовательское имя, для канала - серийный номер.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Получает родительский элемент.
        /// </summary>
        IChannelTreeItem Parent { get; }

        /// <summary>
        /// Получает коллекцию дочерних элементов. Для канала - пустая коллекция.
        /// </summary>
        IEnumerable<IChannelTreeItem> ChildCollection { get; }

        /// <summary>
        /// Allows to add child entity to group.
        /// </summary>
        /// <param name="channelTreeItem">Group or channel object.</param>
        void Add(IChannelTreeItem channelTreeItem);

        /// <summary>
        /// Allows to remove own instance.
        /// </summary>
        /// <remarks>
        /// This method should call parents remove-method with itself.
        /// </remarks>
        void Remove();

        /// <summary>
        /// Allows to remove passed instance.
        /// </summary>
        /// <param name="channelTreeItem">Instance to remove.</param>
        void Remove(IChannelTreeItem channelTreeItem);
    }
}
