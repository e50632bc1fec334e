using System.Collections.Generic;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Models.Api;

namespace Evvoto.Mobile.Core.Interfaces.Features
{
    public interface IFeatureOrderGetMyOrders
    {
        Task<List<ApiOrder>> Execute();
    }

    public interface IFeatureFeedbackGetTypes
    {
        Task<List<ApiFeedbackType>> Execute();
    }

    public interface IFeatureFeedbackSend
    {
        Task Execute(int typeId, string message);
    }

    public interface IFeatureUserGetCities
    {
        Task<List<ApiCity>> Execute();
    }

    public interface IFeatureGetAllowedDomains
    {
        Task<List<string>> Execute();
    }

    public interface IFeatureGetTenantConfiguration
    {
        Task<List<string>> Execute();
    }
}
