// Stands in for an IP camera or DVR reached through its vendor's SDK: it connects at once, its
// channels give blank MJPEG frames and the records added to them, and it raises alarm-input and
// motion events through its vendor's alarm service when asked.
using System;
using System.Collections.Generic;
using System.Linq;
using Entities.DeviceOriented;
using JALTEVIK.API;
using JALTEVIK.BusinessLogic.Entities.DeviceOriented;
using JALTEVIK.Entities.DeviceOriented;

namespace StandIn.Device
{
    [Serializable]
    public class StandInDevice : IDevice
    {
        private readonly List<StandInChannel> _channels;

        /// <summary>
        /// A device as a device row gives it, with its channel rows.
        /// </summary>
        public StandInDevice(long id, Guid deviceGuid, string name, string ip, int port, string userName,
            string password, Vendor vendor,
            IEnumerable<(long Id, Guid ChannelGuid, string Name, int ChannelNumber, StreamTypes RecordStreamType)> channels)
        {
            Id = id;
            DeviceGuid = deviceGuid;
            Name = name;
            IP = ip;
            Port = port;
            UserName = userName;
            Password = password;
            Vendor = vendor;
            _channels = channels.Select(channel => new StandInChannel(this, channel.Id, channel.ChannelGuid, channel.Name,
                channel.ChannelNumber, channel.RecordStreamType)).ToList();
        }

        public long Id { get; private set; }

        public Guid DeviceGuid { get; private set; }

        /// <summary>
        /// The device Guid as text.
        /// </summary>
        public string DeviceId
        {
            get { return DeviceGuid.ToString(); }
        }

        public string Name { get; private set; }

        public string UserName { get; private set; }

        public string Password { get; private set; }

        public string IP { get; private set; }

        public int Port { get; private set; }

        public Vendor Vendor { get; private set; }

        public IEnumerable<IChannel> Channels
        {
            get { return _channels; }
        }

        public DeviceStatuses Status { get; private set; }

        [field: NonSerialized]
        public event EventHandler<DeviceStatusChangedEventArgs> DeviceStatusChanged;

        /// <summary>
        /// Takes the key the device row got when stored.
        /// </summary>
        public void SetId(long id)
        {
            Id = id;
        }

        /// <summary>
        /// Connects at once: the channels are initialised and the status becomes Ready.
        /// </summary>
        public void Connect()
        {
            foreach (var channel in _channels)
            {
                channel.SetInitialized(true);
            }
            SetStatus(DeviceStatuses.Ready);
        }

        /// <summary>
        /// Drops the connection, as when the device is lost: the channels are no longer
        /// initialised and the status becomes Disconnected.
        /// </summary>
        public void Disconnect()
        {
            foreach (var channel in _channels)
            {
                channel.SetInitialized(false);
            }
            SetStatus(DeviceStatuses.Disconnected);
        }

        /// <summary>
        /// Raises the start (true) or end (false) of a signal on an alarm input.
        /// </summary>
        public void RaiseAlarmInput(int alarmInputNumber, bool isActive)
        {
            AlarmService.RaiseDeviceAlarmInput(this, new DeviceAlarmInputEventArgs(this, alarmInputNumber, isActive));
        }

        /// <summary>
        /// Raises the start (true) or end (false) of video motion on a channel of this device.
        /// </summary>
        public void RaiseMotionAlarm(IChannel channel, bool isActive)
        {
            AlarmService.RaiseChannelAlarm(this, new ChannelAlarmEventArgs(channel, ChannelAlarmTypes.VideoMotion, isActive));
        }

        /// <summary>
        /// The vendor's alarm service; Hik's for a vendor without one.
        /// </summary>
        private VendorAlarmService AlarmService
        {
            get
            {
                if (Vendor == Vendor.Dahua)
                {
                    return DahuaAlarmService.Instance;
                }
                if (Vendor == Vendor.Sunell)
                {
                    return SunellAlarmService.Instance;
                }
                return HikAlarmService.Instance;
            }
        }

        private void SetStatus(DeviceStatuses status)
        {
            if (Status == status)
            {
                return;
            }
            Status = status;
            var handler = DeviceStatusChanged;
            if (handler != null)
            {
                handler(this, new DeviceStatusChangedEventArgs(status));
            }
        }
    }
}
