/*
 * Shows one saved payment card: its brand, masked number and default state come from one-way
 * bindings to the view model, set up when the view activates. The hosting page supplies two
 * bindable commands. Toggling the switch on runs SetDefaultCommand, and a tap runs RemoveCommand.
 * Each command receives this card's view model as its parameter.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Evvoto.Mobile.Core.ViewModel;
using Evvoto.Mobile.Core.ViewModel.Payments;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ToggledEventArgs = Xamarin.Forms.ToggledEventArgs;

namespace RENBEMEX.DataTemplates
{ 
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class UserCardTemplate : ReactiveContentView<UserCardViewModel>
	{
		public static readonly BindableProperty SetDefaultCommandProperty =
			BindableProperty.Create(nameof(SetDefaultCommand), typeof(ICommand), typeof(UserCardTemplate));
		
		public static readonly BindableProperty RemoveCommandProperty =
			BindableProperty.Create(nameof(RemoveCommand), typeof(ICommand), typeof(UserCardTemplate));
		
		public UserCardTemplate()
		{
			InitializeComponent();

			// Each binding is passed to d so it is disposed when the view deactivates.
			WhenActivated(d =>
			{
				d(this.OneWayBind(ViewModel, vm => vm.CardType, v => v.CardType.Text, GetMatchingName));
				d(this.OneWayBind(ViewModel, vm => vm.LastDigits, v => v.CardNumber.Text, n => $"**** **** **** {n}"));
				d(this.OneWayBind(ViewModel, vm => vm.IsDefault, v => v.DefaultText.Text, isDefault => isDefault ? "Default card" : "Set as default card"));
				d(this.OneWayBind(ViewModel, vm => vm.IsDefault, v => v.DefaultBackground.BackgroundColor, isDefault => isDefault ? Color.FromHex("#DCEDC5") : Color.FromHex("#EAEAEA")));
				d(this.OneWayBind(ViewModel, vm => vm.IsDefault, v => v.DefaultSwitch.IsToggled));
				d(this.OneWayBind(ViewModel, vm => vm.IsDefault, v => v.SwitchFilter.IsVisible));
			});
		}

		public ICommand SetDefaultCommand
		{
			get { return (ICommand)GetValue(SetDefaultCommandProperty); }
			set { SetValue(SetDefaultCommandProperty, value); }
		}
		
		public ICommand RemoveCommand
		{
			get { return (ICommand)GetValue(RemoveCommandProperty); }
			set { SetValue(RemoveCommandProperty, value); }
		}

		private void DefaultSwitch_OnToggled(object sender, ToggledEventArgs e)
		{
			// Only a toggle to on runs the command; switching off does nothing here.
			if (e.Value)
			{
				SetDefaultCommand?.Execute(ViewModel);
			}
		}

		public string[] Types = new[] { "Other", "Visa", "Visa Electron", "Switch", "Solo", "Laser", "China Union Pay", "Discover",
			"Carnet", "Carte Bancaire", "Diners Club", "ELO", "Farmers cards", "Soriana", "True Rewards", "Mastercard" };
		
		public string GetMatchingName(string type)
		{
			if (string.IsNullOrWhiteSpace(type)) return "Other";
			
			// Keeps only the text before the first underscore, e.g. "visa_electron" becomes
			// "visa".
			type = type.Contains("_") ? type.Split('_')[0] : type;
			
			// Case-insensitive substring match that returns the first hit in array order, so
			// "visa" yields "Visa" rather than "Visa Electron", and "master" yields "Mastercard".
			var match = Types.FirstOrDefault(t => t.ToLower().Contains(type.ToLower()));

			if (!string.IsNullOrWhiteSpace(match))
			{
				return match;
			}
			
			return "Other";
		}

		private void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
		{
			RemoveCommand?.Execute(ViewModel);
		}
	}
}
