/*
 * Keeps the list of enabled locations and the current one. It also remembers the short description
 * last asked for, so a current location requested before the list arrives is applied on a later
 * Refresh.
 */
using System.Collections.Generic;
using System.Linq;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Location;
using DynamicData;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Evvoto.Mobile.Core.Services
{
    public class LocationsService : ReactiveObject, ILocationsService
    {
        public SourceList<Location> Locations { get; private set; }

        [Reactive] public Location Current { get; set; }

        private string _shortDescription;

        public LocationsService()
        {
            Locations = new SourceList<Location>();
        }

        public void Refresh(IEnumerable<Location> locations)
        {
            // Refresh replaces the whole list and drops disabled locations.
            Locations.Clear();
            Locations.AddRange(locations.Where(x => x.Enabled));

            // A remembered short description is applied only while Current is unset, so a refresh
            // never overrides a location that was already chosen.
            if (Current == null && !string.IsNullOrEmpty(_shortDescription))
            {
                SetCurrent(_shortDescription);
            }
        }

        public void SetCurrent(string shortDescription)
        {
            var current = Locations.Items.FirstOrDefault(x => x.ShortDescription.Equals(shortDescription));
            // When nothing matches, Current keeps its previous value.
            if (current != null)
            {
                Current = current;
            }

            // The description is stored even when nothing matched, so the next Refresh can resolve
            // it once the location appears.
            _shortDescription = shortDescription;
        }
    }
}
