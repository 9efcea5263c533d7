/*
 * Holds one process-wide controller manager and lets callers stop every manual recording through
 * it. Initialize keeps the first non-null manager it is given, under a lock, and ignores later
 * calls. StopAllRecords throws ArgumentNullException while no manager has been set.
 */
using System;

namespace JALTEVIK.BusinessLogic.Archive
{
    public static class ManualRecordControllerHelper
    {
        private static readonly object Lockobj = new object();

        private static ManualRecordController.ManualRecordControllerManager _manualRecordControllerManager;

        public static void StopAllRecords()
        {
            if (_manualRecordControllerManager != null)
            {
                _manualRecordControllerManager.StopAll();
                return;
            }

            throw new ArgumentNullException("manualRecordControllerManager");
        }

        public static void Initialize(ManualRecordController.ManualRecordControllerManager manualRecordControllerManager)
        {
            lock (Lockobj)
            {
                if (_manualRecordControllerManager == null)
                {
                    _manualRecordControllerManager = manualRecordControllerManager;
                }
            }

        }

    }
}
