using System.Linq;

namespace JALTEVIK.BusinessLogic.Repository.Interfaces
{  
    /// <summary>
    /// Basic data source contract: a query source plus create, update, delete and lookup by id.
    /// </summary>
    public interface IRepository<T>
    {
        /// <summary>
        /// Provides selecting of a certain entity sets from source.
        /// </summary>
        IQueryable<T> Entities { get; }

        /// <summary>
        /// Creates an entity in some data source.
        /// </summary>
        /// <param name="entity">New entity.</param>
        void Create(T entity);

        /// <summary>
        /// Updates an entity in some data source.
        /// </summary>
        /// <param name="entity">An entity which will be used to perform update.</param>
        void Update(T entity);

        /// <summary>
        /// Deletes an entity in some data source. But it has different meaning in other cases. For example, Device has to become invisible 
        /// for user and only after application restarting it must be really deleted by specified <see cref="DeviceCleaner"/>.
        /// </summary>
        /// <param name="entity">An entity which will be used to perform delete.</param>
        void Delete(T entity);

        /// <summary>
        /// Selecting an entity from data source by its identifier.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        T GetById(long id);
    }
}
