using System;
using System.Collections.Generic;
using System.Reactive;
using System.Threading.Tasks;
using DynamicData;
using Evvoto.Mobile.Core.Models.Api;

namespace Evvoto.Mobile.Core.Interfaces
{
    public interface IUserService
    {
        event EventHandler UserLogOut;

        void LogOut();

        IUserFeatures Features { get; }

        int UserId { get; }

        int LocationId { get; }

        int SiteId { get; }

        int CardId { get; }

        bool OnBoardingDone { get; }

        string ConsumerReference { get; }

        ApiCurrentUser GetCurrent();

        void SetUserId(int userId);

        void SetLocationId(int locationId);

        void SetSiteId(int siteId);

        void SetFirstLogin(bool firstLoginIn);

        void SetOnBoardingDone(bool onBoardingDone);

        void SetCardId(int cardId);

        void SetConsumerReference(string consumerReference);
    }

    public interface IUserAddressService
    {
        ApiUserAddress AddressToUpdate { get; set; }

        Task AddAddress(ApiUserAddress address);

        Task DeleteAddress(int addressId);

        Task<List<ApiUserAddress>> GetUserAddresses();

        Task SetDefaultAddress(int addressId);

        Task UpdateAddress(int addressId, ApiUserAddress address);
    }

    public interface IUserBalanceService
    {
        string CardData { get; }

        double Balance { get; }

        double Points { get; }

        DateTime DateUpdated { get; }

        bool NeedUpdate { get; }

        IObservable<Unit> Init();

        void ForceUpdate(bool force);

        Task ConnectSocket();

        Task DisconnectSocket();
    }

    public interface IUserBiometric
    {
        event EventHandler<bool> Authenticated;

        bool CanUseBiometric { get; }

        bool IsUsingBiometric { get; }

        string SecureUserName { get; }

        string SecurePassword { get; }

        Task<IUserBiometric> Init();

        Task<bool> Configure(bool isUsingBiometrics, string userName, string password);

        void Login();
    }

    public interface IUserCityService
    {
        Task<List<ApiCity>> GetCities();
    }

    public interface IUserContactMethodService
    {
        Task<List<ApiContactMethod>> GetContactMethods();
    }

    public interface IUserCostCodeService
    {
        SourceCache<ApiCostCentreCode, int> CostCodes { get; }

        ApiCostCentreCode SelectedCostCode { get; }

        Task GetUserCostCodes();

        void SetSelectedCostCode(ApiCostCentreCode code);
    }

    public interface IUserEssentialsService
    {
    }

    public interface IUserLocationService
    {
        double Latitude { get; }

        double Longitude { get; }

        Task<bool> GetPermissions();
    }

    public interface IUserTopUpService
    {
        ApiOrderPayResult Result { get; }

        void SetResult(ApiOrderPayResult result);

        Task TopUp();
    }

    public interface IRegisterService
    {
        IObservable<Unit> Register(ApiRegisterUserRequest user);
    }

    public interface ITransactionHistoryService
    {
        Task<ApiTransactions> Load();
    }

    public interface IFeedbackService
    {
        Task<List<ApiFeedbackType>> GetTypes();

        Task Send(int type, string message);
    }
}
