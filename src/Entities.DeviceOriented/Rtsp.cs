/*
 * Settable data holder implementing IRtsp: one numbered RTSP link of a channel.
 */
namespace Entities.DeviceOriented
{
    public class Rtsp : IRtsp
    {
        public long Id { get; set; }

        public long IdChannel { get; set; }

        public int Number { get; set; }

        public string Link { get; set; }
    }
}
