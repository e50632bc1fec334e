// Stand-in for ReactiveUI.XamForms (not served here): only the members RENBEMEX calls.
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using Xamarin.Forms;

namespace ReactiveUI.XamForms
{
    /// <summary>
    /// RxApp.MainThreadScheduler for Xamarin.Forms: every item is handed to
    /// Device.BeginInvokeOnMainThread, so the platform (or the device stand-in's IPlatformServices)
    /// decides where and when it runs. Delayed items wait on the task pool first.
    /// </summary>
    internal sealed class XamarinDispatcherScheduler : LocalScheduler
    {
        public override IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            var result = new SingleAssignmentDisposable();
            var cancel = new BooleanDisposable();

            void Run()
            {
                if (!cancel.IsDisposed)
                {
                    result.Disposable = action(this, state);
                }
            }

            var delay = Scheduler.Normalize(dueTime);
            if (delay == TimeSpan.Zero)
            {
                Device.BeginInvokeOnMainThread(Run);
            }
            else
            {
                TaskPoolScheduler.Default.Schedule(delay, () => Device.BeginInvokeOnMainThread(Run));
            }

            return new CompositeDisposable(cancel, result);
        }
    }
}
