using System.Reactive;
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System.Collections.ObjectModel;

namespace Evvoto.Mobile.Core.ViewModel
{
    /// <summary>
    /// Start OnBoarding View Model.
    /// </summary>
    public class StartOnBoardingViewModel : BaseViewModel, Interfaces.IViewModel
    {
        /// <summary>
        /// Gets or sets items.
        /// </summary>
        /// <value>
        /// On boarding items.
        /// </value>
        [Reactive]
        public ObservableCollection<OnBoardingItem> Items { get; set; }

        /// <summary>
        /// Gets or sets position.
        /// </summary>
        /// <value>
        /// Position of selected item.
        /// </value>
        [Reactive]
        public int Position { get; set; }

        /// <summary>
        /// Gets Next command.
        /// </summary>
        /// <value>
        /// Next command.
        /// </value>
        public ReactiveCommand<Unit, Unit> NextCommand { get; private set; }

        /// <summary>
        /// Gets Skip command.
        /// </summary>
        /// <value>
        /// Skip command.
        /// </value>
        public ReactiveCommand<Unit, Unit> SkipCommand { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="StartOnBoardingViewModel"/> class.
        /// </summary>
        public StartOnBoardingViewModel()
        {
            // A step is shown only when its localized text is present, so the carousel can have
            // zero to three items.
            var one = Strings["OnBoarding.One"];
            var two = Strings["OnBoarding.Two"];
            var three = Strings["OnBoarding.Three"];

            Items = new ObservableCollection<OnBoardingItem>();
            if (!string.IsNullOrEmpty(one))
            {
                Items.Add(new OnBoardingItem
                {
                    Text = Strings["OnBoarding.One"],
                    ImageSource = Image.OnBoardingStepOne,
                });
            }

            // The second step also skips whitespace-only text, while steps one and three skip only
            // null or empty text.
            if (!string.IsNullOrWhiteSpace(two))
            {
                Items.Add(new OnBoardingItem
                {
                    Text = Strings["OnBoarding.Two"],
                    ImageSource = Image.OnBoardingStepTwo,
                });
            }

            if (!string.IsNullOrEmpty(three))
            {
                Items.Add(new OnBoardingItem
                {
                    Text = Strings["OnBoarding.Three"],
                    ImageSource = Image.OnBoardingStepThree,
                });
            }

            NextCommand = ReactiveCommand.CreateFromTask(NextExecute);
            SkipCommand = ReactiveCommand.CreateFromTask(SkipExecute);

            this.CommandExceptionHandler(NextCommand, SkipCommand);
        }

        /// <summary>
        /// Advances the carousel until the last item. On the last item, or when Items is empty, it
        /// behaves like Skip.
        /// </summary>
        private Task NextExecute()
        {
            if (Position < Items.Count - 1)
            {
                Position = Position + 1;
                return Task.FromResult(0);
            }

            return SkipExecute();
        }

        private Task SkipExecute()
        {
            return Navigator.FromOnBoardingToNext();
        }
    }
}
