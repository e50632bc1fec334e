/*
 * Drives a four-step picker for location, site, delivery location and VAT type, then stores the
 * choices in the user and basket services. Setting Step makes a WhenAnyValue pipeline run that
 * step's loader command. The loaded data goes through a Configure method into an
 * OrderStepViewModel and then to ConfigureStep. ConfigureStep either picks the only option and
 * moves Step on, or puts the options into Steps for display. SelectStep stores the user's pick for
 * the current step and advances Step, which starts the next load, while BeforeStep moves back one
 * step. Once all four picks are non-null, SetValues clears the basket and writes them.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Linq;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models;
using Evvoto.Mobile.Core.Models.Api;
using I18NPortable;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class OrderStepperDeliveryViewModel : BaseUserViewModel
    {
        private readonly ILocationService _locationService;
        private readonly ISiteService _siteService;
        private readonly IBasketService _basketService;

        /// <summary>
        /// Set to true by BeforeStep. Once it is set, the Location, Site and DeliveryLocation steps
        /// show a single option instead of picking it automatically. The VAT step does not check
        /// it.
        /// </summary>
        private bool _inBeforeStep;

        [Reactive]
        public OrderStep Step { get; set; }

        [Reactive]
        public ObservableCollection<SelectableStep> Steps { get; set; }

        [Reactive]
        public SelectableStep Location { get; set; }

        [Reactive]
        public SelectableStep Site { get; set; }

        [Reactive]
        public SelectableStep Delivery { get; set; }

        [Reactive]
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

        /// <summary>
        /// True while any of the five flags above is true; the combination is built in the
        /// constructor.
        /// </summary>
        [ObservableAsProperty]
        public bool Loading { get; }

        /// <summary>
        /// The loader commands are assigned in the constructor after the pipelines that invoke
        /// them.
        /// </summary>
        [Reactive] public ReactiveCommand<Unit, IEnumerable<ApiLocation>> LoadLocations { get; private set; }
        [Reactive] public ReactiveCommand<Unit, IEnumerable<ApiSite>> LoadSite { get; private set; }
        [Reactive] public ReactiveCommand<int, IEnumerable<ApiDeliveryLocation>> LoadDeliveryLocations { get; private set; }
        [Reactive] public ReactiveCommand<Unit, IEnumerable<ApiVatType>> LoadVatTypes { get; private set; }

        [Reactive] public ReactiveCommand<Unit, Unit> SetValues { get; private set; }

        public ReactiveCommand<Unit, Unit> BeforeStep { get; }
        public ReactiveCommand<SelectableStep, Unit> SelectStep { get; }

        public ReactiveCommand<Unit, Unit> Cancel { get; }

        /// <summary>
        /// Sends the loaded options to the handler for their step. On the first call Steps is
        /// created empty, so Steps is not null afterwards.
        /// </summary>
        private void ConfigureStep(OrderStepViewModel step)
        {
            if (Steps == null)
            {
                Steps = new ObservableCollection<SelectableStep>();
            }
            
            switch (step.Step)
            {
                case OrderStep.Location:
                    SetOrShowLocations(step);
                    break;
                case OrderStep.Site:
                    SetOrShowSites(step);
                    break;
                case OrderStep.DeliveryLocation:
                    SetOrShowDeliveryLocations(step);
                    break;
                case OrderStep.Vat:
                    SetOrShowVatTypes(step);
                    break;
            }
        }

        private OrderStepViewModel ConfigureLocations(IEnumerable<ApiLocation> locations)
        {
            // Index is the position in the input order; for example [A, B, C] gives 0, 1, 2.
            var steps = locations.Select(location => new SelectableStep
            {
                Desciption = location.shortDescription,
                Id = location.locationId,
                Index = locations.ToList().IndexOf(location)
            })
            .ToList();
            
            // The first argument runs 0 to 3 in step order across the Configure methods.
            return new OrderStepViewModel(0, OrderStep.Location, steps);
        }

        private OrderStepViewModel ConfigureSites(IEnumerable<ApiSite> sites)
        {
            // Keeps only sites whose locationId matches the picked Location, so Location must
            // already be set. Index is the position in the filtered list: with location ids [1, 2,
            // 1] and Location.Id 1, two entries come out, with Index 0 and 1. A null imageUrl
            // becomes an empty string.
            var steps = sites.Where(x => x.locationId == Location.Id).Select(site => new SelectableStep
            {
                Desciption = site.description,
                Id = site.siteId,
                ImageUrl = site.imageUrl ?? string.Empty,
                Index = sites.Where(x => x.locationId == Location.Id).ToList().IndexOf(site)
            })
            .ToList();
            
            return new OrderStepViewModel(1, OrderStep.Site, steps);
        }

        private async Task<IEnumerable<ApiDeliveryLocation>> GetDeliveryLocations(int id)
        {
            return await _siteService.GetDeliveryLocations(id);
        }

        private OrderStepViewModel ConfigureDeliveryLocations(IEnumerable<ApiDeliveryLocation> arg)
        {
            // The entries are sorted by name, and Index is the position in the name-sorted list,
            // so Index matches the position in the returned list. For example, ["North", "East"]
            // gives East at 0 and North at 1. AdditionalInformation carries the two charges that
            // SetValues reads back.
            var steps = arg.Select(delivery => new SelectableStep
            {
                Desciption = delivery.deliveryLocationName,
                Id = delivery.deliveryLocationId,
                Index = arg.OrderBy(x => x.deliveryLocationName).ToList().IndexOf(delivery),
                AdditionalInformation = new Dictionary<string, object>
                {
                    ["AutomaticCharge"] = delivery.automaticCharge,
                    ["MinimumCharge"] = delivery.minimumCharge
                }
            }).OrderBy(x => x.Desciption)
            .ToList();
            
            return new OrderStepViewModel(2, OrderStep.DeliveryLocation, steps);
        }

        private OrderStepViewModel ConfigureVatTypes(IEnumerable<ApiVatType> vatTypes)
        {
            // A null result gives an empty VAT step, which SetOrShowVatTypes then shows as an
            // empty list.
            if (vatTypes == null)
            {
                return new OrderStepViewModel(3, OrderStep.Vat, new List<SelectableStep>());
            }

            var steps = vatTypes.Select(vat => new SelectableStep
            {
                Desciption = vat.description,
                Id = vat.vatTypeId,
                Index = vatTypes.ToList().IndexOf(vat)
            })
            .ToList();
            
            return new OrderStepViewModel(3, OrderStep.Vat, steps);
        }

        private void SetOrShowLocations(OrderStepViewModel step)
        {
            // With exactly one option, and before any back move, the option is picked and Step
            // advances, which starts the next loader. With zero or several options, the list is
            // shown.
            if (step.Steps.Count == 1 && !_inBeforeStep)
            {
                Location = step.Steps.FirstOrDefault();
                Step = OrderStep.Site;
            }
            else
            {
                Steps = new ObservableCollection<SelectableStep>(step.Steps);
            }
        }

        private void SetOrShowSites(OrderStepViewModel step)
        {
            if (step.Steps.Count == 1 && !_inBeforeStep)
            {
                Site = step.Steps.FirstOrDefault();
                Step = OrderStep.DeliveryLocation;
            }
            else
            {
                Steps = new ObservableCollection<SelectableStep>(step.Steps);
            }
        }

        private void SetOrShowDeliveryLocations(OrderStepViewModel step)
        {
            if (step.Steps.Count == 1 && !_inBeforeStep)
            {
                Delivery = step.Steps.FirstOrDefault();
                Step = OrderStep.Vat;
            }
            else
            {
                Steps = new ObservableCollection<SelectableStep>(step.Steps);
            }
        }

        private void SetOrShowVatTypes(OrderStepViewModel step)
        {
            // VAT is the last step, so a single option is picked without advancing Step. Setting
            // Vat can complete the four picks and fire SetValues.
            if (step.Steps.Count == 1)
            {
                Vat = step.Steps.FirstOrDefault();
            }
            else
            {
                Steps = new ObservableCollection<SelectableStep>(step.Steps);
            }
        }

        /// <summary>
        /// On the Location step nothing changes, and BeforeStep is disabled there anyway. Moving
        /// Step back runs that step's loader again.
        /// </summary>
        private void Before()
        {
            switch (Step)
            {
                case OrderStep.Site:
                    Step = OrderStep.Location;
                    break;
                case OrderStep.DeliveryLocation:
                    Step = OrderStep.Site;
                    break;
                case OrderStep.Vat:
                    Step = OrderStep.DeliveryLocation;
                    break;
            }
        }

        /// <summary>
        /// The Vat step has no next step, so Step stays on Vat.
        /// </summary>
        private void Next()
        {
            switch (Step)
            {
                case OrderStep.Location:
                    Step = OrderStep.Site;
                    break;
                case OrderStep.Site:
                    Step = OrderStep.DeliveryLocation;
                    break;
                case OrderStep.DeliveryLocation:
                    Step = OrderStep.Vat;
                    break;
            }
        }

        public OrderStepperDeliveryViewModel(
            ILocationService locationService, 
            ISiteService siteService,
            IBasketService basketService)
        {
            _locationService = locationService;
            _siteService = siteService;
            _basketService = basketService;

            this.WhenAnyValue(
                x => x.LoadingLocations,
                x => x.LoadingSites,
                x => x.LoadingDeliveryLocations,
                x => x.LoadingVatTypes,
                x => x.SettingValues)
            .Select(x => (x.Item1 || x.Item2 || x.Item3 || x.Item4 || x.Item5))
            .ToPropertyEx(this, x => x.Loading);

            // InvokeCommand watches the LoadLocations property itself, so the command assigned
            // further down is still used. The same applies to the other step loaders and
            // SetValues. InvokeCommand drops the values sent before the command is there, so the
            // first step is sent again when LoadLocations is assigned.
            this.WhenAnyValue(x => x.Step, x => x.LoadLocations, (step, _) => step)
                .Where(x => x == OrderStep.Location)
                .Select(_ => Unit.Default)
                .InvokeCommand(this, x => x.LoadLocations);

            LoadLocations = ReactiveCommand.CreateFromTask(() =>
            {
                return _locationService.GetAll();
            });

            LoadLocations
                .Select(ConfigureLocations)
                .Subscribe(ConfigureStep);

            this.WhenAnyValue(x => x.Step)
                .Where(x => x == OrderStep.Site)
                .Select(x => Unit.Default)
                .InvokeCommand(this, x => x.LoadSite);

            LoadSite = ReactiveCommand.CreateFromTask(() =>
            {
                return _siteService.GetAll();
            });

            LoadSite
                .Select(ConfigureSites)
                .Subscribe(ConfigureStep);

            // The delivery loader needs the picked site's id. If Site is null, reaching this step
            // loads nothing.
            this.WhenAnyValue(x => x.Step)
                .Where(x => x == OrderStep.DeliveryLocation && Site != null)
                .Select(x => Site.Id)
                .InvokeCommand(this, x => x.LoadDeliveryLocations);

            LoadDeliveryLocations = ReactiveCommand.CreateFromTask((int id) =>
            {
                return GetDeliveryLocations(id);
            });

            LoadDeliveryLocations
                .Select(ConfigureDeliveryLocations)
                .Subscribe(ConfigureStep);

            this.WhenAnyValue(x => x.Step)
                .Where(x => x == OrderStep.Vat)
                .Select(_ => Unit.Default)
                .InvokeCommand(this, x => x.LoadVatTypes);

            LoadVatTypes = ReactiveCommand.CreateFromTask(() =>
            {
                return _siteService.GetVatTypes();
            });

            LoadVatTypes
                .Select(ConfigureVatTypes)
                .Subscribe(ConfigureStep);

            // Fires whenever any of the four picks changes while all four are non-null, so
            // changing a pick after completion writes the values again.
            this.WhenAnyValue(
                x => x.Location,
                x => x.Site,
                x => x.Delivery,
                x => x.Vat)
                .Where(x => x.Item1 != null
                    && x.Item2 != null
                    && x.Item3 != null
                    && x.Item4 != null)
                .Select(_ => Unit.Default)
                .InvokeCommand(this, x => x.SetValues);

            SetValues = ReactiveCommand.Create(() => 
            {
                // The basket is cleared before the new delivery settings are written.
                _basketService.Clear();
                UserService.SetLocationId(Location.Id);
                UserService.SetSiteId(Site.Id);
                _basketService.SetDeliveryLocation(Delivery.Id);
                _basketService.SetDeliveryLocationName(Delivery.Desciption);

                // If the key is missing, FirstOrDefault yields a null Value. The unboxing cast
                // only succeeds on a boxed decimal. ConfigureDeliveryLocations stores both keys.
                var minimumCharge = (decimal)Delivery.AdditionalInformation.FirstOrDefault(x => x.Key == "MinimumCharge").Value;
                _basketService.SetDeliveryLocationMinimumCharge(minimumCharge);

                var automaticCharge = (decimal)Delivery.AdditionalInformation.FirstOrDefault(x => x.Key == "AutomaticCharge").Value;
                _basketService.SetDeliveryLocationAutomaticCharge(automaticCharge);

                _basketService.SetVatType(Vat.Id);
                ReadyToGoBack = true;
            });

            BeforeStep = ReactiveCommand.Create(() => 
            {
                // The flag is set before moving back, so the reloaded step shows its list even
                // when it has a single option. The user can then change that pick.
                _inBeforeStep = true;
                // The command can only run off the Location step.
                Before();
            }, this.WhenAny(x => x.Step, step => step.Value != OrderStep.Location));

            // Stores the argument as the pick for the current Step, then calls Next. On the Vat
            // step this only sets Vat.
            SelectStep = ReactiveCommand.Create<SelectableStep, Unit>(step => 
            {
                switch (Step)
                {
                    case OrderStep.Location:
                        Location = step;
                        break;
                    case OrderStep.Site:
                        Site = step;
                        break;
                    case OrderStep.DeliveryLocation:
                        Delivery = step;
                        break;
                    case OrderStep.Vat:
                        Vat = step;
                        break;
                }

                Next();
                return Unit.Default;
            });

            Cancel = ReactiveCommand.CreateFromTask(async () =>
            {
                // ReadyToGoBack is set before navigating to home index 0.
                ReadyToGoBack = true;
                await Navigator.GoToHomeIndex(0);
            });
        }
    }

}
