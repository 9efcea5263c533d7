namespace JALTEVIK.API
{
    /// <summary>
    /// Maker of a device. There is one instance per known vendor, so vendors compare by reference.
    /// </summary>
    public sealed class Vendor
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
    }
}
