using System;
using System.Collections.Generic;
using Entities.DeviceOriented;

namespace JALTEVIK.BusinessLogic.Repository.Interfaces
{
    /// <summary>
    /// RTSP entries of channels; FindByChannelId may return null, so callers must check the result.
    /// </summary>
    public interface IChannelRtspRepository : IRepository<IRtsp>
    {
        /// <summary>
        /// Find RtspItem by idChannel
        /// </summary>
        /// <param name="idChannel"></param>
        /// <returns>List IRtsp or NULL</returns>
        List<IRtsp> FindByChannelId(Int64 idChannel);
    }
}
