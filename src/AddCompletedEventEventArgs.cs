/*
 * Carries the result of adding a device to event subscribers. It holds the device, a success flag,
 * and an optional error code and message, all fixed at construction and exposed read-only.
 */
using System;
using JALTEVIK.Entities.DeviceOriented;

namespace JALTEVIK.BusinessLogic
{
    public class AddCompletedEventEventArgs : EventArgs
    {
        private readonly IDevice _device;
        private readonly bool _sucessful;
        private readonly int _errorCode;
        private readonly string _message;

        /// <summary>
        /// errorCode defaults to 0 and message to null, so a successful add can pass only the
        /// device and the flag.
        /// </summary>
        public AddCompletedEventEventArgs(IDevice device, bool sucessful, int errorCode = 0, string message = null)
        {
            _device = device;
            _sucessful = sucessful;
            _errorCode = errorCode;
            _message = message;
        }

        public bool Sucessful
        {
            get { return _sucessful; }
        }

        public int ErrorCode
        {
            get { return _errorCode; }
        }

        public string Message
        {
            get { return _message; }
        }

        public IDevice Device
        {
            get { return _device; }
        }
    }
}
