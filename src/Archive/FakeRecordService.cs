using System;
using System.IO;
using API;
using Entities.DeviceOriented;
using JALTEVIK.BusinessLogic.Archive.Interfaces;

namespace JALTEVIK.BusinessLogic.Archive
{
    public class FakeRecordService : IRecordService
    {
        bool _isRec;
        int _startCount;

        public TimeSpan StartRecordTime { get; set; }
        public TimeSpan StopRecordTime { get; set; }


        public event EventHandler<RecordFileInfoEventArgs> RecordFileStarted;
        public event EventHandler<EventArgs> NewPortionRecorded;
        public event EventHandler<EventArgs> NoAvailableSpace;
        public event EventHandler<RecordEventArgs> RecordStopped;
        public event EventHandler<ChannelRecordStatusChangedEventArgs> ChannelRecordStatusChanged;


        public int RecordingDevicesCount
        {
            get { return 0; }
        }

        /// <summary>
        /// Every call raises the counter, even one that is refused because recording is already on.
        /// After two starts and one stop the counter is 1, so StopRecordTime stays unchanged while
        /// the flag is already false.
        /// </summary>
        public IRecordFile StartRecord(IChannel channel)
        {
            _startCount++;
            if (_isRec)
            {
                return null;
            }

            // Keeps only the time of day to whole seconds, so 14:05:09.750 becomes 14:05:09.
            StartRecordTime = new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
            using (StreamWriter sw = new StreamWriter(@"C:\StartRecordTest.txt", true))
            {
                sw.WriteLine("Time = " + DateTime.Now);
            }

            _isRec = true;
            return null;
        }

        public void StopRecord(IChannel channel)
        {
            _startCount--;
            // StopRecordTime is set only when this stop brings the counter back to exactly zero.
            // The file line is written and the flag cleared on every stop.
            if (_startCount == 0)
            {
                StopRecordTime = new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
            }
            using (StreamWriter sw = new StreamWriter(@"C:\StopRecordTest.txt", true))
            {
                sw.WriteLine("Time = " + DateTime.Now);
            }
            _isRec = false;
        }

        #region IRecordService Members


        public bool IsRecycling { get; set; }

        #endregion

        #region IRecordService Members


        public bool IsRecording(long channelId)
        {
            return false;
        }

        #endregion

        #region IRecordService Members

        public IRecordFile GetRecordFile(long channelId)
        {
            return new RecordFile();
        }

        #endregion
    }
}
