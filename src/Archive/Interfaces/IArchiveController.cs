using System.Collections.Generic;

namespace JALTEVIK.BusinessLogic.Archive.Interfaces
{
    /// <summary>
    /// Provides logic for loading archive Information
    /// </summary>
    public interface IArchiveController
    {
        /// <summary>
        /// Returns collection of archive events
        /// </summary>
        /// <param name="channelId">Channel identifier.</param>
        /// <param name="date">Specific date.</param>
        /// <returns></returns>
        IList<IArchiveEvent> GetArchiveEvents(int channelId, System.DateTime date);

        /// <summary>
        /// Returns collection of archive's events on the selected channel for specified date-time range.
        /// </summary>
        /// <param name="channelId">Channel.</param>
        /// <param name="fromDt">Begin of date-time range</param>
        /// <param name="toDt">End of date-time range</param>
        /// <returns>Returns collection of archive's events on the selected channel for specified date-time range.</returns>
        IList<IArchiveEvent> GetArchiveEvents(int channelId, System.DateTime fromDt, System.DateTime toDt, API.RecordEventType? recordEventType = null);

        /// <summary>
        /// Determines that there are archive event for the specified date-time range on the selected channel.
        /// </summary>
        /// <param name="channelId"></param>
        /// <param name="fromDt"></param>
        /// <param name="toDt"></param>
        /// <returns></returns>
        bool HasEvents(int channelId, System.DateTime fromDt, System.DateTime toDt);

        /// <summary>
        /// Gets archive event by external guid.
        /// </summary>
        /// <param name="extGuid"></param>
        /// <returns></returns>
        IArchiveEvent GetArchiveEventByExtGuid(System.Guid extGuid);

        /// <summary>
        /// Returns list of DateTime which have archive events for the specified date-time range.
        /// </summary>
        /// <param name="channels">List of channel id's.</param>
        /// <param name="fromDt">Date and time.</param>
        /// <param name="toDt">Date and time.</param>
        /// <returns></returns>
        List<System.DateTime> GetEventsByDay(List<long> channels, System.DateTime fromDt, System.DateTime toDt);

        /// <summary>
        /// Селектирует в абстрактном источнике данные об архивных событиях для канала за конкретный фрагмент времени и стирает данные за время, когда архив
        /// отсутствует.
        /// </summary>
        /// <param name="channelId">Идентификатор канала.</param>
        /// <returns>Список архивных событий.</returns>
        IEnumerable<IArchiveEvent> GetArchiveEvents(
            long channelId, List<ArchivePackBuilder.PackFragment> fragments);
    }
}
