/*
 * Loading page that, while activated, runs the view model's Load command whenever one is available
 * and shows a localized loading label.
 */
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Evvoto.Mobile.Core.ViewModel;
using Evvoto.Mobile.Core.XamarinForms.Views;
using ReactiveUI;
using Xamarin.Forms.Xaml;

namespace RENBEMEX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StartLoading : BaseView<StartLoadingViewModel>
    {
        public StartLoading()
        {
            InitializeComponent();

            this.WhenActivated(disposables =>
            {
                // Null values are skipped so only a real command runs; each non-null Load is
                // mapped to Unit and executed.
                this.WhenAnyValue(v => v.ViewModel.Load)
                    .Where(x => x != null)
                    .Select(x => Unit.Default)
                    .InvokeCommand(this, v => v.ViewModel.Load);

                // Disposed on deactivation, so the label stops tracking the Strings entry.
                this.OneWayBind(ViewModel, vm => vm.Strings["LoadingView.Loading"], v => v.LabelLoading.Text)
                    .DisposeWith(disposables);
            });
        }
    }
}
