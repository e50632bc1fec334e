using System;
using System.Reactive;
using ReactiveUI;

namespace Evvoto.Mobile.Core.ViewModel
{
    /// <summary>
    /// Public Product Detail View Model
    /// </summary>
    public class PublicProductDetailViewModel : BaseViewModel, Interfaces.IViewModel
    {
        /// <summary>
        /// Product
        /// </summary>
        public MenuProductViewModel Product { get; set; }

        /// <summary>
        /// SignUp command
        /// </summary>
        public ReactiveCommand<Unit, Unit> SignUp { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Evvoto.Mobile.Core.ViewModel.PublicProductDetailViewModel" /> class.
        /// </summary>
        public PublicProductDetailViewModel()
        {
            // Navigates through the same onboarding exit used by StartOnBoardingViewModel, so
            // sign-up from a product page follows the same next step.
            SignUp = ReactiveCommand.CreateFromTask(async () =>
            {
                await Navigator.FromOnBoardingToNext();
            });
        }
    }
}
