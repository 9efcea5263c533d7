/*
 * AutoMapper value resolver that turns a long source member into the API Vendor type by a direct
 * numeric cast.
 */
using AutoMapper;
using JALTEVIK.API;
using JALTEVIK.Data;
using VendorType = JALTEVIK.API.Vendor;

namespace JALTEVIK.BusinessLogic.Repository
{
    public class VendorResolver : IValueResolver<long, object, VendorType>
    {
        public VendorType Resolve(long source, object destination, VendorType destMember, ResolutionContext context)
        {
            return (VendorType)source;
        }
    }
}
