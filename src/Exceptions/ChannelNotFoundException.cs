using System;

namespace JALTEVIK.BusinessLogic.Exceptions
{
    /// <summary>
    ///     Indicates that no channel for give guid is found
    /// </summary>
    public class ChannelNotFoundException : Exception
    {
        #region Constructors

        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="channelGuid">Corrupted channel id</param>
        /// <param name="message">message describes exception reason</param>
        public ChannelNotFoundException(Guid channelGuid, string message)
            : base(message)
        {
            // Only ChannelGuid is set; ChannelId keeps its default of 0.
            ChannelGuid = channelGuid;
        }

        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="channelId">Corrupted channel id</param>
        /// <param name="message">message describes exception reason</param>
        public ChannelNotFoundException(long channelId, string message)
            : base(message)
        {
            // Only ChannelId is set; ChannelGuid stays Guid.Empty, so a handler has to know which
            // constructor was used to tell which id is meaningful.
            ChannelId = channelId;
        }

        #endregion Constructors

        #region Properties

        /// <summary> Channel id </summary>
        public Guid ChannelGuid { get; private set; }

        /// <summary> Channel id </summary>
        public long ChannelId { get; private set; }

        #endregion Properties
    }
}
