using System;

namespace Evvoto.Mobile.Core.ViewModel.Exceptions
{
    public class InsufficientQuantityException : Exception
    {
        public InsufficientQuantityException(string message) : base(message)
        {
        }
    }
}
