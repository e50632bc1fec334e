namespace Evvoto.Mobile.Core
{
    /// <summary>
    /// App-wide token passed to the backend calls of the features; nothing cancels it.
    /// </summary>
    public static class CancellationToken
    {
        public static System.Threading.CancellationToken Token { get; } = System.Threading.CancellationToken.None;
    }
}
