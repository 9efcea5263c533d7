/*
 * Writes changes to a channel back to the database. Update opens its own context, finds the stored
 * channel row by the entity's Id and copies the device id, guid text, name, number and record
 * stream type onto it. It then saves. An Id with no matching row is ignored without any error.
 */
using System;
using System.Linq;
using Entities.DeviceOriented;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.Data;

namespace JALTEVIK.BusinessLogic.Repository
{
    public class ChannelRepository : IRepository<IChannel>
    {
        #region IRepository implementation
        public IQueryable<IChannel> Entities { get; private set; }

        private JalteVikEntities CreateContext()
        {
            return new JalteVikEntities();
        }

        public void Create(IChannel entity)
        {
            throw new NotImplementedException();
        }

        public void Update(IChannel entity)
        {
            // A fresh context per call means no tracked entities survive between calls.
            using (var context = CreateContext())
            {
                channel chn = context.channels.Find(entity.Id);
                if (chn != null)
                {
                    // CoupledDevice is dereferenced directly, so the channel must have a coupled
                    // device here.
                    chn.device_id = entity.CoupledDevice.Id;
                    chn.guid = entity.ChannelGuid.ToString();
                    chn.name = entity.Name;
                    chn.channel_number = entity.ChannelNumber;
                    try
                    {
                        // If GetDbId throws ArgumentOutOfRangeException, the stream type column is
                        // stored as 0 and the other fields are still saved.
                        chn.rec_streamtype_id = entity.RecordStreamType.GetDbId();
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        chn.rec_streamtype_id = 0;
                    }
                    context.SaveChanges();
                }
            }
        }

        public void Delete(IChannel entity)
        {
            throw new NotImplementedException();
        }

        public IChannel GetById(long id)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
