/*
 * RaiseEvent passes alarm arguments to OnNewMessage, which fires NewMessage with this service as
 * the sender.
 */
using System;

using Entities.DeviceOriented;

namespace JALTEVIK.BusinessLogic.RuleService
{
    /// <summary>
    /// Сервис для показа окна сообщений при сработке тревоги
    /// </summary>
    public class AlarmWindowMessageService : IAlarmWindowMessageService
    {
        public void RaiseEvent(AlarmEventArgs alarmEventArgs)
        {
            OnNewMessage(alarmEventArgs);
        }

        public event EventHandler<AlarmEventArgs> NewMessage;

        protected virtual void OnNewMessage(AlarmEventArgs e)
        {
            // Reading the delegate once keeps the null check and the call on the same delegate
            // even if subscribers change; with no subscribers nothing is raised.
            var handler = NewMessage;

            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
