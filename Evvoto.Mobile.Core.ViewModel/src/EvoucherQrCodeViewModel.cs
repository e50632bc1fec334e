/*
 * Shows the user's own e-voucher as a QR code whose content is a JSON string. Load copies
 * EvoucherService.MyEvoucher into Current. Each non-null Current then regenerates Code through the
 * subscription at the end of the constructor. Refresh is enabled only while Current is set and
 * builds the code again with a new timestamp. Close clears the service's selected voucher, sets
 * NeedUpdate and closes the screen.
 */
using Evvoto.Mobile.Core.Models;
using Evvoto.Mobile.Core.Models.Api;
using Newtonsoft.Json;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Xamarin.Essentials;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class EvoucherQrCodeViewModel : EvoucherBaseViewModel
    {
        private readonly bool _isHome;

        public EvoucherQrCodeViewModel() : base()
        {
            Load = ReactiveCommand.Create(
                () =>
                {
                    Current = EvoucherService.MyEvoucher;
                }
            );

            Close = ReactiveCommand.CreateFromTask(
                async () =>
                {
                    EvoucherService.SelectMyEvoucher(null);
                    EvoucherService.NeedUpdate = true;
                    await Navigator.CloseEvoucherQrCode();
                }
            );

            // Refresh can execute only while Current is non-null, because GenerateCode reads its
            // members.
            var canExecuteRefresh = this.WhenAny(x => x.Current, current => current.Value != null);

            Refresh = ReactiveCommand.Create
            (
                () =>
                {
                    // Code is blanked before the new value is set, so observers of Code see a
                    // change even if the new string equals the old one.
                    Code = "";
                    Code = GenerateCode(Current);
                },
                canExecuteRefresh
            );

            Refresh.IsExecuting.ToPropertyEx(this, x => x.Refreshing);

            // Null values of Current are filtered out, since GenerateCode would dereference them.
            Observable.Where(this.WhenAnyValue(x => x.Current), x => x != null)
                .Select(GenerateCode)
                .Do(x => Code = x)
                .Subscribe();
        }

        private string GenerateCode(ApiEvoucherUserDetails current)
        {
            var cardBalance = current.cardDetails.amount;
            var cardUnitPrice = current.evoucher.unitPrice;

            // CreatedAt takes the current UTC time, so every call yields a different string for
            // the same voucher.
            return JsonConvert.SerializeObject(new EvoucherData
            {
                ChannelId = -1,
                CreatedAt = DateTimeOffset.UtcNow,
                UnitPrice = current.evoucher.unitPrice,
                UserCardId = current.cardDetails.cardId,
                UserId = UserService.UserId,
                VoucherId = current.evoucher.voucherId,
                TicketsRemaining = (int)(cardBalance / cardUnitPrice),
                AppVersion = VersionTracking.CurrentVersion,
                AppVersionBuild = VersionTracking.CurrentBuild,
                LastConnection = EvoucherService.LastConnection
            });
        }

        [Reactive]
        public ApiEvoucherUserDetails Current { get; set; }

        [Reactive]
        public string Code { get; set; }

        [ObservableAsProperty]
        public bool Refreshing { get; }

        public ReactiveCommand<Unit, Unit> Load { get; }

        public ReactiveCommand<Unit, Unit> Close { get; }

        public ReactiveCommand<Unit, Unit> Refresh { get; }
    }
}
