/*
 * Loads the user's cost centre codes into a cache keyed by CostCentreId and records which code the
 * user has picked. Loading and selecting are independent of each other. The selected code is
 * stored as given and is not checked against the cache.
 */
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using Evvoto.Mobile.Core.Services.Base;
using DynamicData;
using Splat;

namespace Evvoto.Mobile.Core.Services.User
{
    public class UserCostCodeService : CancellableService, IUserCostCodeService
    {
        private readonly IFeatureUserGetCostCodes _featureUserGetCostCodes;
        private readonly IUserService _userService;

        public SourceCache<ApiCostCentreCode, int> CostCodes { get; }
        public ApiCostCentreCode SelectedCostCode { get; private set; }

        public UserCostCodeService(IFeatureUserGetCostCodes featureUserGetCostCodes = null, IUserService userService = null)
        {
            _featureUserGetCostCodes = featureUserGetCostCodes ??
                                       Locator.Current.GetService<IFeatureUserGetCostCodes>();
            _userService = userService ?? Locator.Current.GetService<IUserService>();
            CostCodes = new SourceCache<ApiCostCentreCode, int>(x => x.CostCentreId);
        }
        
        public async Task GetUserCostCodes()
        {
            var costCodes = await _featureUserGetCostCodes.Execute();

            // Merges into the cache without clearing it, so codes from earlier loads remain and
            // codes with the same id are replaced.
            CostCodes.AddOrUpdate(costCodes);
        }

        public void SetSelectedCostCode(ApiCostCentreCode code)
        {
            // Null is accepted and clears the selection.
            SelectedCostCode = code;
        }
    }
}
