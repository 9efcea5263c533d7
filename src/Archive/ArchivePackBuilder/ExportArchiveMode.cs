/*
 * Enumerates two archive export modes, Separate and OneFile, with default values zero and one.
 */
namespace JALTEVIK.BusinessLogic.Archive.ArchivePackBuilder
{
    public enum ExportArchiveMode
    {
        Separate,
        OneFile
    }
}
