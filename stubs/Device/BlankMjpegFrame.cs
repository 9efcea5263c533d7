// Stands in for the picture of an IP camera or DVR: one blank (mid-grey) 160x120 baseline JPEG
// frame, the frame every stand-in stream gives; a run of them is an MJPEG stream.
using System.IO;

namespace StandIn.Device
{
    /// <summary>
    /// A blank grey 160x120 greyscale baseline JPEG, built once.
    /// </summary>
    public static class BlankMjpegFrame
    {
        private const int Width = 160;
        private const int Height = 120;

        /// <summary>
        /// The JPEG bytes; callers must not change them.
        /// </summary>
        public static readonly byte[] Bytes = Build();

        private static byte[] Build()
        {
            var stream = new MemoryStream();
            // Start of image.
            stream.Write(new byte[] { 0xFF, 0xD8 }, 0, 2);
            // Quantisation table 0, all ones.
            var quantisation = new byte[65];
            for (var i = 1; i < quantisation.Length; i++)
            {
                quantisation[i] = 1;
            }
            WriteSegment(stream, 0xDB, quantisation);
            // Baseline frame: 8 bits, height, width, one component (id 1, no subsampling, table 0).
            WriteSegment(stream, 0xC0, new byte[] { 8, Height >> 8, Height & 0xFF, Width >> 8, Width & 0xFF, 1, 1, 0x11, 0 });
            // The standard luminance Huffman tables (JPEG Annex K.3): DC table 0 and AC table 0.
            WriteSegment(stream, 0xC4, new byte[]
            {
                0x00, 0, 1, 5, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0, 0, 0, 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11,
                0x10, 0, 2, 1, 3, 3, 2, 4, 3, 5, 5, 4, 4, 0, 0, 1, 0x7D,
                0x01, 0x02, 0x03, 0x00, 0x04, 0x11, 0x05, 0x12, 0x21, 0x31, 0x41, 0x06, 0x13, 0x51, 0x61, 0x07,
                0x22, 0x71, 0x14, 0x32, 0x81, 0x91, 0xA1, 0x08, 0x23, 0x42, 0xB1, 0xC1, 0x15, 0x52, 0xD1, 0xF0,
                0x24, 0x33, 0x62, 0x72, 0x82, 0x09, 0x0A, 0x16, 0x17, 0x18, 0x19, 0x1A, 0x25, 0x26, 0x27, 0x28,
                0x29, 0x2A, 0x34, 0x35, 0x36, 0x37, 0x38, 0x39, 0x3A, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48, 0x49,
                0x4A, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58, 0x59, 0x5A, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68, 0x69,
                0x6A, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78, 0x79, 0x7A, 0x83, 0x84, 0x85, 0x86, 0x87, 0x88, 0x89,
                0x8A, 0x92, 0x93, 0x94, 0x95, 0x96, 0x97, 0x98, 0x99, 0x9A, 0xA2, 0xA3, 0xA4, 0xA5, 0xA6, 0xA7,
                0xA8, 0xA9, 0xAA, 0xB2, 0xB3, 0xB4, 0xB5, 0xB6, 0xB7, 0xB8, 0xB9, 0xBA, 0xC2, 0xC3, 0xC4, 0xC5,
                0xC6, 0xC7, 0xC8, 0xC9, 0xCA, 0xD2, 0xD3, 0xD4, 0xD5, 0xD6, 0xD7, 0xD8, 0xD9, 0xDA, 0xE1, 0xE2,
                0xE3, 0xE4, 0xE5, 0xE6, 0xE7, 0xE8, 0xE9, 0xEA, 0xF1, 0xF2, 0xF3, 0xF4, 0xF5, 0xF6, 0xF7, 0xF8,
                0xF9, 0xFA
            });
            // Start of scan: component 1 with tables 0/0, full spectral range.
            WriteSegment(stream, 0xDA, new byte[] { 1, 1, 0x00, 0, 63, 0 });
            // Every 8x8 block is flat grey: DC difference 0 (code 00) and end of block (code 1010),
            // six bits per block, so four blocks fill three bytes.
            for (var block = 0; block < Width / 8 * (Height / 8); block += 4)
            {
                stream.Write(new byte[] { 0x28, 0xA2, 0x8A }, 0, 3);
            }
            // End of image.
            stream.Write(new byte[] { 0xFF, 0xD9 }, 0, 2);
            return stream.ToArray();
        }

        private static void WriteSegment(Stream stream, byte marker, byte[] payload)
        {
            var length = payload.Length + 2;
            stream.Write(new byte[] { 0xFF, marker, (byte)(length >> 8), (byte)(length & 0xFF) }, 0, 4);
            stream.Write(payload, 0, payload.Length);
        }
    }
}
