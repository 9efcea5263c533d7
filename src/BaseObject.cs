/*
 * Holds the id, Guid and the created, edited and deleted flags of a stored object, which the
 * paired set and reset methods turn on and off. NeedToSave reports whether any of the three flags
 * is set. BackupState copies the three flags into private fields and RestoreState writes them
 * back, so a caller can undo flag changes made after a backup.
 */
using System;

namespace JALTEVIK.BusinessLogic
{
    /// <summary>
    /// Identity and edit state of a stored object. Public read/write properties only, so derived
    /// settings serialise with XmlSerializer.
    /// </summary>
    [Serializable]
    public abstract class BaseObject : IBaseObject
    {
        /// <summary>
        /// Copies taken by BackupState; XmlSerializer writes only public read/write members, so
        /// these private fields are not serialised.
        /// </summary>
        private bool _backupIsCreated;
        private bool _backupIsEdited;
        private bool _backupIsDeleted;
        /// <summary>
        /// Set only by setSavedOk; no member of this class clears it, and BackupState and
        /// RestoreState leave it alone.
        /// </summary>
        private bool _isSavedOk;

        public long Id { get; set; }

        public Guid Guid { get; set; }

        public bool IsSavedOk
        {
            get { return _isSavedOk; }
        }

        public bool IsCreated { get; set; }

        public bool IsEdited { get; set; }

        public bool IsDeleted { get; set; }

        public void setCreated()
        {
            IsCreated = true;
        }

        public void resetCreated()
        {
            IsCreated = false;
        }

        public void setEdited()
        {
            IsEdited = true;
        }

        public void setDeleted()
        {
            IsDeleted = true;
        }

        public void resetEdited()
        {
            IsEdited = false;
        }

        public void resetDeleted()
        {
            IsDeleted = false;
        }

        public void setSavedOk()
        {
            _isSavedOk = true;
        }

        public void BackupState()
        {
            _backupIsCreated = IsCreated;
            _backupIsEdited = IsEdited;
            _backupIsDeleted = IsDeleted;
        }

        /// <summary>
        /// Without an earlier BackupState the copies are still false, so this clears all three
        /// flags.
        /// </summary>
        public void RestoreState()
        {
            IsCreated = _backupIsCreated;
            IsEdited = _backupIsEdited;
            IsDeleted = _backupIsDeleted;
        }

        /// <summary>
        /// True if any flag is set, so an object that is only marked deleted still counts as
        /// needing a save.
        /// </summary>
        public bool NeedToSave()
        {
            return IsCreated || IsEdited || IsDeleted;
        }

        public virtual void Dispose()
        {
        }
    }
}
