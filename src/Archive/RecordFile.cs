/*
 * Describes one recorded file: its path, time span, channel, frame rate, encode mode and vendor.
 * It can be built empty and filled in, or copied from a record_file data row. It derives a URI
 * from the vendor's file scheme and checks the disk to tell whether the file has been removed.
 */
using System;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using API;
using System.IO;
using Entities.DeviceOriented;
using JALTEVIK.Data;
using JALTEVIK.Data.Interactors;

namespace JALTEVIK.BusinessLogic.Archive
{
    public class RecordFile : IRecordFile
    {

        #region IRecordFile Members

        public long Id { get; set; }

        public string FilePath { get; set; }

        public DateTime StartRecord { get; set; }

        public DateTime? StopRecord { get; set; }

        public long ChannelId { get; set; }

        public byte Fps { get; set; }

        public EncodeModes EncodeMode { get; set; }

        public Vendor Vendor { get { return (Vendor)VendorId; } }
        public long VendorId { get; set; }

        public Uri RecordFileUri
        {
            get
            {

                return new Uri(String.Format("{0}://{1}", Vendor.FileScheme, FilePath));
            }
        }

        public bool IsRemoved
        {
            get
            {
                // Once the file has been found missing, the result stays true without touching the
                // disk again; a false result is checked against the disk again on every read.
                if (_isRemoved == false)
                {
                    if (File.Exists(FilePath))
                    {
                        return false;
                    }
                    else
                    {
                        _isRemoved = true;
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
            set
            {
                _isRemoved = value;
            }
        }
        private bool _isRemoved;

        #endregion

        public RecordFile() { }

        /// <summary>
        /// Copies each column of the data row, casting the stored encode mode to EncodeModes and
        /// the frame rate to a byte.
        /// </summary>
        public RecordFile(record_file recordFile)
        {
            Id = recordFile.id;
            ChannelId = recordFile.channel_id;
            FilePath = recordFile.path;
            StartRecord = recordFile.start_record;
            StopRecord = recordFile.stop_record;
            EncodeMode = (EncodeModes)recordFile.encode_mode;
            Fps = (byte)recordFile.fps;
            VendorId = recordFile.vendor;
        }

    }
}
