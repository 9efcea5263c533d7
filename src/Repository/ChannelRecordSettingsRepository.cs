/*
 * Satisfies IRepository for IChannelRecordSettings while every member throws
 * NotSupportedException, so a caller reaching it through the interface gets that exception for
 * queries, creates, updates, deletes and lookups by id.
 */
using System;
using System.Linq;
using JALTEVIK.BusinessLogic.Archive;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.Data;


namespace JALTEVIK.BusinessLogic.Repository
{
    public class ChannelRecordSettingsRepository : IRepository<IChannelRecordSettings>
    {
        #region IRepository<IChannelRecordSettings> Members

        public IQueryable<IChannelRecordSettings> Entities
        {
            get
            {
                // A JalteVikEntities context is constructed first and is disposed by the using
                // block as the exception leaves it.
                using (new JalteVikEntities())
                {
                    throw new NotSupportedException();
                }
            }
        }

        public void Create(IChannelRecordSettings entity)
        {
            throw new NotSupportedException();
        }

        public void Update(IChannelRecordSettings entity)
        {
            throw new NotSupportedException();
        }

        public void Delete(IChannelRecordSettings entity)
        {
            throw new NotSupportedException();
        }

        public IChannelRecordSettings GetById(long id)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
