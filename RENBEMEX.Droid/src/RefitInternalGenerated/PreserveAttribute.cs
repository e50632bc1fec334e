/*
 * Declares a sealed attribute that can mark types, constructors, methods, properties, fields,
 * events, interfaces and delegates. Its two public flags can be set as named arguments where it is
 * applied, and the attribute is excluded from code coverage.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace RENBEMEX.Droid.RefitInternalGenerated
{
    [ExcludeFromCodeCoverage]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate)]
    sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
        public bool Conditional;
    }
}
