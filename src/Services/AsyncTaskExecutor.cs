/*
 * Fire-and-forget: queues the action on the thread pool and drops the task, so callers can neither
 * await it nor observe its exceptions.
 */
using System;
using System.Threading.Tasks;

namespace WeldaTix.Services
{
    public class AsyncTaskExecutor : IAsyncTaskExecutor
    {
        public void ExecuteAsync(Action action)
        {
            RunTask(action);
        }

        private static void RunTask(Action action)
        {
            Task.Run(action);
        }
    }
}
