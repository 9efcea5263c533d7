using System;
using System.Collections.Generic;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using ArchivePackBuilder = JALTEVIK.BusinessLogic.Archive.ArchivePackBuilder;

namespace JALTEVIK.BusinessLogic.Repository.Interfaces
{
    /// <summary>
    /// Instead of the simple recording of a file to archive now we do recording of events with channel information (when, where, 
    /// what was happened). Each event spanned from one or more files that represents a record file.
    /// </summary>
    public interface IArchiveEventRepository : IRepository<IArchiveEvent>
    {
        /// <summary>
        /// Get archive events of specified channel with being for the date-time range equals set date.  
        /// If some event overlap date-time range it will cut to the range. Emplty events are not selected.
        /// </summary>
        /// <param name="channelId">Channel ID of archive event.</param>
        /// <param name="date">Date for selection.</param>
        /// <returns>List of IArchiveEvent</returns>
        IEnumerable<IArchiveEvent> GetByChannelAndDate(long channelId, DateTime date, DateTime emptyStopDate);

        /// <summary>
        /// Получить архивные события данного канала за выбранный интервал времени.
        /// Если события выходят за подходящие полностью интересующему нас периоду, то они обрезаются до интересующиего периода.
        /// </summary>
        /// <param name="channelId">Id канала.</param>
        /// <param name="fromDt">Дата и время начала.</param>
        /// <param name="toDt">Дата и время конца.</param>
        /// <returns>Лист архивных событий.</returns>
        IEnumerable<IArchiveEvent> GetByChannelAndDateInterval(long channelId, DateTime fromDt, DateTime toDt, DateTime emptyStopDate, API.RecordEventType? recordEventType = null);

        /// <summary>
        /// Determines that there are archive event for the specified date-time range on the selected channel.
        /// </summary>
        /// <param name="channelId"></param>
        /// <param name="fromDt"></param>
        /// <param name="toDt"></param>
        /// <returns></returns>
        bool HasEvents(long channelId, DateTime fromDt, DateTime toDt);

        /// <summary>
        /// Gets archive event by external guid.
        /// </summary>
        /// <param name="extGuid">External guid of root record object.</param>
        /// <returns>Archive event.</returns>
        IArchiveEvent GetByExtGuid(Guid extGuid);

        /// <summary>
        /// If event was removed by ring we change bits map for that event to indicate that.
        /// </summary>
        void EventRemovedByRing();

        /// <summary>
        /// Deletes the specified collection of events
        /// </summary>
        /// <param name="events">Events to be deleted.</param>
        void Delete(IEnumerable<IArchiveEvent> events);

        /// <summary>
        /// Returns list of DateTime which have archive events for the specified date-time range.
        /// </summary>
        /// <param name="channels">List of channel id's.</param>
        /// <param name="fromDt">Begin of time.</param>
        /// <param name="toDt">End of time.</param>
        List<DateTime> GetEventsByDay(List<long> channels, DateTime fromDt, DateTime toDt);

        /// <summary>
        /// Селектирует в абстрактном источнике данные об архивных событиях для канала за конкретный фрагмент времени.
        /// </summary>
        /// <param name="channelId">Идентификатор канала.</param>
        /// <param name="fragments">Фрагменты времени.</param>
        /// <returns>Список архивных событий.</returns>
        IEnumerable<IArchiveEvent> GetByChannelAndDateInterval(long channelId, List<ArchivePackBuilder.PackFragment> fragments);

        /// <summary>
        /// Gets entities from DB with condition that (IArchiveEvent)entity.StopTime == null.
        /// </summary>
        /// <returns></returns>
        IEnumerable<IArchiveEvent> GetEntitiesWithNullStopTime();
    }
}
