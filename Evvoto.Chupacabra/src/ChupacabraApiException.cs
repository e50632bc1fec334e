using System;

namespace Evvoto.Chupacabra
{
    public class ChupacabraApiException : Exception
    {
        public ChupacabraApiException(string message = "") : base(message)
        {
        }
    }
}
