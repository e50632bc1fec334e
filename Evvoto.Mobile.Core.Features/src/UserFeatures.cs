/*
 * Groups the user features behind IUserFeatures, resolving each one from the Splat locator every
 * time its property is read.
 */
using Splat;
using Evvoto.Mobile.Core.Interfaces;

namespace Evvoto.Mobile.Core.Features
{
    public class UserFeatures : IUserFeatures
    {
        /// <summary>
        /// Nothing is stored here: each property read asks Locator.Current again. Which
        /// implementation comes back, such as which IFeatureUserLogin variant, and whether it is a
        /// new instance, both depend on how it was registered.
        /// </summary>
        public IFeatureUserChangePassword UserChangePassword => Locator.Current.GetService<IFeatureUserChangePassword>();
        public IFeatureUserForgotPassword UserForgotPassword => Locator.Current.GetService<IFeatureUserForgotPassword>();
        public IFeatureUserCleanTransactionHistory UserCleanTransactionHistory => Locator.Current.GetService<IFeatureUserCleanTransactionHistory>();
		public IFeatureUserGetTransactionHistory UserGetTransactionHistory => Locator.Current.GetService<IFeatureUserGetTransactionHistory>();
        public IFeatureUserRequestCode RequestCode => Locator.Current.GetService<IFeatureUserRequestCode>();
		public IFeatureUserLogin Login => Locator.Current.GetService<IFeatureUserLogin>();
		public IFeatureUserRequestActivationCode RequestActivationCode => Locator.Current.GetService<IFeatureUserRequestActivationCode>();
        public IFeaturesUserUpdate Update => Locator.Current.GetService<IFeaturesUserUpdate>();
        public IFeatureUserDeleteAccount DeleteAccount => Locator.Current.GetService<IFeatureUserDeleteAccount>();
    }
}
