// Stand-in for Xamarin.CommunityToolkit (not served here): only the members RENBEMEX calls.
namespace Xamarin.CommunityToolkit.UI.Views
{
    /// <summary>
    /// RENBEMEX only imports this namespace (DataTemplates/BasketProductTemplate.xaml.cs) and uses
    /// none of its types; this internal type makes the namespace exist so the using binds.
    /// (RENBEMEX.Droid's LinkerPleaseInclude names Expander, but RENBEMEX.Droid is not built.)
    /// </summary>
    internal static class NamespaceAnchor
    {
    }
}
