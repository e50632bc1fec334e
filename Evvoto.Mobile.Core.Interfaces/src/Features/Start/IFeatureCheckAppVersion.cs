using System.Threading.Tasks;

namespace Evvoto.Mobile.Core.Interfaces.Features.Start
{
    public interface IFeatureCheckAppVersion
    {
        Task<string> GetRequiredVersion();
    }
}
