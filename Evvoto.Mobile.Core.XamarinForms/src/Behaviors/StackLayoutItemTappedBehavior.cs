using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

namespace Evvoto.Mobile.Core.XamarinForms.Behaviors
{
    /// <summary>
    /// Makes the children of a StackLayout (its bindable-layout items) tappable: a tap executes
    /// Command with the tapped child's BindingContext (its item). The behavior takes the
    /// StackLayout's BindingContext, so that Command can be bound to the page's view model.
    /// CommandParameter is there for command binders; the item is what the command receives.
    /// </summary>
    public class StackLayoutItemTappedBehavior : Behavior<StackLayout>
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            nameof(Command), typeof(ICommand), typeof(StackLayoutItemTappedBehavior));

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(
            nameof(CommandParameter), typeof(object), typeof(StackLayoutItemTappedBehavior));

        private readonly Dictionary<View, TapGestureRecognizer> _taps = new Dictionary<View, TapGestureRecognizer>();

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        protected override void OnAttachedTo(StackLayout layout)
        {
            base.OnAttachedTo(layout);
            BindingContext = layout.BindingContext;
            layout.BindingContextChanged += OnLayoutBindingContextChanged;
            layout.ChildAdded += OnChildAdded;
            layout.ChildRemoved += OnChildRemoved;
            foreach (var child in layout.Children)
            {
                Attach(child);
            }
        }

        protected override void OnDetachingFrom(StackLayout layout)
        {
            layout.BindingContextChanged -= OnLayoutBindingContextChanged;
            layout.ChildAdded -= OnChildAdded;
            layout.ChildRemoved -= OnChildRemoved;
            foreach (var child in new List<View>(_taps.Keys))
            {
                Detach(child);
            }

            BindingContext = null;
            base.OnDetachingFrom(layout);
        }

        private void OnLayoutBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = ((StackLayout)sender).BindingContext;
        }

        private void OnChildAdded(object sender, ElementEventArgs e)
        {
            if (e.Element is View child)
            {
                Attach(child);
            }
        }

        private void OnChildRemoved(object sender, ElementEventArgs e)
        {
            if (e.Element is View child)
            {
                Detach(child);
            }
        }

        private void Attach(View child)
        {
            if (_taps.ContainsKey(child))
            {
                return;
            }

            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                var item = child.BindingContext;
                if (Command != null && Command.CanExecute(item))
                {
                    Command.Execute(item);
                }
            };
            child.GestureRecognizers.Add(tap);
            _taps[child] = tap;
        }

        private void Detach(View child)
        {
            if (_taps.TryGetValue(child, out var tap))
            {
                child.GestureRecognizers.Remove(tap);
                _taps.Remove(child);
            }
        }
    }
}
