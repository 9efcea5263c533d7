using System.Collections.Generic;

namespace JALTEVIK.BusinessLogic.SystemLog
{
    /// <summary>
    /// The session log view: the event types shown and how many records.
    /// </summary>
    public class SessionLogSetting : BaseObject, ISessionLogSetting
    {
        public List<long> SelectedTypeIDCollection { get; set; }

        public int NumberRecords { get; set; }
    }
}
