/*
 * Converts sizes between bytes, kilobytes, megabytes and gigabytes in steps of 1024.
 */
namespace JALTEVIK.BusinessLogic.Helpers
{
    public class ConvertHelper
    {

        public static double BytesToKilobytes(long bytes)
        {
            // Dividing by 1024.0 makes the division floating-point, so fractions are kept.
            // Example: 1536 bytes gives 1.5.
            return bytes / 1024.0;
        }

        public static double BytesToMegabytes(long bytes)
        {
            return (bytes / 1024.0) / 1024.0;
        }

        public static double KilobytesToBytes(long kilobytes)
        {
            // The result is a double even though the input is a whole number.
            return kilobytes * 1024.0;
        }

        public static double BytesToGigabytes(long bytes)
        {
            return (bytes / 1024.0) / 1024.0 / 1024.0;
        }
    }
}
