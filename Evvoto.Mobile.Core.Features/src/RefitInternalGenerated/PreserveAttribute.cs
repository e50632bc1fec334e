/*
 * Marker attribute that can go on classes, structs, enums, interfaces, delegates and most member
 * kinds. It is excluded from coverage and has no behaviour of its own.
 */
using System.Diagnostics.CodeAnalysis;
#pragma warning disable
namespace Evvoto.Mobile.Core.Features.RefitInternalGenerated {
    using global::System;

    [AttributeUsage(
        AttributeTargets.Constructor |
        AttributeTargets.Field |
        AttributeTargets.Event |
        AttributeTargets.Interface |
        AttributeTargets.Method |
        AttributeTargets.Property |
        AttributeTargets.Struct |
        AttributeTargets.Enum |
        AttributeTargets.Delegate |
        AttributeTargets.Class
    )]
    [ExcludeFromCodeCoverage]
    internal sealed class PreserveAttribute : global::System.Attribute
    {
        /// <summary>
        /// The public fields can be set in attribute syntax, for example Preserve with AllMembers =
        /// true.
        /// </summary>
        public bool AllMembers;
        public bool Conditional;
    }
}
#pragma warning restore
