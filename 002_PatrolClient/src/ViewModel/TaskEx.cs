using System;
using System.Threading.Tasks;

namespace PatrolClient.ViewModel
{
    /// <summary>
    /// Runs work on the thread pool and waits, for the view models that await it.
    /// </summary>
    public static class TaskEx
    {
        public static Task Run(Action action)
        {
            return Task.Run(action);
        }

        public static Task<T> Run<T>(Func<T> function)
        {
            return Task.Run(function);
        }

        public static Task Delay(int millisecondsDelay)
        {
            return Task.Delay(millisecondsDelay);
        }
    }
}
