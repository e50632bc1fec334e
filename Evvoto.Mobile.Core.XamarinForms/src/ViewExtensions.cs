using System;
using Evvoto.Mobile.Core.Interfaces;
using ReactiveUI;
using Splat;
using Xamarin.Forms;

namespace Evvoto.Mobile.Core.XamarinForms
{
    public static class ViewExtensions
    {
        /// <summary>
        /// The page registered in Splat as IViewFor&lt;the view model's runtime type&gt;, showing
        /// this view model.
        /// </summary>
        public static Page GetView(this IViewModel viewModel)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException(nameof(viewModel));
            }

            var viewType = typeof(IViewFor<>).MakeGenericType(viewModel.GetType());
            if (!(Locator.Current.GetService(viewType) is IViewFor view))
            {
                throw new InvalidOperationException($"No view is registered for {viewModel.GetType().Name}.");
            }

            if (!(view is Page page))
            {
                throw new InvalidOperationException($"The view registered for {viewModel.GetType().Name} is not a page.");
            }

            view.ViewModel = viewModel;
            return page;
        }
    }
}
