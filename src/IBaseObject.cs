using System;

namespace JALTEVIK.BusinessLogic
{
    /// <summary>
    /// Interface for VSS entity.
    /// </summary>
    public interface IBaseObject
    {
        /// <summary>
        /// Gets or sets identifier.
        /// </summary>
        long Id { get; set; }

        /// <summary>
        /// Gets or sets unique identifier.
        /// </summary>
        Guid Guid { get; set; }

        /// <summary>
        /// Gets object state.
        /// </summary>
        /// <remarks>
        /// <c>false</c> if object has direct changes and <c>true</c> otherwise.
        /// </remarks>
        bool IsSavedOk
        {
            // Read-only here. It changes through setSavedOk rather than through a setter.
            get;
        }

        /// <summary>
        /// Gets or sets creation state.
        /// </summary>
        /// <remarks>
        /// <c>true</c> indicates that object is created.
        /// <c>false</c> indicates that object is created and save into database (or was read from db by identifier).
        /// </remarks>
        bool IsCreated { get; set; }

        /// <summary>
        /// Gets or sets edit state.
        /// </summary>
        /// <remarks>
        /// <c>true</c> indicates that object is created or was read from database with current changes in value no save into db yet).
        /// <c>false</c> indicates that database has same value as local object.  
        /// </remarks>
        bool IsEdited { get; set; }

        /// <summary>
        /// Gets or sets deletion state.
        /// </summary>
        /// <remarks>
        /// <c>true</c> indicates that object is deleted, but this operation yet to save into the data source store.
        /// <c>false</c> indicates that there is no pending deletion for this object.
        /// </remarks>
        bool IsDeleted { get; set; }

        /// <summary>
        /// Mark object that it is created. This method is used when object direct changes that not save into the data source store yet.
        /// </summary>
        void setCreated();

        /// <summary>
        /// Clears the flag set by setCreated.
        /// </summary>
        void resetCreated();

        /// <summary>
        /// Mark object that it is edited. This method is used when object direct changes that not save into the data source store yet.
        /// </summary>
        void setEdited();

        /// <summary>
        /// Mark object to be deleted. This method is used when object direct changes that not save into the data source store yet.
        /// </summary>
        void setDeleted();

        /// <summary>
        /// Clears the flag set by setEdited.
        /// </summary>
        void resetEdited();

        /// <summary>
        /// Clears the flag set by setDeleted. Without this, an object stays marked for deletion.
        /// </summary>
        void resetDeleted();

        /// <summary>
        /// Mark object that it is safe to edit. This method is used when object is saved into the data source and don't need to apply any direct changes.
        /// </summary>
        void setSavedOk();

        /// <summary>
        /// Paired with RestoreState. Call BackupState before changes that may need to be undone.
        /// </summary>
        void BackupState();
        /// <summary>
        /// Meaningful only after BackupState has been called.
        /// </summary>
        void RestoreState();

        /// <summary>
        /// Бэкапит значение и ставит флаг, что нужно сложить в БД.
        /// </summary>
        bool NeedToSave();

        /// <summary>
        /// Делает что-то, что необходимо сделать при закрытии всего приложения. 
        /// Например, отсоединиться от каналов, остановить прослушивание сокетов, и т.д.
        /// </summary>
        void Dispose();
    }
}
