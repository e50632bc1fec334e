/*
 * Backs a profile-editing screen: it loads the current user, fills entry view models and option
 * lists from services, and enables a Done command only when the edited values differ from the
 * stored user. Load reads the user and sets Current, LoadDetails then fetches contact methods,
 * cities and genders, and PopulateUser copies the user into the entries afterwards. Each text
 * change re-runs EvaluateDone, whose result becomes DoneVisible and gates Done. Saving writes the
 * entries back into the same Current object before calling the update feature, and Done then
 * triggers EvaluateDone again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Essentials;
using Evvoto.Mobile.Core.ViewModel;
using Splat;
using System.Reactive.Subjects;
using DynamicData.Binding;
using Evvoto.Mobile.Core.Models;
using System.Globalization;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class UserDetailsViewModel : BaseUserViewModel
    {
        /// <summary>
        /// Checks email and UK postcode formats, both for the Done decision and for the postcode
        /// entry's validation state.
        /// </summary>
        private readonly IValidationService _validationService;

        private readonly IUserContactMethodService _userContactMethodService;

        private readonly IUserCityService _userCityService;
        private readonly IFeatureUserGetGenders _featureUserGetGenders;

        private readonly bool _firstOption;
        private readonly ApiCurrentUser _initialUser;
        private readonly bool _secondOption;

        private string _initials;
        private EntryUnderlinedViewModel _firstName;
        private EntryUnderlinedViewModel _lastName;
        private EntryUnderlinedViewModel _email;
        private EntryUnderlinedViewModel _dateOfBirth;
        private EntryUnderlinedViewModel _gender;
        private EntryUnderlinedViewModel _city;
        private EntryUnderlinedViewModel _postcode;
        private EntryUnderlinedViewModel _phone;
        private ObservableCollection<CheckboxWithTextViewModel> _contactMethods;
        /// <summary>
        /// Contact-method states as loaded for the user; EvaluateContactMethods compares the
        /// checkboxes against these.
        /// </summary>
        private ObservableCollection<ApiUserContactMethod> _initialContactMethods;
        private ObservableCollection<ApiGender> _genders;
        private ApiGender _selectedGender;
        private ObservableCollection<ApiCity> _cities;
        private ApiCity _selectedCity;
        private bool _loading;
        /// <summary>
        /// Set from EvaluateDone's results; it is the canExecute source for Done.
        /// </summary>
        private ObservableAsPropertyHelper<bool> _doneVisible;
        /// <summary>
        /// Holds the latest user emitted by Load; null until Load has run.
        /// </summary>
        private ObservableAsPropertyHelper<ApiCurrentUser> _current;
        private ObservableAsPropertyHelper<bool> _updatingUser;

        public string Initials
        {
            get => _initials;
            set => this.RaiseAndSetIfChanged(ref _initials, value);
        }
        public EntryUnderlinedViewModel FirstName
        {
            get => _firstName;
            set => this.RaiseAndSetIfChanged(ref _firstName, value);
        }
        public EntryUnderlinedViewModel LastName
        {
            get => _lastName;
            set => this.RaiseAndSetIfChanged(ref _lastName, value);
        }
        public EntryUnderlinedViewModel Email
        {
            get => _email;
            set => this.RaiseAndSetIfChanged(ref _email, value);
        }

        public EntryUnderlinedViewModel DateOfBirth
        {
            get => _dateOfBirth;
            set => this.RaiseAndSetIfChanged(ref _dateOfBirth, value);
        }

        public EntryUnderlinedViewModel Gender
        {
            get => _gender;
            set => this.RaiseAndSetIfChanged(ref _gender, value);
        }

        public EntryUnderlinedViewModel City
        {
            get => _city;
            set => this.RaiseAndSetIfChanged(ref _city, value);
        }

        public EntryUnderlinedViewModel Postcode
        {
            get => _postcode;
            set => this.RaiseAndSetIfChanged(ref _postcode, value);
        }


        public EntryUnderlinedViewModel Phone
        {
            get => _phone;
            set => this.RaiseAndSetIfChanged(ref _phone, value);
        }

        public ObservableCollection<CheckboxWithTextViewModel> ContactMethods
        {
            get => _contactMethods;
            set => this.RaiseAndSetIfChanged(ref _contactMethods, value);
        }
        public ObservableCollection<ApiUserContactMethod> InitialContactMethods
        {
            get => _initialContactMethods;
            set => this.RaiseAndSetIfChanged(ref _initialContactMethods, value);
        }

        public ObservableCollection<ApiGender> Genders
        {
            get => _genders;
            set => this.RaiseAndSetIfChanged(ref _genders, value);
        }

        public ApiGender SelectedGender
        {
            get => _selectedGender;
            set => this.RaiseAndSetIfChanged(ref _selectedGender, value);
        }

        public ObservableCollection<ApiCity> Cities
        {
            get => _cities;
            set => this.RaiseAndSetIfChanged(ref _cities, value);
        }

        public ApiCity SelectedCity
        {
            get => _selectedCity;
            set => this.RaiseAndSetIfChanged(ref _selectedCity, value);
        }

        public bool Loading
        {
            get => _loading;
            set => this.RaiseAndSetIfChanged(ref _loading, value);
        }

        [ObservableAsProperty]
        public bool DoneVisible => _doneVisible?.Value ?? false;
        [ObservableAsProperty]
        public ApiCurrentUser Current => _current?.Value;
        [ObservableAsProperty]
        public bool UpdatingUser => _updatingUser?.Value ?? false;

        public ReactiveCommand<Unit, ApiCurrentUser> Load { get; }

        public ReactiveCommand<Unit, Unit> LoadDetails { get; }

        public ReactiveCommand<Unit, Unit> Done { get; }

        public ReactiveCommand<Unit, Unit> ChangePassword { get; }

        public ReactiveCommand<Unit, Unit> ChangeAddress { get; }

        public ReactiveCommand<Unit, bool> EvaluateDone { get; }

        public UserDetailsViewModel(IValidationService validationService = null,
            IUserContactMethodService userContactMethodService = null,
            IUserCityService userCityService = null,
            IFeatureUserGetGenders featureUserGetGenders = null)
            : base(null, null)
        {
            // Each dependency falls back to the Splat locator when not passed in, so a test can
            // inject some services and resolve the rest.
            _validationService = validationService ?? Locator.Current.GetService<IValidationService>();
            _userContactMethodService = userContactMethodService ?? Locator.Current.GetService<IUserContactMethodService>();
            _userCityService = userCityService ?? Locator.Current.GetService<IUserCityService>();
            _featureUserGetGenders = featureUserGetGenders ?? Locator.Current.GetService<IFeatureUserGetGenders>();

            InitialContactMethods = new ObservableCollection<ApiUserContactMethod>();
            // Setup must run before the Merge below and before AddressSubscriptions, because both
            // subscribe to the entry view models it creates.
            Setup();
            AddressSubscriptions();

            // Load reads the cached user into Current first; the contact methods, cities and
            // genders are fetched next, and only then are the entries filled.
            Load = ReactiveCommand.CreateFromObservable<Unit, ApiCurrentUser>(LoadCurrentUser);
            _current = Load.ToProperty(this, x => x.Current);
            LoadDetails = ReactiveCommand.CreateFromTask(LoadDetailsExecute);
            // SetLoading returns the flag it stores so it fits in Select; subscribing keeps
            // Loading in step with LoadDetails.IsExecuting.
            LoadDetails.IsExecuting.Select(SetLoading).Subscribe();
            // A failing LoadDetails is replaced by a single Unit, so PopulateUser still receives
            // the user even when a lookup fails; the entries are then filled on the base class's
            // Scheduler.
            Load.SelectMany(user => LoadDetails.Execute().Catch(Observable.Return(Unit.Default)).Select(x => user))
                .ObserveOn(Scheduler)
                .Subscribe(PopulateUser);

            EvaluateDone = ReactiveCommand.Create(EvaluateDoneExecute);
            _doneVisible = EvaluateDone.ToProperty(this, x => x.DoneVisible);
            Observable.Merge(
                    FirstName.WhenAnyPropertyChanged(nameof(EntryUnderlinedViewModel.Text)),
                    LastName.WhenAnyPropertyChanged(nameof(EntryUnderlinedViewModel.Text)),
                    Email.WhenAnyPropertyChanged(nameof(EntryUnderlinedViewModel.Text)),
                    DateOfBirth.WhenAnyPropertyChanged(nameof(EntryUnderlinedViewModel.Text)),
                    Phone.WhenAnyPropertyChanged(nameof(EntryUnderlinedViewModel.Text)),
                    Postcode.WhenAnyPropertyChanged(nameof(EntryUnderlinedViewModel.Text)))
                .Select(x => Unit.Default)
                .Where(x => Current != null)
                .InvokeCommand(EvaluateDone);

            // Done can run only while DoneVisible is true.
            Done = ReactiveCommand.CreateFromTask(SaveExecute, this.WhenAnyValue(x => x.DoneVisible));
            _updatingUser = Done.IsExecuting.ToProperty(this, x => x.UpdatingUser);
            // After each successful save, Current holds the saved values, so re-running
            // EvaluateDone normally hides Done again.
            Done.InvokeCommand(EvaluateDone);

            ChangePassword = ReactiveCommand.CreateFromTask(() => Navigator.Push<UserChangePasswordViewModel>(false));
            ChangeAddress = ReactiveCommand.CreateFromTask(() => Navigator.FromUserDetailsToChangeAddress());

            CommandExceptionHandler(LoadDetails, Done, ChangePassword, ChangeAddress);
            CommandExceptionHandler(Load);
            CommandExceptionHandler(EvaluateDone);
        }

        /// <summary>
        /// Each run replaces ContactMethods, Cities and Genders with new collections, so later
        /// lookups fill fresh lists instead of old ones. Contact methods always start unchecked;
        /// PopulateUser sets their states afterwards.
        /// </summary>
        private async Task LoadDetailsExecute()
        {
            ContactMethods = new ObservableCollection<CheckboxWithTextViewModel>();

            foreach (var contactMethod in await _userContactMethodService.GetContactMethods())
            {
                ContactMethods.Add(new CheckboxWithTextViewModel()
                {
                    IsChecked = false,
                    Text = contactMethod.contactMethodDescription,
                    Id = contactMethod.contactMethodId
                });
            }

            Cities = new ObservableCollection<ApiCity>();

            var cities = await _userCityService.GetCities();
            Cities.Clear();
            foreach (var city in cities)
            {
                Cities.Add(city);
            }

            Genders = new ObservableCollection<ApiGender>();

            // With no gender feature, or when it returns nothing, Genders stays empty;
            // EvaluateGender then reports no change and SaveExecute keeps the stored gender.
            if(_featureUserGetGenders == null)
                return;
            
            var genders = _featureUserGetGenders.Get();
            
            if(genders.Count == 0)
                return;
            
            Genders.Clear();
            foreach (var gender in genders)
            {
                Genders.Add(gender);
            }
        }

        private void Setup()
        {
            FirstName = new EntryUnderlinedViewModel()
            {
                Title = Strings["UserDetails.FirstName"],
            };


            LastName = new EntryUnderlinedViewModel()
            {
                Title = Strings["UserDetails.LastName"],
            };

            Email = new EntryUnderlinedViewModel()
            {
                Title = Strings["UserDetails.Email"],
            };

            DateOfBirth = new EntryUnderlinedViewModel()
            {
                Title = Strings["UserDetails.DateOfBirth"],
                Placeholder = Strings["UserDetails.DateOfBirth"],
            };

            Phone = new EntryUnderlinedViewModel()
            {
                Title = Strings["UserDetails.Phone"],
                Placeholder = Strings["UserDetails.PhonePlaceholder"],
            };

            Postcode = new EntryUnderlinedViewModel()
            {
                Title = Strings["UserSignUp.PostcodeTitle"],
                Placeholder = Strings["UserSignUp.PostcodePlaceholder"],
            };
        }

        private void AddressSubscriptions()
        {
            // Validation happens only once the postcode entry is unfocused and marked Pending, so
            // typing does not re-validate each keystroke.
            this.Postcode.WhenAnyPropertyChanged()
                      .Where(x => x.State == EntryState.NotFocused && x.Validation == EntryValidation.Pending)
                      .Select(x => x.Text)
                      .Do(text =>
                      {
                          // An empty postcode gets no validation mark rather than Invalid.
                          if (string.IsNullOrEmpty(text))
                          {
                              this.Postcode.Validation = EntryValidation.None;
                          }
                          else
                          {
                              this.Postcode.Validation = _validationService.IsValidUKPostcode(text) ? EntryValidation.Valid : EntryValidation.Invalid;
                          }
                      }).Subscribe();
        }

        /// <summary>
        /// Returns true when any required field is empty, the email is invalid, or any field
        /// differs from Current. For example, first name "Ann" against a stored "Ann" with every
        /// other field unchanged gives false, while an empty phone gives true even if the stored
        /// phone is empty.
        /// </summary>
        private bool EvaluateDoneExecute()
        {
            var doneVisible = string.IsNullOrEmpty(FirstName.Text) || !FirstName.Text.Equals(Current.firstName) ||
                              string.IsNullOrEmpty(LastName.Text) || !LastName.Text.Equals(Current.lastName) ||
                              string.IsNullOrEmpty(Email.Text) || string.IsNullOrEmpty(Phone.Text) || !Phone.Text.Equals(Current.mobilePhone) ||
                              !_validationService.IsValidEmail(Email.Text) || !Email.Text.Equals(Current.email) ||
                              EvaluateDateOfBirth() || EvaluateContactMethods() || EvaluateGender() || EvaluateCity() ||
                              (string.IsNullOrEmpty(Postcode.Text) ? !string.IsNullOrEmpty(Current.postcode) :
                               _validationService.IsValidUKPostcode(Postcode.Text) &&
                               !Postcode.Text.Equals(Current.postcode));
            return doneVisible;
        }

        private bool EvaluateCity()
        {
            // With no city list loaded or nothing selected, the city is treated as unchanged.
            if (Cities == null || Cities.Any() == false)
            {
                return false;
            }
            if(SelectedCity == null)
            {
                return false;
            }

            return SelectedCity.cityId != Current.cityId;
        }

        private bool EvaluateGender()
        {
            if (Genders == null || Genders.Any() == false)
            {
                return false;
            }

            if (SelectedGender == null)
            {
                return false;
            }

            // Gender is compared case-insensitively, so "Male" and "male" are treated as
            // unchanged; a user with no stored gender counts as changed.
            return SelectedGender.Value.ToLower() != Current.gender?.ToLower();
        }

        /// <summary>
        /// Returns true when any checkbox differs from the loaded state. A method with no loaded
        /// entry counts as disabled, so checking method 3 when the user has no entry for 3 returns
        /// true.
        /// </summary>
        private bool EvaluateContactMethods()
        {
            if (ContactMethods == null || ContactMethods.Any() == false)
            {
                return false;
            }

            foreach (var contact in ContactMethods)
            {
                var method = InitialContactMethods.FirstOrDefault(x => x.contactMethodId == contact.Id);
                if (contact.IsChecked != (method?.enabled ?? false))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true when a date is added or removed. When both sides have a value, only the
        /// date parts are compared.
        /// </summary>
        private bool EvaluateDateOfBirth()
        {
            if (!Current.dateOfBirth.HasValue)
            {
                return !string.IsNullOrEmpty(DateOfBirth.Text);
            }

            if (Current.dateOfBirth.HasValue && string.IsNullOrEmpty(DateOfBirth.Text))
            {
                return true;
            }

            // Parses with the entry's DateFormat, which PopulateUser sets to the same "dd-MM-yyyy"
            // pattern SaveExecute uses. Text that does not match throws FormatException, which
            // reaches EvaluateDone's thrown exceptions.
            var dateOfBirth = DateTime.ParseExact(DateOfBirth.Text, DateOfBirth.DateFormat,
                CultureInfo.InvariantCulture);
            return Current.dateOfBirth.Value.Date != dateOfBirth.Date;
        }
        private IObservable<ApiCurrentUser> LoadCurrentUser(Unit unit)
        {
            ApiCurrentUser user = UserService.GetCurrent();
            // Takes the first character of each upper-cased name, so "ann" and "lee" give "A L".
            // An empty name yields the default char from FirstOrDefault, and a null name throws.
            Initials = string.Format("{0} {1}", user.firstName.ToUpper().FirstOrDefault(), user.lastName.ToUpper().FirstOrDefault());
            return Observable.Return(user);
        }

        private bool SetLoading(bool x)
        {
            return Loading = x;
        }

        /// <summary>
        /// Writes the entries directly into the Current object, so Current reflects the edits even
        /// if the update call then fails.
        /// </summary>
        private async Task SaveExecute()
        {
            Current.firstName = FirstName.Text;
            Current.lastName = LastName.Text;
            Current.email = Email.Text;
            Current.mobilePhone = Phone.Text;
            // An empty date clears the stored date of birth.
            Current.dateOfBirth = !string.IsNullOrEmpty(DateOfBirth.Text)
                ? DateTime.ParseExact(DateOfBirth.Text, "dd-MM-yyyy", CultureInfo.InvariantCulture)
                : (DateTime?)null;

            Current.postcode = Postcode.Text;

            // SelectedGender and SelectedCity are read only when their lists have items; if
            // nothing is selected, the stored values are kept.
            if (Genders != null && Genders.Any() && SelectedGender != null)
            {
                Current.gender = SelectedGender.Value;
            }

            if (Cities != null && Cities.Any() && SelectedCity != null)
            {
                Current.cityId = SelectedCity.cityId;
                Current.city = SelectedCity.cityName;
            }

            // Existing contact-method entries are updated in place; methods the user has no entry
            // for are appended. A null or empty list is replaced with a new List first, so Add has
            // a list to work on.
            if (ContactMethods != null && ContactMethods.Any())
            {
                foreach (var method in ContactMethods)
                {
                    var selectedMethod = Current.contactMethods?.FirstOrDefault(x => x.contactMethodId == method.Id);
                    if (selectedMethod == null)
                    {
                        if (Current.contactMethods == null || Current.contactMethods.Count() == 0)
                        {
                            Current.contactMethods = new List<ApiUserContactMethod>();
                        }
                        Current.contactMethods.Add(new ApiUserContactMethod()
                        {
                            contactMethodId = method.Id,
                            enabled = method.IsChecked
                        });
                    }
                    else
                    {
                        Current.contactMethods.FirstOrDefault(x => x.contactMethodId == method.Id).enabled =
                            method.IsChecked;
                    }
                }
            }

            // Runs only while Done's canExecute allows it; Done.IsExecuting covers this await and
            // drives UpdatingUser.
            await UserService.Features.Update.Execute(Current);
        }

        /// <summary>
        /// Runs after LoadDetails, so the gender, city and contact lists exist when selections are
        /// matched. Setting each Text raises the change events that re-run EvaluateDone.
        /// </summary>
        private void PopulateUser(ApiCurrentUser user)
        {
            FirstName.Text = user.firstName;
            LastName.Text = user.lastName;
            Email.Text = user.email;
            DateOfBirth.Text = user.dateOfBirth?.ToString("dd-MM-yyyy");
            DateOfBirth.DateFormat = "dd-MM-yyyy";
            Phone.Text = user.mobilePhone;
            // A null postcode becomes an empty string, which EvaluateDoneExecute treats as
            // unchanged while the stored postcode is also null or empty.
            Postcode.Text = user.postcode ?? string.Empty;

            if (Genders != null)
            {
                // Gender is matched case-insensitively; when nothing matches, SelectedGender
                // becomes null and EvaluateGender reports no change.
                SelectedGender = Genders.FirstOrDefault(x => x.Value.ToLower() == user.gender?.ToLower());
            }

            if (Cities != null)
            {
                SelectedCity = Cities.FirstOrDefault(x => x.cityId == user.cityId);
            }

            if (ContactMethods != null)
            {
                foreach (var method in this.ContactMethods)
                {
                    var selectedMethod = user.contactMethods?
                        .FirstOrDefault(x => x.contactMethodId == method.Id);
                    // Checkboxes without a matching user entry keep their unchecked state from
                    // LoadDetailsExecute.
                    if (selectedMethod != null)
                    {
                        method.IsChecked = selectedMethod.enabled;
                    }
                }

                if (user.contactMethods != null)
                {
                    // These entries are appended to InitialContactMethods without clearing it;
                    // EvaluateContactMethods uses the first one that matches each id.
                    foreach (var contactMethod in user.contactMethods)
                    {
                        InitialContactMethods.Add(contactMethod);
                    }
                }
            }
        }
    }
}
