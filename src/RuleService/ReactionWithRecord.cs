using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using API;

using Entities.DeviceOriented;

using CommonServiceLocator;

using NLog;

using JALTEVIK.BusinessLogic.Archive;
using JALTEVIK.BusinessLogic.Archive.Interfaces;

namespace JALTEVIK.BusinessLogic.RuleService
{
    /// <summary>
    /// Реакция с записью
    /// </summary>
    public class ReactionWithRecord
    {
        /// <summary>
        /// Created per instance through the service locator, so both services must be registered
        /// before any ReactionWithRecord is constructed.
        /// </summary>
        protected static Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Сервис записи
        /// </summary>
        private readonly IArchiveManager _eventController = ServiceLocator.Current.GetInstance<IArchiveManager>();

        /// <summary>
        /// Системный периметр
        /// </summary>
        private readonly ISystemPerimeter _systemPerimeter = ServiceLocator.Current.GetInstance<ISystemPerimeter>();

        /// <summary>
        /// Список записываемых камер
        /// </summary>
        private readonly List<ChannelRecordSettings> _channelRecordSettings = new List<ChannelRecordSettings>();

        /// <summary>
        /// Словарик где программа запоминает создание и закрытие "события на записи"
        /// ключ - камера
        /// </summary>
        private readonly ConcurrentDictionary<IChannel, ArchiveEvent> _channelArchiveEvents = new ConcurrentDictionary<IChannel, ArchiveEvent>();

        /// <summary>
        /// Словарик таймеров
        /// ключ - камера
        /// </summary>
        private readonly ConcurrentDictionary<IChannel, Timer> _timersDict = new ConcurrentDictionary<IChannel, Timer>();

        /// <summary>
        /// Коллекция настроек для записываемых камер
        /// </summary>
        public IEnumerable<ChannelRecordSettings> ChannelRecordSettings
        {
            get { return _channelRecordSettings; }
        }

        /// <summary>
        /// Добавить записываемую реакцией камеру
        /// </summary>
        public void AddRecordedChannel(ChannelRecordSettings channelRecordSettings)
        {
            // At most one settings entry per channel; a second entry for the same channel is
            // ignored silently.
            if (!_channelRecordSettings.Any(settings => settings.Channel == channelRecordSettings.Channel))
                _channelRecordSettings.Add(channelRecordSettings);
        }

        /// <summary>
        /// Удалить записываемую реакцией камеру
        /// </summary>
        public void RemoveRecordedChannel(IChannel channel)
        {
            // Removing a channel here does not stop a recording already running on it;
            // RemoveRecordedChannelSetting does.
            if (_channelRecordSettings.Any(settings => settings.Channel == channel))
                _channelRecordSettings.Remove(_channelRecordSettings.First(settings => settings.Channel == channel));
        }

        /// <summary>
        /// Удалить записываемые настройки реакцией камеру
        /// </summary>
        public void RemoveRecordedChannelSetting(ChannelRecordSettings channelRecordSettings)
        {
            // Recording and its timer are stopped first so no archive event stays open for a
            // channel that is no longer configured.
            PerformStopReaction(channelRecordSettings.Channel);

            _channelRecordSettings.Remove(channelRecordSettings);
        }

        /// <summary>
        /// Выполняет реакцию с записью
        /// </summary>
        /// <param name="alarmEventArgs">Событие тревоги</param>
        /// <param name="recordEventType">Тип события записи</param>
        /// <returns>Найдена ли хоть одна камера на записи по настройкам</returns>
        internal bool PerformRecordReactions(AlarmEventArgs alarmEventArgs, RecordEventType recordEventType)
        {
            bool isFindRecordableChannel = false;

            // Only channels marked for recording with a positive id take part; channels with id 0
            // or less are skipped.
            foreach (ChannelRecordSettings channelRecordSetting in ChannelRecordSettings.Where(settings => settings.IsRecording && settings.Channel.Id > 0))
            {
                IChannel channel = channelRecordSetting.Channel;

                //Если нужно выполнить реакцию включения записи по камере
                if (alarmEventArgs.IsActive)
                {
                    var archiveEvent = new ArchiveEvent(channel, alarmEventArgs.DateTime, null, recordEventType);

                    var clientAlarmEventArgs = alarmEventArgs as ExternalClientAlarmEventArgs;

                    if (clientAlarmEventArgs != null)
                    {
                        archiveEvent = new ArchiveEvent(channel, alarmEventArgs.DateTime, null, recordEventType, clientAlarmEventArgs.ExternalGuid);
                    }

                    // TryAdd succeeds only when no recording is open for the channel, so repeated
                    // activations never start a second archive event.
                    if (_channelArchiveEvents.TryAdd(channel, archiveEvent))
                    {
                        _eventController.ProcessEventStart(archiveEvent);

                        // With auto stop the recording ends after Duration seconds even if no
                        // inactive alarm arrives.
                        if (alarmEventArgs.IsAutoStop)
                        {
                            TimerStart(channel, channelRecordSetting);
                        }

                        isFindRecordableChannel = true;
                    }
                    else if (_timersDict.TryGetValue(channel, out Timer timerFromDict))
                    {
                        // A repeated activation on a channel already recording disarms its pending
                        // stop timer, so recording continues until the next stop. With auto stop no
                        // stop comes, so the timer is rearmed for Duration instead.
                        if (alarmEventArgs.IsAutoStop)
                            TimerStart(channel, channelRecordSetting);
                        else
                            timerFromDict.Change(-1, -1);
                    }
                }
                //Если нужно выполнить остановку записи реакцией по камере
                else if (_channelArchiveEvents.ContainsKey(channel))
                {
                    // A positive Duration delays the stop: for Duration 15, recording stops 15 s
                    // after the alarm ends. Zero or less stops at once.
                    if (channelRecordSetting.Duration > 0)
                    {
                        TimerStart(channel, channelRecordSetting);
                    }
                    else
                    {
                        PerformStopReaction(channel);
                    }
                }
                else
                {
                    // An inactive alarm for a channel with no open recording is only logged.
                    Logger.Error("Канал {0} устройства {1} не удалось найти в коллекции для завершения записи по нему Time={2}",
                                 channel, channel.CoupledDevice, alarmEventArgs.DateTime);
                }
            }

            // True only if at least one new recording was started by this call; activations on
            // channels already recording do not count.
            return isFindRecordableChannel;
        }

        /// <summary>
        /// Выполнить старт записи с реакции
        /// </summary>
        private void TimerStart(IChannel channel, ChannelRecordSettings channelRecordSetting)
        {
            // One timer per channel, reused; it is created disarmed (-1, -1) and armed only by
            // Change below.
            Timer timer = _timersDict.GetOrAdd(channel, channelForNewTimer => new Timer(StopTimerOnElapsed, channel, -1, -1));

            // One-shot: period -1, due time in milliseconds. Example: Duration 30 gives 30000 ms.
            // Rearming replaces any earlier due time.
            timer.Change(channelRecordSetting.Duration * 1000, -1);
        }

        /// <summary>
        /// Событие на остановку записи по тайммеру
        /// </summary>
        private void StopTimerOnElapsed(object state)
        {
            /**
             * Важно понять, почему code analysis ругается на приведение типов и не использовать Channel channel = (Channel)state;
             * Вот тут "(Channel)" ругается, а почему - не понятно.
             * */
            var channel = state as Channel;

            // Only a Channel instance is stopped; any other state is ignored.
            if (channel == null)
                return;

            PerformStopReaction(channel);
        }

        /// <summary>
        /// Выполнить стоп записи с реакции по камере
        /// </summary>
        private void PerformStopReaction(IChannel channel)
        {
            // TryRemove makes the stop happen once even when the timer and an explicit stop race
            // on the same channel.
            if (_channelArchiveEvents.TryRemove(channel, out ArchiveEvent archiveEvent))
            {
                // The timer is taken out of the dictionary and disposed, so it cannot stop a later
                // recording on this channel; a later start creates a new one.
                if (_timersDict.TryRemove(channel, out Timer timer))
                    timer.Dispose();

                // Stop time is the moment of stopping, not the alarm time, so delayed stops
                // include the Duration.
                archiveEvent.StopTime = DateTime.Now;

                _eventController.ProcessEventStop(archiveEvent);
            }
        }

        /// <summary>
        /// Выполнить отмену записи(если не обработать побыстрому, может пропустить запись)
        /// </summary>
        internal void AbortRecordReactions()
        {
            // Stops every open recording of this reaction; enumerating the concurrent dictionary's
            // keys while removing entries does not throw.
            lock (_channelArchiveEvents)
            {
                foreach (IChannel channel in _channelArchiveEvents.Keys)
                {
                    PerformStopReaction(channel);
                }
            }
        }
    }

    /// <summary>
    /// Настройка записи по камере в реакции
    /// </summary>
    public class ChannelRecordSettings
    {
        private long _id;
        private IChannel _channel;
        private bool _isRecording;
        private int _duration;

        /// <summary>
        /// Показывать окно на камере после сработки
        /// (данные берутся из таблицы tbl_camera_post_alarm_rule)
        /// </summary>
        public bool IsShowWindow { get; set; }

        /// <summary>
        /// Записывать ли с камеры (данные берутся из таблицы tbl_camera_post_alarm_rule)
        /// </summary>
        public bool IsRecording
        {
            get { return _isRecording; }
            set { _isRecording = value; }
        }

        /// <summary>
        /// Время записи по камере (данные берутся из таблицы tbl_camera_post_alarm_rule)
        /// </summary>
        public int Duration
        {
            get { return _duration; }
            set { _duration = value; }
        }

        /// <summary>
        /// Камера, по которой применяется данная запись
        /// (данные берутся из таблицы tbl_camera_post_alarm_rule)
        /// </summary>
        public IChannel Channel
        {
            get { return _channel; }
            set { _channel = value; }
        }

        /// <summary>
        /// Уникальный идентификатор в бд. 
        /// Для внутреннего использования
        /// </summary>
        public long Id
        {
            get { return _id; }
            internal set { _id = value; }
        }
    }
}
