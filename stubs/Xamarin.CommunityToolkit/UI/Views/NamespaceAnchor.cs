// Stand-in for Xamarin.CommunityToolkit (not served here): only the members RENBEMEX calls.
namespace Xamarin.CommunityToolkit.UI.Views
{
    /// <summary>
    /// Parts 003-009 only import this namespace (DataTemplates/BasketProductTemplate.xaml.cs) and use
    /// none of its types; this internal type makes the namespace exist so the using binds.
    /// (010's LinkerPleaseInclude names Expander, but 010 is not built.)
    /// </summary>
    internal static class NamespaceAnchor
    {
    }
}
