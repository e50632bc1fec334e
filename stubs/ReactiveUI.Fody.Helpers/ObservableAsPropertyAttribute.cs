// Stand-in for ReactiveUI.Fody.Helpers (not served here): only the members RENBEMEX calls.
using System;

namespace ReactiveUI.Fody.Helpers
{
    /// <summary>
    /// Marks a property (or its getter: RENBEMEX writes both forms) whose value comes from an
    /// ObservableAsPropertyHelper set up by <see cref="ObservableAsPropertyExtensions.ToPropertyEx{TObj, TRet}"/>.
    /// The weaver adds the helper field and makes the getter read it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public sealed class ObservableAsPropertyAttribute : Attribute
    {
    }
}
