/*
 * Attaches a continuation that runs only when the task faults and passes the first inner exception
 * to the optional callback.
 */
using System;
using System.Threading.Tasks;

namespace WeldaTix.Model.Helpers.Async
{
    public static class AsyncHelpers
    {
        public static void FireAndForgetSafeAsync(this Task task, Action<Exception> onException = null)
        {
            // A canceled or successful task never runs the callback; with no callback, a fault is
            // just observed and dropped.
            task.ContinueWith(t =>
            {
                if (t.Exception != null)
                    onException?.Invoke(t.Exception.InnerException);
            }, TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
