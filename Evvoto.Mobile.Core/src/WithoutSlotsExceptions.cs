/*
 * An exception type with no message or data; callers can tell it apart only by its type.
 */
using System;

namespace Evvoto.Mobile.Core
{
    public class WithoutSlotsExceptions : Exception
    {
        public WithoutSlotsExceptions()
        {
        }
    }
}
