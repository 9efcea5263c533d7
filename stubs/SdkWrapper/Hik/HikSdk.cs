// Stands in for the Hik device SDK's calls that get and set a device's network and RTSP
// configuration. Instead of a login handle the calls take the device they talk to; each device
// keeps an in-memory copy of its structures, holding until they are set the device's own address
// and port and common defaults for the rest.
using System.Collections.Generic;

namespace SdkWrapper.Hik
{
    public static class HikSdk
    {
        private static readonly Dictionary<object, NetDvrNetCfgV30> NetCfgs = new Dictionary<object, NetDvrNetCfgV30>();
        private static readonly Dictionary<object, NetDvrRtspCfg> RtspCfgs = new Dictionary<object, NetDvrRtspCfg>();

        public static NetDvrNetCfgV30 GetNetCfgV30(object device)
        {
            lock (NetCfgs)
            {
                NetDvrNetCfgV30 cfg;
                return Copy(NetCfgs.TryGetValue(device, out cfg) ? cfg : DefaultNetCfg((IDevice)device));
            }
        }

        public static void SetNetCfgV30(object device, NetDvrNetCfgV30 cfg)
        {
            lock (NetCfgs)
                NetCfgs[device] = Copy(cfg);
        }

        public static NetDvrRtspCfg GetRtspCfg(object device)
        {
            lock (RtspCfgs)
            {
                NetDvrRtspCfg cfg;
                return RtspCfgs.TryGetValue(device, out cfg) ? cfg : new NetDvrRtspCfg { Port = 554 };
            }
        }

        public static void SetRtspCfg(object device, NetDvrRtspCfg cfg)
        {
            lock (RtspCfgs)
                RtspCfgs[device] = cfg;
        }

        // The native call copies the structure in and out; the array is copied so that no caller
        // shares it with the device.
        private static NetDvrNetCfgV30 Copy(NetDvrNetCfgV30 cfg)
        {
            cfg.EtherNet = (NetDvrEthernetV30[])cfg.EtherNet.Clone();
            return cfg;
        }

        private static NetDvrNetCfgV30 DefaultNetCfg(IDevice device)
        {
            var cfg = new NetDvrNetCfgV30
                {
                    EtherNet = new NetDvrEthernetV30[2],
                    GatewayIpAddr = new NetDvrIpAddr { IpV4 = "192.168.1.1" },
                    DnsServer1IpAddr = new NetDvrIpAddr { IpV4 = "8.8.8.8" },
                    DnsServer2IpAddr = new NetDvrIpAddr { IpV4 = "8.8.4.4" },
                    HttpPortNo = 80
                };
            cfg.EtherNet[0].DVRIP.IpV4 = device.IP;
            cfg.EtherNet[0].DVRIPMask.IpV4 = "255.255.255.0";
            cfg.EtherNet[0].DVRPort = (ushort)device.Port;
            return cfg;
        }
    }
}
