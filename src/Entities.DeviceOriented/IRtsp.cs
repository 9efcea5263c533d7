namespace Entities.DeviceOriented
{
    /// <summary>
    /// An RTSP link of a channel.
    /// </summary>
    public interface IRtsp
    {
        long Id { get; set; }

        long IdChannel { get; set; }

        int Number { get; set; }

        string Link { get; set; }
    }
}
