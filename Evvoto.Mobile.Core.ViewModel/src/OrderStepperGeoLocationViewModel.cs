/*
 * Runs a stepper in which the user picks a location, then a site, then a tax type from API lists,
 * with delivery locations handled as a side step. Each list becomes an OrderStepViewModel of
 * SelectableStep options. ConfigureStep routes that to a SetOrShow method, which either auto-picks
 * a lone option and moves Step on or puts the options in Steps for display. SetSelected stores a
 * tapped option in Location, Site or Vat according to the current Step and then calls Next; Before
 * moves back. SetSelectedValues writes the final choices to the user and basket services.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Interfaces.Features;
using Evvoto.Mobile.Core.Models.Api;
using Evvoto.Mobile.Core.ViewModel;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class OrderStepperGeoLocationViewModel : BaseUserViewModel
    {
        private readonly ILocationService _locationService;
        private readonly ISiteService _siteService;
        private readonly IBasketService _basketService;
        private readonly IUserLocationService _userLocationService;
        private readonly IFeatureGetSiteDisplayTimes _featureSiteGetDisplayTimes;


        /// <summary>
        /// Set by DoBeforeStep so that a step reached by going back lists its single option instead
        /// of auto-selecting it and jumping forward again.
        /// </summary>
        private bool _inBeforeStep;

        [ReactiveAttribute]
        public OrderStep Step { get; set; }

        /// <summary>
        /// The options currently offered to the user, replaced wholesale each time a step is
        /// configured.
        /// </summary>
        [ReactiveAttribute]
        public ObservableCollection<SelectableStep> Steps { get; set; }


        [ReactiveAttribute]
        public SelectableStep Location { get; set; }

        [ReactiveAttribute]
        public SelectableStep Site { get; set; }

        [ReactiveAttribute]
        public SelectableStep Delivery { get; set; }

        [ReactiveAttribute]
        public SelectableStep Vat { get; set; }


        [ObservableAsProperty]
        public bool LoadingLocations { get; }

        [ObservableAsProperty]
        public bool LoadingSites { get; }

        [ObservableAsProperty]
        public bool LoadingDeliveryLocations { get; }

        [ObservableAsProperty]
        public bool LoadingVatTypes { get; }

        [ObservableAsProperty]
        public bool SettingValues { get; }

        [ObservableAsProperty]
        public bool Loading { get; }

        public ReactiveCommand<Unit, IEnumerable<ApiLocation>> LoadLocations { get; }

        public ReactiveCommand<Unit, IEnumerable<ApiSite>> LoadSite { get; }

        public ReactiveCommand<int, IEnumerable<ApiDeliveryLocation>> LoadDeliveryLocations { get; }

        public ReactiveCommand<Unit, IEnumerable<ApiVatType>> LoadVatTypes { get; }

        public ReactiveCommand<Unit, Unit> SetValues { get; }

        public ReactiveCommand<Unit, Unit> BeforeStep { get; }

        public ReactiveCommand<SelectableStep, Unit> SelectStep { get; }

        public ReactiveCommand<Unit, Unit> Cancel { get; }

        void ConfigureStep(OrderStepViewModel step)
        {
            // Steps may still be null on the first configured step, and the single-option paths
            // below, except the tax step's, leave it untouched.
            if (Steps is null)
                Steps = new ObservableCollection<SelectableStep>();

            switch (step.Step)
            {
                case OrderStep.Location:
                    SetOrShowLocations(step);
                    break;
                case OrderStep.Site:
                    SetOrShowSites(step);
                    break;
                case OrderStep.Delivery:
                    SetOrShowDeliveryLocations(step);
                    break;
                case OrderStep.Vat:
                    SetOrShowVatTypes(step);
                    break;
            }
        }

        OrderStepViewModel ConfigureLocations(IEnumerable<ApiLocation> locations)
        {
            // Index is the option's zero-based position, found with IndexOf on a fresh copy of the
            // list, so equal items both get the first match's position.
            var steps = locations.Select(location => new SelectableStep()
            {
                Desciption = location.shortDescription,
                Id = location.locationId,
                Index = locations.ToList().IndexOf(location)
            }).ToList();

            return new OrderStepViewModel(0, OrderStep.Location, steps);
        }
        
        OrderStepViewModel ConfigureSites(IEnumerable<ApiSite> sites)
        {
            // Needs Location to be chosen already, because only sites whose locationId matches
            // Location.Id are kept. Index is taken before the distance sort, so it follows the
            // filtered API order rather than the order shown.
            var steps = sites.Where(x => x.locationId == Location.Id).Select(site => new SelectableStep()
            {
                Desciption = site.description,
                Id = site.siteId,
                ImageUrl = site.imageUrl ?? string.Empty,
                RequiresSiteDisplay = true,
                Index = sites.Where(x => x.locationId == Location.Id).ToList().IndexOf(site),
                AdditionalInformation = new Dictionary<string, object>()
                {
                    {"OpeningTimes", site.siteTimes},
                    {"DistanceFromCurrent", GetDistanceFromCurrent(site)}
                },
                DistanceFrom = GetDistanceFromCurrent(site),
                CurrentDaySiteTime = GetCurrentDaySiteTime(site.siteTimes)
            }).OrderBy(x => x.DistanceFrom).ToList();

            return new OrderStepViewModel(1, OrderStep.Site, steps);
        }

        /// <summary>
        /// Returns the miles between the user's stored position and the site, via
        /// Xamarin.Essentials. The site's latitude and longitude are nullable and read with Value.
        /// </summary>
        private double GetDistanceFromCurrent(ApiSite site)
        {
            var from = new Xamarin.Essentials.Location(site.latitude.Value, site.longitude.Value);

            // A zero coordinate on either side yields 0, and the ascending OrderBy in
            // ConfigureSites then lists such sites first.
            if(_userLocationService.Latitude == 0
               || _userLocationService.Longitude == 0
               || from.Latitude == 0
               || from.Longitude == 0)
                return 0;

            var to = new Xamarin.Essentials.Location(_userLocationService.Latitude, _userLocationService.Longitude);
            return Xamarin.Essentials.Location.CalculateDistance(to, from, Xamarin.Essentials.DistanceUnits.Miles);
        }

        OrderStepViewModel ConfigureDeliveryLocations(IEnumerable<ApiDeliveryLocation> arg)
        {
            var steps = arg.Select(delivery => new SelectableStep()
            {
                Desciption = delivery.deliveryLocationName,
                Id = delivery.deliveryLocationId,
                Index = arg.ToList().IndexOf(delivery)
            }).ToList();

            return new OrderStepViewModel(2, OrderStep.Delivery, steps);
        }

        OrderStepViewModel ConfigureVatTypes(IEnumerable<ApiVatType> vatTypes)
        {
            // A null tax list still produces a step with ordinal 3 and no options rather than
            // throwing in Select.
            if (vatTypes is null)
                return new OrderStepViewModel(3, OrderStep.Vat, new List<SelectableStep>());

            var steps = vatTypes.Select(vat => new SelectableStep()
            {
                Desciption = vat.description,
                Id = vat.vatTypeId,
                Index = vatTypes.ToList().IndexOf(vat)
            }).ToList();

            return new OrderStepViewModel(3, OrderStep.Vat, steps);
        }

        void SetOrShowLocations(OrderStepViewModel step)
        {
            // With one location and no back navigation, it is picked automatically and the stepper
            // skips straight to sites.
            if (step.Steps.Count == 1 && !_inBeforeStep)
            {
                Location = step.Steps.FirstOrDefault();
                Step = OrderStep.Site;
                return;
            }

            Steps = new ObservableCollection<SelectableStep>(step.Steps);
        }

        void SetOrShowSites(OrderStepViewModel step)
        {
            if (step.Steps.Count == 1 && !_inBeforeStep)
            {
                Site = step.Steps.FirstOrDefault();
                // A lone site skips ahead to the tax step, passing over delivery.
                Step = OrderStep.Vat;
                return;
            }

            Steps = new ObservableCollection<SelectableStep>(step.Steps);
        }

        void SetOrShowDeliveryLocations(OrderStepViewModel step)
        {
            if (step.Steps.Count == 1 && !_inBeforeStep)
            {
                Delivery = step.Steps.FirstOrDefault();
                // A lone delivery location also advances to the tax step.
                Step = OrderStep.Vat;
                return;
            }

            Steps = new ObservableCollection<SelectableStep>(step.Steps);
        }

        void SetOrShowVatTypes(OrderStepViewModel step)
        {
            // The tax step has no back guard: a single tax type is always chosen, and Steps shows
            // that one option.
            if (step.Steps.Count == 1)
            {
                Vat = step.Steps.FirstOrDefault();
                Steps = new ObservableCollection<SelectableStep>(step.Steps);
                return;
            }

            Steps = new ObservableCollection<SelectableStep>(step.Steps);
        }

        /// <summary>
        /// Site goes back to Location and Vat goes back to Site; Location and Delivery leave Step
        /// unchanged.
        /// </summary>
        void Before()
        {
            switch (Step)
            {
                case OrderStep.Site:
                    Step = OrderStep.Location;
                    break;

                case OrderStep.Vat:
                    Step = OrderStep.Site;
                    break;
            }
        }

        /// <summary>
        /// Location advances to Site and Site advances to Vat; at Vat or Delivery Step stays put,
        /// so choosing a tax type does not change the step.
        /// </summary>
        void Next()
        {
            switch (Step)
            {
                case OrderStep.Location:
                    Step = OrderStep.Site;
                    break;
                case OrderStep.Site:
                    Step = OrderStep.Vat;
                    break;
            }
        }
        
        /// <summary>
        /// .NET numbers Sunday as 0 and Monday as 1, while the site times look up Sunday as 7. For
        /// example, a Sunday query matches dayOfWeek 7, and a Wednesday query matches 3. Returns
        /// null when no entry matches.
        /// </summary>
        private ApiSiteTime GetCurrentDaySiteTime(List<ApiSiteTime> times)
        {
            var today = (int) DateTime.Now.DayOfWeek;

            if (today == 0) return times.FirstOrDefault(x => x.dayOfWeek == 7);
            return times.FirstOrDefault(x => x.dayOfWeek == today);
        }

        /// <summary>
        /// True only on the delivery step once a site has been chosen, the state in which delivery
        /// locations can be requested for that site.
        /// </summary>
        private bool IsDeliveryStepWithSite(OrderStep x)
        {
            return x == OrderStep.Delivery && Site != null;
        }

        /// <summary>
        /// Returns the chosen site's id whatever step is passed, so Site must be non-null.
        /// </summary>
        private int GetSiteFromState(OrderStep x)
        {
            return Site.Id;
        }

        async Task<IEnumerable<ApiDeliveryLocation>> GetDeliveryLocations(int id)
        {
            return await _siteService.GetDeliveryLocations(id);
        }

        /// <summary>
        /// The basket is cleared before the new location, site and tax type are written. Location,
        /// Site and Vat must all be set, or the Id reads throw.
        /// </summary>
        void SetSelectedValues()
        {
            _basketService.Clear();
            UserService.SetLocationId(Location.Id);
            UserService.SetSiteId(Site.Id);
            _basketService.SetVatType(Vat.Id);
            ReadyToGoBack = true;
        }

        /// <summary>
        /// The flag is raised before moving back so that the step about to be configured shows its
        /// options rather than auto-advancing.
        /// </summary>
        void DoBeforeStep()
        {
            _inBeforeStep = true;
            Before();
        }
        
        /// <summary>
        /// Stores the option in the property for the current step; on the delivery step nothing is
        /// stored. Next runs afterwards, so the assignment uses the step the option was shown for.
        /// </summary>
        private Unit SetSelected(SelectableStep step)
        {
            switch (Step)
            {
                case OrderStep.Location:
                    Location = step;
                    break;
                case OrderStep.Site:
                    Site = step;
                    break;
                case OrderStep.Delivery:
                    break;
                case OrderStep.Vat:
                    Vat = step;
                    break;
            }

            Next();
            return Unit.Default;
        }

        /// <summary>
        /// ReadyToGoBack is set before navigating to the home tab at index 0.
        /// </summary>
        async Task BackToHome()
        {
            ReadyToGoBack = true;
            await Navigator.GoToHomeIndex(0);
        }
    }
}
