/*
 * Wraps the user address features and keeps a keyed, observable cache of the user's addresses.
 * Each feature is looked up from the service locator every time it is used. Add, delete, update
 * and set-default only call the backend and leave the cache untouched. The cache changes only when
 * GetUserAddresses is called, so callers refresh it after changing an address. AddressToUpdate is
 * a plain holder that lets one screen pass an address to another.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using DynamicData;
using Splat;

namespace Evvoto.Mobile.Core.Services.User
{
    public class UserAddressService : IUserAddressService
    {
        private IFeatureUserAddAddress Add => Locator.Current.GetService<IFeatureUserAddAddress>();
        private IFeatureUserGetAddresses GetAll => Locator.Current.GetService<IFeatureUserGetAddresses>();
        private IFeatureUserDeleteAddress Delete => Locator.Current.GetService<IFeatureUserDeleteAddress>();
        private IFeatureUserUpdateAddress Update => Locator.Current.GetService<IFeatureUserUpdateAddress>();
        private IFeatureUserSetDefaultAddress SetDefault => Locator.Current.GetService<IFeatureUserSetDefaultAddress>();
        public ApiUserAddress AddressToUpdate { get; set; }
        /// <summary>
        /// Keyed by addressId, so an address with a repeated id replaces the earlier entry instead
        /// of being added twice.
        /// </summary>
        public SourceCache<ApiUserAddress, int> Addresses { get; }

        public UserAddressService()
        {
            Addresses = new SourceCache<ApiUserAddress, int>(x => x.addressId);
        }

        public async Task AddAddress(ApiUserAddress address)
        {
            await Add.Execute(address);
        }
        
        public async Task DeleteAddress(int addressId)
        {
            await Delete.Execute(addressId);
        }

        public async Task<List<ApiUserAddress>> GetUserAddresses()
        {
            var addresses = await GetAll.Execute();
            
            // Clearing first drops addresses the server no longer returns.
            Addresses.Clear();
            
            foreach (var item in addresses)
            {
                Addresses.AddOrUpdate(item);
                // Addresses are added one at a time with a 90 ms pause each, so observers see
                // separate inserts. For example, five addresses take about 450 ms before the
                // method returns.
                await Task.Delay(90);
            }

            return addresses;
        }
        
        public async Task SetDefaultAddress(int addressId)
        {
            await SetDefault.Execute(addressId);
        }

        public async Task UpdateAddress(int addressId, ApiUserAddress address)
        {
            await Update.Execute(addressId, address);
        }

        public async Task<ApiUserAddress> GetDefault()
        {
            // Fetches again and does not touch the cache. It returns null when no address is
            // marked default.
            var addresses = await GetAll.Execute();

            return addresses.FirstOrDefault(x => x.isDefault);
        }
    }
}
