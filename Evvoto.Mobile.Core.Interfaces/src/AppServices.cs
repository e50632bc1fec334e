using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Models;

namespace Evvoto.Mobile.Core.Interfaces
{
    public interface IAppService
    {
        Assembly CurrentApp { get; }

        void SetCurrentApp(Assembly currentApp);

        void SetDataDirectory(string path);
    }

    public interface IAppCenterService
    {
        IAppCenterService Init(string deviceName, string deviceOsVersion, string appVersion, string android, string iOS);

        void GenerateReport(AppCenterLogModel logModel);

        void GenerateReport(Exception exception, Dictionary<string, string> properties = null);
    }

    public interface IAppReviewService
    {
        void Increment();
    }

    public interface IConnectivityService
    {
        IObservable<bool> HasInternet { get; }

        IObservable<bool> InternetRecovered { get; }
    }

    public interface ICacheService
    {
        T Get<T>(string key, T defaultValue = default);

        void Set(string key, string value, DateTimeOffset? expiresAt = null, string tag = null, DateTimeOffset? lastUpdate = null);

        bool Delete(string key);

        bool DeleteByTag(string tag);

        bool Vacuum();

        Task<T> GetOrFetchLatest<T>(string key, Func<Task<string>> fetchFunc, DateTimeOffset? expiresAt = null, string tag = "", DateTimeOffset? lastUpdate = null);

        IObservable<T> GetAndFetchLatest<T>(string key, Func<Task<string>> fetchFunc, DateTimeOffset? expiresAt = null, bool nullFetchInvalidatesCache = true);
    }

    /// <summary>
    /// Key/value settings kept on the device, one overload per stored type.
    /// </summary>
    public interface IPreferencesService
    {
        string Get(string key, string defaultValue);

        bool Get(string key, bool defaultValue);

        int Get(string key, int defaultValue);

        void Set(string key, string value);

        void Set(string key, bool value);

        void Set(string key, int value);
    }

    public interface IConfigurationService
    {
        bool IsAllowedEmail(string email);

        Task<IConfigurationService> Init();
    }

    public interface ICurrencyService
    {
        Currency Current { get; }

        char Symbol { get; }

        string Format(decimal price);

        string Format(double price);

        string Format(float price);

        string Format(int price);
    }

    public interface IPushNotificationService
    {
        void SetUserTag(int userId);
    }

    public interface ISettingsService
    {
        bool OrderTermsAgreed { get; }

        void SetOrderTermsAgreed(bool done);
    }

    public interface ITokenService
    {
        string Current { get; }

        Task<bool> Init();
    }

    public interface IUpdateService
    {
        Task<bool> ForcedUpdateRequired();
    }

    public interface IValidationService
    {
        int PasswordMinLength { get; }

        int PasswordMaxLength { get; }

        bool IsValidEmail(string email);

        bool IsValidPassword(string password);

        bool IsValidUKPostcode(string postcode);

        Task<IValidationService> Init();
    }

    /// <summary>
    /// Fingerprint or face check of the device, given by the platform project; the outcome of
    /// AuthenticateAsync arrives through Authenticated.
    /// </summary>
    public interface IFingerprint
    {
        event EventHandler<bool> Authenticated;

        Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication);

        Task AuthenticateAsync();

        void CancelAuthentication();
    }

    /// <summary>
    /// Wallet payment of the platform (Apple Pay, Google Pay), given by the platform project.
    /// </summary>
    public interface IPlatformPaymentService
    {
        string Error { get; }

        Task Pay(decimal amount);
    }
}
