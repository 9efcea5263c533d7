namespace JALTEVIK.API
{
    /// <summary>
    /// Why a recording runs; stored with each archive event as a number.
    /// </summary>
    public enum RecordEventType
    {
        Manual,
        RecordOrdinary,
        AlarmInput,
        MotionDetection
    }
}
