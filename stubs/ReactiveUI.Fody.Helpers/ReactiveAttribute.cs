// Stand-in for ReactiveUI.Fody.Helpers (not served here): only the members RENBEMEX calls.
using System;

namespace ReactiveUI.Fody.Helpers
{
    /// <summary>
    /// Marks an auto-property of a ReactiveObject whose setter the ReactiveUI.Fody weaver
    /// (stubs/ReactiveUI.Fody) rewrites to call RaiseAndSetIfChanged.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class ReactiveAttribute : Attribute
    {
    }
}
