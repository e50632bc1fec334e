/*
 * Manages payment cards and loads payment configuration for the parent account and for each
 * location. Card calls go to locator-resolved features, and GetDefault records the default card's
 * consumer reference on the user service. GetParentConfiguration and GetConfiguration fetch an
 * encrypted configuration string and throw ChupacabraNoConfigured when it is missing. Otherwise
 * they decrypt it with AES, using the current token from the token service, and split the plain
 * text into a JudoConfiguration.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Interfaces.Features;
using Evvoto.Mobile.Core.Models;
using Evvoto.Mobile.Core.Models.Api;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace Evvoto.Mobile.Core.Services
{
    public class PaymentService : ReactiveObject, IPaymentService
    {
        /// <summary>
        /// The constructor takes injected services when they are supplied and falls back to the
        /// locator otherwise. That makes the constructor parameters optional for callers.
        /// </summary>
        private readonly IUserService _userService;
        private readonly ITokenService _tokenService;
        
        private IFeaturePaymentGetCards _getCards => Locator.Current.GetService<IFeaturePaymentGetCards>();
        private IFeaturePaymentAddCard _add => Locator.Current.GetService<IFeaturePaymentAddCard>();
        private IFeaturePaymentSetDefaultCard _setDefault => Locator.Current.GetService<IFeaturePaymentSetDefaultCard>();
        private IFeaturePaymentRemoveCard _remove => Locator.Current.GetService<IFeaturePaymentRemoveCard>();
        private IFeatureGetPaymentConfiguration _getPaymentConfiguration => Locator.Current.GetService<IFeatureGetPaymentConfiguration>();

        [Reactive] public bool Modified { get; private set; }
        public bool EnableSync { get; private set; }

        public PaymentService(IUserService userService = null, ITokenService tokenService = null)
        {
            _userService = userService ?? Locator.Current.GetService<IUserService>();
            _tokenService = tokenService ?? Locator.Current.GetService<ITokenService>();
        }

        public Task<List<ApiUserCreditCard>> GetCards()
        {
            return _getCards.Execute();
        }

        public Task Add(ApiUserCreditCard card)
        {
            return _add.Execute(card);
        }

        public Task SetDefault(ApiUserCreditCard card)
        {
            return _setDefault.Execute(card);
        }

        public Task Remove(ApiUserCreditCard card)
        {
            return _remove.Execute(card);
        }

        public async Task<ApiUserCreditCard> GetDefault()
        {
            var cards = await _getCards.Execute();

            if (cards == null || !cards.Any())
            {
                return null;
            }
            
            // When several cards are flagged as default, the first in list order wins. When none
            // is flagged, null is returned and the consumer reference is left unchanged.
            var card = cards.FirstOrDefault(x => x.isDefault);
            
            if(card != null)
            {
                _userService.SetConsumerReference(card.consumerReference);
            }

            return card;
        }

        public void SetSync(bool enable)
        {
            EnableSync = enable;
        }

        public Task Sync()
        {
            return Task.CompletedTask;
        }

        public async Task<JudoConfiguration> GetParentConfiguration()
        {
            var paymentConfiguration = await _getPaymentConfiguration.Execute();
            
            if(paymentConfiguration == null || string.IsNullOrEmpty(paymentConfiguration.parentPaymentConfiguration))
                throw new ChupacabraNoConfigured(new ChupacabraError {Message = "JUDO not configured on API"});
            
            return Decrypt(paymentConfiguration.parentPaymentConfiguration, isParent: true);

        }

        /// <summary>
        /// Fails unless a parent configuration is present, even though only the location entry is
        /// decrypted. A location with no entry, or with an empty string, also throws.
        /// </summary>
        public async Task<JudoConfiguration> GetConfiguration(int locationId)
        {
            var paymentConfiguration = await _getPaymentConfiguration.Execute();
            
            if(paymentConfiguration == null || string.IsNullOrEmpty(paymentConfiguration.parentPaymentConfiguration))
                throw new ChupacabraNoConfigured(new ChupacabraError {Message = "JUDO not configured on API"});
            
            // Throws if locationPaymentConfigurations is null, because FirstOrDefault is called on
            // it directly.
            var conf = paymentConfiguration.locationPaymentConfigurations.FirstOrDefault(x=>x.locationId == locationId);
            
            if(conf == null || string.IsNullOrEmpty(conf.paymentConfiguration))
                throw new ChupacabraNoConfigured(new ChupacabraError {Message = "JUDO not configured on API for this location id"});
            
            return Decrypt(conf.paymentConfiguration);
        }
        
        /// <summary>
        /// Derives both key and IV from the current token. Hyphens are removed, the first 32
        /// characters become the key, and the first 16 of those become the IV. For an ASCII token
        /// these give 32 and 16 bytes, which means AES-256 with a 128-bit IV. A token with fewer
        /// than 32 characters after the hyphens are removed makes Substring throw.
        /// </summary>
        private JudoConfiguration Decrypt(string configuration, bool isParent = false)
        {
            var token = _tokenService.Current.Replace("-",string.Empty).Substring(0,32);
            var iv = token.Substring(0, 16);
            
            string text;
           
            using (var decryption = new AesManaged())
            {
                // The configuration must be valid Base64, or FromBase64String throws before any
                // decryption happens.
                var encryptedText = Convert.FromBase64String(configuration);
                var ivBytes = Encoding.UTF8.GetBytes(iv);
                var encoding = Encoding.UTF8;
                var key = encoding.GetBytes(token);
                var transform = decryption.CreateDecryptor(key, ivBytes);
               
                // Decryption streams through CryptoStream, which removes the padding. A wrong key
                // usually shows up here as a CryptographicException rather than as empty text.
                using(var ms = new System.IO.MemoryStream(encryptedText))                  
                using(var cs = new System.Security.Cryptography.CryptoStream(ms, transform, System.Security.Cryptography.CryptoStreamMode.Read)) 
                using(var reader = new StreamReader(cs))                                  
                    text = reader.ReadToEnd();
            }
            
            if(string.IsNullOrEmpty(text))
                throw new Exception("There are something wrong in the configuration");
            
            // The plain text must contain at least two hyphens. The first three pieces become the
            // constructor arguments, and anything after a third hyphen is dropped.
            var decryptedString= text.Split('-');
            
            return new JudoConfiguration(decryptedString[0],decryptedString[1],decryptedString[2],isParent);
        }

        public async Task<bool> IsLocationBased()
        {
            var pay = await _getPaymentConfiguration.Execute();
            // A null list compares as null > 0, which is false, so a missing list counts as not
            // location based.
            return pay.locationPaymentConfigurations?.Count() > 0;
        }
    }
}
