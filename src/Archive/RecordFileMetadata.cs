using System;

namespace JALTEVIK.BusinessLogic.Archive
{
    /// <summary>
    /// Хранит в БД информацию о файле.
    /// </summary>
    [Serializable]
    public class RecordFileMetadata
    {
        /// <summary>
        /// Стартовое время файла записи
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// Стоповое время файла записи
        /// </summary>
        public DateTime StopTime { get; set; }
    }
}
