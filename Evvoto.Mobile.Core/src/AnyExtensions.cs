/*
 * Awaits an async predicate on each element in turn, one at a time, and stops at the first true.
 * An empty sequence gives false.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Evvoto.Mobile.Core;

namespace Evvoto.Mobile.Core
{
    public static class AnyExtensions
    {
        public static async Task<bool> AnyAsync<T>(this IEnumerable<T> source, System.Func<T, Task<bool>> func)
        {
            foreach (var element in source)
            {
                if (await func(element).ConfigureAwait(false))
                    return true;
            }

            return false;
        }
    }
}
