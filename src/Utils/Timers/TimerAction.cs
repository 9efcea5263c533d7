using System;
using System.Threading;
using NLog;

namespace JALTEVIK.Utils.Timers
{
    /// <summary>
    /// Runs an action on a background thread every period, from Start until Dispose. The thread
    /// keeps the timer alive, so it need not be referenced.
    /// </summary>
    public class TimerAction : IDisposable
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly int _periodSeconds;
        private readonly Action _action;
        private readonly bool _isRepeated;
        private readonly ManualResetEvent _stopped = new ManualResetEvent(false);

        /// <param name="periodSeconds">Seconds from Start to the first run and between runs.</param>
        /// <param name="action">The action to run.</param>
        /// <param name="isRepeated">True to run every period, false to run once.</param>
        public TimerAction(int periodSeconds, Action action, bool isRepeated)
        {
            _periodSeconds = periodSeconds;
            _action = action;
            _isRepeated = isRepeated;
        }

        public void Start()
        {
            new Thread(Run) { IsBackground = true, Name = "TimerAction" }.Start();
        }

        public void Dispose()
        {
            _stopped.Set();
        }

        private void Run()
        {
            while (!_stopped.WaitOne(TimeSpan.FromSeconds(_periodSeconds)))
            {
                try
                {
                    _action();
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Timed action failed");
                }

                if (!_isRepeated)
                {
                    return;
                }
            }
        }
    }
}
