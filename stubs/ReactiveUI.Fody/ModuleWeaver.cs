// Stand-in for the ReactiveUI.Fody weaver (not served here): only the weaving RENBEMEX relies on.
using System;
using System.Collections.Generic;
using System.Linq;
using Fody;
using Mono.Cecil;
using Mono.Cecil.Cil;

namespace ReactiveUI.Fody
{
    /// <summary>
    /// Fody weaver named "ReactiveUI" (FodyWeavers.xml: &lt;Weavers&gt;&lt;ReactiveUI /&gt;&lt;/Weavers&gt;).
    /// In classes that implement ReactiveUI.IReactiveObject:
    /// [Reactive] auto-property setters call IReactiveObjectExtensions.RaiseAndSetIfChanged on the backing field;
    /// [ObservableAsProperty] properties get a field "&lt;Name&gt;k__OAPH" of type ObservableAsPropertyHelper&lt;T&gt;
    /// (set by ToPropertyEx in ReactiveUI.Fody.Helpers) and a getter that returns its Value.
    /// </summary>
    public class ModuleWeaver : BaseModuleWeaver
    {
        private const string ReactiveAttributeName = "ReactiveUI.Fody.Helpers.ReactiveAttribute";
        private const string ObservableAsPropertyAttributeName = "ReactiveUI.Fody.Helpers.ObservableAsPropertyAttribute";
        private const string ReactiveObjectInterfaceName = "ReactiveUI.IReactiveObject";
        private const string CompilerGeneratedAttributeName = "System.Runtime.CompilerServices.CompilerGeneratedAttribute";

        private MethodReference _raiseAndSetIfChanged;
        private TypeReference _helperType;
        private MethodReference _helperGetValue;

        public override bool ShouldCleanReference => false;

        public override IEnumerable<string> GetAssembliesForScanning()
        {
            yield return "ReactiveUI";
            yield return "netstandard";
            yield return "mscorlib";
            yield return "System.Runtime";
        }

        public override void Execute()
        {
            var reactiveProperties = 0;
            var observableProperties = 0;

            foreach (var type in ModuleDefinition.GetTypes().Where(t => t.IsClass && !t.IsInterface).ToList())
            {
                var reactive = type.Properties.Where(p => HasAttribute(p, ReactiveAttributeName)).ToList();
                var observable = type.Properties.Where(IsObservableAsProperty).ToList();
                if (reactive.Count == 0 && observable.Count == 0)
                {
                    continue;
                }

                if (!ImplementsReactiveObject(type))
                {
                    WriteInfo($"ReactiveUI.Fody: {type.FullName} does not implement {ReactiveObjectInterfaceName}; its [Reactive]/[ObservableAsProperty] properties are left as they are.");
                    continue;
                }

                if (!ImportReactiveUi())
                {
                    WriteError("ReactiveUI.Fody: ReactiveUI (IReactiveObjectExtensions, ObservableAsPropertyHelper<T>) could not be found among the references.");
                    return;
                }

                foreach (var property in reactive)
                {
                    if (WeaveReactive(type, property))
                    {
                        reactiveProperties++;
                    }
                }

                foreach (var property in observable)
                {
                    if (WeaveObservableAsProperty(type, property))
                    {
                        observableProperties++;
                    }
                }
            }

            WriteInfo($"ReactiveUI.Fody: wove {reactiveProperties} [Reactive] and {observableProperties} [ObservableAsProperty] properties in {ModuleDefinition.Name}.");
        }

        private bool ImportReactiveUi()
        {
            if (_raiseAndSetIfChanged != null)
            {
                return true;
            }

            if (!TryFindTypeDefinition("ReactiveUI.IReactiveObjectExtensions", out var extensions)
                || !TryFindTypeDefinition("ReactiveUI.ObservableAsPropertyHelper`1", out var helper))
            {
                return false;
            }

            var raise = extensions.Methods.FirstOrDefault(m =>
                m.Name == "RaiseAndSetIfChanged"
                && m.IsStatic
                && m.GenericParameters.Count == 2
                && m.Parameters.Count == 4
                && m.Parameters[1].ParameterType.IsByReference
                && m.Parameters[3].ParameterType.FullName == "System.String");
            var getValue = helper.Properties.FirstOrDefault(p => p.Name == "Value")?.GetMethod;
            if (raise == null || getValue == null)
            {
                return false;
            }

            _raiseAndSetIfChanged = ModuleDefinition.ImportReference(raise);
            _helperType = ModuleDefinition.ImportReference(helper);
            _helperGetValue = ModuleDefinition.ImportReference(getValue);
            return true;
        }

        // [Reactive]: set => this.RaiseAndSetIfChanged(ref <backing field>, value, "Name");
        private bool WeaveReactive(TypeDefinition type, PropertyDefinition property)
        {
            var setter = property.SetMethod;
            var backingField = FindBackingField(type, property);
            if (setter == null || setter.IsStatic || backingField == null || !IsCompilerGenerated(setter))
            {
                // Get-only or hand-written properties stay as written.
                WriteInfo($"ReactiveUI.Fody: [Reactive] {type.FullName}.{property.Name} is not an instance auto-property with a setter; left as it is.");
                return false;
            }

            var self = SelfReference(type);
            var raise = new GenericInstanceMethod(_raiseAndSetIfChanged);
            raise.GenericArguments.Add(self);
            raise.GenericArguments.Add(property.PropertyType);

            var body = ResetBody(setter);
            var il = body.GetILProcessor();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldflda, FieldOf(self, backingField));
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Ldstr, property.Name);
            il.Emit(OpCodes.Call, raise);
            il.Emit(OpCodes.Pop);
            il.Emit(OpCodes.Ret);
            return true;
        }

        // [ObservableAsProperty]: get => <Name>k__OAPH?.Value ?? default (hand-written getters run as before while the helper is null).
        private bool WeaveObservableAsProperty(TypeDefinition type, PropertyDefinition property)
        {
            var getter = property.GetMethod;
            if (getter == null || getter.IsStatic || !getter.HasBody)
            {
                WriteInfo($"ReactiveUI.Fody: [ObservableAsProperty] {type.FullName}.{property.Name} has no instance getter with a body; left as it is.");
                return false;
            }

            var fieldName = "<" + property.Name + ">k__OAPH";
            if (type.Fields.Any(f => f.Name == fieldName))
            {
                return false;
            }

            var helperType = new GenericInstanceType(_helperType);
            helperType.GenericArguments.Add(property.PropertyType);
            var field = new FieldDefinition(fieldName, FieldAttributes.Private, helperType);
            type.Fields.Add(field);

            var self = SelfReference(type);
            var fieldRef = FieldOf(self, field);
            var getValue = new MethodReference(_helperGetValue.Name, _helperGetValue.ReturnType, helperType)
            {
                HasThis = _helperGetValue.HasThis,
                ExplicitThis = _helperGetValue.ExplicitThis,
                CallingConvention = _helperGetValue.CallingConvention,
            };

            var autoGetter = IsCompilerGenerated(getter) && FindBackingField(type, property) != null;
            if (autoGetter)
            {
                var body = ResetBody(getter);
                var result = new VariableDefinition(property.PropertyType);
                body.Variables.Add(result);
                body.InitLocals = true;
                var il = body.GetILProcessor();
                var hasHelper = il.Create(OpCodes.Callvirt, getValue);
                il.Emit(OpCodes.Ldarg_0);
                il.Emit(OpCodes.Ldfld, fieldRef);
                il.Emit(OpCodes.Dup);
                il.Emit(OpCodes.Brtrue, hasHelper);
                il.Emit(OpCodes.Pop);
                il.Emit(OpCodes.Ldloca, result);
                il.Emit(OpCodes.Initobj, property.PropertyType);
                il.Emit(OpCodes.Ldloc, result);
                il.Emit(OpCodes.Ret);
                il.Append(hasHelper);
                il.Emit(OpCodes.Ret);
            }
            else
            {
                var body = getter.Body;
                var il = body.GetILProcessor();
                var original = body.Instructions[0];
                il.InsertBefore(original, il.Create(OpCodes.Ldarg_0));
                il.InsertBefore(original, il.Create(OpCodes.Ldfld, fieldRef));
                il.InsertBefore(original, il.Create(OpCodes.Brfalse, original));
                il.InsertBefore(original, il.Create(OpCodes.Ldarg_0));
                il.InsertBefore(original, il.Create(OpCodes.Ldfld, fieldRef));
                il.InsertBefore(original, il.Create(OpCodes.Callvirt, getValue));
                il.InsertBefore(original, il.Create(OpCodes.Ret));
            }

            return true;
        }

        private static bool IsObservableAsProperty(PropertyDefinition property)
        {
            return HasAttribute(property, ObservableAsPropertyAttributeName)
                || (property.GetMethod != null && HasAttribute(property.GetMethod, ObservableAsPropertyAttributeName));
        }

        private static bool HasAttribute(ICustomAttributeProvider provider, string fullName)
        {
            return provider.HasCustomAttributes && provider.CustomAttributes.Any(a => a.AttributeType.FullName == fullName);
        }

        private static bool IsCompilerGenerated(MethodDefinition method)
        {
            return HasAttribute(method, CompilerGeneratedAttributeName);
        }

        private static FieldDefinition FindBackingField(TypeDefinition type, PropertyDefinition property)
        {
            var field = type.Fields.FirstOrDefault(f => f.Name == "<" + property.Name + ">k__BackingField");
            return field != null && !field.IsStatic ? field : null;
        }

        private bool ImplementsReactiveObject(TypeDefinition type)
        {
            var current = type;
            while (current != null)
            {
                if (current.HasInterfaces && current.Interfaces.Any(i => i.InterfaceType.FullName == ReactiveObjectInterfaceName))
                {
                    return true;
                }

                if (current.BaseType == null)
                {
                    return false;
                }

                try
                {
                    current = current.BaseType.Resolve();
                }
                catch (Exception ex)
                {
                    WriteWarning($"ReactiveUI.Fody: could not resolve {current.BaseType.FullName} (base of {type.FullName}): {ex.Message}");
                    return false;
                }
            }

            return false;
        }

        // The declaring type as seen from its own members: Vm<T> rather than the open Vm`1.
        private static TypeReference SelfReference(TypeDefinition type)
        {
            if (!type.HasGenericParameters)
            {
                return type;
            }

            var self = new GenericInstanceType(type);
            foreach (var parameter in type.GenericParameters)
            {
                self.GenericArguments.Add(parameter);
            }

            return self;
        }

        private static FieldReference FieldOf(TypeReference self, FieldDefinition field)
        {
            return self is GenericInstanceType ? new FieldReference(field.Name, field.FieldType, self) : (FieldReference)field;
        }

        private static MethodBody ResetBody(MethodDefinition method)
        {
            var body = method.Body;
            body.Instructions.Clear();
            body.Variables.Clear();
            body.ExceptionHandlers.Clear();
            method.DebugInformation.SequencePoints.Clear();
            method.DebugInformation.Scope = null;
            return body;
        }
    }
}
