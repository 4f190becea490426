/*
 * Runs asynchronous delegates to completion and blocks the caller until they finish.
 * GetAwaiter().GetResult() rethrows the original exception rather than an AggregateException.
 */
using System;
using System.Security;
using System.Threading;
using System.Threading.Tasks;

namespace DorteTia.LauncherService.Core.Helpers
{
    public static class AsyncHelper
    {
        /// <summary>
        /// Using TaskScheduler.Default starts each delegate on a thread-pool thread, not on the
        /// caller's scheduler.
        /// </summary>
        private static readonly TaskFactory _taskFactory = new TaskFactory(CancellationToken.None,
                                                                           TaskCreationOptions.None,
                                                                           TaskContinuationOptions.None,
                                                                           TaskScheduler.Default);

        public static TResult RunSync<TResult>(Func<Task<TResult>> func)
        {
            // StartNew returns a task wrapping the delegate's task. Unwrap yields the inner task,
            // so the wait covers the whole async operation and not just its start.
            return _taskFactory.StartNew(func).Unwrap().GetAwaiter().GetResult();
        }

        public static void RunSync(Func<Task> func)
        {
            _taskFactory.StartNew(func).Unwrap().GetAwaiter().GetResult();
        }
    }
}
