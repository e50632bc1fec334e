using System;
using System.Collections.Generic;

namespace Evvoto.Mobile.Core.Interfaces
{
    /// <summary>
    /// Settings of the app, given by the app project.
    /// </summary>
    public interface IAppConfig
    {
        string ApiUrl { get; }

        string ApiConnection { get; }

        int ChannelId { get; }

        int CardTypeId { get; }

        string OneSignal { get; }

        string AppCenterForAndroid { get; }

        string AppCenterForiOS { get; }

        string SocketConnectionUrl { get; }

        string iOSAppId { get; }

        string AndroidAppId { get; }

        bool EnableDirectPaymentForEvoucher { get; }

        bool EnableDynamicJudoCredentials { get; }

        bool EnableForceUpdate { get; }

        bool EnableGeoLocation { get; }

        bool DisplayUserFavourites { get; }

        bool PreferredTimeCollectionEnabled { get; }

        string TermAndConditions { get; }

        string PrivacyPolicy { get; }

        string Help { get; }
    }

    /// <summary>
    /// JudoPay merchant, payment page and top-up limits, given by the app project.
    /// </summary>
    public interface IPaymentConfiguration
    {
        bool IsLive { get; }

        string MerchantId { get; }

        string Gateway { get; }

        string EnvironmentUrl { get; }

        string JudoWebUrl { get; }

        string WebUrl { get; }

        int MinimumTopUpAmount { get; }

        int MaximumTopUpAmount { get; }

        int TopUpInterval { get; }

        int DefaultTopUpAmount { get; }
    }

    /// <summary>
    /// JudoPay merchant of the e-vouchers, given by the app project.
    /// </summary>
    public interface IPaymentEvoucherConfiguration
    {
        bool IsLive { get; }

        string MerchantId { get; }

        string Gateway { get; }
    }

    /// <summary>
    /// View model types whose pages refuse the back button.
    /// </summary>
    public interface IForbiddenCanBack
    {
        IEnumerable<Type> Types { get; }
    }
}
