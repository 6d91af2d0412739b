using System;
using System.Threading;

namespace PELDEBEX.Utils.Common
{
    /// <summary>
    /// Holds an object's monitor until it is disposed.
    /// </summary>
    public struct TimedLock : IDisposable
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

        private readonly object _target;

        private TimedLock(object target)
        {
            _target = target;
        }

        /// <summary>
        /// Throws when the monitor cannot be had within ten seconds.
        /// </summary>
        public static TimedLock Lock(object target)
        {
            if (Monitor.TryEnter(target, Timeout) == false)
                throw new TimeoutException("Timeout waiting for lock");
            return new TimedLock(target);
        }

        public void Dispose()
        {
            Monitor.Exit(_target);
        }
    }
}
