/*
 * Checks whether a host answers ICMP echo: IsHostAvailable sends one ping, waits up to PingTimeOut
 * milliseconds, and reports true only for a reply with IPStatus.Success.
 */
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

namespace JALTEVIK.BusinessLogic.Helpers
{
    public class NetHelper
    {
        #region Network

        [DllImport("iphlpapi.dll", ExactSpelling = true)]
        static extern int SendARP(int DestIP, int SrcIP, byte[] pMacAddr, ref int PhyAddrLen);

        /// <summary>
        /// ICMP timeout for ping in milliseconds
        /// </summary>
        public const int PingTimeOut = 5000;

        public static bool IsHostAvailable(IPAddress ipAddress)
        {
            using (Ping ping = new Ping())
            {
                // Any other status, TimedOut included, gives false, while exceptions thrown by
                // Send are not caught here and reach the caller.
                PingReply reply = ping.Send(ipAddress, PingTimeOut);
                return reply.Status == IPStatus.Success;
            }
        }

        #endregion
    }
}
