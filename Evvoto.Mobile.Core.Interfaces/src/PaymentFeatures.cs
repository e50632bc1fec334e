using System.Collections.Generic;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Models.Api;

namespace Evvoto.Mobile.Core.Interfaces
{
    public interface IFeatureGetPaymentConfiguration
    {
        Task<ApiPaymentConfiguration> Execute();
    }

    public interface IFeaturePaymentGetCards
    {
        Task<List<ApiUserCreditCard>> Execute();
    }

    public interface IFeaturePaymentAddCard
    {
        Task Execute(ApiUserCreditCard card);
    }

    public interface IFeaturePaymentRemoveCard
    {
        Task Execute(ApiUserCreditCard card);
    }

    public interface IFeaturePaymentSetDefaultCard
    {
        Task Execute(ApiUserCreditCard card);
    }

    public interface IFeatureTopUp
    {
        Task Execute(ApiOrderPayResult payment);
    }

    public interface IFeaturePaymentEvoucherGetCards
    {
        Task<List<ApiUserCreditCard>> Execute();
    }

    public interface IFeaturePaymentEvoucherAddCard
    {
        Task Execute(ApiUserCreditCard card);
    }

    public interface IFeaturePaymentEvoucherRemoveCard
    {
        Task Execute(ApiUserCreditCard card);
    }

    public interface IFeaturePaymentEvoucherSetDefaultCard
    {
        Task Execute(ApiUserCreditCard card);
    }

    public interface IFeatureEvoucherGetAvailable
    {
        Task<List<ApiEvoucher>> Execute();
    }

    public interface IFeatureEvoucherNew
    {
        Task<ApiEvoucherNew> Execute(ApiEvoucher evoucher);
    }

    public interface IFeatureEvoucherCompleteTransaction
    {
        Task<bool> Execute(ApiOrderPayResult payResult, ApiEvoucherNew evoucher);
    }

    public interface IFeatureEvoucherMyEvouchers
    {
        List<ApiEvoucherUserDetails> Execute();
    }

    public interface IFeatureEvoucherMyEvouchersLoad
    {
        List<ApiEvoucherUserDetails> Execute();
    }

    public interface IFeatureEvoucherMyEvouchersUpdate
    {
        Task<List<ApiEvoucherUserDetails>> Execute();
    }

    public interface IFeatureEvoucherAdminGetAll
    {
        Task Execute();
    }

    public interface IFeatureEvoucherAdminGetFiltered
    {
        Task Execute();
    }
}
