/*
 * Answers queries about recorded archive events by handing each one to the archive event
 * repository from the injected repository manager. It keeps no state beyond that manager. The
 * list-returning queries materialize the repository results with ToList, so callers get a finished
 * list rather than a deferred sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JALTEVIK.API;
using JALTEVIK.BusinessLogic.Archive.ArchivePackBuilder;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.BusinessLogic.Repository.Interfaces;

namespace JALTEVIK.BusinessLogic.Archive
{
    /// <summary>
    /// Контроллер архива
    /// </summary>
    public class ArchiveController : IArchiveController
    {
        /// <summary>
        /// Временная папка плеера
        /// </summary>
        public const string TempFolder = "ArchiveTemp";

        /// <summary>
        /// Supplies the archive event repository for every query; the constructor stores it without
        /// a null check, so a null manager only fails at the first query.
        /// </summary>
        private readonly IRepositoryManager _repositoryManager;

        public ArchiveController(IRepositoryManager repositoryManager)
        {
            _repositoryManager = repositoryManager;
        }

        #region Методы

        /// <summary>
        /// Получить архивные события по каналу и дате
        /// </summary>
        /// <param name="channelId">Идентификатор канала</param>
        /// <param name="date">Дата</param>
        /// <returns>Список событий</returns>
        public IList<IArchiveEvent> GetArchiveEvents(int channelId, DateTime date)
        {
            // The repository also receives the current time, taken afresh with DateTime.Now on
            // each call.
            return
                _repositoryManager.ArchiveEventRepository.GetByChannelAndDate(channelId, date, DateTime.Now).ToList();
        }

        /// <summary>
        /// Получить архивные события по каналу и дате
        /// </summary>
        /// <param name="channelId">Идентификатор канала</param>
        /// <param name="fromDt">Дата</param>
        /// <param name="toDt">Дата</param>
        /// <param name="recordEventType">Тип записи</param>
        /// <returns>Список событий</returns>
        public IList<IArchiveEvent> GetArchiveEvents(int channelId, DateTime fromDt, DateTime toDt, RecordEventType? recordEventType = null)
        {
            return
                _repositoryManager.ArchiveEventRepository.GetByChannelAndDateInterval(channelId, fromDt, toDt,
                                                                                      DateTime.Now, recordEventType).ToList();
        }

        /// <summary>
        /// Takes a long channel id and a list of pack fragments, each with its own date and time
        /// range, so a single repository call covers every fragment of an export.
        /// </summary>
        public IEnumerable<IArchiveEvent> GetArchiveEvents(long channelId, List<PackFragment> fragments)
        {
            return
                _repositoryManager.ArchiveEventRepository.GetByChannelAndDateInterval(channelId, fragments).ToList();
        }


        /// <summary>
        /// Unlike the list queries, this passes no current time and returns only the repository's
        /// yes-or-no answer for the range.
        /// </summary>
        public bool HasEvents(int channelId, DateTime fromDt, DateTime toDt)
        {
            return _repositoryManager.ArchiveEventRepository.HasEvents(channelId, fromDt, toDt);
        }

        public List<DateTime> GetEventsByDay(List<long> channels, DateTime fromDt, DateTime toDt)
        {
            return _repositoryManager.ArchiveEventRepository.GetEventsByDay(channels, fromDt, toDt);
        }
        public IArchiveEvent GetArchiveEventByExtGuid(Guid extGuid)
        {
            return _repositoryManager.ArchiveEventRepository.GetByExtGuid(extGuid);
        }

        #endregion
    }
}
