/*
 * Exception for a download that lost its connection; its message comes from the Resources class.
 */
using System;

namespace JALTEVIK.BusinessLogic.Archive.ArchivePackBuilder.BuilderException
{
    public class DownloadedLostConnectionException : Exception
    {
        public DownloadedLostConnectionException()
            : base(Resources.DownloadedLostConnectionException_Message)
        {
        }
    }
}
