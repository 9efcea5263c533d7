/*
 * Names the kinds of event that ISystemLog.AddLogRecord takes, each fixed to an explicit number,
 * with four extra names that share the numbers of existing members.
 */
namespace JALTEVIK.BusinessLogic.SystemLog
{
    /// <summary>
    /// The system log event types.
    /// </summary>
    public enum SystemLogEventTypes
    {
        /// <summary>
        /// Every value is set explicitly, so members keep their numbers when others are added or
        /// reordered; the first is 1, so default(SystemLogEventTypes), which is 0, matches no
        /// member.
        /// </summary>
        UserAccountAdd = 1,
        UserAccountGrantRights = 2,
        UserAccountRemove = 3,
        UserChangePassword = 4,
        SystemStart = 5,
        UserLoggedIn = 6,
        SystemExit = 7,
        AddDeviceToSystemPerimeter = 8,
        AddDeviceError = 9,
        DeviceChangeLoginPassword = 10,
        DeviceChangeName = 11,
        DeviceChangeChannelName = 12,
        DeviceChangeIp = 13,
        RemoveDeviceFromSystemPerimeter = 14,
        SystemLogCleanup = 15,
        ArchiveAddRecordFolder = 16,
        ArchiveDeleteRecordFolder = 17,
        ArchiveEditRecordFolderQuota = 18,
        /// <summary>
        /// The numbers jump from 18 to 21; no member has 19 or 20, so casting either number gives a
        /// value with no name.
        /// </summary>
        ArchiveCleanedByUser = 21,
        /// <summary>
        /// No member has 22, so the sequence resumes here at 23.
        /// </summary>
        ChannelStartRecord = 23,
        ChannelStopRecord = 24,
        AlarmRuleMotionDetectionRuleOn = 25,
        AlarmRuleMotionDetectionRuleOff = 26,
        AlarmRuleMotionDetectionRuleChange = 27,
        AlarmRuleAlarmInputRuleOn = 28,
        AlarmRuleAlarmInputRuleOff = 29,
        AlarmRuleAlarmInputRuleChange = 30,
        SystemErrorAbnormalTerminate = 31,
        SystemError = 32,
        ArchiveErrorDeleteRecordFolder = 33,
        ArchiveErrorRecordFolderNotAccessible = 34,
        ArchiveErrorChangeChannelRecordFolder = 35,
        ArchiveErrorNoAccessibleRecordFolders = 36,
        DeviceErrorLoseConnection = 37,
        DeviceErrorConnectAttempt = 38,
        DeviceConnected = 39,
        DeviceErrorVideoStreamLost = 40,
        DeviceErrorVideoStreamGettingAttempt = 41,
        VideoStreamRecovery = 42,
        MotionDetectionStart = 43,
        MotionDetectionStop = 44,
        AlarmInputStart = 45,
        AlarmInputStop = 46,
        ThisAddressIsNotFoundDevice = 47,
        FoundAtThisAddressOtherDevice = 48,
        IncorrectUsernameAndPasswordToLogin = 49,
        CreatingAlarmRules = 50,
        DeletingAlarmRules = 51,
        ExternalClientExecuteAlarmRule = 52,
        DeviceAlreadyAddToSystem = 53,
        ArchiveCleanByRecycleRule = 54,
        /// <summary>
        /// The names the rules log under: the same events, and numbers, as AlarmInputStart/Stop
        /// and MotionDetectionStart/Stop.
        /// </summary>
        AlarmInputSignal = AlarmInputStart,
        /// <summary>
        /// Because each alias equals an earlier member, a switch cannot list both names of one
        /// number, and ToString on 43, 44, 45 or 46 may give either name.
        /// </summary>
        AlarmInputSignalEnd = AlarmInputStop,
        VideoMotionBegin = MotionDetectionStart,
        VideoMotionEnd = MotionDetectionStop,
    }
}
