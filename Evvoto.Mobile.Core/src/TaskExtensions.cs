/*
 * Task helpers. Await runs a task without being awaited itself and writes any exception to debug
 * output. GetWhenAll waits for two or three tasks and returns their results as a tuple.
 */
using System.Threading.Tasks;

namespace Evvoto.Mobile.Core
{
    public static class TaskExtensions
    {
        public static async void Await(this Task task)
        {
            try
            {
                await task;
            }
            catch (System.Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex);
            }
        }

        public static async Task<(T0, T1)> GetWhenAll<T0, T1>(Task<T0> task0, Task<T1> task1)
        {
            await Task.WhenAll(new Task[] { task0, task1 }).ConfigureAwait(false);
            // Result does not block here because WhenAll has already finished. If any task
            // faulted, the await above rethrows and no tuple is returned.
            return (task0.Result, task1.Result);
        }

        public static async Task<(T0, T1, T2)> GetWhenAll<T0, T1, T2>(Task<T0> task0, Task<T1> task1, Task<T2> task2)
        {
            await Task.WhenAll(new Task[] { task0, task1, task2 }).ConfigureAwait(false);
            return (task0.Result, task1.Result, task2.Result);
        }
    }
}
