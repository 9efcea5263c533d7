/*
 * Describes one recorded file: its path, owning channel, recording start and stop times, frame
 * rate, encoding mode, vendor and removal flag.
 */
using System;
using Entities.DeviceOriented;
namespace JALTEVIK.BusinessLogic.Archive.Interfaces
{
    /// <summary>
    /// Represents record file.
    /// </summary>
    public interface IRecordFile
    {
        long Id { get; set; }

        string FilePath { get; set; }

        DateTime StartRecord { get; set; }
        
        /// <summary>
        /// Nullable; the record file repository can query the files whose StopRecord is still null.
        /// </summary>
        DateTime? StopRecord { get; set; }

        bool IsRemoved { get; set; }

        long ChannelId { get; set; }

        byte Fps { get; set; }

        EncodeModes EncodeMode { get; set; }

        API.Vendor Vendor { get; }

        /// <summary>
        /// Url of record file. 
        /// </summary>
        Uri RecordFileUri { get; }
    }
}
