/*
 * Wraps a given channel so it can sit in a channel tree. The constructor stores the channel as
 * given, without a null check, and Name is a plain settable value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using JALTEVIK.Entities.DeviceOriented;
using JALTEVIK.Entities.DeviceOriented.Fakes;

namespace JALTEVIK.BusinessLogic.Fakes
{
    public class FakeChannelWrapper : IChannelWrapper
    {
        public event PropertyChangedEventHandler PropertyChanged;


        public FakeChannelWrapper(IChannel channel)
        {
            this.Channel = channel;
        }
        public IChannel Channel { get; private set; }
        public string Name { get; set; }
        /// <summary>
        /// Parent and ChildCollection have private setters that nothing in the class calls, so both
        /// read as null on every instance.
        /// </summary>
        public IChannelTreeItem Parent { get; private set; }
        public IEnumerable<IChannelTreeItem> ChildCollection { get; private set; }

        public void Add(IChannelTreeItem channelTreeItem)
        {
            throw new NotImplementedException();
        }

        public void Remove()
        {
            throw new NotImplementedException();
        }

        public void Remove(IChannelTreeItem channelTreeItem)
        {
            throw new NotImplementedException();
        }
    }
}
