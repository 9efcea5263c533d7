/*
 * Applies edits to existing device rows in the JalteVikEntities store. Update is the only working
 * operation, while Create, Delete and GetById throw NotSupportedException.
 */
using System;
using System.Linq;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Entities.DeviceOriented;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.Data;

namespace JALTEVIK.BusinessLogic.Repository
{
    public class DeviceRepository
        : IRepository<IDevice>
    {

        private JalteVikEntities CreateContext()
        {
            return new JalteVikEntities();
        }

        #region Implementation of IRepository<IDevice>

        public IQueryable<IDevice> Entities { get; private set; }
        public void Create(IDevice entity)
        {
            // Callers using this class through the generic IRepository contract must expect this
            // exception from Create.
            throw new NotSupportedException();
        }

        public void Update(IDevice entity)
        {
            using (JalteVikEntities context = CreateContext())
            {
                device device = context.devices.Find(entity.Id);
                
                // A device whose Id has no row is skipped without error; otherwise login,
                // password, IP, port and name are overwritten from the entity and saved in one
                // SaveChanges call.
                if (device!=null)
                {
                    device.login = entity.UserName;
                    device.password = entity.Password;
                    device.ip = entity.IP;
                    device.port = entity.Port;
                    device.name = entity.Name;
                    context.SaveChanges();
                }
            }
        }

        public void Delete(IDevice entity)
        {
            throw new NotSupportedException();
        }

        public IDevice GetById(long id)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
