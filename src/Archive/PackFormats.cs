/*
 * Lower-case names of three pack formats, stored without a leading dot.
 */
namespace JALTEVIK.BusinessLogic.Archive
{
    public static class PackFormats
    {
        public static readonly string MKV = "mkv";
        public static readonly string AVI = "avi";
        public static readonly string RVA = "rva";
    }
}
