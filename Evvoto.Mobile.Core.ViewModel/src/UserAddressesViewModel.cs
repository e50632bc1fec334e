/*
 * Loads the user's saved addresses from the address service and exposes them as a bindable
 * collection of per-address view models, with commands to add, edit, delete or set a default
 * address. Load's results are mapped into AddressData, and its IsExecuting stream drives
 * LoadingAddresses. Delete and SetDefault ask for confirmation, call the service only when
 * confirmed, and then navigate back and reopen the change-address page. Their outputs also trigger
 * Load, which refreshes the list. Update hands the chosen address over through the service's
 * AddressToUpdate property before navigating.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interactions;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using Evvoto.Mobile.Core.ViewModel.Extensions;
using Evvoto.Mobile.Core.ViewModel.User;
using DynamicData;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class UserAddressesViewModel : BaseUserViewModel
    {
        private readonly IUserAddressService _userAddressService;
        private  SourceCache<ApiUserAddress, int> AddressCache;
        private readonly bool _isEditing;

        /// <summary>
        /// A supplied service takes precedence; when the argument is null, the one registered in
        /// Splat's locator is used instead.
        /// </summary>
        public UserAddressesViewModel(IUserAddressService userAddressService = null)
        {
            // Services
            _userAddressService = userAddressService ?? Locator.Current.GetService<IUserAddressService>();

            // Properties
            AddressData = new ObservableCollection<UserAddressViewModel>();


            // Commands
            Load = ReactiveCommand.CreateFromTask(async (_) => await _userAddressService.GetUserAddresses());

            // The Fody-generated backing for LoadingAddresses is true while the fetch is running
            // and false otherwise.
            Load.IsExecuting.ToPropertyEx(this, x => x.LoadingAddresses);

            // Null results are skipped, so the previously shown list stays in place.
            Load.Where(x => x != null)
                .Do(x =>
                {
                    AddressData.Clear();

                    var data = x.ToViewModelList();
                    // A new collection instance replaces the old one, so the Clear above only
                    // empties the outgoing instance. Because AddressData is [Reactive], the
                    // assignment raises a property change, and bindings switch to the new list.
                    AddressData = new ObservableCollection<UserAddressViewModel>(data);
                })
                .Subscribe().DisposeWith(Disposables);

            AddAddress = ReactiveCommand.CreateFromTask(AddAddressExecute);
            Update = ReactiveCommand.CreateFromTask<UserAddressViewModel, Unit>(UpdateAddressExecute);
            SetDefault = ReactiveCommand.CreateFromTask<UserAddressViewModel, Unit>(SetDefaultAddressExecute);

            // Every completed SetDefault run emits Unit, which invokes Load to refetch the list.
            // This also happens when the user declined the confirmation.
            SetDefault.InvokeCommand(Load);


            Delete = ReactiveCommand.CreateFromTask<UserAddressViewModel, Unit>(DeleteAddressExecute);
            Delete.InvokeCommand(Load);

            // Alerts
            this.CommandExceptionHandler(AddAddress);
            this.CommandExceptionHandler(Update);
            // Delete and SetDefault are passed together in one registration.
            this.CommandExceptionHandler(Delete, SetDefault);
            this.CommandExceptionHandler(Load);

        }

        private async Task AddAddressExecute()
        {
            await Navigator.FromAddressToAddAddress();
        }

        private async Task<Unit> DeleteAddressExecute(UserAddressViewModel address)
        {
            // The dialog result is a bool, and only true leads to the service call below.
            bool confirmation = await UserInteraction.SafeHandle(new InteractionConfiguration
            {
                InteractionType = InteractionType.Confirmation,
                Title = "Delete address",
                Message = "Do you want to delete this address from your account?",
                Cancel = Strings["Alert.NO"],
                Ok = Strings["Alert.YES"]
            });

            if (confirmation)
            {

                await _userAddressService.DeleteAddress(address.ToApiModel().addressId);
            }

            // This runs whether or not the deletion was confirmed, popping the current page and
            // then opening the change-address page.
            await Navigator.Back();

            await Navigator.FromUserDetailsToChangeAddress();

            return Unit.Default;
        }
        private async Task<Unit> UpdateAddressExecute(UserAddressViewModel address)
        {
            // The service field must be set before navigating, because it is the only channel
            // carrying the selected address to the update flow.
            _userAddressService.AddressToUpdate = address.ToApiModel();

            await Navigator.FromAddressToUpdateAddress();

            return Unit.Default;
        }


        private async Task<Unit> SetDefaultAddressExecute(UserAddressViewModel address)
        {
            bool confirmation = await UserInteraction.SafeHandle(new InteractionConfiguration
            {
                InteractionType = InteractionType.Confirmation,
                Title = "Make default address",
                Message = "Do you want to set this address as your default address?",
                Cancel = Strings["Alert.NO"],
                Ok = Strings["Alert.YES"]
            });


            if (confirmation)
            {
                await _userAddressService.SetDefaultAddress(address.ToApiModel().addressId);
            }
            // As in delete, the navigation happens even when the user answered no.
            await Navigator.Back();

            await Navigator.FromUserDetailsToChangeAddress();


            return Unit.Default;

        }


        // Observables
        public ReactiveCommand<Unit, List<ApiUserAddress>> Load { get; }
        public ReactiveCommand<Unit, Unit> AddAddress { get; }

        public ReactiveCommand<UserAddressViewModel, Unit> Delete { get; }
        public ReactiveCommand<UserAddressViewModel, Unit> SetDefault { get; }
        public ReactiveCommand<UserAddressViewModel, Unit> Update { get; }
        public ReactiveCommand<List<ApiUserAddress>, Unit> UpdateAddressList { get; }


        /// <summary>
        /// This is read-only to callers and is driven solely by Load.IsExecuting.
        /// </summary>
        [ObservableAsProperty] public bool LoadingAddresses { get; }
        [Reactive] public ObservableCollection<UserAddressViewModel> AddressData { get; set; }
    }
}
