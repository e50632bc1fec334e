using System;

namespace Evvoto.Mobile.Core.ViewModel.Exceptions
{
    public class DateFormatException : Exception
    {
        public DateFormatException(string message) : base(message)
        {
        }
    }
}
