/*
 * Keeps two lists of StandInDevice, the live devices and the recycle bin, both guarded by one
 * lock. Load replaces both lists from the devices and channels tables. StartAddDevice stores and
 * connects a device on a worker thread, and RemoveDevice moves a device into the bin. Every lookup
 * works on a copy of the lists taken under the lock, so database work and connecting happen
 * outside it. Listeners hear of each list change through CollectionChanged, and AddCompletedEvent
 * reports every add, whether it succeeded or failed. Both lists start empty, so lookups find
 * nothing until Load has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Entities.DeviceOriented;
using JALTEVIK.BusinessLogic.Exceptions;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.BusinessLogic.Security.Interfaces;
using JALTEVIK.Data;
using NLog;
using StandIn.Device;

namespace JALTEVIK.BusinessLogic.SystemPerimeter
{
    /// <summary>
    /// The devices of the system, one stand-in device for each device row. A device row with
    /// is_removed other than 0 lies in the recycle bin: its device and channels are still found
    /// when the lookups ask for removed ones, but it is not connected.
    /// </summary>
    public class SystemPerimeter : ISystemPerimeter
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IRepository<IDevice> _deviceRepository;
        private readonly IRepository<IChannel> _channelRepository;
        /// <summary>
        /// Guards both lists and the swap of _addCancellation; the lock is never held during
        /// database calls or Connect and Disconnect.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// Load replaces these lists whole rather than editing them.
        /// </summary>
        private List<StandInDevice> _devices = new List<StandInDevice>();
        private List<StandInDevice> _removedDevices = new List<StandInDevice>();
        /// <summary>
        /// Cancelling this source cancels every add started before the cancel, through the linked
        /// token of each add.
        /// </summary>
        private CancellationTokenSource _addCancellation = new CancellationTokenSource();

        public SystemPerimeter(IRepository<IDevice> deviceRepository, IRepository<IChannel> channelRepository)
        {
            _deviceRepository = deviceRepository;
            _channelRepository = channelRepository;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public event EventHandler<AddCompletedEventEventArgs> AddCompletedEvent;

        public event EventHandler<DeviceRemovalEventArgs> DeviceRemovalStarted;

        public event EventHandler<DeviceRemovalEventArgs> DeviceRemovalCompleted;

        public IEnumerable<IDevice> DeviceCollection
        {
            get
            {
                lock (_lock)
                {
                    // Returns a copy taken under the lock, so callers can enumerate it while
                    // devices are being added or removed.
                    return _devices.ToList();
                }
            }
        }

        public IEnumerable<IDevice> RemovedDeviceCollection
        {
            get
            {
                lock (_lock)
                {
                    return _removedDevices.ToList();
                }
            }
        }

        /// <summary>
        /// Reads the device and channel rows, creates their devices and connects those not in the
        /// recycle bin.
        /// </summary>
        public void Load()
        {
            // The new lists are built locally and swapped in under the lock at the end, so readers
            // keep seeing the old lists until loading finishes.
            var devices = new List<StandInDevice>();
            var removedDevices = new List<StandInDevice>();
            using (var context = new JalteVikEntities())
            {
                // The channel rows are read once and then filtered for each device in memory.
                List<channel> channels = context.channels.ToList();
                foreach (device row in context.devices.ToList())
                {
                    // A channel whose stream type GetStreamType gives as null is recorded with
                    // StreamTypes.Auto. A guid text that does not parse makes Guid.Parse throw,
                    // and that ends the whole Load.
                    var standIn = new StandInDevice(row.id, Guid.Parse(row.guid), row.name, row.ip, (int)row.port,
                        row.login, row.password, (Vendor)row.vendor,
                        channels.Where(c => c.device_id == row.id)
                            .Select(c => (c.id, Guid.Parse(c.guid), c.name, (int)c.channel_number, SurveillanceGridRepository.GetStreamType(c.rec_streamtype_id) ?? StreamTypes.Auto)));
                    (row.is_removed == 0 ? devices : removedDevices).Add(standIn);
                }
            }
            // Only devices not in the recycle bin are connected, and this happens before they are
            // published.
            foreach (var device in devices)
            {
                device.Connect();
            }
            lock (_lock)
            {
                _devices = devices;
                _removedDevices = removedDevices;
            }
            Logger.Info("Loaded {0} devices, {1} in the recycle bin", devices.Count, removedDevices.Count);
            // Reset tells listeners to read the whole collection again.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// On a worker thread: stores the device and its channels (a device of the recycle bin with
        /// the same Guid gets its rows back), connects it, puts it on the perimeter and raises
        /// AddCompletedEvent. The stand-in device needs no login, so the default passwords are not
        /// tried.
        /// </summary>
        public void StartAddDevice(IDevice device, IEnumerable<IPasswordsRecord> defaultPasswords, CancellationToken cancellationToken)
        {
            CancellationToken token;
            lock (_lock)
            {
                // The add is cancelled by either the caller's token or a later CancelAddDevices.
                // The source is read under the lock so that a concurrent swap is not seen
                // half-done.
                token = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, _addCancellation.Token).Token;
            }
            // Returns at once; the outcome arrives only through AddCompletedEvent.
            Task.Run(() => AddDevice((StandInDevice)device, token));
        }

        public void CancelAddDevices()
        {
            lock (_lock)
            {
                // Adds already started see the cancel; adds started later link to the new source
                // and are not cancelled.
                _addCancellation.Cancel();
                _addCancellation = new CancellationTokenSource();
            }
        }

        /// <summary>
        /// Marks the device row removed, disconnects the device and moves it to the recycle bin.
        /// </summary>
        public bool RemoveDevice(IDevice device)
        {
            var standIn = device as StandInDevice;
            lock (_lock)
            {
                // A device that is not a StandInDevice, or is not on the live list, gives false
                // and raises no events.
                if (standIn == null || !_devices.Contains(standIn))
                {
                    return false;
                }
            }
            OnDeviceRemoval(DeviceRemovalStarted, device);
            using (var context = new JalteVikEntities())
            {
                // Only the flag is set; the rows stay, so Store can take them back for a device
                // with the same Guid.
                context.devices.Find(device.Id).is_removed = 1;
                context.SaveChanges();
            }
            standIn.Disconnect();
            lock (_lock)
            {
                _devices.Remove(standIn);
                _removedDevices.Add(standIn);
            }
            Logger.Info("Device {0} moved to the recycle bin", device.Name);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, device));
            // Order seen by listeners: DeviceRemovalStarted, then the database write, then
            // CollectionChanged, then DeviceRemovalCompleted.
            OnDeviceRemoval(DeviceRemovalCompleted, device);
            return true;
        }

        public void CloseAllConnections()
        {
            foreach (StandInDevice device in DeviceCollection)
            {
                device.Disconnect();
            }
        }

        /// <summary>
        /// Connects the devices of the perimeter again.
        /// </summary>
        public void RestoreDeviceList()
        {
            // Only live devices are connected; those in the recycle bin stay disconnected.
            foreach (StandInDevice device in DeviceCollection)
            {
                device.Connect();
            }
        }

        public IDevice GetDevice(Guid deviceGuid, bool findInRemoved = false)
        {
            return Devices(findInRemoved).FirstOrDefault(device => device.DeviceGuid == deviceGuid);
        }

        public IDevice GetDevice(long channelId)
        {
            // Searches live devices only, and returns null when no channel has this id.
            return Devices(false).FirstOrDefault(device => device.Channels.Any(channel => channel.Id == channelId));
        }

        /// <exception cref="ChannelNotFoundException">No channel has this id.</exception>
        public IChannel GetChannelById(long channelId, bool findInRemoved = false)
        {
            // Unlike GetChannelByGuid, which returns null, a missing id throws here.
            IChannel result = Channels(findInRemoved).FirstOrDefault(channel => channel.Id == channelId);
            if (result == null)
            {
                throw new ChannelNotFoundException(channelId, "No channel with id " + channelId);
            }
            return result;
        }

        public IChannel GetChannel(Guid deviceGuid, int number, bool findInRemoved = false)
        {
            IDevice device = GetDevice(deviceGuid, findInRemoved);
            // Null both when the device is not found and when it has no channel with that number.
            return device == null ? null : device.Channels.FirstOrDefault(channel => channel.ChannelNumber == number);
        }

        public IChannel GetChannelByGuid(Guid channelGuid)
        {
            return Channels(false).FirstOrDefault(channel => channel.ChannelGuid == channelGuid);
        }

        public bool IsDeletedChannel(long IdChannel)
        {
            lock (_lock)
            {
                // True only for channels of devices in the recycle bin.
                return _removedDevices.SelectMany(device => device.Channels).Any(channel => channel.Id == IdChannel);
            }
        }

        public IEnumerator<IDevice> GetEnumerator()
        {
            return DeviceCollection.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void AddDevice(StandInDevice device, CancellationToken token)
        {
            try
            {
                // Cancellation is checked only here; once storing starts, the add runs to the end.
                token.ThrowIfCancellationRequested();
                // Store comes before Connect and publishing, so the device and its channels
                // already carry their database ids when listeners see them.
                Store(device);
                device.Connect();
                lock (_lock)
                {
                    _devices.Add(device);
                }
                Logger.Info("Device {0} added", device.Name);
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, device));
                OnAddCompleted(new AddCompletedEventEventArgs(device, true));
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Device {0} not added", device.Name);
                // Any exception, including cancellation, is reported as a failed add with its
                // message.
                OnAddCompleted(new AddCompletedEventEventArgs(device, false, 0, ex.Message));
            }
        }

        /// <summary>
        /// Inserts the rows the device has none of and gives the device and its channels their
        /// keys; the stores then write the fields.
        /// </summary>
        private void Store(StandInDevice standIn)
        {
            StandInDevice removed;
            lock (_lock)
            {
                removed = _removedDevices.FirstOrDefault(d => d.DeviceGuid == standIn.DeviceGuid);
                // A matching device is taken out of the recycle bin here, before any database
                // write. When there is none, Remove is given null and removes nothing.
                _removedDevices.Remove(removed);
            }
            using (var context = new JalteVikEntities())
            {
                device row = removed == null ? null : context.devices.Find(removed.Id);
                // A new row is also inserted when a bin device matched but its row cannot be
                // found.
                if (row == null)
                {
                    // Only guid and vendor are set here; the repositories write the other fields
                    // at the end.
                    row = context.devices.Add(new device { guid = standIn.DeviceGuid.ToString(), vendor = standIn.Vendor.Id }).Entity;
                }
                row.is_removed = 0;
                // Saving comes first because the database assigns row.id.
                context.SaveChanges();
                standIn.SetId(row.id);
                foreach (StandInChannel standInChannel in standIn.Channels)
                {
                    // Old channels are matched by number. For example, a revived device with old
                    // channels 1 and 2 and a new channel 3 keeps the ids of 1 and 2 and gets a new
                    // row only for 3.
                    IChannel old = removed == null ? null : removed.Channels.FirstOrDefault(c => c.ChannelNumber == standInChannel.ChannelNumber);
                    if (old == null)
                    {
                        channel channelRow = context.channels.Add(new channel { device_id = row.id, guid = standInChannel.ChannelGuid.ToString() }).Entity;
                        // Each new channel is saved on its own so that its id can be read.
                        context.SaveChanges();
                        standInChannel.SetId(channelRow.id);
                    }
                    else
                    {
                        standInChannel.SetId(old.Id);
                    }
                }
            }
            // The repositories write the remaining fields, using the ids just set.
            _deviceRepository.Update(standIn);
            foreach (IChannel channel in standIn.Channels)
            {
                _channelRepository.Update(channel);
            }
        }

        private IEnumerable<StandInDevice> Devices(bool withRemoved)
        {
            lock (_lock)
            {
                // Live devices come first, so FirstOrDefault over both lists finds a live device
                // before a bin device with the same Guid.
                return withRemoved ? _devices.Concat(_removedDevices).ToList() : _devices.ToList();
            }
        }

        private IEnumerable<IChannel> Channels(bool withRemoved)
        {
            // SelectMany runs lazily after the lock is released, over the copied list of devices.
            return Devices(withRemoved).SelectMany(device => device.Channels);
        }

        private void OnAddCompleted(AddCompletedEventEventArgs e)
        {
            var handler = AddCompletedEvent;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnDeviceRemoval(EventHandler<DeviceRemovalEventArgs> handler, IDevice device)
        {
            // The handler is passed in as the event's value at the moment of the call, so it
            // cannot change between this check and the invocation.
            if (handler != null)
            {
                handler(this, new DeviceRemovalEventArgs(device));
            }
        }

        private void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            var handler = CollectionChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
