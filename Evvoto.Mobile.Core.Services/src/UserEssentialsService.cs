/*
 * In-memory holder for the current balance, points and card, location and site ids. Nothing is
 * persisted, and each Set method only assigns its property, which raises a ReactiveUI change
 * notification.
 */
using Evvoto.Mobile.Core.Interfaces;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Evvoto.Mobile.Core.Services
{
    public class UserEssentialsService : ReactiveObject, IUserEssentialsService
    {
        [Reactive]
        public double Balance { get; set; }
        
        [Reactive]
        public double Points { get; set; }
        
        [Reactive]
        public int CardId { get; set; }
        
        [Reactive]
        public int LocationId { get; set; }
        
        [Reactive]
        public int SiteId { get; set; }

        /// <summary>
        /// -1 marks each id as not yet set; Balance and Points start at 0.
        /// </summary>
        public UserEssentialsService()
        {
            CardId = -1;
            LocationId = -1;
            SiteId = -1;
        }
        
        public void SetBalance(double balance)
        {
            Balance = balance;
        }

        public void SetPoints(double points)
        {
            Points = points;
        }

        public void SetCardId(int id)
        {
            CardId = id;
        }

        public void SetLocationId(int id)
        {
            LocationId = id;
        }

        public void SetSiteId(int id)
        {
            SiteId = id;
        }
    }
}
