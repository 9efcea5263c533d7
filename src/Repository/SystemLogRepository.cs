/*
 * Stores, queries and purges system log rows, each call using its own short-lived context. Clear
 * removes rows older than a given number of days and runs under a lock, so concurrent purges run
 * one at a time. Add and Find are not locked.
 */
using System;
using System.Linq;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.Data;
using System.Collections.Generic;

namespace JALTEVIK.BusinessLogic.Repository
{
    public class SystemLogRepository : ISystemLogRepository
    {
        private readonly object _lock = new object();
    
        public bool Clear(int day)
        {
            lock (_lock)
            {
                // With day = 30 the cutoff is the current local time minus 30 days, and only rows
                // strictly earlier than it are removed.
                DateTime date = DateTime.Now.AddDays(-1 * day);
                bool success;
                using(var context = new JalteVikEntities())
                {
                    try
                    {
                        List<system_log> logsToDelete = context.system_log.Where(systemLogRecord => systemLogRecord.datetime < date).ToList();
                        // Success means at least one row matched, so an empty match returns false
                        // even though saving still runs.
                        success = logsToDelete.Count > 0;
                        context.system_log.RemoveRange(logsToDelete);
                        context.SaveChanges();
                    }
                    catch (Exception)
                    {
                        // Any failure while querying, removing or saving is reported only as
                        // false.
                        return false;
                    }
                }
                return success;
            }
        }

        public void Add(system_log record)
        {
            using (var context = new JalteVikEntities())
            {
                context.system_log.Add(record);
                context.SaveChanges();
            }
        }

        public IEnumerable<system_log> Find(DateTime startDateTime, DateTime endDateTime)
        {
            using (var context = new JalteVikEntities())
            {
                // Both bounds are inclusive and results come oldest first. ToList loads the rows
                // before the context is disposed.
                return context.system_log
                    .Where(systemLogRecord => systemLogRecord.datetime >= startDateTime && systemLogRecord.datetime <= endDateTime)
                    .OrderBy(systemLogRecord => systemLogRecord.datetime)
                    .ToList();
            }
        }
    }
}
