// Stand-in for the studio's shared library: AsyncUtils (fire-and-forget for Task-returning work).
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Galnefen
{
    public static class AsyncUtils
    {
        /// <summary>
        /// Starts the work synchronously and does not wait for it. A synchronous throw or a faulted Task is
        /// logged through Debug.LogException and never propagates.
        /// </summary>
        public static void FireAndForget(Func<Task> action)
        {
            Task task;
            try
            {
                task = action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return;
            }

            Observe(task);
        }

        // Resumes on the loop's SynchronizationContext, so the log happens on the main thread.
        private static async void Observe(Task task)
        {
            try
            {
                await task;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
