using AutoMapper;
using JALTEVIK.API;
using JALTEVIK.Data;
using VendorType = JALTEVIK.API.Vendor;

namespace JALTEVIK.BusinessLogic.Repository
{
    /// <summary>
    /// Maps a stored numeric vendor identifier onto the vendor enumeration during AutoMapper
    /// mapping.
    /// </summary>
    public class VendorResolver : ValueResolver<long, VendorType>
    {
        protected override VendorType ResolveCore(long source)
        {
            // Plain numeric cast with no range check, so a stored number that matches no named
            // vendor still passes through as an unnamed enum value.
            return (VendorType)source;
        }
    }
}
