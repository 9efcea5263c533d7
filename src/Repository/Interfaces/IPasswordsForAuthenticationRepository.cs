using System.Collections.Generic;
using JALTEVIK.BusinessLogic.Security;
using JALTEVIK.BusinessLogic.Security.Interfaces;

namespace JALTEVIK.BusinessLogic.Repository.Interfaces
{
    /// <summary>
    /// Comment :Server login/password for authentication by device 
    /// </summary>
    public interface IPasswordsForAuthenticationRepository
    {
        /// <summary>
        /// Creates a login/password for authentication in the repository.
        /// </summary>
        /// <param name="entity"></param>
        void Create(IPasswordsRecord entity);

        /// <summary>
        /// Updates a user's login/password for authentication in the repository.
        /// </summary>
        /// <param name="entity"></param>
        void Update(IPasswordsRecord entity);

        /// <summary>
        /// Deletes a user's login/password for authentication from repository
        /// </summary>
        /// <param name="entity"></param>
        void Delete(IPasswordsRecord entity);

        /// <summary>
        /// Looks up a login/password record by its id.
        /// </summary>
        IPasswordsRecord GetById(long id);

        /// <summary>
        /// Returns all stored login/password records.
        /// </summary>
        IEnumerable<IPasswordsRecord> GetEntities();

    }
}
