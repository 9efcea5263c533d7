using System;
using JALTEVIK.BusinessLogic.Entities.DeviceOriented;

namespace Entities.DeviceOriented
{
    public static class StreamTypesExtensions
    {
        /// <summary>
        /// The stream type's id in the database, the id SurveillanceGridRepository stores.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">The type has no database id.</exception>
        public static long GetDbId(this StreamTypes streamType)
        {
            try
            {
                return JALTEVIK.BusinessLogic.SurveillanceGridRepository.GetStreamTypeId(streamType);
            }
            catch (ArgumentException)
            {
                throw new ArgumentOutOfRangeException("streamType");
            }
        }
    }
}
