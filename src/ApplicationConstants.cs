/*
 * Gives the minimum archive directory size in gigabytes, read from configuration with a floor of
 * ten.
 */
using System.Configuration;

namespace JALTEVIK.BusinessLogic
{
    public static class ApplicationConstants
    {
        private const int MIN_ARCHIVE_DIR_SIZE_GB = 10;

        public static int DefaultMinArchiveDirSize
        {
            get
            {
                int size;
                // A missing or non-numeric MinArchiveSize leaves size at 0, which the floor raises
                // to 10; a configured 25 is kept.
                int.TryParse(ConfigurationManager.AppSettings["MinArchiveSize"], out size);
                if (size < MIN_ARCHIVE_DIR_SIZE_GB)
                {
                    size = MIN_ARCHIVE_DIR_SIZE_GB;
                }
                return size;
            }
        }
    }
}
