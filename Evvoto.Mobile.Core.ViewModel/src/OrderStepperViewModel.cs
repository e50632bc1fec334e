/*
 * Drives a multi-step order setup in which the user picks a location, then a site of that
 * location, then a VAT type, and applies the three choices to the user and basket services.
 * Changing Step moves the flow. Each step value fires its load command, a Configure method turns
 * the result into an OrderStepViewModel, and ConfigureStep then either selects a lone option and
 * advances Step or publishes the options in Steps for display. User picks arrive through
 * SelectStep, which stores the choice for the current step and advances, while BeforeStep goes
 * back one step. When Location, Site and Vat are all set, SetValues applies them and sets
 * ReadyToGoBack.
 */
using System;
using Evvoto.Mobile.Core.Interfaces;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interfaces.Features;
using Evvoto.Mobile.Core.Models.Api;
using Splat;
using System.Collections.ObjectModel;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class OrderStepperViewModel : BaseUserViewModel
    {
        readonly ILocationService _locationService;
        readonly ISiteService _siteService;
        readonly IBasketService _basketService;
        readonly IFeatureGetSiteDisplayTimes _featureSiteGetDisplayTimes;
        /// <summary>
        /// Set to true by GoToPreviousStep; while true, a single location, site or delivery
        /// location is shown for picking instead of being chosen and skipped.
        /// </summary>
        private bool _inBeforeStep = false;

        /// <summary>
        /// Every change of this value is observed in the constructor and starts the load command
        /// for the new step.
        /// </summary>
        [Reactive] public OrderStep Step { get; set; }

        /// <summary>
        /// Options currently offered to the user; the SetOrShow methods replace the whole
        /// collection rather than editing it.
        /// </summary>
        [Reactive] public ObservableCollection<SelectableStep> Steps { get; set; }
        [Reactive] public SelectableStep Location { get; set; }
        [Reactive] public SelectableStep Site { get; set; }
        [Reactive] public SelectableStep Delivery { get; set; }
        [Reactive] public SelectableStep Vat { get; set; }

        public bool LoadingLocations { [ObservableAsProperty] get; }
        public bool LoadingSites { [ObservableAsProperty] get; }
        public bool LoadingDeliveryLocations { [ObservableAsProperty] get; }
        public bool LoadingVatTypes { [ObservableAsProperty] get; }
        public bool SettingValues { [ObservableAsProperty] get; }
        public bool Loading { [ObservableAsProperty] get; }

        public ReactiveCommand<Unit, IEnumerable<ApiLocation>> LoadLocations { get; }
        public ReactiveCommand<Unit, IEnumerable<ApiSite>> LoadSite { get; }
        public ReactiveCommand<int, IEnumerable<ApiDeliveryLocation>> LoadDeliveryLocations { get; }
        public ReactiveCommand<Unit, IEnumerable<ApiVatType>> LoadVatTypes { get; }

        public ReactiveCommand<Unit, Unit> SetValues { get; }
        public ReactiveCommand<Unit, Unit> BeforeStep { get; }
        public ReactiveCommand<SelectableStep, Unit> SelectStep { get; }
        public ReactiveCommand<Unit, Unit> Cancel { get; }

        /// <summary>
        /// Any service not passed in is resolved from Splat's Locator.Current.
        /// </summary>
        public OrderStepperViewModel(ILocationService locationService = null, ISiteService siteService = null,
            IBasketService basketService = null, IFeatureGetSiteDisplayTimes featureSiteGetDisplayTimes = null)
        {
            _locationService = locationService ?? Locator.Current.GetService<ILocationService>();
            _siteService = siteService ?? Locator.Current.GetService<ISiteService>();
            _basketService = basketService ?? Locator.Current.GetService<IBasketService>();
            _featureSiteGetDisplayTimes = featureSiteGetDisplayTimes ?? Locator.Current.GetService<IFeatureGetSiteDisplayTimes>();

            // Each step's options are loaded when the flow reaches it, and either taken at once (a
            // single option) or shown.
            LoadLocations = ReactiveCommand.CreateFromTask(() => _locationService.GetAll());
            LoadLocations.Select(ConfigureLocations).Subscribe(ConfigureStep);
            LoadLocations.IsExecuting.ToPropertyEx(this, x => x.LoadingLocations);

            LoadSite = ReactiveCommand.CreateFromTask(() => _siteService.GetAll());
            LoadSite.Select(ConfigureSites).Subscribe(ConfigureStep);
            LoadSite.IsExecuting.ToPropertyEx(this, x => x.LoadingSites);

            // Takes a site id, supplied by SelectedSiteId when the step changes.
            LoadDeliveryLocations = ReactiveCommand.CreateFromTask<int, IEnumerable<ApiDeliveryLocation>>(GetDeliveryLocations);
            LoadDeliveryLocations.Select(ConfigureDeliveryLocations).Subscribe(ConfigureStep);
            LoadDeliveryLocations.IsExecuting.ToPropertyEx(this, x => x.LoadingDeliveryLocations);

            LoadVatTypes = ReactiveCommand.CreateFromTask(() => _siteService.GetVatTypes());
            LoadVatTypes.Select(ConfigureVatTypes).Subscribe(ConfigureStep);
            LoadVatTypes.IsExecuting.ToPropertyEx(this, x => x.LoadingVatTypes);

            SetValues = ReactiveCommand.Create(ApplyValues);
            SetValues.IsExecuting.ToPropertyEx(this, x => x.SettingValues);

            // Enabled on every step except Locations, which has no earlier step.
            BeforeStep = ReactiveCommand.Create(GoToPreviousStep, this.WhenAnyValue(x => x.Step, step => step != OrderStep.Locations));
            SelectStep = ReactiveCommand.Create<SelectableStep, Unit>(ChooseStep);
            Cancel = ReactiveCommand.CreateFromTask(CancelOrder);

            // True while any load command or SetValues is executing.
            this.WhenAnyValue(x => x.LoadingLocations, x => x.LoadingSites, x => x.LoadingDeliveryLocations, x => x.LoadingVatTypes, x => x.SettingValues)
                .Select(x => x.Item1 || x.Item2 || x.Item3 || x.Item4 || x.Item5)
                .ToPropertyEx(this, x => x.Loading);

            // WhenAnyValue emits the current value on subscription, so if Step already equals
            // Locations here, locations start loading at once.
            this.WhenAnyValue(x => x.Step).Where(x => x == OrderStep.Locations).Select(_ => Unit.Default).InvokeCommand(LoadLocations);
            this.WhenAnyValue(x => x.Step).Where(x => x == OrderStep.Sites).Select(_ => Unit.Default).InvokeCommand(LoadSite);
            // CanLoadDeliveryLocations also requires a Site, because SelectedSiteId reads Site.Id.
            this.WhenAnyValue(x => x.Step).Where(CanLoadDeliveryLocations).Select(SelectedSiteId).InvokeCommand(LoadDeliveryLocations);
            this.WhenAnyValue(x => x.Step).Where(x => x == OrderStep.VatTypes).Select(_ => Unit.Default).InvokeCommand(LoadVatTypes);

            // Once a location, a site and a VAT type are chosen they are applied, and the stepper closes.
            this.WhenAnyValue(x => x.Location, x => x.Site, x => x.Vat)
                .Where(x => x.Item1 != null && x.Item2 != null && x.Item3 != null)
                .Select(_ => Unit.Default)
                .InvokeCommand(SetValues);

            CommandExceptionHandler(LoadLocations);
            CommandExceptionHandler(LoadSite);
            CommandExceptionHandler(LoadDeliveryLocations);
            CommandExceptionHandler(LoadVatTypes);
            CommandExceptionHandler(SetValues, BeforeStep, Cancel);
            CommandExceptionHandler(SelectStep);
        }

        /// <summary>
        /// Receives each loaded step and sends it to the handler for its step kind; other step
        /// kinds are ignored.
        /// </summary>
        void ConfigureStep(OrderStepViewModel step)
        {
            // The auto-select paths never assign Steps, so this keeps the collection non-null even
            // when every step is chosen automatically.
            if (Steps == null)
                Steps = new ObservableCollection<SelectableStep>();

            switch (step.Step)
            {
                case OrderStep.Locations:
                    SetOrShowLocations(step);
                    break;
                case OrderStep.Sites:
                    SetOrShowSites(step);
                    break;
                case OrderStep.DeliveryLocations:
                    SetOrShowDeliveryLocations(step);
                    break;
                case OrderStep.VatTypes:
                    SetOrShowVatTypes(step);
                    break;
            }
        }

        OrderStepViewModel ConfigureLocations(IEnumerable<ApiLocation> locations)
        {
            // Index is the item's position in a fresh list found by IndexOf: for locations [A, B,
            // C], B gets 1. Items that compare equal all get the first one's position.
            var result = locations.Select(location => new SelectableStep { Desciption = location.shortDescription, Id = location.locationId, Index = locations.ToList().IndexOf(location) }).ToList();
            return new OrderStepViewModel(0, OrderStep.Locations, result);
        }

        OrderStepViewModel ConfigureSites(IEnumerable<ApiSite> sites)
        {
            // Needs Location to be set; sites of any other location are dropped.
            var result = sites.Where(x => x.locationId == Location.Id)
                .Select(site => new SelectableStep
                {
                    Desciption = site.description,
                    Id = site.siteId,
                    ImageUrl = site.imageUrl ?? string.Empty,
                    Index = sites.Where(x => x.locationId == Location.Id).ToList().IndexOf(site),
                    AdditionalInformation = new Dictionary<string, object> { { "OpeningTimes", site.siteTimes } }
                })
                .ToList();

            return new OrderStepViewModel(1, OrderStep.Sites, result);
        }

        OrderStepViewModel ConfigureDeliveryLocations(IEnumerable<ApiDeliveryLocation> arg)
        {
            var result = arg.Select(delivery => new SelectableStep { Desciption = delivery.deliveryLocationName, Id = delivery.deliveryLocationId, Index = arg.ToList().IndexOf(delivery) }).ToList();
            return new OrderStepViewModel(2, OrderStep.DeliveryLocations, result);
        }

        OrderStepViewModel ConfigureVatTypes(IEnumerable<ApiVatType> vatTypes)
        {
            // A null result becomes an empty step, which SetOrShowVatTypes then shows as an empty
            // list.
            if (vatTypes == null)
                return new OrderStepViewModel(3, OrderStep.VatTypes, new List<SelectableStep>());

            var result = vatTypes.Select(vat => new SelectableStep { Desciption = vat.description, Id = vat.vatTypeId, Index = vatTypes.ToList().IndexOf(vat) }).ToList();
            return new OrderStepViewModel(3, OrderStep.VatTypes, result);
        }

        void SetOrShowLocations(OrderStepViewModel step)
        {
            // Exactly one option and not returning via BeforeStep: select it and advance, which
            // starts the next load. With one location, one site and one VAT type, the whole flow
            // completes with no user input.
            if (step.Steps.Count == 1 && !_inBeforeStep)
            {
                Location = step.Steps.FirstOrDefault();
                Step = OrderStep.Sites;
                return;
            }

            Steps = new ObservableCollection<SelectableStep>(step.Steps);
        }
        void SetOrShowSites(OrderStepViewModel step)
        {
            if (step.Steps.Count == 1 && !_inBeforeStep)
            {
                Site = step.Steps.FirstOrDefault();
                Step = OrderStep.VatTypes;
                return;
            }

            Steps = new ObservableCollection<SelectableStep>(step.Steps);
        }
        void SetOrShowDeliveryLocations(OrderStepViewModel step)
        {
            if (step.Steps.Count == 1 && !_inBeforeStep)
            {
                Delivery = step.Steps.FirstOrDefault();
                // A lone delivery location is selected and the flow moves to VatTypes.
                Step = OrderStep.VatTypes;
                return;
            }

            Steps = new ObservableCollection<SelectableStep>(step.Steps);
        }
        void SetOrShowVatTypes(OrderStepViewModel step)
        {
            // Unlike the other steps, this ignores _inBeforeStep: a single VAT type is always
            // selected, which completes the triple and triggers SetValues.
            if (step.Steps.Count == 1)
            {
                Vat = step.Steps.FirstOrDefault();
                return;
            }

            Steps = new ObservableCollection<SelectableStep>(step.Steps);
        }

        void Before()
        {
            // Only Sites and VatTypes have a previous step; any other value leaves Step unchanged.
            switch (Step)
            {
                case OrderStep.Sites:
                    Step = OrderStep.Locations;
                    break;
                case OrderStep.VatTypes:
                    Step = OrderStep.Sites;
                    break;
            }
        }

        void Next()
        {
            // Locations leads to Sites and Sites to VatTypes; VatTypes and other values stay put,
            // since choosing a VAT type finishes the flow through SetValues.
            switch (Step)
            {
                case OrderStep.Locations:
                    Step = OrderStep.Sites;
                    break;
                case OrderStep.Sites:
                    Step = OrderStep.VatTypes;
                    break;
            }
        }

        async Task<IEnumerable<ApiDeliveryLocation>> GetDeliveryLocations(int id)
        {
            return await _siteService.GetDeliveryLocations(id);
        }

        void ApplyValues()
        {
            // The basket is emptied before the new location, site and VAT type are stored.
            _basketService.Clear();

            UserService.SetLocationId(Location.Id);
            UserService.SetSiteId(Site.Id);
            _basketService.SetVatType(Vat.Id);
            // Marks the stepper as finished.
            ReadyToGoBack = true;
        }

        void GoToPreviousStep()
        {
            // Set before Before() changes Step, so that when the earlier step's options reload, a
            // single option is shown rather than auto-selected and skipped again.
            _inBeforeStep = true;
            Before();
        }

        Unit ChooseStep(SelectableStep step)
        {
            // The pick is stored for the current step; on any other step no selection changes, and
            // Next leaves Step unchanged.
            switch (Step)
            {
                case OrderStep.Locations:
                    Location = step;
                    break;
                case OrderStep.Sites:
                    Site = step;
                    break;
                case OrderStep.VatTypes:
                    Vat = step;
                    break;
            }

            // Advancing changes Step, which loads the options of the next step.
            Next();
            return Unit.Default;
        }

        async Task CancelOrder()
        {
            // Set before navigating to home index 0, without applying any selection.
            ReadyToGoBack = true;
            await Navigator.GoToHomeIndex(0);
        }

        bool CanLoadDeliveryLocations(OrderStep x)
        {
            return x == OrderStep.DeliveryLocations && Site != null;
        }

        int SelectedSiteId(OrderStep x)
        {
            // The step argument is ignored; this is only called after CanLoadDeliveryLocations has
            // checked that Site is set.
            return Site.Id;
        }
    }

    /// <summary>
    /// Immutable result of one load: the step's fixed position (0 to 3), its kind and the options
    /// built for it.
    /// </summary>
    public class OrderStepViewModel : ReactiveObject
    {
        public int Index { get; }
        public OrderStep Step { get; }
        public List<SelectableStep> Steps { get; }

        public OrderStepViewModel(int index, OrderStep step, List<SelectableStep> steps)
        {
            Index = index;
            Step = step;
            Steps = steps;
        }
    }

    /// <summary>
    /// One option shown in a step; Id is what gets stored when it is chosen, and Index is its
    /// position in the loaded list.
    /// </summary>
    public class SelectableStep
    {
        public int Index { get; set; }
        public int Id { get; set; }
        public string Desciption { get; set; }
        public string ImageUrl { get; set; }
        public bool RequiresSiteDisplay { get; set; }
        /// <summary>
        /// Extra per-option data keyed by name, such as the sites' "OpeningTimes".
        /// </summary>
        public Dictionary<string, object> AdditionalInformation { get; set; }
        public ApiSiteTime CurrentDaySiteTime { get; set; }
        public double DistanceFrom { get; set; }
    }
}
