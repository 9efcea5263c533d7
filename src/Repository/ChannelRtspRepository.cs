/*
 * Stores and reads RTSP link records for channels through the JalteVikEntities data context,
 * converting between the channel_rtsp database row and the Rtsp object behind IRtsp. Every public
 * method opens its own short-lived context with CreateContext and disposes it before returning. No
 * tracked row or open query outlives a call, and callers only ever hold detached Rtsp copies.
 * Writes are saved at once with SaveChanges. When a lookup by Id finds nothing, Update and Delete
 * do nothing and GetById returns null.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.Data;
using Entities.DeviceOriented;

namespace JALTEVIK.BusinessLogic.Repository
{
    public class ChannelRtspRepository : JALTEVIK.BusinessLogic.Repository.Interfaces.IRepository<IRtsp>,
        JALTEVIK.BusinessLogic.Repository.Interfaces.IChannelRtspRepository
    {
        public IQueryable<IRtsp> Entities { get; private set; }
        /// <summary>
        /// Returns a new context on each call; callers wrap it in using, so each operation is its
        /// own unit of work.
        /// </summary>
        private JalteVikEntities CreateContext()
        {
            return new JalteVikEntities();
        }

        public void Create(IRtsp entity)
        {
            using (JalteVikEntities context = CreateContext())
            {
                var rtsp = this.CreateRtsp(entity);
                context.channel_rtsp.Add(rtsp);
                context.SaveChanges();
                // Read back after SaveChanges so the caller's object carries the key the store
                // assigned to the new row.
                entity.Id = rtsp.id;
            }
        }

        public void Update(IRtsp entity)
        {
            using (JalteVikEntities context = CreateContext())
            {
                var rtsp = context.channel_rtsp.Find(entity.Id);
                if (rtsp != null)
                {
                    // Only the channel and link are copied; Number on the stored row keeps its old
                    // value.
                    rtsp.id_channel = entity.IdChannel;
                    rtsp.link = entity.Link;
                    context.SaveChanges();
                    
                }               
            }
        }

        public void Delete(IRtsp entity)
        {
            using (JalteVikEntities context = CreateContext())
            {
                channel_rtsp rtsp = context.channel_rtsp.Find(entity.Id);

                if (rtsp != null)
                {
                    context.channel_rtsp.Remove(rtsp);
                    context.SaveChanges();
                }
            }
        }

        public IRtsp GetById(long id)
        {
            using (JalteVikEntities context = CreateContext())
            {
                channel_rtsp rtsp = context.channel_rtsp.Find(id);

                if (rtsp != null)
                {
                    return CreateRtsp(rtsp);
                }
            }
            return null;
        }

        public List<IRtsp> FindByChannelId(long idChannel)
        {
            var result = new List<IRtsp>();

            using (JalteVikEntities context = CreateContext())
            {
                var channelRtsps =
                    context.channel_rtsp.Where(rtsp => rtsp.id_channel == idChannel);
                // The Where query runs lazily, so it is enumerated and copied here while the
                // context is still open; returning the query itself would fail once the context is
                // disposed.
                foreach (channel_rtsp channelRtsp in channelRtsps)
                {
                    result.Add(this.CreateRtsp(channelRtsp));
                }
            }

            return result;
        }

        private IRtsp CreateRtsp(channel_rtsp channelRtsp)
        {
            return new Rtsp()
            {
                Id = channelRtsp.id,
                IdChannel = (long) channelRtsp.id_channel,
                Number = (int) channelRtsp.number,
                Link = channelRtsp.link
            };
        }

        private channel_rtsp CreateRtsp(IRtsp rtsp)
        {
            return new channel_rtsp()
            {
                id = rtsp.Id,
                id_channel = rtsp.IdChannel,
                number = rtsp.Number,
                link = rtsp.Link
            };
        }
    }

}
