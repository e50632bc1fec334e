// Stand-in for Xamarin.CommunityToolkit (not served here): only the members RENBEMEX calls.
namespace Xamarin.CommunityToolkit.Helpers
{
    /// <summary>
    /// Called by the XCTInitCaller classes in 006, 008 and 009. The toolkit's Init only makes sure
    /// the assembly is kept and loaded; this one has nothing to set up either.
    /// </summary>
    public static class XCT
    {
        public static void Init()
        {
        }
    }
}
