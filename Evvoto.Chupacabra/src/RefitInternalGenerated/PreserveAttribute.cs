/*
 * Sealed marker attribute with two public bool fields, AllMembers and Conditional, usable on
 * classes, structs, interfaces, enums, delegates, constructors, methods, properties, fields and
 * events. It holds no logic and is excluded from code coverage, and warnings are turned off across
 * the file.
 */
#pragma warning disable
namespace Evvoto.Chupacabra.RefitInternalGenerated
{
    using global::System;
    using global::System.Net.Http;
    using global::System.Collections.Generic;

    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.AttributeUsage(global::System.AttributeTargets.Class | global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Delegate | global::System.AttributeTargets.Enum | global::System.AttributeTargets.Event | global::System.AttributeTargets.Field | global::System.AttributeTargets.Interface | global::System.AttributeTargets.Method | global::System.AttributeTargets.Property | global::System.AttributeTargets.Struct)]
    sealed class PreserveAttribute : global::System.Attribute
    {
        // Fields
        public bool AllMembers;

        public bool Conditional;
    }
}
#pragma warning restore
