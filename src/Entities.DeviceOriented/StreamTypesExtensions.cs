using System;
using JALTEVIK.BusinessLogic.Entities.DeviceOriented;

namespace Entities.DeviceOriented
{
    public static class StreamTypesExtensions
    {
        /// <summary>
        /// The stream type's id in the database, the same ids SurveillanceGridRepository uses.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">The type has no database id.</exception>
        public static long GetDbId(this StreamTypes streamType)
        {
            switch (streamType)
            {
                case StreamTypes.Auto:
                    return 0;
                case StreamTypes.Main:
                    return 1;
                case StreamTypes.Additional:
                    return 2;
                case StreamTypes.Sub:
                    return 3;
                case StreamTypes.Js:
                    return 4;
                default:
                    throw new ArgumentOutOfRangeException("streamType");
            }
        }
    }
}
