/*
 * Declares a disposable sink that takes data as byte arrays through Write.
 */
using System;

namespace JALTEVIK.BusinessLogic
{
    public interface IRecorder: IDisposable
    {
        void Write(byte[] bytes);
    }
}
