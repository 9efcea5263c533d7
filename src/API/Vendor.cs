using System;
using System.Runtime.Serialization;

namespace JALTEVIK.API
{
    /// <summary>
    /// Maker of a device. There is one instance per known vendor, so vendors compare by reference.
    /// </summary>
    [Serializable]
    public sealed class Vendor : IObjectReference
    {
        public static readonly Vendor Hik = new Vendor(1, "hik");
        public static readonly Vendor Dahua = new Vendor(2, "dahua");
        public static readonly Vendor Sunell = new Vendor(3, "sunell");

        private Vendor(long id, string fileScheme)
        {
            Id = id;
            FileScheme = fileScheme;
        }

        /// <summary>
        /// The number stored in the database.
        /// </summary>
        public long Id { get; private set; }

        /// <summary>
        /// URI scheme of the vendor's record files.
        /// </summary>
        public string FileScheme { get; private set; }

        /// <summary>
        /// The known vendor with this id; an unknown id gives a new vendor with that id and the
        /// "file" scheme.
        /// </summary>
        public static explicit operator Vendor(long id)
        {
            if (id == Hik.Id)
            {
                return Hik;
            }
            if (id == Dahua.Id)
            {
                return Dahua;
            }
            if (id == Sunell.Id)
            {
                return Sunell;
            }
            return new Vendor(id, "file");
        }

        /// <summary>
        /// A vendor read back by BinaryFormatter (the device of a cloned layout's channel) becomes
        /// the known instance again.
        /// </summary>
        public object GetRealObject(StreamingContext context)
        {
            return (Vendor)Id;
        }
    }
}
