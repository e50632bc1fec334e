/*
 * Decides whether an email address may register for this tenant. Init loads the allowed domain
 * list through two feature calls. Until it runs, the list is null and IsAllowedEmail lets every
 * address through. Matching compares only the address host, ignoring case, with each allowed
 * domain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Interfaces.Features;
using Evvoto.Mobile.Core.Models;
using Evvoto.Mobile.Core.Services.Base;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace Evvoto.Mobile.Core.Services
{
    public class ConfigurationService : CancellableService, IConfigurationService
    {
        private readonly IFeatureGetTenantConfiguration _featureGetTenantConfiguration;
        private readonly IFeatureGetAllowedDomains _featureGetAllowedDomains;

        [Reactive] public List<string> AllowedEmailDomains { get; private set; }

        public ConfigurationService(IFeatureGetTenantConfiguration featureGetTenantConfiguration = null,
            IFeatureGetAllowedDomains featureGetAllowedDomains = null) : base(null)
        {
            _featureGetTenantConfiguration = featureGetTenantConfiguration ?? Locator.Current.GetService<IFeatureGetTenantConfiguration>();
            _featureGetAllowedDomains = featureGetAllowedDomains ?? Locator.Current.GetService<IFeatureGetAllowedDomains>();
        }

        public bool IsAllowedEmail(string email)
        {
            //Default to being true
            if (AllowedEmailDomains == null || AllowedEmailDomains.Count == 0)
            {
                return true;
            }

            var address = new MailAddress(email);

            //else need to match one of allowed domains
            foreach (var domain in AllowedEmailDomains)
            {
                if (domain.ToLower().Equals(address.Host.ToLower()))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The tenant configuration lists the tenant's own hosts, none when any domain may
        /// register; a restricted tenant also admits the domains the backend allows.
        /// </summary>
        public async Task<IConfigurationService> Init()
        {
            var tenantHosts = await _featureGetTenantConfiguration.Execute();
            // Tenant hosts of [] leave the list empty, which allows everything. Tenant hosts of
            // [a.org] with backend domains of [b.org] give [a.org, b.org].
            AllowedEmailDomains = tenantHosts.Count == 0 ? tenantHosts : tenantHosts.Concat(await _featureGetAllowedDomains.Execute()).ToList();
            return this;
        }
    }
}
