/*
 * Holds a record folder's id, path, maximum size and accessibility flag. Clone returns a
 * member-wise copy, which shares no mutable state because the members are a string and value
 * types.
 */
using System;
using JALTEVIK.BusinessLogic.Archive.Interfaces;

namespace JALTEVIK.BusinessLogic.Archive
{
    public class RecordFolder : IRecordFolder, ICloneable
    {
        #region Члены IRecordFolder

        public long Id { get; set; }

        public string Path { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }

        public long MaxSize { get; set; }

        public bool IsAccessible { get; set; }

        #endregion

    }
}
