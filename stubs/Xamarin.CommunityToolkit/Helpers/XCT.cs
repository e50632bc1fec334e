// Stand-in for Xamarin.CommunityToolkit (not served here): only the members RENBEMEX calls.
namespace Xamarin.CommunityToolkit.Helpers
{
    /// <summary>
    /// Called by the XCTInitCaller classes in Evvoto.Mobile.Core.Services, Evvoto.Mobile.JudoPay and
    /// RENBEMEX. The toolkit's Init only makes sure the assembly is kept and loaded; this one has
    /// nothing to set up either.
    /// </summary>
    public static class XCT
    {
        public static void Init()
        {
        }
    }
}
