using System.Collections.Generic;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Models.Api;

namespace Evvoto.Mobile.Core.Interfaces
{
    public interface IUserFeatures
    {
        IFeatureUserChangePassword UserChangePassword { get; }

        IFeatureUserForgotPassword UserForgotPassword { get; }

        IFeatureUserRequestCode RequestCode { get; }

        IFeatureUserLogin Login { get; }

        IFeatureUserRequestActivationCode RequestActivationCode { get; }

        IFeaturesUserUpdate Update { get; }

        IFeatureUserDeleteAccount DeleteAccount { get; }
    }

    public interface IFeatureUserLogin
    {
        Task Execute(string userName, string password);
    }

    public interface IFeatureUserChangePassword
    {
        Task<bool> Execute(string oldPassword, string newPassword);
    }

    public interface IFeatureUserForgotPassword
    {
        Task<bool> Execute(string email);
    }

    public interface IFeatureUserRequestActivationCode
    {
        Task<bool> Execute(string email);
    }

    public interface IFeatureUserRequestCode
    {
        Task<ApiCardRequestCode> Execute();
    }

    public interface IFeaturesUserUpdate
    {
        Task Execute(ApiCurrentUser updated);
    }

    public interface IFeatureUserDeleteAccount
    {
        Task Execute();
    }

    public interface IFeatureUserGetContactMethods
    {
        Task<List<ApiContactMethod>> Execute();
    }

    public interface IFeatureUserGetCostCodes
    {
        Task<List<ApiCostCentreCode>> Execute();
    }

    public interface IFeatureUserGetGenders
    {
        List<ApiGender> Get();
    }

    public interface IFeatureUserValidateSignUp
    {
        bool Execute(string firstName, string surname, EntryValidation emailValidated, EntryValidation passwordValidated, EntryValidation confirmPasswordValidated, string city, EntryValidation postcode, string dateOfBirth, string phone, bool termsAccepted, string gender);
    }

    public interface IFeatureUserAddAddress
    {
        Task Execute(ApiUserAddress address);
    }

    public interface IFeatureUserDeleteAddress
    {
        Task Execute(int addressId);
    }

    public interface IFeatureUserGetAddresses
    {
        Task<List<ApiUserAddress>> Execute();
    }

    public interface IFeatureUserSetDefaultAddress
    {
        Task Execute(int addressId);
    }

    public interface IFeatureUserUpdateAddress
    {
        Task Execute(int addressId, ApiUserAddress address);
    }

    public interface IFeatureUserValidateAddress
    {
        bool Execute(string name, string addressLine1, string city, string postcode, string country, string mobilePhone);
    }

    public interface IFeatureUserGetTransactionHistory
    {
        Task<ApiTransactions> Execute(int cardId, string start, string end);
    }

    public interface IFeatureUserCleanTransactionHistory
    {
    }

    public interface IFeatureValidationRegexPattern
    {
        Task<string> Execute();
    }
}
