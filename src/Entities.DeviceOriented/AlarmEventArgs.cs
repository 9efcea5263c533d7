using System;

namespace Entities.DeviceOriented
{
    /// <summary>
    /// An alarm: its start (IsActive true) or its end (IsActive false).
    /// </summary>
    public abstract class AlarmEventArgs : EventArgs
    {
        /// <param name="isAutoStop">True when the alarm sends no end, so a recording it starts
        /// stops by itself.</param>
        /// <param name="isActive">True for the start of the alarm, false for its end.</param>
        /// <param name="dateTime">Time of the alarm; null means now.</param>
        protected AlarmEventArgs(bool isAutoStop, bool isActive, DateTime? dateTime = null)
        {
            IsAutoStop = isAutoStop;
            IsActive = isActive;
            DateTime = dateTime ?? DateTime.Now;
        }

        /// <summary>
        /// Id of the rule that reacts to the alarm.
        /// </summary>
        public long Id { get; set; }

        public DateTime DateTime { get; private set; }

        public bool IsActive { get; private set; }

        public bool IsAutoStop { get; private set; }

        public abstract AlarmEventType AlarmEventType { get; }

        /// <summary>
        /// Name of what raised the alarm.
        /// </summary>
        public abstract string Source { get; }
    }
}
