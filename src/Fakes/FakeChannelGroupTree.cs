/*
 * Builds an in-memory channel tree with a fixed shape: a root group holding one group that holds
 * one wrapped channel, so callers get a small tree without any data source.
 */
using JALTEVIK.BusinessLogic.Channels;
using JALTEVIK.Entities.DeviceOriented.Fakes;

namespace JALTEVIK.BusinessLogic.Fakes
{
    public class FakeChannelGroupTree : IChannelGroupTree
    {
        public FakeChannelGroupTree()
        {
            Root = new FakeChannelGroup {Name = "root"};
            var group1 = new FakeChannelGroup {Name = "Группа 1"};
            group1.Add(new FakeChannelWrapper(new FakeChannel {Name = "Канал 1"}));
            Root.Add(group1);
        }

        /// <summary>
        /// The tree is fixed once the constructor has run, since the setter is private.
        /// </summary>
        public IChannelTreeItem Root { get; private set; }
    }
}
