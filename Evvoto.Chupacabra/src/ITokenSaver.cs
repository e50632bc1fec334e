/*
 * Exposes a get-only, parameterless Saver callback for implementers to supply.
 */
namespace Evvoto.Chupacabra
{
    using System;

    public interface ITokenSaver
    {
        Action Saver { get; }
    }
}
