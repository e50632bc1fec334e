/*
 * Passes feedback requests straight to feature objects resolved from the Splat locator on each
 * call. GetTypes lists the feedback types and Send submits a message under a type id. Both hand
 * back the feature's task without awaiting it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Interfaces.Features;
using Evvoto.Mobile.Core.Models.Api;
using Splat;

namespace Evvoto.Mobile.Core.Services
{
    public class FeedbackService : IFeedbackService
    {
        private IFeatureFeedbackGetTypes _getTypes => Splat.Locator.Current.GetService<IFeatureFeedbackGetTypes>();
        
        private IFeatureFeedbackSend _send => Splat.Locator.Current.GetService<IFeatureFeedbackSend>();

        public Task<List<ApiFeedbackType>> GetTypes()
        {
            return _getTypes.Execute();
        }

        public Task Send(int type, string message)
        {
            return _send.Execute(type, message);
        }
    }
}
