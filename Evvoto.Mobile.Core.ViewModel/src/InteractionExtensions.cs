/*
 * Runs an interaction, but if no handler is registered it yields the output type's default instead
 * of raising UnhandledInteractionException.
 */
using System;
using System.Reactive.Linq;
using ReactiveUI;

namespace Evvoto.Mobile.Core.ViewModel
{
    public static class InteractionExtensions
    {
        public static IObservable<TOutput> SafeHandle<TInput, TOutput>(this Interaction<TInput, TOutput> interaction, TInput model)
        {
            return interaction.Handle(model)
                .Catch((UnhandledInteractionException<TInput, TOutput> ex) => Observable.Return(default(TOutput)));
        }
    }
}
