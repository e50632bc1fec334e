/*
 * A marker attribute with no logic of its own. The Xamarin linker recognises an attribute named
 * Preserve and keeps the code marked with it from being stripped.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Evvoto.Mobile.Core.Services.RefitInternalGenerated
{
    [ExcludeFromCodeCoverage]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Constructor | AttributeTargets.Delegate | AttributeTargets.Enum | AttributeTargets.Event | AttributeTargets.Field | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Struct)]
    sealed class PreserveAttribute : Attribute
    {
        /// <summary>
        /// When true, the linker keeps every member of the marked type.
        /// </summary>
        public bool AllMembers;
        /// <summary>
        /// When true, the marked member is kept only if its containing type is kept.
        /// </summary>
        public bool Conditional;
    }

}
