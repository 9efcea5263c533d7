// Stands in for the Sunell device SDK's calls that get and set a device's host network parameters
// and port parameters. Instead of a login handle the calls take the device they talk to; each
// device keeps an in-memory copy of its structures, holding until they are set the device's own
// address and port and common defaults for the rest.
using System.Collections.Generic;

namespace SdkWrapper.Sunell
{
    public static class SunellSdk
    {
        private static readonly Dictionary<object, HostNetworkParam> NetworkParams = new Dictionary<object, HostNetworkParam>();
        private static readonly Dictionary<object, DevicePortParam> PortParams = new Dictionary<object, DevicePortParam>();

        public static HostNetworkParam GetHostNetworkParam(object device)
        {
            lock (NetworkParams)
            {
                HostNetworkParam param;
                return NetworkParams.TryGetValue(device, out param)
                           ? param
                           : new HostNetworkParam
                               {
                                   LocalIp = ((IDevice)device).IP,
                                   LocalSubnetMask = "255.255.255.0",
                                   Gateway = "192.168.1.1",
                                   PrimaryDNSIp = "8.8.8.8",
                                   SpareDNSIp = "8.8.4.4"
                               };
            }
        }

        public static void SetHostNetworkParam(object device, HostNetworkParam param)
        {
            lock (NetworkParams)
                NetworkParams[device] = param;
        }

        public static DevicePortParam GetDevicePortParam(object device)
        {
            lock (PortParams)
            {
                DevicePortParam param;
                return PortParams.TryGetValue(device, out param)
                           ? param
                           : new DevicePortParam { ControlPort = (ushort)((IDevice)device).Port, HttpPort = 80, RTSPPort = 554 };
            }
        }

        public static void SetDevicePortParam(object device, DevicePortParam param)
        {
            lock (PortParams)
                PortParams[device] = param;
        }
    }
}
