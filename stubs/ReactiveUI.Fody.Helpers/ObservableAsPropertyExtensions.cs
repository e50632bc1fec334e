// Stand-in for ReactiveUI.Fody.Helpers (not served here): only the members RENBEMEX calls.
using System;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reflection;

namespace ReactiveUI.Fody.Helpers
{
    /// <summary>
    /// ToPropertyEx: binds an observable to an [ObservableAsProperty] property.
    /// </summary>
    /// <remarks>
    /// Contract with the weaver (stubs/ReactiveUI.Fody): for each [ObservableAsProperty] property P of type T
    /// the weaver adds a private instance field named "&lt;P&gt;k__OAPH" of type ObservableAsPropertyHelper&lt;T&gt;
    /// on the declaring class, and P's getter returns that helper's Value (default(T) while the field is null).
    /// ToPropertyEx creates the helper with ReactiveUI's ToProperty and stores it in that field.
    /// </remarks>
    public static class ObservableAsPropertyExtensions
    {
        private const BindingFlags FieldFlags =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly ConcurrentDictionary<(Type Type, string Name), FieldInfo> HelperFields =
            new ConcurrentDictionary<(Type Type, string Name), FieldInfo>();

        // The name of the helper field the weaver adds for a property (must match ModuleWeaver).
        private static string HelperFieldName(string propertyName) => "<" + propertyName + ">k__OAPH";

        public static ObservableAsPropertyHelper<TRet> ToPropertyEx<TObj, TRet>(
            this IObservable<TRet> item,
            TObj source,
            Expression<Func<TObj, TRet>> property)
            where TObj : class, IReactiveObject
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (property == null)
            {
                throw new ArgumentNullException(nameof(property));
            }

            var propertyName = GetPropertyName(property);
            var field = FindHelperField(source.GetType(), propertyName, typeof(ObservableAsPropertyHelper<TRet>));

            // The source is subscribed only once the helper is stored, so a value that arrives while
            // subscribing raises PropertyChanged with a getter that already reads the helper.
            var gate = new AsyncSubject<Unit>();
            var helper = gate.SelectMany(_ => item).ToProperty(source, property, deferSubscription: false);
            field.SetValue(source, helper);
            gate.OnNext(Unit.Default);
            gate.OnCompleted();
            return helper;
        }

        private static string GetPropertyName(LambdaExpression property)
        {
            var body = property.Body;
            while (body is UnaryExpression unary && (unary.NodeType == ExpressionType.Convert || unary.NodeType == ExpressionType.ConvertChecked))
            {
                body = unary.Operand;
            }

            if (body is MemberExpression member
                && member.Member is PropertyInfo
                && member.Expression == property.Parameters[0])
            {
                return member.Member.Name;
            }

            throw new ArgumentException(
                "ToPropertyEx needs a lambda that selects one property of its parameter, like x => x.Property; got " + property,
                nameof(property));
        }

        private static FieldInfo FindHelperField(Type type, string propertyName, Type helperType)
        {
            return HelperFields.GetOrAdd((type, propertyName), key =>
            {
                var fieldName = HelperFieldName(key.Name);
                for (var t = key.Type; t != null; t = t.BaseType)
                {
                    var field = t.GetField(fieldName, FieldFlags);
                    if (field != null && field.FieldType == helperType)
                    {
                        return field;
                    }
                }

                throw new InvalidOperationException(
                    $"{key.Type.FullName}.{key.Name} has no {helperType.Name} field '{fieldName}': mark the property "
                    + "[ObservableAsProperty] and weave the assembly with the ReactiveUI.Fody stand-in "
                    + "(import stubs/ReactiveUI.Fody/ReactiveUI.Fody.targets).");
            });
        }
    }
}
