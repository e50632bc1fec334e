using System;

#pragma warning disable
namespace Evvoto.Mobile.Core.ViewModel.RefitInternalGenerated
{
    using System.Diagnostics.CodeAnalysis;

    [ExcludeFromCodeCoverage]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Constructor | AttributeTargets.Delegate | AttributeTargets.Enum | AttributeTargets.Event | AttributeTargets.Field | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Struct)]
    sealed partial class PreserveAttribute : System.Attribute
    {
        /// <summary>
        /// Whether the member should be preserved for all types (including unknown ones).
        /// </summary>
        public bool AllMembers;

        /// <summary>
        /// Whether the member should be preserved conditionally.
        /// </summary>
        public bool Conditional;
    }
}
#pragma warning restore
