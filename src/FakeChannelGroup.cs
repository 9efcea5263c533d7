/*
 * Stands in for a channel group by keeping added tree items in an in-memory list, in the order
 * they were added. ChildCollection hands out that same list, so later additions show through any
 * reference a caller already holds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using JALTEVIK.Entities.DeviceOriented;

namespace JALTEVIK.BusinessLogic
{
    public class FakeChannelGroup : IChannelGroup
    {
        private List<IChannelTreeItem> _childCollection = new List<IChannelTreeItem>();
        public FakeChannelGroup()
        {
            // Replaces the list made by the field initializer with another empty one, so a new
            // group always starts with no children.
            _childCollection = new List<IChannelTreeItem>();
        }
        public string Name { get; set; }
        public IChannelTreeItem Parent { get; private set; }
        /// <summary>
        /// Returns the list itself typed as IEnumerable, so a caller that casts it back to List can
        /// still change it.
        /// </summary>
        public IEnumerable<IChannelTreeItem> ChildCollection { get { return _childCollection; } }

        public void Add(IChannelTreeItem channelTreeItem)
        {
            _childCollection.Add(channelTreeItem);
        }

        public void Remove()
        {
            throw new NotImplementedException();
        }

        public void Remove(IChannelTreeItem channelTreeItem)
        {
            throw new NotImplementedException();
        }


        public event PropertyChangedEventHandler PropertyChanged;
    }
}
