using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Models;
using Evvoto.Mobile.Core.Models.Api;

namespace Evvoto.Mobile.Core.Interfaces
{
    public interface IPaymentService
    {
        Task<List<ApiUserCreditCard>> GetCards();

        Task Add(ApiUserCreditCard card);

        Task SetDefault(ApiUserCreditCard card);

        Task Remove(ApiUserCreditCard card);

        Task<ApiUserCreditCard> GetDefault();

        Task<JudoConfiguration> GetParentConfiguration();

        Task<JudoConfiguration> GetConfiguration(int locationId);

        Task<bool> IsLocationBased();
    }

    public interface IPaymentEvoucherService
    {
        Task<List<ApiUserCreditCard>> GetCards();

        Task Add(ApiUserCreditCard card);

        Task SetDefault(ApiUserCreditCard card);

        Task Remove(ApiUserCreditCard card);

        Task<ApiUserCreditCard> GetDefault();
    }

    public interface IJudoService
    {
        Task<string> CreatePreAuthUrl(bool isEvoucher = false);

        Task<string> CreatePaymentUrl();

        Task<string> CreateTopUpUrl(decimal amount);

        Task<string> CreateEvoucherPaymentUrl();
    }

    public interface IEvoucherService
    {
        ApiEvoucher Selected { get; }

        ApiEvoucherNew EvoucherNew { get; }

        List<ApiEvoucherUserDetails> MyEvouchers { get; }

        ApiEvoucherUserDetails MyEvoucher { get; }

        DateTimeOffset LastConnection { get; }

        bool NeedUpdate { get; set; }

        Task Load();

        Task UpdateMyEvouchers();

        List<ApiEvoucher> GetAll();

        void SelectById(int id);

        Task New();

        void SetPayResult(ApiOrderPayResult result);

        Task<bool> Complete();

        void ClearPurchase();

        void SelectMyEvoucher(ApiEvoucherUserDetails selected);

        void ClearFailedOrder();
    }

    public interface IEvoucherAdminService
    {
        EvoucherValidation LastValidation { get; }

        Task GetFiltered();

        EvoucherValidation IsValid(string data);

        bool HasPending();

        Task<bool> RetryValidateOnCloud();

        int GetPendingCount();
    }
}
