namespace JALTEVIK.BusinessLogic.Entities.DeviceOriented
{
    /// <summary>
    /// Encoding of a stream's frames; stored with each record file as a number.
    /// </summary>
    public enum EncodeModes
    {
        CIF,
        H264,
        Mjpeg,
        Hai_Su
    }
}
