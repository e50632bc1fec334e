/*
 * Wraps the static XCT.Init call in an instance method callable within this assembly.
 */
using Xamarin.CommunityToolkit.Helpers;

namespace Xamarin.CommunityToolkit.Initializer
{
    internal sealed class XCTInitCaller
    {
        public void CallInit()
        {
            XCT.Init();
        }
    }
}
