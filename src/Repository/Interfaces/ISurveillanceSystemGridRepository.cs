/*
 * Repository of surveillance grids that can also remove every grid at once.
 */
using JALTEVIK.BusinessLogic.Repository;

namespace JALTEVIK.BusinessLogic.Repository.Interfaces
{
    public interface ISurveillanceSystemGridRepository : IRepository<ISurveillanceGrid>
    {
        void DeleteAll();
    }
}
