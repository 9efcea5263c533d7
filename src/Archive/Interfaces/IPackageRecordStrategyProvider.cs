using Entities.DeviceOriented;
namespace JALTEVIK.BusinessLogic.Archive.Interfaces
{
    /// <summary>
    /// Provides methods to create an object that deals with recording streams.
    /// </summary>
    public interface IPackageRecordStrategyProvider
    {
        /// <summary>
        /// Creates an object which deals with recording process.
        /// </summary>
        /// <param name="channel">Channel to be recorded.</param>
        /// <returns>Retrieves an object which deals with recording process.</returns>
        IPackageRecordStrategy Create(IChannel channel);
    }
}
