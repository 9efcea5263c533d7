using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;
using JALTEVIK.BusinessLogic.Entities.DeviceOriented;
using JALTEVIK.BusinessLogic.Security.Interfaces;

namespace JALTEVIK.BusinessLogic
{
    /// <summary>
    /// Представляет периметр системы, насторенный на просмотр конкретных устройств. Предоставляет доступ к устройствам и каналам.
    /// </summary>
    public interface ISystemPerimeter : INotifyCollectionChanged, IEnumerable<IDevice>
    {
        /// <summary>
        /// Запускает асинхронный процесс добавления устройства в список установленных. Подписка на событие <see cref="AddCompletedEvent"/> позволит узнать, когда процесс завершится. Будит поток <see cref="FindDevicesOnLan"/> для опроса связанных устройств, если добавляемое устройство является устройством с прогатой авторизации.
        /// Если канал присутсвует на периметре, то мы добавляем его в список активных каналов.
        /// Если канал присутствует в корзине, то он добавляется в список активных и убирается из корзины.
        /// </summary>
        /// <param name="device">Устройство для добавления.</param>
        /// <param name="defaultPasswords">Список учетных записей устройств для проверки на добавляемом устройстве.</param>
        /// <param name="cancellationToken">Токен отмены добавления. Подразумевается, что устройство добавляется.</param>
        void StartAddDevice(IDevice device, IEnumerable<IPasswordsRecord> defaultPasswords, CancellationToken cancellationToken);

        /// <summary>
        /// Перемещает устройство и его каналы в корзину.
        /// </summary>
        /// <param name="device">Устройство для удаления.</param>
        /// <returns>
        /// Успешно ли удален объект.
        /// </returns>
        bool RemoveDevice(IDevice device);

        /// <summary>
        /// Закрывает соединения со всеми устройствами периметра.
        /// </summary>
        void CloseAllConnections();

        /// <summary>
        /// Возвращает устройство по данному экземпляру класса <see cref="Guid" />.
        /// </summary>
        /// <param name="deviceGuid">Устройство присутствующее на периметре системы.</param>
        /// <param name="findInRemoved">Поиск будет произведен в списках удаленных устройств</param>
        /// <returns>Устройство на периметре системы. </returns>
        IDevice GetDevice(Guid deviceGuid, bool findInRemoved = false);

        /// <summary>
        /// Возвращает устройство по идентификатору канала.
        /// </summary>
        /// <param name="channelId">Идентификатор канала устройства</param>
        /// <returns>Устройство, к которому принадлежит канал</returns>
        IDevice GetDevice(long channelId);

        /// <summary>
        /// Возвращает канал по идентификатору канала.
        /// </summary>
        /// <param name="channelId">Идентификатор канала</param>
        /// <param name="findInRemoved">Поиск будет произведен в списках удаленных устройств и каналов</param>
        /// <returns>Устройство, к которому принадлежит канал</returns>
        IChannel GetChannelById(long channelId, bool findInRemoved = false);

        /// <summary>
        /// Получает канал по его номеру и экземпляру класса <see cref="Guid" /> устройства.
        /// </summary>
        /// <param name="deviceGuid">Экземпляр класса <see cref="Guid" />, идентифицирующиетй устройство.</param>
        /// <param name="number">Номер канала на устройстве <paramref name="deviceGuid" />.</param>
        /// <param name="findInRemoved">Поиск будет произведен в списках удаленных устройств и каналов</param>
        /// <returns> Канал periderId с определенным номером, идентификатор устройства которого равен <paramref name="deviceGuid" />.</returns>
        IChannel GetChannel(Guid deviceGuid, int number, bool findInRemoved = false);

        /// <summary>
        /// Получает канал по данному экземпляру класса <see cref="Guid" />.
        /// </summary>
        /// <param name="channelGuid">Экземпляр класса <see cref="Guid" />, идентифицирующиетй канал.</param>
        /// <returns>Канал periderId с определенным идентификатором.</returns>
        IChannel GetChannelByGuid(Guid channelGuid);

        /// <summary>
        /// Получает коллекцию устройств, установленных на периметре системы.
        /// </summary>
        IEnumerable<IDevice> DeviceCollection { get; }


        /// <summary>
        /// Получает коллекцию устройств, которые были удалены с периметра системы.
        /// </summary>
        IEnumerable<IDevice> RemovedDeviceCollection { get; }

        /// <summary>
        /// Загружает устройства из БД.
        /// </summary>
        void Load();

        /// <summary>
        /// Возникает после завершения добавления устройства на периметр.
        /// </summary>
        event EventHandler<AddCompletedEventEventArgs> AddCompletedEvent;

        /// <summary>
        /// Отменяет все операции, связанные с добавлением устройств в список.
        /// </summary>
        void CancelAddDevices();

        /// <summary>
        /// Возникает, когда устройство перемещается в корзину.
        /// </summary>
        event EventHandler<DeviceRemovalEventArgs> DeviceRemovalStarted;
        /// <summary>
        /// Pairs with DeviceRemovalStarted. Subscribe to both to bracket the move of a device to
        /// the recycle bin.
        /// </summary>
        event EventHandler<DeviceRemovalEventArgs> DeviceRemovalCompleted;

        /// <summary>
        /// Восстанавливает состояние устройств. 
        /// </summary>
        void RestoreDeviceList();

        /// <summary>
        /// Checks by database id whether a channel is among the deleted ones. Use it before looking
        /// a channel up when the result may lie in the recycle bin.
        /// </summary>
        bool IsDeletedChannel(long IdChannel);
    }
}
