// Stands in for the Dahua device SDK's calls that get and set a device's network, DNS and RTSP
// configuration. Instead of a login handle the calls take the device they talk to; each device
// keeps an in-memory copy of its structures, holding until they are set the device's own address
// and port and common defaults for the rest.
using System.Collections.Generic;

namespace SdkWrapper.Dahua
{
    public static class DahuaSdk
    {
        private static readonly Dictionary<object, DhdevNetCfg> NetCfgs = new Dictionary<object, DhdevNetCfg>();
        private static readonly Dictionary<object, DhdevDnsCfg> DnsCfgs = new Dictionary<object, DhdevDnsCfg>();
        private static readonly Dictionary<object, DhdevRtspCfg> RtspCfgs = new Dictionary<object, DhdevRtspCfg>();

        public static DhdevNetCfg GetNetCfg(object device)
        {
            lock (NetCfgs)
            {
                DhdevNetCfg cfg;
                return Copy(NetCfgs.TryGetValue(device, out cfg) ? cfg : DefaultNetCfg((IDevice)device));
            }
        }

        public static void SetNetCfg(object device, DhdevNetCfg cfg)
        {
            lock (NetCfgs)
                NetCfgs[device] = Copy(cfg);
        }

        public static DhdevDnsCfg GetDnsCfg(object device)
        {
            lock (DnsCfgs)
            {
                DhdevDnsCfg cfg;
                return DnsCfgs.TryGetValue(device, out cfg) ? cfg : new DhdevDnsCfg { PrimaryIp = "8.8.8.8", SecondaryIp = "8.8.4.4" };
            }
        }

        public static void SetDnsCfg(object device, DhdevDnsCfg cfg)
        {
            lock (DnsCfgs)
                DnsCfgs[device] = cfg;
        }

        public static DhdevRtspCfg GetRtspCfg(object device)
        {
            lock (RtspCfgs)
            {
                DhdevRtspCfg cfg;
                return RtspCfgs.TryGetValue(device, out cfg) ? cfg : new DhdevRtspCfg { Port = 554 };
            }
        }

        public static void SetRtspCfg(object device, DhdevRtspCfg cfg)
        {
            lock (RtspCfgs)
                RtspCfgs[device] = cfg;
        }

        // The native call copies the structure in and out; the array is copied so that no caller
        // shares it with the device.
        private static DhdevNetCfg Copy(DhdevNetCfg cfg)
        {
            cfg.EtherNet = (DhEthernet[])cfg.EtherNet.Clone();
            return cfg;
        }

        private static DhdevNetCfg DefaultNetCfg(IDevice device)
        {
            var cfg = new DhdevNetCfg { EtherNet = new DhEthernet[2], TcpMaxConnectNum = 10, TcpPort = (ushort)device.Port, HttpPort = 80 };
            cfg.EtherNet[0] = new DhEthernet
                {
                    Valid = 0x01,
                    DevIPAddr = device.IP,
                    DevIPMask = "255.255.255.0",
                    GatewayIP = "192.168.1.1"
                };
            return cfg;
        }
    }
}
