/*
 * Has a RaiseEvent call that takes alarm arguments and a NewMessage event that carries the same
 * argument type.
 */
using System;
using JALTEVIK.BusinessLogic.RuleService;
using Entities.DeviceOriented;

namespace JALTEVIK.BusinessLogic.RuleService
{
    public interface IAlarmWindowMessageService
    {
        void RaiseEvent(AlarmEventArgs alarmEventArgs);
        event EventHandler<AlarmEventArgs> NewMessage;
    }
}
